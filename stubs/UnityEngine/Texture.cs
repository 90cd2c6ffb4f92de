// Stand-in for the engine's UnityEngine.Texture: the base of textures.
namespace UnityEngine
{
    public class Texture : Object
    {
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
}
