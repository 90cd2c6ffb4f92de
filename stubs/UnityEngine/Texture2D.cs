// Stand-in for the engine's UnityEngine.Texture2D: an image. Only its size is read from a file
// (PNG or JPEG headers), so a loaded image is blank, as is a missing or unreadable one; pixels set
// in code are kept.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        private Color[] pixels;

        /// <summary>
        /// Pixels count from the bottom left; all start transparent.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
                return;
            if (pixels == null)
                pixels = new Color[width * height];
            pixels[y * width + x] = color;
        }

        /// <summary>
        /// Would upload the pixels to the graphics card; there is none.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Takes the size from PNG or JPEG bytes; returns false (and keeps a blank texture) otherwise.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadImageSize(data, out w, out h))
                return false;
            width = w;
            height = h;
            pixels = null;
            return true;
        }

        internal static bool ReadImageSize(byte[] data, out int w, out int h)
        {
            w = 0;
            h = 0;
            if (data == null)
                return false;
            // PNG: signature, then the IHDR chunk with big-endian width and height at 16 and 20.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            // JPEG: walk the segments to a start-of-frame marker, which holds height then width.
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF)
                        return false;
                    int marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }
}
