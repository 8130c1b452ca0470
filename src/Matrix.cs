/*
 * Holds a 4x4 float matrix as sixteen named fields and copies them into a flat array in m00, m01 …
 * m33 order.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Belledex
{
    internal struct Matrix
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        /// <summary>
        /// dst must hold at least 16 floats or an exception is thrown. CameraFrame fills these
        /// fields transposed from Unity's Matrix4x4, so dst[1] (m01) holds Unity's m10.
        /// </summary>
        public static void CopyMatrix(Matrix src, float[] dst)
        {
            dst[0] = src.m00; dst[1] = src.m01; dst[2] = src.m02; dst[3] = src.m03;
            dst[4] = src.m10; dst[5] = src.m11; dst[6] = src.m12; dst[7] = src.m13;
            dst[8] = src.m20; dst[9] = src.m21; dst[10] = src.m22; dst[11] = src.m23;
            dst[12] = src.m30; dst[13] = src.m31; dst[14] = src.m32; dst[15] = src.m33;
        }
    }
}
