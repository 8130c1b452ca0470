namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// Editor preview of a flat image target: the target image on a quad of the target's height,
    /// its width by the image's aspect, at the trackable. The quad is the mesh of the object's
    /// MeshFilter, and its MeshRenderer's material shows the image.
    /// </summary>
    public class TargetPreviewRenderer : MonoBehaviour
    {
        private Texture2D _preview;
        private int _imageTargetHeight;

        internal Texture2D Preview
        {
            get { return _preview; }
            set
            {
                _preview = value;
                GetComponent<MeshRenderer>().material.mainTexture = value;
                UpdateMesh();
            }
        }

        internal int ImageTargetHeight
        {
            get { return _imageTargetHeight; }
            set
            {
                _imageTargetHeight = value;
                UpdateMesh();
            }
        }

        protected Mesh Mesh { get; private set; }

        /// <summary>
        /// Writes the quad in the trackable's x-y plane, centred on it, into the mesh: corners bottom
        /// left, bottom right, top left, top right, with the image's texture coordinates.
        /// </summary>
        protected virtual void UpdateMesh()
        {
            float height = ImageTargetHeight;
            float width = Preview != null ? height * Preview.width / Preview.height : height;
            Mesh.vertices = new[]
            {
                new Vector3( -width / 2, -height / 2, 0 ), new Vector3( width / 2, -height / 2, 0 ),
                new Vector3( -width / 2, height / 2, 0 ), new Vector3( width / 2, height / 2, 0 )
            };
            Mesh.uv = new[] { new Vector2( 0, 0 ), new Vector2( 1, 0 ), new Vector2( 0, 1 ), new Vector2( 1, 1 ) };
            Mesh.triangles = new[] { 0, 2, 1, 1, 2, 3 };
        }

        /// <summary>
        /// Places the preview at the trackable, as its child, with a mesh and an unlit textured
        /// material to show it.
        /// </summary>
        internal void Initialize( ImageTrackable trackable )
        {
            transform.SetParent( trackable.transform );
            transform.position = trackable.transform.position;
            transform.rotation = trackable.transform.rotation;
            Mesh = gameObject.AddComponent<MeshFilter>().mesh;
            gameObject.AddComponent<MeshRenderer>().material = new Material( Shader.Find( "Unlit/Texture" ) );
        }
    }
}
