/*
 * Downloads an image from a URL and hands it back as a centered Sprite through a callback. A
 * static class cannot run coroutines, so on first use it creates a persistent GameObject carrying
 * the nested ImageDownloader component. It also counts open requests, and when the count drops
 * back to zero the object is destroyed, to be recreated on the next call.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public static class ImageDownloadUtility
{
    private static ImageDownloader activeDownloader;
    private static int activeRequests;

    public static void GetSprite(string url, Action<Sprite> callback)
    {
        // Unity's overloaded bool check also treats a destroyed downloader as missing.
        if (!activeDownloader)
        {
            activeDownloader =
                new GameObject("Image Downloader", typeof(ImageDownloader))
                    .GetComponent<ImageDownloader>();
            GameObject.DontDestroyOnLoad(activeDownloader.gameObject);
        }

        activeRequests++;
        activeDownloader.DownloadSprite(url, (sprite) =>
        {
            // Two overlapping requests raise the count to 2; it then drops to 1 and to 0, and only
            // the last completion destroys the host.
            activeRequests--;
            if (activeRequests == 0)
            {
                GameObject.Destroy(activeDownloader.gameObject);
                activeDownloader = null;
            }
            callback?.Invoke(sprite);
        });
    }

    private class ImageDownloader : MonoBehaviour
    {
        private System.Collections.IEnumerator DownloadingSprite(string url, Action<Sprite> callback)
        {
            Sprite sprite = null;
            
            using UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(url);

            yield return webRequest.SendWebRequest();
        
            // On a network or HTTP error the callback still runs, with a null sprite.
            if (!webRequest.isNetworkError && !webRequest.isHttpError)
            {
                Texture2D texture = ((DownloadHandlerTexture) webRequest.downloadHandler).texture;
                var rect = new Rect(0f, 0f, texture.width, texture.height);
                var pivot = new Vector2(0.5f, 0.5f);
                sprite = Sprite.Create(texture, rect, pivot);
            }
        
            callback?.Invoke(sprite);
        }

        public void DownloadSprite(string url, Action<Sprite> callback)
        {
            StartCoroutine(DownloadingSprite(url, callback));
        }
    }
}
