/*
 * Native frame record. CameraFrame reads PlaneCount CameraFramePlane structs from Planes, spaced
 * SizeOfPlaneData bytes apart; for example, plane 2 starts at Planes + 2 × SizeOfPlaneData.
 */
using System;
using System.Runtime.InteropServices;

namespace Belledex
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct UnityFrame
    {
        public long FrameId;
        public long Timestamp;
        public ColorCameraFrameMetadata ColorMetadata;
        public IntPtr Planes;
        public int SizeOfPlaneData;
        public int PlaneCount;
        public bool HasPose;
        public Matrix Matrix;
    }
}
