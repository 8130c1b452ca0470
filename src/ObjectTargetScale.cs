/*
 * Three-axis scale of an object target, read inside MarshalObjectTarget.
 */
using System.Runtime.InteropServices;

namespace Belledex
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct ObjectTargetScale
    {
        public float x, y, z;
    }
}
