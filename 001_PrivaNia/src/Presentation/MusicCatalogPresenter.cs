/*
 * Presenter for choosing one stage's music. It starts fetching the catalog items when it is built
 * and passes them to the view. It previews a selection by fetching that item's audio content on
 * demand and caching it by id. The select button is enabled only once the current item's content
 * is available. Confirming replaces the music of the stage being edited and updates the
 * addressable reference bookkeeping: old references are released and new ones registered. It then
 * publishes StagesMusicOutput and finalizes. Returning publishes the input object unchanged.
 * Disposing the presenter disposes the retriever.
 */
using System;
using System.Collections.Generic;

using PrivaNia.Common;

using Object = UnityEngine.Object;
using AudioClip = UnityEngine.AudioClip;

namespace PrivaNia.Presentation
{
    public class MusicCatalogPresenter : Presenter<MusicCatalogView>
    {
        /// <summary>
        /// Content fetched during previews, looked up by id with Find. It only grows while the
        /// presenter lives, and confirmation reads its content from here.
        /// </summary>
        private List<MusicContentData> musicContentRetrieved = new List<MusicContentData>();

        public StagesMusic StagesMusicOutput { get; private set; }

        private readonly ContentRetriever<MusicItemData, MusicContentData> musicRetriever;
        private readonly StoryEdition storyEdition;
        private readonly StagesMusic stagesMusic;

        /// <summary>
        /// Null until GetItems succeeds. Confirmation uses a selected item's index in this list as
        /// the retriever's item index.
        /// </summary>
        private List<MusicItemData> availableMusic;
        /// <summary>
        /// Id of the latest selection. Content that arrives late for an earlier selection is cached
        /// but neither played nor allowed to enable the select button.
        /// </summary>
        private int lastMusicChosenId;

        public MusicCatalogPresenter(MusicCatalogView view, ContentRetriever<MusicItemData, MusicContentData> musicRetriever, StoryEdition storyEdition, StagesMusic stagesMusic) : base(view)
        {
            this.musicRetriever = musicRetriever;
            this.storyEdition = storyEdition;
            this.stagesMusic = stagesMusic;

            GetAvailableMusic();
            SetInitialScreen();
        }

        protected override void OnDispose()
        {
            musicRetriever.Dispose();
        }

        protected override void AddViewListeners()
        {
            view.OnMusicSelectionChanged += OnChangeMusicSelection;
            view.OnConfirmMusicSelected  += OnConfirmMusicSelection;
            view.OnReturned              += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnMusicSelectionChanged -= OnChangeMusicSelection;
            view.OnConfirmMusicSelected  -= OnConfirmMusicSelection;
            view.OnReturned              -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(MusicCatalogScreen.MusicCatalog);
        }


        private void GetAvailableMusic()
        {
            // The select button stays disabled until a selected item's content is available.
            view.SetSelectMusicButtonInteractable(false);

            view.ShowLoading();
            musicRetriever.GetItems(musicItems =>
            {
                view.HideLoading();
                availableMusic = musicItems;
                view.LoadMusic(availableMusic);
            }, () => 
            {
                view.HideLoading();
                view.ShowMusicError();
            });
        }

        private void OnChangeMusicSelection(MusicItemData musicItem)
        {
            // Find returns null when this item's content has not been fetched yet, which triggers
            // the request below.
            MusicContentData retrievedMusicContent = musicContentRetrieved.Find(musicContent => musicContent.id == musicItem.id);

            bool contentRetrieved = retrievedMusicContent != null;
            lastMusicChosenId = musicItem.id;

            // Example: picking item 3 with nothing cached disables the button and requests its
            // content. If item 5 is picked before that reply, lastMusicChosenId becomes 5. Item
            // 3's content is then cached on arrival but not played, because 5 differs from 3.
            view.SetSelectMusicButtonInteractable(contentRetrieved);

            if (!contentRetrieved)
            {
                musicRetriever.GetContent(musicItem.contentReference, musicContent =>
                {
                    // Contains uses the content type's equality, so the same content arriving
                    // twice is stored once.
                    if (!musicContentRetrieved.Contains(musicContent))
                        musicContentRetrieved.Add(musicContent);

                    if (lastMusicChosenId == musicItem.id)
                    {
                        view.PlayMusic(musicContent.audioClip);
                        view.SetSelectMusicButtonInteractable(true);
                    }
                }, () =>
                {
                    // A failed content fetch only reports the error, and the select button remains
                    // disabled for this item.
                    view.ShowMusicError();
                });
            }
            else
            {
                view.PlayMusic(retrievedMusicContent.audioClip);
            }
        }

        private void OnConfirmMusicSelection(MusicItemData musicItem)
        {
            AddressableAssetsManager instanceAssetsManager = Singleton<AddressableAssetsManager>.Instance;
            StageMusic[] musicList = stagesMusic.musicPerStage;

            // The old item and content references of the edited stage are queued and released
            // before the new references are marked active.
            instanceAssetsManager.AddReferenceToRemove(musicList[storyEdition.stageBeingEditedIndex].ItemReference);
            instanceAssetsManager.AddReferenceToRemove(musicList[storyEdition.stageBeingEditedIndex].ContentReference);
            instanceAssetsManager.ReleaseRemovedAssets();

            // The item reference comes from the selected item's position in availableMusic. The
            // content comes from the cache filled during preview.
            AddressableContent<MusicContentData, MusicItemData> music = new AddressableContent<MusicContentData, MusicItemData>()
            {
                itemReference = musicRetriever.GetItemReference(availableMusic.IndexOf(musicItem)),
                content = musicContentRetrieved.Find(musicContent => musicContent.id == musicItem.id),
                item = musicItem
            };

            // musicList is the same array as stagesMusic.musicPerStage, so this assignment also
            // changes the input object. The output below wraps that same array.
            musicList[storyEdition.stageBeingEditedIndex] = new StageMusic()
            {
                contentObject = music,
            };

            instanceAssetsManager.AddActiveReference(music.ItemReference);
            instanceAssetsManager.AddActiveReference(music.ContentReference);

            StagesMusicOutput = new StagesMusic()
            {
                musicPerStage = musicList,
            };

            view.Finalize(MusicCatalogEndMessage.SelectedMusic);
        }

        private void OnReturn()
        {
            // On return the input object is published as it was received.
            StagesMusicOutput = stagesMusic;
            view.Finalize(MusicCatalogEndMessage.Returned);
        }
    }
}
