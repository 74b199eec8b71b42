/*
 * Spawns every story character into a preview stage for the export tool, fills the slot buttons,
 * and shows one character at a time with its expression buttons. Init must run first, because it
 * builds spawnedCharacters indexed by slot, which SelectCharacter and the first LateUpdate walk.
 * SelectCharacter shows only the chosen slot and points the sprite selector at it. It then applies
 * the character's stored expression, or hides the expression panel for abstract bodies. Expression
 * buttons route through OnChangeExpression, which keeps exactly one outline lit and forwards the
 * expression to the asset spawner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using PrivaNia.Presentation;
using PrivaNia.ImmersiveStage;
using PrivaNia.UI;


namespace PrivaNia.CharacterExportTool
{
    public class ExportToolCharacterLoader : MonoBehaviour
    {
        [SerializeField] private StoryCharactersData characterData;
        [SerializeField] private AssetSpawner assetSpawner;
        [SerializeField] private AddCharacterPopUpSlot[] characterIconButton;
        [SerializeField] private GameObject expressionButtonsPanel;
        [SerializeField] private Button[] expressionButtons;
        [SerializeField] private Outline[] expressionButtonsOutlines;
        [SerializeField] private SpriteSelector spriteSelector;

        /// <summary>
        /// -1 means no outline is lit; otherwise it indexes expressionButtonsOutlines and matches
        /// the last expression sent to the spawner.
        /// </summary>
        private int currentlySelectedExpressionIndex = -1;

        private CharacterData[] storyCharacters;
        private GameObject[] spawnedCharacters;
        private CharacterData selectedCharacterData;
        /// <summary>
        /// Starts false so that the first LateUpdate runs its selection once and never again.
        /// </summary>
        private bool firstCharSelected;

        private void Awake()
        {
            for (int i = 0; i < expressionButtons.Length; i++)
            {
                // Copy of i for the lambda: the for variable is shared across iterations, so
                // capturing i directly would give every button expressionButtons.Length.
                int buttonIndex = i;
                expressionButtons[i].onClick.AddListener(() => {
                    OnChangeExpression(buttonIndex);
                });
                // expressionButtonsOutlines must be at least as long as expressionButtons; every
                // outline starts off.
                expressionButtonsOutlines[i].enabled = false;
            }
        }

        private void LateUpdate()
        {
            // Needs Init to have run before the first LateUpdate, since spawnedCharacters is null
            // until then. It only re-targets the sprite selector at the first filled slot; which
            // characters are shown and selectedCharacterData stay as they are.
            if(!firstCharSelected)
            {
                firstCharSelected = true;
                for(int i = 0; i < spawnedCharacters.Length; i++)
                {
                    if(spawnedCharacters[i] != null)
                    {
                        spriteSelector.SelectSpriteTransformer(spawnedCharacters[i].GetComponent<SpriteTransformer>());
                        break;
                    }
                }
            }
        }

        private void OnDestroy()
        {
            foreach(Button button in expressionButtons)
            {
                button.onClick.RemoveAllListeners();
            }
        }

        private void OnChangeExpression(int buttonIndex)
        {
            // Abstract bodies have no expressions, so the outline state is left untouched.
            // selectedCharacterData must already be set.
            if (selectedCharacterData.bodyType == BodyType.Abstract)
            {
                return;
            }

            if (currentlySelectedExpressionIndex != -1)
            {
                expressionButtonsOutlines[currentlySelectedExpressionIndex].enabled = false;
            }
            currentlySelectedExpressionIndex = buttonIndex;
            expressionButtonsOutlines[buttonIndex].enabled = true;
            // The button index doubles as the expression value. Example: pressing button 2 turns
            // off the previous outline, lights outline 2 and sends (CharacterExpression)2.
            assetSpawner.SetCharacterExpression(selectedCharacterData, (CharacterExpression)currentlySelectedExpressionIndex);
        }

        public void Init()
        {
            // Slots are matched by index: storyCharacters[i] fills spawnedCharacters[i] and
            // characterIconButton[i], so neither may be shorter than storyCharacters.
            storyCharacters = characterData.data.addedCharacters;
            spawnedCharacters = new GameObject[StoryData.CharacterSlotsCount];
            for (int i = 0; i < storyCharacters.Length; i++)
            {
                if (storyCharacters[i] != null)
                {
                    GameObject character = assetSpawner.SpawnCharacter(storyCharacters[i]);
                    // Each character is reset to the spawner's initial scale at the origin with no
                    // rotation, so all slots overlap and only the active one is visible.
                    character.transform.localScale = Vector3.one * assetSpawner.GetInitialCharacterScaleFactor();
                    character.transform.position = Vector3.zero;
                    character.transform.rotation = Quaternion.identity;
                    spawnedCharacters[i] = character;
                    SortingGroup sortingGroup = character.GetComponent<SortingGroup>();
                    // Each spawned character must carry a SortingGroup; its layer is forced to
                    // Default.
                    sortingGroup.sortingLayerName = "Default";
                }
            }

            for(int i = 0; i < storyCharacters.Length; i++)
            {
                if (storyCharacters[i] != null)
                {
                    // Filled slots get a name and thumbnail with no expression; empty slots are
                    // shown as empty.
                    characterIconButton[i].SetCharacterData(storyCharacters[i].sheetData.name, storyCharacters[i].thumbnailSprite, CharacterExpression.None, true);
                }
                else
                {
                    characterIconButton[i].SetAsEmpty();
                }
            }
            // Selects the lowest filled slot; with no characters at all, nothing is selected and
            // selectedCharacterData stays null.
            int firstSpawnedCharIndex = Array.FindIndex(storyCharacters,
                                                        storyCharacter => storyCharacter != null);
            if(firstSpawnedCharIndex != -1)
            {
                SelectCharacter(firstSpawnedCharIndex);
            }
        }

        public void SelectCharacter(int index)
        {
            // Example: an index pointing at an empty or out-of-range slot hides every character
            // and leaves the previous selection data in place.
            for (int i = 0; i < spawnedCharacters.Length; i++)
            {
                if (spawnedCharacters[i] != null)
                {
                    if (i == index)
                    {
                        selectedCharacterData = storyCharacters[i];
                        bool characterHasExpressions = selectedCharacterData.bodyType != BodyType.Abstract;

                        spawnedCharacters[i].SetActive(true);
                        spriteSelector.SelectSpriteTransformer(spawnedCharacters[i].GetComponent<SpriteTransformer>());
                        expressionButtonsPanel.SetActive(characterHasExpressions);
                        if (characterHasExpressions)
                        {
                            // Reapplies the character's stored expression, which also lights its
                            // outline.
                            OnChangeExpression((int)selectedCharacterData.expression.content.expression);
                        }
                        else
                        {
                            // No expression panel, so the lit outline is cleared and none is
                            // tracked.
                            if (currentlySelectedExpressionIndex != -1)
                            {
                                expressionButtonsOutlines[currentlySelectedExpressionIndex].enabled = false;
                            }
                            currentlySelectedExpressionIndex = -1;
                        }
                    }
                    else
                    {
                        spawnedCharacters[i].SetActive(false);
                    }
                }
            }
        }

        public CharacterData GetSelectedCharacterData()
        {
            return selectedCharacterData;
        }
    }
}
