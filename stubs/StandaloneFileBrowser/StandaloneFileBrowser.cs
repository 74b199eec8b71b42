// Stand-in for SFB.StandaloneFileBrowser (the StandaloneFileBrowser plug-in): no dialog here; the save
// panel answers with the default name in the exports folder that the player is given.
using System;
using System.IO;
using UnityEngine;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>Set by the player: the folder where saved files go (created when needed).</summary>
        public static string ExportsFolder { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Exports");

        /// <summary>The default name, with the extension added unless it already ends with it, in ExportsFolder.</summary>
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            Directory.CreateDirectory(ExportsFolder);
            string fileName = defaultName;
            if (!string.IsNullOrEmpty(extension) && !fileName.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase))
            {
                fileName += "." + extension;
            }
            string path = Path.Combine(ExportsFolder, fileName);
            Debug.Log("SaveFilePanel: " + title + " -> " + path);
            return path;
        }
    }
}
