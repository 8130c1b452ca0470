/*
 * Camera intrinsics as principal point and focal length, each a Point.
 */
using System.Runtime.InteropServices;

namespace Belledex
{
    [StructLayout(LayoutKind.Sequential)]
    public struct IntrinsicsCalibration
    {
        public Point PrincipalPoint;
        public Point FocalLength;
    };
}
