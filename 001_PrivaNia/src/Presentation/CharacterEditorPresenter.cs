/*
 * Runs the character editor for one slot of a story's cast, either creating a new character or
 * editing the one already in that slot. The constructor copies the incoming characters, picks the
 * starting screen and, when editing, loads the part or object lists at once. View events then
 * select items, and each selection fetches its content on demand into per-type caches. Counters
 * and "last chosen" ids keep late async answers from overwriting newer choices. A save builds a
 * CharacterData, writes it through WriteOutput into the copied array and StoryCharactersOutput,
 * and only then persists it, because the save callback writes the server id into that output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

using PrivaNia.Common;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Presenter bound to a CharacterEditorView; listeners are attached and detached through the
    /// base class overrides below.
    /// </summary>
    public class CharacterEditorPresenter : Presenter<CharacterEditorView>
    {
        /// <summary>
        /// Result read by the caller once the view finalizes. It is set by WriteOutput on a save or
        /// by ExitEditor on leaving, and stays null until one of them runs.
        /// </summary>
        public StoryCharacters StoryCharactersOutput { get; private set; }

        /// <summary>
        /// Created once per presenter for the running platform; used for creating, updating and
        /// deleting the story character.
        /// </summary>
        private readonly IStorySaver storySaver;

        /// <summary>
        /// Address opened by OpenNewItemUrl when the view raises OnNewItemInfoSelected.
        /// </summary>
        private const string newItemUrl = "http://www.story-contest.example/concurso";

        /// <summary>
        /// Item lists per editor category, rebuilt by GetAvailableBodyParts. Skin maps to null
        /// because it has no items, only a colour.
        /// </summary>
        private readonly Dictionary<HumanoidEditorCategory, List<CharacterItemData>> humanoidCategoriesData = new Dictionary<HumanoidEditorCategory, List<CharacterItemData>>();
        /// <summary>
        /// Per-body-type retrievers; OnDispose disposes the entry of every body type below COUNT
        /// except Abstract, so each of those must have one.
        /// </summary>
        private readonly Dictionary<BodyType, ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>> headRetrievers;
        private readonly Dictionary<BodyType, ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>> faceRetrievers;
        private readonly Dictionary<BodyType, ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>> bodyRetrievers;
        private readonly ContentRetriever<CharacterExpressionItemData, CharacterExpressionContentData> expressionsRetriever;
        /// <summary>
        /// Caches of content already fetched, searched by id before any new fetch and used again
        /// when saving; nothing shown here clears them.
        /// </summary>
        private readonly List<CharacterHeadContentData> headsRetrieved = new List<CharacterHeadContentData>();
        private readonly List<CharacterFaceContentData> facesRetrieved = new List<CharacterFaceContentData>();
        private readonly List<CharacterBodyContentData> bodiesRetrieved  = new List<CharacterBodyContentData>();
        private readonly List<CharacterExpressionContentData> expressionsRetrieved = new List<CharacterExpressionContentData>();
        private readonly ContentRetriever<ElementItemData, ElementContentData> objectsRetriever;
        /// <summary>
        /// Replaced as a whole by each successful object list load.
        /// </summary>
        private List<ElementItemData> availableObjects = new List<ElementItemData>();
        private readonly List<ElementContentData> objectsContentRetrieved = new List<ElementContentData>();
        /// <summary>
        /// Id of the latest selection per body part, seeded with -1 in the constructor. An async
        /// content answer only updates the preview if its id still matches.
        /// </summary>
        private readonly Dictionary<BodyPart, int> lastHumanoidPartsChosenIds = new Dictionary<BodyPart, int>();

        private readonly StoryEdition storyEdition;
        private readonly StoryCharacters storyCharacters;
        private CharacterData[] addedCharacters;

        /// <summary>
        /// COUNT acts as "no body type chosen yet"; OnChangeBodyType resets it to this value.
        /// </summary>
        private BodyType characterToCreateBodyType = BodyType.COUNT;
        private ElementContentData objectCharacterPreviewed;

        /// <summary>
        /// Number of humanoid content fetches still pending; the humanoid save button is only
        /// enabled while it is zero.
        /// </summary>
        private int partsBeingRetrievedCount;
        /// <summary>
        /// Id of the latest object the user selected; a late object content answer for any other id
        /// leaves the preview alone.
        /// </summary>
        private int lastObjectCharacterChosenId;
        /// <summary>
        /// Slot in addedCharacters being created or edited, taken from the input's
        /// nextSlotToAddIndex.
        /// </summary>
        private int characterToAddIndex;
        /// <summary>
        /// True when the slot already held a character. It decides clone vs new CharacterData,
        /// create vs update on save, and which return confirmation is shown.
        /// </summary>
        private bool isEditingPreviousCharacter;

        private IUrlOpener urlOpener;

        public CharacterEditorPresenter(CharacterEditorView view,
            Dictionary<BodyType, ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>> headRetrievers,
            Dictionary<BodyType, ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>> faceRetrievers,
            Dictionary<BodyType, ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>> bodyRetrievers,
            ContentRetriever<CharacterExpressionItemData, CharacterExpressionContentData> expressionsRetriever,
            ContentRetriever<ElementItemData, ElementContentData> objectsRetriever,
            StoryEdition storyEdition, StoryCharacters storyCharacters) : base(view)
        {
            // The saver is created here and not passed in, so every presenter gets its own.
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();

            this.headRetrievers = headRetrievers;
            this.faceRetrievers = faceRetrievers;
            this.bodyRetrievers = bodyRetrievers;
            this.expressionsRetriever = expressionsRetriever;
            this.objectsRetriever = objectsRetriever;

            this.storyEdition = storyEdition;
            this.storyCharacters = storyCharacters;

            // Seeds "none chosen" (-1) for the BodyPart values 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                lastHumanoidPartsChosenIds.Add((BodyPart)i, -1);
            }

            // A copy, so the input keeps its characters until a save goes through.
            addedCharacters = (CharacterData[])storyCharacters.addedCharacters.Clone();
            characterToAddIndex = storyCharacters.nextSlotToAddIndex;

            // The slot counts as being edited when the input already has a character there.
            isEditingPreviousCharacter = storyCharacters.addedCharacters[characterToAddIndex] != null;
            // An existing character brings its body type; a new one waits for the body type
            // screen.
            characterToCreateBodyType = isEditingPreviousCharacter ? (addedCharacters[characterToAddIndex].bodyType) : BodyType.COUNT;

            if (isEditingPreviousCharacter)
            {
                // Editing skips the body type screen, so the part or object lists must be loaded
                // now.
                LoadCharacterEditorForBodyType();
            }

            urlOpener = UrlOpenerCreator.Create();

            // Runs after all fields above are set, since the choice of screen reads
            // isEditingPreviousCharacter and the copied array.
            SetInitialScreen();
        }

        /// <summary>
        /// Releases every retriever. Abstract is skipped in the loop because it has no head, face
        /// or body retrievers; the expression and object retrievers are shared and disposed once.
        /// </summary>
        protected override void OnDispose()
        {
            for (int bodyTypeIndex = 0; bodyTypeIndex < (int)BodyType.COUNT; bodyTypeIndex++)
            {
                if (bodyTypeIndex != (int)BodyType.Abstract)
                {
                    headRetrievers[(BodyType)bodyTypeIndex].Dispose();
                    faceRetrievers[(BodyType)bodyTypeIndex].Dispose();
                    bodyRetrievers[(BodyType)bodyTypeIndex].Dispose();
                }
            }
            expressionsRetriever.Dispose();
            objectsRetriever.Dispose();
        }

        #region view event handling methods
        /// <summary>
        /// Each subscription here has a matching removal in RemoveViewListeners; adding an event
        /// means updating both.
        /// </summary>
        protected override void AddViewListeners()
        {
            view.OnReturned += OnReturn;
            view.OnBodyTypeSelected += OnSelectBodyType;

            view.OnHumanoidItemUpdated += OnUpdateHumanoidItem;
            view.OnHumanoidSkinColorUpdated += OnUpdateHumanoidSkinColor;
            view.OnRandomHumanoidCharacterSelected += OnSelectRandomHumanoidCharacter;

            view.OnObjectCategoryChanged += OnChangeObjectCategory;
            view.OnRandomObjectCharacterSelected += OnSelectRandomObjectCharacter;
            view.OnObjectCharacterUpdated += OnUpdateObjectSelection;

            view.OnHumanoidCharacterSaved += OnSaveHumanoidCharacter;
            view.OnObjectCharacterSaved += OnSaveObjectCharacter;
            view.OnNewItemInfoSelected += OpenNewItemUrl;
        }

        protected override void RemoveViewListeners()
        {
            view.OnReturned -= OnReturn;
            view.OnBodyTypeSelected -= OnSelectBodyType;

            view.OnHumanoidItemUpdated -= OnUpdateHumanoidItem;
            view.OnHumanoidSkinColorUpdated -= OnUpdateHumanoidSkinColor;
            view.OnRandomHumanoidCharacterSelected -= OnSelectRandomHumanoidCharacter;

            view.OnObjectCategoryChanged -= OnChangeObjectCategory;
            view.OnRandomObjectCharacterSelected -= OnSelectRandomObjectCharacter;
            view.OnObjectCharacterUpdated -= OnUpdateObjectSelection;

            view.OnHumanoidCharacterSaved -= OnSaveHumanoidCharacter;
            view.OnObjectCharacterSaved -= OnSaveObjectCharacter;
            view.OnNewItemInfoSelected -= OpenNewItemUrl;
        }
        #endregion

        #region general methods
        // overrides base method because of the possibility of going directly to humanoid or object editor screen because of a previous use
        protected override void SetInitialScreen()
        {
            // NONE is only a starting value; every branch below replaces it.
            CharacterEditorScreen initialScreen = CharacterEditorScreen.NONE;
            if(!isEditingPreviousCharacter)
            {
                initialScreen = CharacterEditorScreen.BodyType;
            }
            else if (addedCharacters[characterToAddIndex].bodyType != BodyType.Abstract)
            {
                initialScreen = CharacterEditorScreen.HumanoidEditor;
            }
            else
            {
                initialScreen = CharacterEditorScreen.ObjectEditor;
            }
            view.ShowScreen(initialScreen);
        }

        /// <summary>
        /// Reads the slot after WriteOutput has replaced it, so the completeness check sees the
        /// just-saved character. A new character always reports AddedCharacter.
        /// </summary>
        private CharacterEditorEndMessage GetCompleteEditionEndMessage()
        {
            CharacterEditorEndMessage endMessage;
            if(!isEditingPreviousCharacter)
            {
                endMessage = CharacterEditorEndMessage.AddedCharacter;
            }
            else if(addedCharacters[characterToAddIndex].sheetData.IsSufficientlyComplete())
            {
                endMessage = CharacterEditorEndMessage.EditedCompleteCharacter;
            }
            else
            {
                endMessage = CharacterEditorEndMessage.EditedIncompleteCharacter;
            }
            return endMessage;
        }

        /// <summary>
        /// Starts four retrievals at once for the chosen body type. Each success stores its list
        /// and sets its flag, and the callback that finds the other three flags set calls onLoaded.
        /// With callbacks that do not run at the same time, onLoaded runs once after all four
        /// succeed. Each failing retrieval calls onError on its own, so it can run up to four
        /// times.
        /// </summary>
        private void GetAvailableBodyParts(Action onLoaded, Action onError)
        {
            // Locals captured by the callbacks, so each call keeps its own completion flags.
            bool headsRetrieved = false, facesRetrieved = false, bodiesRetrieved = false, expressionsRetrieved = false;

            // Cleared first because the callbacks use Add, which throws on a key left from an
            // earlier load.
            humanoidCategoriesData.Clear();
            humanoidCategoriesData.Add(HumanoidEditorCategory.Skin, null);

            // The dictionary is indexed with characterToCreateBodyType, so this must run only
            // after a humanoid body type is chosen.
            headRetrievers[characterToCreateBodyType].GetItems((headItems) =>
            {
                humanoidCategoriesData.Add(HumanoidEditorCategory.Head, headItems.OfType<CharacterItemData>().ToList());

                headsRetrieved = true;
                if (facesRetrieved && bodiesRetrieved && expressionsRetrieved)
                {
                    onLoaded?.Invoke();
                }
            }, () =>
            {
                onError?.Invoke();
            });

            faceRetrievers[characterToCreateBodyType].GetItems((faceItems) =>
            {
                humanoidCategoriesData.Add(HumanoidEditorCategory.Face, faceItems.OfType<CharacterItemData>().ToList());

                facesRetrieved = true;
                if (headsRetrieved && bodiesRetrieved && expressionsRetrieved)
                {
                    onLoaded?.Invoke();
                }
            }, () =>
            {
                onError?.Invoke();
            });

            bodyRetrievers[characterToCreateBodyType].GetItems((bodyItems) =>
            {
                humanoidCategoriesData.Add(HumanoidEditorCategory.Body, bodyItems.OfType<CharacterItemData>().ToList());

                bodiesRetrieved = true;
                if (headsRetrieved && facesRetrieved && expressionsRetrieved)
                {
                    onLoaded?.Invoke();
                }
            }, () =>
            {
                onError?.Invoke();
            });

            expressionsRetriever.GetItems((expressionItems) =>
            {
                humanoidCategoriesData.Add(HumanoidEditorCategory.Expression, expressionItems.OfType<CharacterItemData>().ToList());

                expressionsRetrieved = true;
                if (headsRetrieved && facesRetrieved && bodiesRetrieved)
                {
                    onLoaded?.Invoke();
                }
            }, () =>
            {
                onError?.Invoke();
            });
        }

        /// <summary>
        /// Replaces availableObjects with the retrieved list and signals completion; failures only
        /// call onError.
        /// </summary>
        private void GetAvailableObjectCharacters(Action onLoaded, Action onError)
        {
            objectsRetriever.GetItems((objectItems) =>
            {
                availableObjects = objectItems;
                onLoaded?.Invoke();
            }, () =>
            {
                onError?.Invoke();
            });
        }

        /// <summary>
        /// Completes the character with per-story data and publishes it. Per-stage arrays are
        /// copied, the slot and change flags are set, an optional X position is placed on the stage
        /// being edited, and the expression is spread over all stages. Hidden flags are set per
        /// stage, then the character goes into the copied array and a new StoryCharacters is built.
        /// </summary>
        private void WriteOutput(CharacterData addedCharacter)
        {
            int editingStageIndex = storyEdition.stageBeingEditedIndex;
            // Single-sheet edits keep pointing at this slot; otherwise the output has no next slot
            // (-1).
            int nextSlot = storyCharacters.isEditingSingleSheet ? characterToAddIndex : -1;

            // An edited character is a shallow clone of the stored one, so the per-stage arrays
            // written below are copied first and the stored character keeps its own.
            addedCharacter.Positions = (Vector3?[])addedCharacter.Positions.Clone();
            addedCharacter.Expressions = (CharacterExpression[])addedCharacter.Expressions.Clone();
            addedCharacter.IsHidden = (bool[])addedCharacter.IsHidden.Clone();

            addedCharacter.slotIndex = characterToAddIndex;
            addedCharacter.wasAddedThroughStoryChanges = storyCharacters.isAddingThroughChanges;

            // Only a new character records its stage of addition; an edited one keeps the stage it
            // already had.
            if (!isEditingPreviousCharacter)
            {
                addedCharacter.stageIndexOfAddition = editingStageIndex;
            }

            // Zero means no position was supplied. Otherwise only the stage being edited gets (x,
            // 0, 0), and other stages keep their values.
            if (storyCharacters.nextCharacterPositionX != 0)
            {
                addedCharacter.Positions[editingStageIndex] = new Vector3(storyCharacters.nextCharacterPositionX, 0, 0);
            }

            // Humanoids get the chosen expression on every stage; objects (Abstract) keep their
            // expression array unchanged.
            if(addedCharacter.bodyType != BodyType.Abstract)
            {
                for (int i = 0; i < addedCharacter.Expressions.Length; i++)
                {
                    addedCharacter.Expressions[i] = addedCharacter.expression.content.expression;
                }
            }

            for (int i = 0; i < addedCharacter.IsHidden.Length; i++)
            {
                // Changes before its addition can never be "undone"
                int stageIndexOfAddition = addedCharacter.stageIndexOfAddition;
                // If the character was added at an earlier stage, the stored flag is kept.
                // Otherwise it is hidden exactly on stages before the one being edited: editing
                // stage 3 with five stages gives true, true, true, false, false.
                addedCharacter.IsHidden[i] = stageIndexOfAddition < editingStageIndex ? addedCharacter.IsHidden[i] : i < editingStageIndex;
            }

            // Goes only into the copy made in the constructor; the input array is untouched.
            addedCharacters[characterToAddIndex] = addedCharacter;

            // The output shares storyCharactersIds and phaseCharactersIdsPerStage with the input
            // as the same array objects, so later writes to the ids show through both.
            StoryCharactersOutput = new StoryCharacters()
            {
                addedCharacters = addedCharacters,
                nextSlotToAddIndex = nextSlot,
                isEditingSingleSheet = storyCharacters.isEditingSingleSheet,
                isAddingThroughChanges = storyCharacters.isAddingThroughChanges,
                storyCharactersIds = storyCharacters.storyCharactersIds,
                phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
            };
        }

        /// <summary>
        /// Creates the character on the server when it is new, else updates it under the id stored
        /// for the slot. Success hides loading and runs finalizeAction. Failure hides loading and
        /// shows an error, leaves the editor open and keeps what WriteOutput already put in
        /// StoryCharactersOutput.
        /// </summary>
        private void SaveStoryCharacter(CharacterData characterData, Action finalizeAction)
        {
            // The request is built from the completed character, so WriteOutput must already have
            // run.
            StoryCharacterRequest storyCharacterRequest = DatabaseTranslationManager.Instance.GetStoryCharacterRequest(characterData, storyEdition.storyId);
            view.ShowLoading();

            if (!isEditingPreviousCharacter)
            {
                storySaver.SaveStoryCharacter(storyCharacterRequest, storyEdition.storyId, (storyCharacter) =>
                {
                    view.HideLoading();

                    // Requires StoryCharactersOutput from WriteOutput. The array is shared with
                    // the input, so the new id is also visible through storyCharacters.
                    StoryCharactersOutput.storyCharactersIds[characterToAddIndex] = storyCharacter.id;

                    finalizeAction?.Invoke();
                }, () => 
                {
                    view.HideLoading();
                    view.ShowCharacterSaveError();
                });
            }
            else
            {
                // Editing reads the server id already kept for this slot in the input.
                int storyCharacterId = storyCharacters.storyCharactersIds[characterToAddIndex];
                storySaver.UpdateStoryCharacter(storyCharacterId, storyCharacterRequest, storyEdition.storyId, () =>
                {
                    view.HideLoading();

                    finalizeAction?.Invoke();
                }, () =>
                {
                    view.HideLoading();
                    view.ShowCharacterSaveError();
                });
            }
        }

        /// <summary>
        /// Builds one set-up per humanoid category from the character in the slot and hands them to
        /// the view's preview. A missing part gives item id -1, and Skin always has -1 since it is
        /// only a colour. With an empty slot the entries keep their default values.
        /// </summary>
        private void LoadCurrentHumanoidSetUps()
        {
            CharacterEditorItemSetUp[] currentSetUps = new CharacterEditorItemSetUp[(int)HumanoidEditorCategory.COUNT];

            CharacterData characterModified = addedCharacters[characterToAddIndex];

            if (characterModified != null)
            {
                for (int i = 0; i < currentSetUps.Length; i++)
                {
                    HumanoidEditorCategory category = (HumanoidEditorCategory)i;
                    switch (category)
                    {
                        case HumanoidEditorCategory.Skin:
                            currentSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = -1,
                                itemColor = characterModified.skinColor
                            };
                            break;
                        case HumanoidEditorCategory.Head:
                            currentSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = characterModified.head != null ? characterModified.head.item.id : -1,
                                itemColor = characterModified.hairColor
                            };
                            break;
                        case HumanoidEditorCategory.Face:
                            currentSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = characterModified.face != null ? characterModified.face.item.id : -1,
                                itemColor = null
                            };
                            break;
                        case HumanoidEditorCategory.Body:
                            currentSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = characterModified.body != null ? characterModified.body.item.id : -1,
                                itemColor = null
                            };
                            break;
                        case HumanoidEditorCategory.Expression:
                            currentSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = characterModified.expression != null ? characterModified.expression.item.id : -1,
                                itemColor = null
                            };
                            break;
                        default:
                            break;
                    }
                }
            }
            view.SetUpHumanoidPreview(currentSetUps);
        }
        #endregion

        #region view events response methods
        /// <summary>
        /// The field is set before loading because LoadCharacterEditorForBodyType reads it to pick
        /// humanoid or object loading.
        /// </summary>
        private void OnSelectBodyType(BodyType bodyType)
        {
            CharacterEditorScreen screenToLoad = bodyType == BodyType.Abstract ? CharacterEditorScreen.ObjectEditor : CharacterEditorScreen.HumanoidEditor;
            characterToCreateBodyType = bodyType;
            LoadCharacterEditorForBodyType();
            view.ShowScreen(screenToLoad);
        }

        /// <summary>
        /// Filters the loaded objects by category; an empty list comes back when none match.
        /// </summary>
        private List<ElementItemData> GetEligibleObjects(ElementCategory objectCategory)
        {
            return availableObjects.FindAll((element) => element.category == objectCategory);
        }

        /// <summary>
        /// Shows loading, then fetches either humanoid parts or objects for
        /// characterToCreateBodyType. Both success paths hide loading and fill the view; both error
        /// paths hide loading and show the matching error.
        /// </summary>
        private void LoadCharacterEditorForBodyType()
        {
            view.ShowLoading();

            if (characterToCreateBodyType != BodyType.Abstract)
            {
                GetAvailableBodyParts(() =>
                {
                    view.HideLoading();
                    view.LoadAvailableHumanoidItems(humanoidCategoriesData);
                    LoadCurrentHumanoidSetUps();

                    // A new humanoid starts from a random combination; an edited one keeps the
                    // set-ups just loaded.
                    if (!isEditingPreviousCharacter)
                    {
                        view.RandomizeCharacter();
                    }
                }, () =>
                {
                    view.HideLoading();
                    view.ShowBodyPartsError();
                });
            }
            else
            {
                // Object saving stays disabled until an object's content has been fetched (see
                // OnUpdateObjectSelection).
                view.SetSaveObjectButtonInteractable(false);

                GetAvailableObjectCharacters(() =>
                {
                    view.HideLoading();

                    if (isEditingPreviousCharacter)
                    {
                        // Finds the stored object by id to learn its category and its index inside
                        // that category's list, so the view opens on the same choice.
                        ElementItemData currentObjectItemData = availableObjects.Find((objectItem) => objectItem.id == addedCharacters[characterToAddIndex].objectId);
                        ElementCategory currentObjectCategory = currentObjectItemData.category;
                        List<ElementItemData> availableObjectItems = GetEligibleObjects(currentObjectCategory);
                        int objectItemChosenIndex = availableObjectItems.IndexOf(currentObjectItemData);
                        view.LoadAvailableObjects(availableObjectItems, (int)currentObjectCategory, objectItemChosenIndex);
                    }
                    else
                    {
                        // A new object character starts with a random category and item.
                        OnSelectRandomObjectCharacter();
                    }

                }, () =>
                {
                    view.HideLoading();
                    view.ShowObjectsError();
                });
            }
        }

        /// <summary>
        /// Stores the content as the previewed object and refreshes the view only when the content
        /// tests true; OnSaveObjectCharacter later reads this field.
        /// </summary>
        private void UpdatePreviewedObject(ElementContentData objectContentData, string elementName)
        {
            objectCharacterPreviewed = objectContentData;
            if (objectCharacterPreviewed)
            {
                view.ChangeObjectCharacterInPreview(elementName, objectCharacterPreviewed.fullSprite, objectCharacterPreviewed.sound);
            }
        }

        private void OnChangeObjectCategory(ElementCategory objectCategory)
        {
            // A category change lists its objects with the first one, index 0, selected.
            view.LoadAvailableObjects(GetEligibleObjects(objectCategory), (int)objectCategory, 0);
        }

        /// <summary>
        /// Records the choice first, then previews cached content at once or fetches it. The save
        /// button is enabled only when content is ready. Example: choose A (fetching), then B
        /// (cached): B is previewed; A's late answer is cached but skipped, since the last chosen
        /// id is B's. A failed fetch shows an error and leaves the button disabled.
        /// </summary>
        private void OnUpdateObjectSelection(ElementItemData objectItem)
        {
            ElementContentData elementContent = objectsContentRetrieved.Find((objectContent) => objectContent.id == objectItem.id);
            bool isContentRetrieved = elementContent != null;

            lastObjectCharacterChosenId = objectItem.id;
            view.SetSaveObjectButtonInteractable(isContentRetrieved);

            if (!isContentRetrieved)
            {
                objectsRetriever.GetContent(objectItem.contentReference, (objectContent) =>
                {
                    if (!objectsContentRetrieved.Contains(objectContent))
                    {
                        objectsContentRetrieved.Add(objectContent);
                    }

                    if (lastObjectCharacterChosenId == objectItem.id)
                    {
                        UpdatePreviewedObject(objectContent, objectItem.name);
                        view.SetSaveObjectButtonInteractable(true);
                    }
                }, () =>
                {
                    view.ShowObjectsError();
                });
            }
            else
            {
                UpdatePreviewedObject(elementContent, objectItem.name);
            }
        }

        /// <summary>
        /// Starts from a clone when editing, so the stored character changes only through
        /// WriteOutput. Each category with items is resolved by id to its item, cached content and
        /// item reference, and both references are registered as active. The two colours are then
        /// copied. All four category lists must already be loaded, or the dictionary lookups throw.
        /// </summary>
        private void OnSaveHumanoidCharacter(CharacterPreviews characterPreviews, CharacterEditorItemSetUp[] itemSetUps)
        {
            CharacterData characterModified = isEditingPreviousCharacter ? CharacterData.GetClone(addedCharacters[characterToAddIndex]) : new CharacterData();

            List<CharacterItemData> headItems = humanoidCategoriesData[HumanoidEditorCategory.Head],
                faceItems = humanoidCategoriesData[HumanoidEditorCategory.Face], bodyItems = humanoidCategoriesData[HumanoidEditorCategory.Body], 
                expressionItems = humanoidCategoriesData[HumanoidEditorCategory.Expression];
            int headId = itemSetUps[(int)HumanoidEditorCategory.Head].itemId, faceId = itemSetUps[(int)HumanoidEditorCategory.Face].itemId,
                bodyId = itemSetUps[(int)HumanoidEditorCategory.Body].itemId, expressionId = itemSetUps[(int)HumanoidEditorCategory.Expression].itemId;

            characterModified.fullBodySprite = characterPreviews.fullBodySprite;
            characterModified.thumbnailSprite = characterPreviews.thumbnailSprite;

            characterModified.bodyType = characterToCreateBodyType;

            #region set up saving of addressable assets
            if (headItems.Count > 0)
            {
                // The item reference is taken by the item's position in the retriever's list, so
                // headItems must be the same list the retriever returned.
                CharacterHeadItemData headItemChosen = headItems.Find((item) => item.id == headId) as CharacterHeadItemData;
                CharacterHeadContentData headContentChosen = headsRetrieved.Find((content) => content.id == headId);
                characterModified.head = new AddressableContent<CharacterHeadContentData, CharacterHeadItemData>()
                {
                    itemReference = headRetrievers[characterToCreateBodyType].GetItemReference(headItems.IndexOf(headItemChosen)), 
                    item = headItemChosen, content = headContentChosen
                };

                AddressableAssetsManager.Instance.AddActiveReference(characterModified.head.ItemReference);
                AddressableAssetsManager.Instance.AddActiveReference(characterModified.head.ContentReference);
            }

            if (faceItems.Count > 0)
            {
                CharacterFaceItemData faceItemChosen = faceItems.Find((item) => item.id == faceId) as CharacterFaceItemData;
                CharacterFaceContentData faceContentChosen = facesRetrieved.Find((content) => content.id == faceId);
                characterModified.face = new AddressableContent<CharacterFaceContentData, CharacterFaceItemData>()
                {
                    itemReference = faceRetrievers[characterToCreateBodyType].GetItemReference(faceItems.IndexOf(faceItemChosen)),
                    item = faceItemChosen, content = faceContentChosen
                };

                AddressableAssetsManager.Instance.AddActiveReference(characterModified.face.ItemReference);
                AddressableAssetsManager.Instance.AddActiveReference(characterModified.face.ContentReference);
            }

            if (bodyItems.Count > 0)
            {
                CharacterBodyItemData bodyItemChosen = bodyItems.Find((item) => item.id == bodyId) as CharacterBodyItemData;
                CharacterBodyContentData bodyContentChosen = bodiesRetrieved.Find((content) => content.id == bodyId);
                characterModified.body = new AddressableContent<CharacterBodyContentData, CharacterBodyItemData>()
                {
                    itemReference = bodyRetrievers[characterToCreateBodyType].GetItemReference(bodyItems.IndexOf(bodyItemChosen)),
                    item = bodyItemChosen, content = bodyContentChosen
                };

                AddressableAssetsManager.Instance.AddActiveReference(characterModified.body.ItemReference);
                AddressableAssetsManager.Instance.AddActiveReference(characterModified.body.ContentReference);
            }

            if (expressionItems.Count > 0)
            {
                CharacterExpressionItemData expressionItemChosen = expressionItems.Find((item) => item.id == expressionId) as CharacterExpressionItemData;
                CharacterExpressionContentData expressionContentChosen = expressionsRetrieved.Find((content) => content.id == expressionId);
                characterModified.expression = new AddressableContent<CharacterExpressionContentData, CharacterExpressionItemData>()
                {
                    itemReference = expressionsRetriever.GetItemReference(expressionItems.IndexOf(expressionItemChosen)),
                    item = expressionItemChosen, content = expressionContentChosen
                };

                AddressableAssetsManager.Instance.AddActiveReference(characterModified.expression.ItemReference);
                AddressableAssetsManager.Instance.AddActiveReference(characterModified.expression.ContentReference);
            }
            #endregion

            // Skin and Head set-ups must carry a colour; Nullable.Value throws when it is empty.
            characterModified.skinColor = itemSetUps[(int)HumanoidEditorCategory.Skin].itemColor.Value;
            characterModified.hairColor = itemSetUps[(int)HumanoidEditorCategory.Head].itemColor.Value;

            // WriteOutput runs before saving because the save callback writes the new server id
            // into StoryCharactersOutput.
            WriteOutput(characterModified);
            SaveStoryCharacter(characterModified, () => view.Finalize(GetCompleteEditionEndMessage()));
        }

        /// <summary>
        /// Saves the previewed object as an Abstract character. It needs objectCharacterPreviewed
        /// to be set, which the save button's enabling in OnUpdateObjectSelection provides. The
        /// object's sound is played as it is saved.
        /// </summary>
        private void OnSaveObjectCharacter(CharacterPreviews characterPreviews)
        {
            CharacterData characterModified = isEditingPreviousCharacter ? CharacterData.GetClone(addedCharacters[characterToAddIndex]) : new CharacterData();

            ElementItemData objectDataChosen = availableObjects.Find((item) => item.id == objectCharacterPreviewed.id);

            characterModified.bodyType = characterToCreateBodyType;
            characterModified.fullBodySprite = characterPreviews.fullBodySprite;
            characterModified.thumbnailSprite = characterPreviews.thumbnailSprite;

            characterModified.objectId = objectCharacterPreviewed.id;
            // The reference is taken by the object's position in availableObjects, the list the
            // retriever returned.
            characterModified.objectItemReference = objectsRetriever.GetItemReference(availableObjects.IndexOf(objectDataChosen));
            characterModified.objectReference = objectDataChosen.contentReference;

            view.PlayObjectCharacterSound(objectCharacterPreviewed.sound);

            // Must come before SaveStoryCharacter for the same reason as in humanoid saving.
            WriteOutput(characterModified);

            AddressableAssetsManager.Instance.AddActiveReference(characterModified.objectItemReference);
            AddressableAssetsManager.Instance.AddActiveReference(characterModified.objectReference);

            SaveStoryCharacter(characterModified, () => view.Finalize(GetCompleteEditionEndMessage()));
        }

        private void OpenNewItemUrl()
        {
            urlOpener.OpenUrl(newItemUrl);
        }
        #endregion

        #region model event response management methods
        /// <summary>
        /// The back action leaves the editor from the body type screen, asks for confirmation from
        /// the two editor screens and does nothing on any other screen.
        /// </summary>
        private void OnReturn(CharacterEditorScreen currentScreen)
        {
            if (currentScreen == CharacterEditorScreen.BodyType)
            {
                ExitEditor();
            }
            else if (currentScreen == CharacterEditorScreen.HumanoidEditor || currentScreen == CharacterEditorScreen.ObjectEditor)
            {
                ReturnFromEditorScreen();
            }
        }

        /// <summary>
        /// Confirmation callback for a new character: clears the chosen body type and goes back to
        /// choosing one.
        /// </summary>
        private void OnChangeBodyType()
        {
            characterToCreateBodyType = BodyType.COUNT;
            view.ShowScreen(CharacterEditorScreen.BodyType);
        }

        private void OnUpdateHumanoidItem(CharacterItemData characterItem, Color? color)
        {
            // Stored before the fetch starts, so the fetch's callback can tell whether this is
            // still the latest choice.
            lastHumanoidPartsChosenIds[characterItem.BodyPart] = characterItem.id;

            switch(characterItem.BodyPart)
            {
                case BodyPart.Head:
                    OnUpdateHumanoidPart<CharacterHeadItemData, CharacterHeadContentData>(BodyPart.Head, characterItem as CharacterHeadItemData, color,
                        headRetrievers[characterToCreateBodyType], headsRetrieved);
                    break;
                case BodyPart.Face:
                    OnUpdateHumanoidPart<CharacterFaceItemData, CharacterFaceContentData>(BodyPart.Face, characterItem as CharacterFaceItemData, color,
                        faceRetrievers[characterToCreateBodyType], facesRetrieved);
                    break;
                // Torso selections use the body retrievers and cache.
                case BodyPart.Torso:
                    OnUpdateHumanoidPart<CharacterBodyItemData, CharacterBodyContentData>(BodyPart.Torso, characterItem as CharacterBodyItemData, color,
                        bodyRetrievers[characterToCreateBodyType], bodiesRetrieved);
                    break;
                case BodyPart.Expression:
                    OnUpdateHumanoidPart<CharacterExpressionItemData, CharacterExpressionContentData>(BodyPart.Expression, characterItem as CharacterExpressionItemData, color,
                        expressionsRetriever, expressionsRetrieved);
                    break;
                default:
                     break;
            }
        }

        /// <summary>
        /// Previews cached content at once or fetches it, counting pending fetches. Example: choose
        /// a head (count 1), then a face (count 2); the head arrives (1, button still off), then
        /// the face arrives (0, button on). A failed fetch lowers the count and shows an error
        /// without enabling the button. Late content is cached but only previewed if it is still
        /// the latest choice.
        /// </summary>
        private void OnUpdateHumanoidPart<IT, CT>(BodyPart bodyPart, IT item, Color? color, ContentRetriever<IT, CT> retriever, List<CT> contentRetrieved) where IT : ItemData where CT : ScriptableObject, ICharacterContent
        {
            CT contentGotten = contentRetrieved.Find((c) => c.Id == item.id);
            bool isContentRetrieved = contentGotten != null;
            // Disabled while any part is still loading, even if this one is cached.
            view.SetSaveHumanoidButtonInteractable(isContentRetrieved && partsBeingRetrievedCount == 0);

            if (!isContentRetrieved)
            {
                partsBeingRetrievedCount++;
                retriever.GetContent(item.contentReference, (newContent) =>
                {
                    partsBeingRetrievedCount--;

                    if (!contentRetrieved.Contains(newContent))
                    {
                        contentRetrieved.Add(newContent);
                    }

                    if (lastHumanoidPartsChosenIds[bodyPart] == newContent.Id)
                    {
                        view.UpdateHumanoidPreview(newContent, bodyPart, color);
                    }

                    if (partsBeingRetrievedCount == 0)
                    {
                        view.SetSaveHumanoidButtonInteractable(true);
                    }
                }, () =>
                {
                    partsBeingRetrievedCount--;
                    view.ShowBodyPartsError();
                });
            }
            else
            {
                view.UpdateHumanoidPreview(contentGotten, bodyPart, color);
            }
        }

        /// <summary>
        /// Only forwards the colour to the preview; it is read back from the view's set-ups on
        /// save.
        /// </summary>
        private void OnUpdateHumanoidSkinColor(Color color)
        {
            view.UpdateHumanoidSkinColor(color);
        }

        /// <summary>
        /// Randomizing is left to the view, which then reports each chosen item through
        /// OnHumanoidItemUpdated.
        /// </summary>
        private void OnSelectRandomHumanoidCharacter()
        {
            view.RandomizeCharacter();
        }

        /// <summary>
        /// Draws a category below 12 (Next's upper bound is exclusive), then an index inside that
        /// category's list. For an empty category Next(0, 0) returns 0, so index 0 is passed with
        /// an empty list.
        /// </summary>
        private void OnSelectRandomObjectCharacter()
        {
            int maxElementCategory = 12;

            System.Random random = new System.Random();
            int previewCategoryId = random.Next(0, maxElementCategory);

            List<ElementItemData> availableObjectItems = GetEligibleObjects((ElementCategory)previewCategoryId);
            int objectItemChosenIndex = random.Next(0, availableObjectItems.Count);

            view.LoadAvailableObjects(availableObjectItems, previewCategoryId, objectItemChosenIndex);
        }

        /// <summary>
        /// Leaving in single-sheet mode with a stored id other than 0 deletes that character on the
        /// server. On success its slot in the copy is cleared and its id set to -1, which also
        /// shows in the input's shared id array. Otherwise the input is returned unchanged and the
        /// copied edits are dropped.
        /// </summary>
        private void ExitEditor()
        {
            if (storyCharacters.isEditingSingleSheet && storyCharacters.storyCharactersIds[characterToAddIndex] != 0)
            {
                storySaver.DeleteStoryCharacter(storyCharacters.storyCharactersIds[characterToAddIndex], storyEdition.storyId, () =>
                {
                    int[] storyCharactersIds = storyCharacters.storyCharactersIds;
                    // Uses the input's nextSlotToAddIndex, which is the slot characterToAddIndex
                    // was taken from in the constructor.
                    addedCharacters[storyCharacters.nextSlotToAddIndex] = null;
                    storyCharactersIds[storyCharacters.nextSlotToAddIndex] = -1;

                    StoryCharactersOutput = new StoryCharacters()
                    {
                        addedCharacters = addedCharacters,
                        nextSlotToAddIndex = -1,
                        isEditingSingleSheet = false,
                        storyCharactersIds = storyCharactersIds,
                        phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
                    };

                    view.Finalize(CharacterEditorEndMessage.Returned);
                }, () =>
                {
                    view.ShowRemoveCharacterError();
                });
            }
            else
            {
                StoryCharactersOutput = storyCharacters;
                view.Finalize(CharacterEditorEndMessage.Returned);
            }
        }

        /// <summary>
        /// A new character goes back to choosing a body type; an edited one leaves the editor, each
        /// after the user confirms.
        /// </summary>
        private void ReturnFromEditorScreen()
        {
            if (!isEditingPreviousCharacter)
            {
                view.ShowChangeBodyTypeConfirmation(OnChangeBodyType);
            }
            else
            {
                view.ShowLoseChangesConfirmation(ExitEditor);
            }
        }
        #endregion
    }
}
