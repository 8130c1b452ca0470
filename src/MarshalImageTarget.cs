/*
 * Sequential-layout record of one tracked image target from ISyteTec.GetImageTargets. Name is
 * marshalled as an ANSI C string. The two circumference fields accompany TargetType, which tells
 * Image from Cylinder.
 */
using System.Runtime.InteropServices;

namespace Belledex
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct MarshalImageTarget
    {
        public long TargetId;
        public long TrackerId;

        [MarshalAs(UnmanagedType.LPStr)]
        public string Name;
        public Matrix ModelViewMatrix;
        public ImageTargetScale TargetScale;
        public float PhysicalTargetHeight;
        public ImageTargetType TargetType;
        public float TargetCircumferenceBase;
        public float TargetCircumferenceTop;
    }
}
