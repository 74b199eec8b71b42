using UnityEngine;

namespace PrivaNia.Tests
{
    /// <summary>
    /// Opens a saved file with the platform's default application.
    /// </summary>
    public static class AndroidContentOpenerWrapper
    {
        public static void OpenContent(string path)
        {
            Application.OpenURL(path);
        }
    }
}
