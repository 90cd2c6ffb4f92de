// Stand-in for the engine's UnityEngine.Material: a shader with its texture and colour.
namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Shader shader;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// Readies a pass for Graphics.DrawMeshNow; nothing is drawn, so it always succeeds.
        /// </summary>
        public bool SetPass(int pass)
        {
            return true;
        }
    }
}
