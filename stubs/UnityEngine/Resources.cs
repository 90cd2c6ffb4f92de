// Stand-in for the engine's UnityEngine.Resources: loads assets from data/Resources/ (the Resources
// folder in Application.dataPath) by path without extension; null when nothing is there. Images
// (.png, .jpg) become Texture2D and sounds (.wav, .ogg, .mp3) AudioClip; other files are skipped.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Reads asset files from disk under Application.dataPath/Resources at call time, unlike Unity,
    /// which loads assets packed into the build; only image and sound files load, other files give
    /// null.
    /// </summary>
    public static class Resources
    {
        private static string Folder
        {
            get { return Path.Combine(Application.dataPath, "Resources"); }
        }

        public static Object Load(string path)
        {
            string full = Path.Combine(Folder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
                return null;
            string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            System.Array.Sort(files, System.StringComparer.Ordinal);
            foreach (string file in files)
            {
                Object asset = LoadFile(file, typeof(Object));
                if (asset != null)
                    return asset;
            }
            return null;
        }

        public static Object[] LoadAll(string path, System.Type systemTypeInstance)
        {
            List<Object> result = new List<Object>();
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(System.StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Object asset = LoadFile(file, systemTypeInstance);
                    if (asset != null)
                        result.Add(asset);
                }
            }
            return result.ToArray();
        }

        private static Object LoadFile(string file, System.Type type)
        {
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(file));
                    asset = texture;
                    break;
                case ".wav":
                case ".ogg":
                case ".mp3":
                    asset = WWW.MakeAudioClip(File.ReadAllBytes(file), file);
                    break;
                default:
                    return null;
            }
            if (!type.IsInstanceOfType(asset))
                return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }
}
