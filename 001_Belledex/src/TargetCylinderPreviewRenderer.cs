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

        private Vector3[] _vertices = new Vector3[ 0 ];
        private Vector3[] _textureCoordinates = new Vector3[ 0 ];
        private int[] _triangles = new int[ 0 ];

        internal float CircumferenceBase { get; set; }

        internal float CircumferenceTop { get; set; }

        internal override Vector3[] Vertices { get { return _vertices; } }

        internal override Vector3[] TextureCoordinates { get { return _textureCoordinates; } }

        internal override int[] Triangles { get { return _triangles; } }

        /// <summary>
        /// Builds the side from the current height and circumferences: a ring of vertices at the
        /// base and one at the top, centred on the trackable, with the image wrapped once around.
        /// </summary>
        internal void UpdateCylinderMesh()
        {
            float halfHeight = ImageTargetHeight / 2.0f;
            float radiusBase = CircumferenceBase / ( 2 * Mathf.PI );
            float radiusTop = CircumferenceTop / ( 2 * Mathf.PI );

            _vertices = new Vector3[ ( Segments + 1 ) * 2 ];
            _textureCoordinates = new Vector3[ _vertices.Length ];
            _triangles = new int[ Segments * 6 ];

            for ( int i = 0; i <= Segments; i++ )
            {
                float u = (float)i / Segments;
                float angle = u * 2 * Mathf.PI;
                _vertices[2 * i] = new Vector3( radiusBase * Mathf.Sin( angle ), -halfHeight, radiusBase * Mathf.Cos( angle ) );
                _vertices[2 * i + 1] = new Vector3( radiusTop * Mathf.Sin( angle ), halfHeight, radiusTop * Mathf.Cos( angle ) );
                _textureCoordinates[2 * i] = new Vector3( u, 0, 0 );
                _textureCoordinates[2 * i + 1] = new Vector3( u, 1, 0 );

                if ( i < Segments )
                {
                    int[] quad = { 2 * i, 2 * i + 1, 2 * i + 2, 2 * i + 2, 2 * i + 1, 2 * i + 3 };
                    quad.CopyTo( _triangles, i * 6 );
                }
            }
        }
    }
}
