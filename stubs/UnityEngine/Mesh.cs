// Stand-in for the engine's UnityEngine.Mesh: vertex data handed to Graphics.DrawMesh*. It keeps the
// arrays it is given; the bitmap-text stand-in also puts the laid-out text lines on its mesh, so
// the renderer stand-in can list the texts a frame draws.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];

        /// <summary>
        /// Text lines shown by this mesh (none for image meshes), each with its offset from the draw
        /// position in screen pixels (x right, y down).
        /// </summary>
        internal string[] textLines;
        internal float[] textLineX;
        internal float[] textLineY;

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
            colors = new Color[0];
            triangles = new int[0];
        }

        public void RecalculateBounds()
        {
        }

        public void Optimize()
        {
        }
    }
}
