// Stand-in for UnityEngine.Networking.DownloadHandler, DownloadHandlerBuffer, DownloadHandlerTexture and
// UnityWebRequestTexture (Unity engine): the received bytes, as text, or decoded into a Texture2D.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        private byte[] received;

        public byte[] data => received;
        public string text => received == null ? null : Encoding.UTF8.GetString(received);

        internal virtual void Receive(byte[] bytes)
        {
            received = bytes;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D decoded;

        /// <summary>The received image decoded (PNG or JPG), or null when it could not be.</summary>
        public Texture2D texture
        {
            get
            {
                if (decoded == null && data != null)
                {
                    var candidate = new Texture2D(2, 2);
                    if (candidate.LoadImage(data)) decoded = candidate;
                }
                return decoded;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture());
    }
}
