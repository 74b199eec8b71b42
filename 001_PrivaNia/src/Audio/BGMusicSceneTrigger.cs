using UnityEngine;

namespace PrivaNia.Audio
{
    /// <summary>
    /// MonoBehaviour that holds neceassary information to
    /// request to play music.
    /// </summary>
    public class BGMusicSceneTrigger : MonoBehaviour
    {
        [SerializeField] private string musicName = "";
        [SerializeField] private bool syncMusicTime = false;
        
        /// <summary>
        /// Hook for UI events or animation events. It needs a BGMusicSceneManager to have run Awake
        /// in the loaded scenes.
        /// </summary>
        public void PlayMusicRequest()
        {
            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, syncMusicTime);
        }
    }
}
