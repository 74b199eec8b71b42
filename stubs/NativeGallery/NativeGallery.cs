// Stand-in for NativeGallery (the Native Gallery plug-in): no device gallery here; the image is saved
// under the album's folder in the exports folder (StandaloneFileBrowser.ExportsFolder).
using System;
using System.IO;
using SFB;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaSaveCallback(bool success, string path);

    public static void SaveImageToGallery(byte[] mediaBytes, string album, string filename, MediaSaveCallback callback)
    {
        string path = Path.Combine(StandaloneFileBrowser.ExportsFolder, album, filename);
        bool success;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, mediaBytes);
            success = true;
        }
        catch (Exception e)
        {
            Debug.LogError("NativeGallery: " + e.Message);
            success = false;
        }
        callback?.Invoke(success, success ? path : null);
    }
}
