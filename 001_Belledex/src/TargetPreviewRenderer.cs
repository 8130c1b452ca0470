namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// Editor preview of a flat image target: the target image on a quad of the target's height,
    /// its width by the image's aspect, at the trackable.
    /// </summary>
    public class TargetPreviewRenderer : MonoBehaviour
    {
        internal Texture2D Preview { get; set; }

        internal int ImageTargetHeight { get; set; }

        /// <summary>
        /// Corners of the quad in the trackable's x-y plane, centred on it: bottom left, bottom
        /// right, top left, top right.
        /// </summary>
        internal virtual Vector3[] Vertices
        {
            get
            {
                float height = ImageTargetHeight;
                float width = Preview != null ? height * Preview.width / Preview.height : height;
                return new[]
                {
                    new Vector3( -width / 2, -height / 2, 0 ), new Vector3( width / 2, -height / 2, 0 ),
                    new Vector3( -width / 2, height / 2, 0 ), new Vector3( width / 2, height / 2, 0 )
                };
            }
        }

        /// <summary>
        /// Texture coordinates of the vertices, u and v in x and y.
        /// </summary>
        internal virtual Vector3[] TextureCoordinates
        {
            get { return new[] { new Vector3( 0, 0, 0 ), new Vector3( 1, 0, 0 ), new Vector3( 0, 1, 0 ), new Vector3( 1, 1, 0 ) }; }
        }

        /// <summary>
        /// Vertex indices, three a triangle.
        /// </summary>
        internal virtual int[] Triangles
        {
            get { return new[] { 0, 2, 1, 1, 2, 3 }; }
        }

        /// <summary>
        /// Places the preview at the trackable, as its child.
        /// </summary>
        internal void Initialize( ImageTrackable trackable )
        {
            transform.SetParent( trackable.transform );
            transform.position = trackable.transform.position;
            transform.rotation = trackable.transform.rotation;
        }
    }
}
