/*
 * Runs the element catalog. On construction it asks the retriever for the element list, then
 * either reopens the element added last time or loads a random category with a random element in
 * it. Choosing an item fetches its content asynchronously, caches it, and previews it only if that
 * item is still the latest choice; the select button stays disabled until content is available.
 * Confirming puts the previewed element into the stage being edited, either appended or replacing
 * the first element. It then registers the new asset references as active and finishes with
 * StageElementsOutput set. Returning passes the input stage elements through unchanged.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace PrivaNia.Presentation
{
    public class ElementCatalogPresenter : Presenter<ElementCatalogView>
    {
        /// <summary>
        /// Cache of fetched content, searched by id. It only grows while the presenter lives.
        /// </summary>
        private List<ElementContentData> elementsContentRetrieved = new List<ElementContentData>();
        /// <summary>
        /// Empty until the GetItems success callback runs, so category filters return nothing
        /// before then.
        /// </summary>
        private List<ElementItemData> availableElements = new List<ElementItemData>();
        private readonly ContentRetriever<ElementItemData, ElementContentData> elementsRetriever;

        private readonly StoryEdition storyEdition;
        /// <summary>
        /// Stays null until the user confirms or returns. The view copies it back only when it is
        /// non-null.
        /// </summary>
        public StageElements StageElementsOutput { get; private set; }
        private readonly StageElements stageElements;

        /// <summary>
        /// Content shown in the preview. OnConfirmElementSelection reads its sound and stores it as
        /// the new element's content.
        /// </summary>
        private ElementContentData elementPreviewed;
        private int lastElementChosenId; // This value keeps track of last Element Content requested. This is because its content is retrieved asynchronously, so varios requests can occur faster than they're retrieved. In addition, there's not async support for button listeners, so this is the best approach here.

        private IUrlOpener urlOpener;
        private const string newItemUrl = "http://www.storyorg.example/concurso";


        /* ----- LIFETIME ----- */
        public ElementCatalogPresenter(ElementCatalogView view, ContentRetriever<ElementItemData, ElementContentData> elementsRetriever, StoryEdition storyEdition, StageElements stageElements) : base(view)
        {
            this.elementsRetriever = elementsRetriever;
            this.storyEdition = storyEdition;
            this.stageElements = stageElements;
            // Retrieval starts inside the constructor, so the view's loading and error methods can
            // be called before construction ends.
            urlOpener = UrlOpenerCreator.Create();
            GetAvailableElements();
            SetInitialScreen();
        }

        protected override void OnDispose()
        {
            elementsRetriever.Dispose();
        }

        protected override void AddViewListeners()
        {
            view.OnElementCategoryChanged += OnChangeElementsCategory;
            view.OnElementSelectionChanged += OnChangeElementSelection;
            view.OnRandomElementSelected += OnSelectRandomElement;
            view.OnElementSelectionConfirmed += OnConfirmElementSelection;
            view.OnReturned += OnReturn;
            view.OnNewItemInfoSelected += OpenNewItemUrl;
        }

        protected override void RemoveViewListeners()
        {
            view.OnElementCategoryChanged -= OnChangeElementsCategory;
            view.OnElementSelectionChanged -= OnChangeElementSelection;
            view.OnRandomElementSelected -= OnSelectRandomElement;
            view.OnElementSelectionConfirmed -= OnConfirmElementSelection;
            view.OnReturned -= OnReturn;
            view.OnNewItemInfoSelected -= OpenNewItemUrl;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(ElementCatalogScreen.ElementCatalog);
        }


        /* ---- DATA PROCESSING ---- */
        private List<ElementItemData> GetEligibleElements(ElementCategory elementCategory)
        {
            // FindAll returns a new list that keeps the order of availableElements.
            return availableElements.FindAll(
                delegate (ElementItemData element)
                {
                    return element.category == elementCategory;
                }
            );
        }

        private void GetAvailableElements()
        {
            // Select stays disabled until some element's content has been retrieved.
            view.SetSelectElementButtonInteractable(false);

            view.ShowLoading();

            elementsRetriever.GetItems(
                (List<ElementItemData> elementItems) =>
                {
                    view.HideLoading();

                    availableElements = elementItems;

                    // The previous element is reopened only in replace mode with a recorded
                    // element; every other case falls back to a random pick.
                    if (stageElements.elementAddedThroughChanges != null && stageElements.shouldReplaceFirstElement)
                    {
                        LoadPreviousElement();
                    }
                    else
                    {
                        OnSelectRandomElement();
                    }
                },
                () =>
                {
                    view.HideLoading();
                    view.ShowElementsError();
                }
            );
        }

        private void LoadPreviousElement()
        {
            StageElement elementToSelect = stageElements.elementAddedThroughChanges;

            // The category comes from the previous element's item. Its position is then found by
            // matching its content id against item ids, the same id pairing the cache lookup
            // relies on.
            ElementCategory chosenElementCategory = elementToSelect.contentObject.item.category;

            List<ElementItemData> eligibleElements = GetEligibleElements(chosenElementCategory);

            int elementIndexInEligibleElements = eligibleElements.FindIndex(delegate (ElementItemData item)
            {
                return item.id == elementToSelect.contentObject.content.id;
            });

            view.LoadElements(eligibleElements, chosenElementCategory, elementIndexInEligibleElements);
        }

        private void UpdatePreviewedElement(ElementContentData elementContentData, string elementName)
        {
            elementPreviewed = elementContentData;

            // Unity's null check means a missing content updates nothing on screen, though
            // elementPreviewed is still replaced.
            if (elementPreviewed)
            {
                view.ChangeElementInPreview(elementName, elementPreviewed.fullSprite, elementPreviewed.sound);
            }
        }

        /* ---- LISTENERS ----- */
        private void OnChangeElementsCategory(ElementCategory elementCategory)
        {
            List<ElementItemData> eligibleElements = GetEligibleElements(elementCategory);

            view.LoadElements(eligibleElements, elementCategory, 0);
        }

        private void OnChangeElementSelection(ElementItemData elementItem)
        {
            // Looks in the cache first, so each element's content is requested only until one copy
            // is stored.
            ElementContentData retrievedElementContent = elementsContentRetrieved.Find(delegate (ElementContentData elementContent)
            {
                return elementContent.id == elementItem.id;
            });

            bool isElementRetrieved = retrievedElementContent != null;
            // The latest id is recorded before any request starts, which lets a late callback tell
            // that it is stale.
            lastElementChosenId = elementItem.id;

            view.SetSelectElementButtonInteractable(isElementRetrieved);

            if (!isElementRetrieved)
            {
                elementsRetriever.GetContent(
                    elementItem.contentReference,
                    (ElementContentData elementContent) =>
                    {
                        // For example, if the user picks A and then B before A arrives, A's
                        // content is still cached. But lastElementChosenId now holds B's id, so
                        // the preview and the select button are left for B's callback.
                        if (!elementsContentRetrieved.Contains(elementContent)) elementsContentRetrieved.Add(elementContent);

                        if (lastElementChosenId == elementItem.id)
                        {
                            UpdatePreviewedElement(elementContent, elementItem.name);
                            view.SetSelectElementButtonInteractable(true);
                        }
                    },
                    () =>
                    {
                        // On failure the select button stays disabled.
                        view.ShowElementsError();
                    }
                );
            }
            else
            {
                // The select button was already enabled above, because the content is cached.
                UpdatePreviewedElement(retrievedElementContent, elementItem.name);
            }
        }

        private void OnSelectRandomElement()
        {
            System.Random random = new System.Random();
            // Next excludes its upper bound, so the category is picked from values 0 through 11.
            ElementCategory chosenElementCategory = (ElementCategory)random.Next(0, 12);

            List<ElementItemData> eligibleElements = GetEligibleElements(chosenElementCategory);

            // Next(0, 0) returns 0, so an empty category gives index 0.
            int randomElementIndex = random.Next(0, eligibleElements.Count);

            view.LoadElements(eligibleElements, chosenElementCategory, randomElementIndex);
        }

        private void OnConfirmElementSelection(ElementItemData elementItem)
        {
            List<StageElement>[] elementsPerStage = stageElements.elementsPerStage;
            int stageBeingEditedIndex = storyEdition.stageBeingEditedIndex;

            view.PlayElementSound(elementPreviewed.sound);

            // Each stage's list is created the first time an element is added to it.
            if (elementsPerStage[stageBeingEditedIndex] == null) elementsPerStage[stageBeingEditedIndex] = new List<StageElement>();

            StageElement newStageElement = new StageElement
            {
                contentObject = new AddressableContent<ElementContentData, ElementItemData>
                {
                    itemReference = elementsRetriever.GetItemReference(availableElements.IndexOf(elementItem)),
                    content = elementPreviewed,
                    item = elementItem
                },
                Position = new Vector3(stageElements.nextElementPositionX, 0, 0)
            };

            // In replace mode, slot 0 of the stage is overwritten and its old item and content
            // references are released straight away; otherwise the new element is appended.
            if (stageElements.shouldReplaceFirstElement && stageElements.elementsPerStage[stageBeingEditedIndex].Count > 0)
            {
                AddressableAssetsManager addressablesManager = AddressableAssetsManager.Instance;
                StageElement oldStageElement = elementsPerStage[stageBeingEditedIndex][0];

                addressablesManager.AddReferenceToRemove(oldStageElement.ItemReference);
                addressablesManager.AddReferenceToRemove(oldStageElement.ContentReference);
                addressablesManager.ReleaseRemovedAssets();

                elementsPerStage[stageBeingEditedIndex][0] = newStageElement;
            }
            else
            {
                elementsPerStage[stageBeingEditedIndex].Add(newStageElement);
            }

            // The new element's references are registered as active in both branches.
            AddressableAssetsManager.Instance.AddActiveReference(newStageElement.ItemReference);
            AddressableAssetsManager.Instance.AddActiveReference(newStageElement.ContentReference);

            // The output holds the same elementsPerStage array that was edited above, with the new
            // element recorded and replace mode cleared.
            StageElementsOutput = new StageElements
            {
                elementsPerStage = elementsPerStage,
                elementAddedThroughChanges = newStageElement,
                shouldReplaceFirstElement = false,
            };
            
            view.Finalize(ElementCatalogEndMessage.SelectedElement);
        }

        private void OnReturn()
        {
            // Returning hands back the input object untouched.
            StageElementsOutput = stageElements;

            view.Finalize(ElementCatalogEndMessage.Returned);
        }

        private void OpenNewItemUrl()
        {
            // Opens the fixed page through the platform's URL opener.
            urlOpener.OpenUrl(newItemUrl);
        }
    }
}
