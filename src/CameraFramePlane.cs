/*
 * One image plane: data pointer, byte count, and pixel and row strides.
 */
using System;

namespace Belledex
{
    public struct CameraFramePlane
    {
        public IntPtr Data;
        public uint DataSize;
        public int PixelStride;
        public int RowStride;
    }
}
