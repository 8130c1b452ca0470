using System.Runtime.InteropServices;

namespace Belledex
{
    /// <summary>
    /// One native error record. Error callbacks pass an array of them, outermost first; field order
    /// and types must match the native record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MarshalError
    {
        public int Code;

        [MarshalAs(UnmanagedType.LPStr)]
        public string Domain;

        [MarshalAs(UnmanagedType.LPStr)]
        public string Message;
    }
}
