/*
 * Loads an ElementContentData asset through an Addressables AssetReference, shows its sprite and
 * name, and plays its sound when a button is pressed. The load starts in Start and finishes in a
 * Completed callback. Until it succeeds, contentData stays null and the play button does nothing.
 * OnDestroy undoes Start by removing the listener and releasing the asset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    [RequireComponent(typeof(AudioSource))]
    public class AddressablesTest : MonoBehaviour
    {
        [SerializeField]
        private AssetReference assetReference;

        [SerializeField]
        private Image preview;
        [SerializeField]
        private TMP_Text text;
        [SerializeField]
        private Button playSoundButton;

        private AudioSource audioSource;
        private ElementContentData contentData;

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        // Start is called before the first frame update
        private void Start()
        {
            playSoundButton.onClick.AddListener(PlayAssetSound);
            LoadAsset();
        }

        private void OnDestroy()
        {
            playSoundButton.onClick.RemoveListener(PlayAssetSound);
            UnloadAsset();
        }

        private void LoadAsset()
        {
            // On failure only an error is logged, and the preview stays as it was.
            assetReference.LoadAssetAsync<ElementContentData>().Completed +=
                (handle) =>
                {
                    if (handle.Status == AsyncOperationStatus.Succeeded)
                    {
                        LoadPreview(handle.Result);
                    }
                    else
                    {
                        Debug.LogError("The asset failed to load.", gameObject);
                    }
                };
        }
        private void UnloadAsset()
        {
            // Released only when a load was started and has finished; if the object is destroyed
            // while a load is pending, the release is skipped.
            if (assetReference.OperationHandle.IsValid())
            {
                if (assetReference.OperationHandle.IsDone)
                {
                    assetReference.ReleaseAsset();
                }
            }
        }
        private void LoadPreview(ElementContentData contentData)
        {
            this.contentData = contentData;

            if (contentData != null)
            {
                preview.sprite = contentData.fullSprite;
                text.text = contentData.name;
            }
        }
        private void PlayAssetSound()
        {
            // Uses Unity's object truth test, which is false for a null or destroyed asset.
            if(contentData)
            {
                audioSource.PlayOneShot(contentData.sound);
            }
        }
    }
}
