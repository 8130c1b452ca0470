namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// Matrix helpers between the native SDK's sixteen floats and Unity's Matrix4x4.
    /// </summary>
    internal static class Math
    {
        /// <summary>
        /// Rotation about z, then x, then y, by the given angles in degrees.
        /// </summary>
        internal static Matrix4x4 MakeRotation( float x, float y, float z )
        {
            return MakeRotation( Quaternion.Euler( x, y, z ) );
        }

        internal static Matrix4x4 MakeRotation( Quaternion rotation )
        {
            return Matrix4x4.Rotate( rotation );
        }

        /// <summary>
        /// Reads the sixteen floats column by column, so element 12, 13 and 14 become the translation.
        /// </summary>
        internal static Matrix4x4 CreateTransposeMatrix( float[] matrix )
        {
            Matrix4x4 result = new Matrix4x4();
            for ( int i = 0; i < 16; i++ )
            {
                result[i] = matrix[i];
            }
            return result;
        }

        internal static void DecomposeMatrix( ref Matrix4x4 matrix, out Vector3 position, out Quaternion rotation )
        {
            position = matrix.GetPosition();
            rotation = matrix.rotation;
        }
    }
}
