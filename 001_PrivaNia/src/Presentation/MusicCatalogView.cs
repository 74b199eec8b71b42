/*
 * Unity view for picking a stage's music from a menu. On initialization it records the scene's
 * ambient sound, then builds its presenter with a retriever over the items list and the story
 * edition and stage music input data. Menu selection changes, confirm, random pick and return are
 * relayed to the presenter as events. The presenter calls back to load the list, play previews,
 * toggle the select button and report errors. Previews play through the scene's ambient sound
 * manager. Returning cross-fades back to the recorded ambient sound. On finalize the presenter's
 * StagesMusicOutput is written into the stage music data asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AudioClip = UnityEngine.AudioClip;

using Random = UnityEngine.Random;
using PrivaNia.Audio;
using PrivaNia.UI;

namespace PrivaNia.Presentation
{
    public class MusicCatalogView : View<MusicCatalogPresenter,MusicCatalogScreen,MusicCatalogEndMessage>, IThrowErrorView
    {
        [Header("Music Catalog")]
        [SerializeField] private ItemSelectorMenu musicMenu;
        [SerializeField] private Button           selectMusicButton;
        [SerializeField] private Button           randomMusicButton;
        [SerializeField] private Button           returnButton;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData;
        [SerializeField] private StagesMusicData  stagesMusicData;

        [Header("Error Data")]
        [SerializeField] private ErrorData        getMusicError;

        [Header("Lists")]
        [SerializeField] private MusicItemsDataList musicItemsList;

        /// <summary>
        /// Restored only by OnReturn. Confirming a selection leaves the last preview playing.
        /// </summary>
        private AudioClip                               previousAmbient;

        public event Action<MusicItemData>              OnMusicSelectionChanged;
        public event Action<MusicItemData>              OnConfirmMusicSelected;
        public event Action                             OnReturned;
        public event Action<ErrorData,string[]>         OnErrorThrown;

        protected override void OnInitialize()
        {
            // Recorded before the presenter starts any preview, so it is the scene's own ambient
            // sound.
            previousAmbient = AmbientSoundSceneManager.sceneInstance.GetCurrentAmbient();
            // The retriever is created here over the items list and handed to the presenter, which
            // disposes it.
            presenter = new MusicCatalogPresenter(this, new ContentRetriever<MusicItemData, MusicContentData>(musicItemsList), storyEditionData.data, stagesMusicData.data);
        }

        protected override void OnFinalize()
        {
            // A null output leaves the stored stage music as it was.
            if (presenter.StagesMusicOutput != null)
                stagesMusicData.data = presenter.StagesMusicOutput;
        }

        protected override void OnStart()
        {
            selectMusicButton.onClick.AddListener(OnConfirmMusicSelection);
            randomMusicButton.onClick.AddListener(OnChooseRandomMusic);
            returnButton.onClick.AddListener(OnReturn);
            musicMenu.OnSelectionChanged += OnChangeMusicSelection;
        }

        protected override void OnDestruction()
        {
            selectMusicButton.onClick.RemoveListener(OnConfirmMusicSelection);
            randomMusicButton.onClick.RemoveListener(OnChooseRandomMusic);
            returnButton.onClick.RemoveListener(OnReturn);
            musicMenu.OnSelectionChanged -= OnChangeMusicSelection;
        }

        private void OnChooseRandomMusic()
        {
            // The integer Random.Range excludes the maximum. For example, five items give an index
            // from 0 to 4.
            int indexRandom = Random.Range(0, musicMenu.ItemsDataCount);

            musicMenu.SetCurrentlySelected(indexRandom);
        }

        private void OnChangeMusicSelection(IMenuItemData menuItemData)
        {
            // The as cast yields null for any menu item that is not a MusicItemData.
            OnMusicSelectionChanged?.Invoke(menuItemData as MusicItemData);
        }

        private void OnConfirmMusicSelection()
        {
            OnConfirmMusicSelected?.Invoke(musicMenu.CurrentSelection as MusicItemData);
        }

        private void OnReturn()
        {
            // Cross-fades back to the recorded ambient sound before the presenter finalizes.
            AmbientSoundSceneManager.sceneInstance.PlayAmbientSoundWithCrossFade(previousAmbient);
            OnReturned?.Invoke();
        }

        public void LoadMusic(List<MusicItemData> musicData)
        {
            musicMenu.LoadItems<MusicItemData>(musicData, 0);
        }

        public void PlayMusic(AudioClip audioClip)
        {
            // Previews switch the ambient sound directly, without the cross-fade used on return.
            AmbientSoundSceneManager.sceneInstance.PlayAmbientSound(audioClip);
        }

        public void SetSelectMusicButtonInteractable(bool interactable = true)
        {
            selectMusicButton.interactable = interactable;
        }

        public void ShowMusicError()
        {
            OnErrorThrown?.Invoke(getMusicError, null);
        }
    }
}
