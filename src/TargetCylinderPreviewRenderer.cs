namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// Editor preview of a cylinder target: the target image around the side of a cylinder, or of a
    /// cone frustum when the circumferences of base and top differ.
    /// </summary>
    public class TargetCylinderPreviewRenderer : TargetPreviewRenderer
    {
        private const int Segments = 32;

        internal float CircumferenceBase { get; set; }

        internal float CircumferenceTop { get; set; }

        /// <summary>
        /// The side is written by UpdateCylinderMesh, once the circumferences are set as well.
        /// </summary>
        protected override void UpdateMesh()
        {
        }

        /// <summary>
        /// Writes the side from the current height and circumferences into the mesh: a ring of
        /// vertices at the base and one at the top, centred on the trackable, with the image wrapped
        /// once around.
        /// </summary>
        internal void UpdateCylinderMesh()
        {
            float halfHeight = ImageTargetHeight / 2.0f;
            float radiusBase = CircumferenceBase / ( 2 * Mathf.PI );
            float radiusTop = CircumferenceTop / ( 2 * Mathf.PI );

            Vector3[] vertices = new Vector3[ ( Segments + 1 ) * 2 ];
            Vector2[] textureCoordinates = new Vector2[ vertices.Length ];
            int[] triangles = new int[ Segments * 6 ];

            for ( int i = 0; i <= Segments; i++ )
            {
                float u = (float)i / Segments;
                float angle = u * 2 * Mathf.PI;
                vertices[2 * i] = new Vector3( radiusBase * Mathf.Sin( angle ), -halfHeight, radiusBase * Mathf.Cos( angle ) );
                vertices[2 * i + 1] = new Vector3( radiusTop * Mathf.Sin( angle ), halfHeight, radiusTop * Mathf.Cos( angle ) );
                textureCoordinates[2 * i] = new Vector2( u, 0 );
                textureCoordinates[2 * i + 1] = new Vector2( u, 1 );

                if ( i < Segments )
                {
                    int[] quad = { 2 * i, 2 * i + 1, 2 * i + 2, 2 * i + 2, 2 * i + 1, 2 * i + 3 };
                    quad.CopyTo( triangles, i * 6 );
                }
            }

            Mesh.vertices = vertices;
            Mesh.uv = textureCoordinates;
            Mesh.triangles = triangles;
        }
    }
}
