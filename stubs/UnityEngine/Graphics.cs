// Stand-in for the engine's UnityEngine.Graphics: DrawMesh and DrawMeshNow draw nothing. When the
// mesh carries text (the bitmap-text stand-in puts it there), the lines are recorded with their
// screen position from the top left, for the `screen` view of EngineLoop.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation)
        {
            EngineLoop.RecordText(mesh, position.x, position.y);
        }

        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
            EngineLoop.RecordText(mesh, matrix.m03, matrix.m13);
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties)
        {
            EngineLoop.RecordText(mesh, matrix.m03, matrix.m13);
        }
    }
}
