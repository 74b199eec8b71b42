// Stand-in for UnityEngine.Handheld (Unity engine): the device's full-screen movie player is not rebuilt;
// PlayFullScreenMovie records what it was asked to play, and the player shows it over the screen.
namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public static class Handheld
    {
        /// <summary>The movie asked for since the player last showed one, with its background and controls.</summary>
        internal static string FullScreenMovie { get; set; }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            FullScreenMovie = $"{path} on #{ColorUtility.ToHtmlStringRGB(bgColor)}, {controlMode} controls";
            return true;
        }
    }
}
