/*
 * A slot for a story change that is shown in one of two states. The empty state offers an add
 * button. The filled state shows a preview sprite and text with edit and remove buttons. Button
 * clicks are forwarded as argument-less events, wired in Start and unwired in OnDestroy, so
 * listeners must already know which node they are subscribed to. SetNodeData and SetAsEmpty switch
 * between the states, each leaving exactly one of the two panels active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace PrivaNia.UI
{
    public class StoryChangesNode : MonoBehaviour
    {
        [Header("Panels")]
        [SerializeField] private GameObject emptyPanel;
        [SerializeField] private GameObject filledPanel;

        [Header("Empty Panel")]
        [SerializeField] private Button addButton;

        [Header("Filled Panel")]
        [SerializeField] private Button editButton;
        [SerializeField] private Button removeButton;
        [SerializeField] private Image nodePreview;
        [SerializeField] private TMP_Text nodeText;

        public event Action OnAddSelected;
        public event Action OnEditSelected;
        public event Action OnRemoveSelected;

        private void Start()
        {
            addButton.onClick.AddListener(OnSelectAdd);
            editButton.onClick.AddListener(OnSelectEdit);
            removeButton.onClick.AddListener(OnSelectRemove);
        }

        private void OnDestroy()
        {
            addButton.onClick.RemoveListener(OnSelectAdd);
            editButton.onClick.RemoveListener(OnSelectEdit);
            removeButton.onClick.RemoveListener(OnSelectRemove);
        }

        private void OnSelectAdd() => OnAddSelected?.Invoke();
        private void OnSelectEdit() => OnEditSelected?.Invoke();
        private void OnSelectRemove() => OnRemoveSelected?.Invoke();

        public void SetNodeData(Sprite previewSprite, string text)
        {
            nodePreview.sprite = previewSprite;
            nodeText.text = text;
            emptyPanel.SetActive(false);
            filledPanel.SetActive(true);
        }

        public void SetAsEmpty()
        {
            // Clearing the sprite and text means a later switch to the filled panel shows nothing
            // stale unless SetNodeData supplies new data.
            nodePreview.sprite = null;
            nodeText.text = null;
            emptyPanel.SetActive(true);
            filledPanel.SetActive(false);
        }
    }
}
