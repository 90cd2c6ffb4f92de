// Stand-in for the engine's UnityEngine.MaterialPropertyBlock: per-draw material values for
// Graphics.DrawMesh.
namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        /// <summary>
        /// Nothing is set on a block here, so there is nothing to clear.
        /// </summary>
        public void Clear()
        {
        }
    }
}
