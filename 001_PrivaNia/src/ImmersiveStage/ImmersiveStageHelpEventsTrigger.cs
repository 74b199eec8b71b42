/*
 * Sets achievement properties from what the user does in the immersive story stage. The
 * constructor resets the properties and compares the current stage's characters, objects, scenario
 * and expressions with values kept in static fields from earlier stage visits. It then subscribes
 * to the view's text and minimap events, and Dispose unsubscribes from them. The owner must call
 * Update each frame for the idle achievements. Text input sets word counts and flags for naming
 * the scenario, a character or an object, and for line breaks. Slider changes track the widest
 * range reached.
 */
using PrivaNia.Common;
using PrivaNia.Presentation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNia.ImmersiveStage {

    public class ImmersiveStageHelpEventsTrigger : IDisposable {
        private readonly ImmersiveStageView view;
        /// <summary>
        /// These are static so they carry over from one stage's instance to the next; -1 means no
        /// earlier value has been recorded.
        /// </summary>
        private static int savedCharactersCount = -1;
        private static int expressionsTotalValue = -1;

        /// <summary>
        /// Seconds since the last text or slider input; both handlers reset it.
        /// </summary>
        private float idleTimer = 0;

        private StageScenario loadedScenario;

        private CharacterData[] storyCharacters;

        private List<StageElement> stageElements;

        /// <summary>
        /// Both start at the middle, so the tracked range only grows outward from 0.5.
        /// </summary>
        private float minSliderValue = 0.5f;
        private float maxSliderValue = 0.5f;

        public ImmersiveStageHelpEventsTrigger(ImmersiveStageView view, StoryEdition storyEdition, StoryCharacters characters, StageScenarios scenarios, StageElements elements) {

            this.view = view;

            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.ResetProperties();

            // Empty slots in addedCharacters are null, so only filled slots are counted.
            int charactersCount = characters.addedCharacters.Count(x => x != null);
            storyCharacters = characters.addedCharacters;

            // Without a story edition, loadedScenario and stageElements stay null, and the text
            // checks that use them are skipped.
            if (storyEdition != null) {
                loadedScenario = scenarios.scenariosPerStage[storyEdition.stageBeingEditedIndex];

                stageElements = new List<StageElement>();

                // Elements from every stage are gathered, not just the current one, so naming an
                // object from any stage counts.
                for (int i = 0; i < StoryData.StagesCount; i++) {
                    if (elements != null && elements.elementsPerStage != null && elements.elementsPerStage[i] != null && elements.elementsPerStage[i].Count > 0) {
                        stageElements.AddRange(elements.elementsPerStage[i]);
                    }
                }

                // Only stage indices 0 to 2 set anything here.
                switch (storyEdition.stageBeingEditedIndex) {

                    case 0:

                        SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("EnterImmersiveStageStage1").Value = 1;
                        // The first stage records the baseline character count and clears the
                        // expression total, so later stages compare against this visit.
                        savedCharactersCount = charactersCount;
                        expressionsTotalValue = -1;
                        break;

                    case 1:

                        SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("EnterImmersiveStageStage2").Value = 1;
                        // The flag is set only if an earlier count exists and differs. For
                        // example, 2 characters at stage 0 and 3 now sets ChangeCharacters.
                        if (savedCharactersCount != -1) {
                            if (charactersCount != savedCharactersCount) {
                                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("ChangeCharacters").Value = 1;
                            }
                        }
                        savedCharactersCount = charactersCount;

                        if (elements.elementsPerStage[1] != null && elements.elementsPerStage[1].Count > 0) {
                            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("ChangeObjects").Value = 1;
                        }

                        // The scenario change is judged against the previous stage's scenario
                        // only.
                        if (scenarios.scenariosPerStage[1].ObjectId != scenarios.scenariosPerStage[0].ObjectId) {
                            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("ChangeScenario").Value = 1;
                        }

                        // Clearing the total here makes the first entry into stage 2 after stage 1
                        // take the baseline branch below.
                        expressionsTotalValue = -1;
                        break;

                    case 2:

                        SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("EnterImmersiveStageStage3").Value = 1;
                        if (savedCharactersCount != -1) {
                            if (charactersCount != savedCharactersCount) {
                                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("ChangeCharacters").Value = 1;
                            }
                        }
                        savedCharactersCount = charactersCount;

                        if (elements.elementsPerStage[2] != null && elements.elementsPerStage[2].Count > 0) {
                            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("ChangeObjects").Value = 1;
                        }

                        if (scenarios.scenariosPerStage[2].ObjectId != scenarios.scenariosPerStage[1].ObjectId) {
                            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("ChangeScenario").Value = 1;
                        }

                        // With no stored total, this visit only records a baseline. On a later
                        // visit the stored total is not updated, so each comparison is against
                        // that first baseline.
                        if (expressionsTotalValue == -1) {
                            expressionsTotalValue = 0;

                            foreach (var character in storyCharacters) {
                                if (character != null && character.expression != null) {
                                    // Only the sum of the expression values is compared. For
                                    // example, 1+3 and 2+2 both give 4 and count as unchanged.
                                    expressionsTotalValue += (int)character.expression.content.expression;
                                }
                            }
                        }
                        else {
                            int newTotal = 0;

                            foreach (var character in storyCharacters) {
                                if (character != null && character.expression != null) {
                                    newTotal += (int)character.expression.content.expression;
                                }
                            }

                            if (newTotal != expressionsTotalValue) {
                                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("ChangeExpression").Value = 1;
                            }
                        }
                        break;
                }
            }

            AddViewListeners();
        }

        public void Dispose() {
            RemoveViewListeners();
        }

        private void AddViewListeners() {
            view.OnStoryTextInput += OnStoryTextInput;
            view.OnMinimapSliderChangeEvent += OnMapSliderValueChange;
        }

        private void RemoveViewListeners() {
            view.OnStoryTextInput -= OnStoryTextInput;
            view.OnMinimapSliderChangeEvent -= OnMapSliderValueChange;
        }

        public void Update(float deltaTime, bool storyViewActive) {

            // The TimeIdle120 check runs before the TimeIdle60 write, so it cannot react to a
            // write made in the same call. The timer is reset only when TimeIdle60 is set. Once
            // IsActive reports true, the timer keeps growing and TimeIdle120 is written on every
            // call from then on.
            idleTimer += deltaTime;

            if (idleTimer >= 60 && SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("TimeIdle60").IsActive()) {
                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("TimeIdle120").Value = 121;
            }

            if (idleTimer >= 60 && !SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("TimeIdle60").IsActive()) {
                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("TimeIdle60").Value = 61;
                idleTimer = 0;
            }
        }

        private void OnStoryTextInput(string text) {

            idleTimer = 0;

            // All three word-count properties receive the same count; the text is counted once per
            // property.
            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("15Words").Value = CountStoryWords(text);
            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("30Words").Value = CountStoryWords(text);
            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("15Words2").Value = CountStoryWords(text);

            bool containsWord = false;

            // Multi-word names use substring matching; single words must match a whole token so
            // partial words do not count. With no story edition there is no scenario to name.
            if (loadedScenario != null && loadedScenario.ObjectName.Contains(" ")) {
                containsWord = ContainsPhrase(text, loadedScenario.ObjectName);
            }
            else if (loadedScenario != null) {
                containsWord = ContainsWord(text, loadedScenario.ObjectName);
            }

            if (containsWord) {
                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("NamedScenario").Value = 1;
            }

            foreach (var character in storyCharacters) {
                if (character != null && character.sheetData != null) {
                    bool containsCharacter;

                    // Names containing a space are matched as substrings, single names as whole
                    // words, the same rule as for the scenario above.
                    if (character.sheetData.name.Contains(" ")) {
                        containsCharacter = ContainsPhrase(text, character.sheetData.name);
                    }
                    else {
                        containsCharacter = ContainsWord(text, character.sheetData.name);
                    }

                    if (containsCharacter) {
                        SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("NamedAnyCharacter").Value = 1;
                    }
                }
            }

            if (ContainsCarriageReturn(text)) {
                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("CarriageReturn").Value = 1;
            }

            // Null when there was no story edition.
            if (stageElements != null) {
                foreach (var stageElement in stageElements) {
                    bool containsObject;

                    if (stageElement.ObjectName.Contains(" ")) {
                        containsObject = ContainsPhrase(text, stageElement.ObjectName);
                    }
                    else {
                        containsObject = ContainsWord(text, stageElement.ObjectName);
                    }

                    if (containsObject) {
                        SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("NamedAnyObject").Value = 1;
                    }
                }
            }
        }

        private void OnMapSliderValueChange(float value) {
            idleTimer = 0;

            if (UserTraveledAllScenery(value)) {
                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.GetProperty("TravelAllMap").Value = 1;
            }
        }

        /// <summary>
        /// Counts runs of non-whitespace characters, so leading, trailing and repeated whitespace
        /// adds nothing. For example, "  Había una  vez " gives 3. Null, empty and all-whitespace
        /// text give 0.
        /// </summary>
        private int CountStoryWords(string text) {
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text)) {
                return 0;
            }

            int wordCount = 0;
            int index = 0;

            while (index < text.Length) {
                // skip over whitespaces
                while (index < text.Length && char.IsWhiteSpace(text[index])) {
                    index++;
                }

                // count word
                while (index < text.Length && !char.IsWhiteSpace(text[index])) {
                    index++;
                }

                wordCount++;

                // skip over whitespaces again
                while (index < text.Length && char.IsWhiteSpace(text[index])) {
                    index++;
                }
            }

            return wordCount;
        }

        /// <summary>
        /// Compares in lower case, token by token, after splitting on spaces, punctuation and line
        /// breaks. For example, "¡Luna!" matches "luna" but "lunares" does not.
        /// </summary>
        private bool ContainsWord(string text, string targetWord) {
            text = text.ToLower();
            targetWord = targetWord.ToLower();

            char[] delimiters = { ' ', ',', '.', ';', '-', '"', '\'', '!', '?', ')', '/', '\\', '¿', '¡', '(', '\n', '\r', '\t' };

            string[] words = text.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (string word in words) {
                if (word == targetWord) {
                    return true;
                }
            }

            return false;
        }

        private bool ContainsPhrase(string text, string targetPhrase) {
            text = text.ToLower();
            targetPhrase = targetPhrase.ToLower();
            // Plain substring matching, so "la casa" is also found inside "la casona".
            return text.Contains(targetPhrase);
        }

        private bool ContainsCarriageReturn(string text) {
            text = text.ToLower();

            // Any "\n" counts, which already covers "\r\n"; a lone "\r" does not count.
            if (text.Contains("\r\n") || text.Contains("\n")) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The minimum and maximum belong to this instance, so they restart with each new stage.
        /// The result is true once the slider has gone below 0.01 and above 0.99 in any order. For
        /// example, the values 0.3, 0.005, 0.995 return true on the third call.
        /// </summary>
        private bool UserTraveledAllScenery(float sliderValue) {

            if (sliderValue < minSliderValue) {
                minSliderValue = sliderValue;
            }

            if (sliderValue > maxSliderValue) {
                maxSliderValue = sliderValue;
            }

            if (minSliderValue < 0.01f && maxSliderValue > 0.99f) {
                return true;
            }

            return false;
        }
    }
}
