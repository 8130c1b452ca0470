/*
 * Sequential-layout record of one tracked object target from ISyteTec.GetObjectTargets. It matches
 * MarshalImageTarget but has a three-axis ObjectTargetScale.
 */
using System.Runtime.InteropServices;

namespace Belledex
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct MarshalObjectTarget
    {
        public long TargetId;
        public long TrackerId;

        [MarshalAs(UnmanagedType.LPStr)]
        public string Name;
        public Matrix ModelViewMatrix;
        public ObjectTargetScale TargetScale;
    }
}
