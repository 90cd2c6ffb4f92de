// Stand-in for the engine's UnityEngine.WWW: a download. file:// addresses and plain paths read the
// file (at once, so it is done when made); any other address fails with error set, since there is
// no network here.
using System.IO;

namespace UnityEngine
{
    public class WWW : System.IDisposable
    {
        private readonly string url;
        public readonly byte[] bytes;
        public readonly string error;

        public WWW(string url)
        {
            this.url = url;
            string path = null;
            if (url.StartsWith("file://"))
                path = System.Uri.UnescapeDataString(url.Substring("file://".Length));
            else if (!url.Contains("://"))
                path = url;
            if (path == null)
                error = "Cannot connect to destination host";
            else if (!File.Exists(path))
                error = "Couldn't open file " + path;
            else
            {
                try
                {
                    bytes = File.ReadAllBytes(path);
                }
                catch (System.Exception e)
                {
                    error = e.Message;
                }
            }
            if (bytes == null)
                bytes = new byte[0];
        }

        public bool isDone { get { return true; } }

        public float progress { get { return 1f; } }

        /// <summary>
        /// The downloaded image; blank when the bytes are not an image.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return MakeAudioClip(bytes, url);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// A clip whose length comes from a WAV header; other sound files count as one second long.
        /// </summary>
        internal static AudioClip MakeAudioClip(byte[] data, string name)
        {
            AudioClip clip = new AudioClip();
            clip.name = Path.GetFileNameWithoutExtension(name);
            clip.length = 1f;
            if (data.Length > 44 && data[0] == 'R' && data[1] == 'I' && data[2] == 'F' && data[3] == 'F')
            {
                int byteRate = data[28] | (data[29] << 8) | (data[30] << 16) | (data[31] << 24);
                if (byteRate > 0)
                    clip.length = (data.Length - 44) / (float)byteRate;
            }
            return clip;
        }
    }
}
