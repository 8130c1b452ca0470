// Stand-in for Unity's Mesh, MeshFilter, MeshRenderer, Material and Shader: the geometry and the
// material are kept as plain data, and nothing is drawn.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;

        /// <summary>Creates the mesh on first use, as Unity does.</summary>
        public Mesh mesh => _mesh ?? (_mesh = new Mesh());
    }

    public sealed class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { }

        public Texture mainTexture { get; set; }
    }
}
