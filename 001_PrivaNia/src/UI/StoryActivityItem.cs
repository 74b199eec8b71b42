/*
 * Menu entry that either previews an existing story or offers to create a new one. SetMenuItemData
 * decides which view to show. A StoryData argument shows the preview and the title, plus an
 * incomplete tag for stories not yet completed. Anything else, null included, shows the create-new
 * panel. The edit and create-new buttons each raise their event only in the matching state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class StoryActivityItem : MenuItem
    {
        [Header("Main Panels")]
        [SerializeField] private GameObject createNewStoryPanel;
        [SerializeField] private GameObject storyPreviewPanel;
        
        [Header("Other Panels")]
        [SerializeField] private GameObject storyTitlePanel;
        [SerializeField] private GameObject incompleteTagPanel;
        
        [Header("Buttons")]
        [SerializeField] private Button editButton;
        [SerializeField] private Button createNewButton;
        
        private StoryData storyData;

        public event Action<StoryData> OnEditSelected;
        public event Action OnCreateNewSelected;
        
        private void Start()
        {
            editButton.onClick.AddListener(OnSelectEdit);
            createNewButton.onClick.AddListener(OnSelectCreateNew);
        }

        private void OnDestroy()
        {
            editButton.onClick.RemoveListener(OnSelectEdit);
            createNewButton.onClick.RemoveListener(OnSelectCreateNew);
        }

        /// <summary>
        /// Ignored while the entry is in its create-new state, so a click cannot pass null on.
        /// </summary>
        private void OnSelectEdit()
        {
            if (storyData != null)
            {
                OnEditSelected?.Invoke(storyData);
            }
        }
        
        /// <summary>
        /// Ignored while a story is shown, so creating a new story is offered only from an empty
        /// entry.
        /// </summary>
        private void OnSelectCreateNew()
        {
            if (storyData == null)
            {
                OnCreateNewSelected?.Invoke();
            }
        }
        
        public override void SetMenuItemData(IMenuItemData menuItemData)
        {
            // An item that is not StoryData becomes null here and is treated like an empty entry.
            storyData = menuItemData as StoryData;
            
            if (storyData != null)
            {
                // The base class receives only real story data.
                base.SetMenuItemData(menuItemData);
            }
            
            createNewStoryPanel.SetActive(storyData == null);
            storyPreviewPanel.SetActive(storyData != null);
            storyTitlePanel.SetActive(storyData != null);
            incompleteTagPanel.SetActive(storyData != null && !storyData.completed);
        }
    }
}
