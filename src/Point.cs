/*
 * Pair of floats in sequential layout, used for camera intrinsics values.
 */
using System.Runtime.InteropServices;

namespace Belledex
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public float X;
        public float Y;
    }
}
