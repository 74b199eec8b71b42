/*
 * Unity view for the export tool: it creates its presenter on initialize, then on start wires the
 * return button to the OnReturned event the presenter listens to and initializes the character
 * loader.
 */
using System;
using PrivaNia.CharacterExportTool;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{

    public class ExportToolView : View<ExportToolPresenter, ExportToolScreen, ExportToolEndMessage>
    {

        [Header("Parts")]
        [SerializeField] private Button returnButton;
        [SerializeField] private ExportToolCharacterLoader characterLoader;

        public event Action OnReturned;

        protected override void OnInitialize()
        {
            presenter = new ExportToolPresenter(this);
        }

        protected override void OnStart()
        {
            returnButton.onClick.AddListener(OnReturn);
            characterLoader.Init();
        }

        protected override void OnDestruction()
        {
            returnButton.onClick.RemoveListener(OnReturn);
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }
    }

}
