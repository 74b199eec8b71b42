/*
 * Unity view for the element catalog. It builds an ElementCatalogPresenter with a content
 * retriever over the configured item list, then forwards menu selections, category changes and
 * button clicks to it as events. The presenter drives it back through LoadElements,
 * ChangeElementInPreview, PlayElementSound and SetSelectElementButtonInteractable. On finish, the
 * presenter's stage elements output is copied into the shared data only when one was produced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using PrivaNia.Audio;

namespace PrivaNia.Presentation
{
    public class ElementCatalogView : View<ElementCatalogPresenter, ElementCatalogScreen, ElementCatalogEndMessage>, IThrowErrorView
    {
        [Header("Element Catalog")]
        [SerializeField]
        private ItemSelectorMenu elementsMenu = default;
        [SerializeField]
        private CategoryButtonGroup elementCategoriesButtonsGroup = default;
        [SerializeField]
        private Image elementPreview = default;
        [SerializeField]
        private TMP_Text elementNameText = default;
        [SerializeField]
        private Button selectElementButton = default;
        [SerializeField]
        private Button randomElementButton = default;
        [SerializeField]
        private Button returnButton = default;
        [SerializeField]
        private Button newItemButton = default;


        [Header("Input & Output Data")]
        [SerializeField]
        private StoryEditionData storyEditionData = default;
        [SerializeField]
        private StageElementsData stageElementsData = default;

        [Header("Error Data")]
        [SerializeField]
        private ErrorData getElementsError = default;

        [Header("Lists")]
        [SerializeField]
        private ElementItemsDataList elementItemsList = default;


        public event Action<ElementCategory> OnElementCategoryChanged;
        public event Action<ElementItemData> OnElementSelectionChanged;
        public event Action<ElementItemData> OnElementSelectionConfirmed;
        public event Action OnRandomElementSelected;

        public event Action OnReturned;
        public event Action OnNewItemInfoSelected;

        public event Action<ErrorData, string[]> OnErrorThrown;



        /* ----- LIFETIME ------ */
        protected override void OnInitialize()
        {
            presenter = new ElementCatalogPresenter(
                this, 
                new ContentRetriever<ElementItemData, ElementContentData>(elementItemsList),
                storyEditionData.data,
                stageElementsData.data
            );
        }

        protected override void OnFinalize()
        {
            // A null output leaves the shared stage data as it was.
            if (presenter.StageElementsOutput != null)
            {
                stageElementsData.data = presenter.StageElementsOutput;
            }
        }

        protected override void OnStart()
        {
            // Each listener added here is removed in OnDestruction.
            selectElementButton.onClick.AddListener(OnConfirmElementSelection);
            randomElementButton.onClick.AddListener(OnSelectRandomElement);
            returnButton.onClick.AddListener(OnReturn);
            newItemButton.onClick.AddListener(OnSelectNewItemInfo);

            elementsMenu.OnSelectionChanged += OnSelectElement;
            elementCategoriesButtonsGroup.OnSelectionChanged += OnChangeElementCategory;
        }

        protected override void OnDestruction()
        {
            selectElementButton.onClick.RemoveListener(OnConfirmElementSelection);
            randomElementButton.onClick.RemoveListener(OnSelectRandomElement);
            returnButton.onClick.RemoveListener(OnReturn);
            newItemButton.onClick.RemoveListener(OnSelectNewItemInfo);

            elementsMenu.OnSelectionChanged -= OnSelectElement;
            elementCategoriesButtonsGroup.OnSelectionChanged -= OnChangeElementCategory;
        }



        /* ------ LISTENERS -------*/
        private void OnSelectElement(IMenuItemData itemData)
        {
            // The as cast yields null for any item that is not an ElementItemData.
            OnElementSelectionChanged?.Invoke(itemData as ElementItemData);            
        }

        private void OnSelectRandomElement()
        {
            OnRandomElementSelected?.Invoke();
        }

        private void OnConfirmElementSelection()
        {
            OnElementSelectionConfirmed?.Invoke(elementsMenu.CurrentSelection as ElementItemData);
        }

        private void OnChangeElementCategory(int typeIndex)
        {
            // The button index is used directly as the category value, so button order must match
            // the enum order. LoadElements applies the same mapping in reverse.
            OnElementCategoryChanged?.Invoke((ElementCategory)typeIndex);
        }
        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        private void OnSelectNewItemInfo()
        {
            OnNewItemInfoSelected?.Invoke();
        }



        /* ----- PROCESS VISUAL INFO ------ */
        public void LoadElements(List<ElementItemData> elementsData, ElementCategory elementCategory, int selectedIndex)
        {
            // The category buttons are set before the menu is filled with the items of that
            // category.
            elementCategoriesButtonsGroup.ChangeSelection((int)elementCategory, false);
            elementsMenu.LoadItems(elementsData, selectedIndex);
        }

        public void ChangeElementInPreview(string name, Sprite sprite, AudioClip sound)
        {
            elementPreview.sprite = sprite;
            elementNameText.text = name;

            PlayElementSound(sound);

            // The name is updated even without a sprite, but the preview image is hidden when the
            // sprite is null.
            elementPreview.gameObject.SetActive(sprite != null);
        }

        public void PlayElementSound(AudioClip sound)
        {
            // Unity's null check skips a missing or destroyed clip.
            if (sound)
            {
                AudioSourceSFX.Instance.PlaySFXInGame(sound);
            }
        }

        /// <summary>
        /// Called with no argument, it enables the button.
        /// </summary>
        public void SetSelectElementButtonInteractable(bool interactable = true)
        {
            selectElementButton.interactable = interactable;
        }

        /* --------- EVENTS AND METHODS FOR ERROR MANAGEMENT ---------- */
        public void ShowElementsError()
        {
            OnErrorThrown?.Invoke(getElementsError, null);
        }
    }
}
