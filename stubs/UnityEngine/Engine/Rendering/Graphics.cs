// Stand-in for Unity's Graphics: there is no GPU here, so draw and copy calls do nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera)
        {
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices)
        {
        }

        public static void Blit(Texture source, RenderTexture dest)
        {
        }
    }
}
