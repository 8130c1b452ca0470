/*
 * Two-axis scale of an image target, read inside MarshalImageTarget.
 */
using System.Runtime.InteropServices;

namespace Belledex
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct ImageTargetScale
    {
        public float x, y;
    }
}
