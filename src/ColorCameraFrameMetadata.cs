/*
 * Color camera metadata in sequential layout, embedded in UnityFrame and copied into CameraFrame.
 * Field order fixes its native layout, including the nested IntrinsicsCalibration.
 */
using System.Runtime.InteropServices;

namespace Belledex
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ColorCameraFrameMetadata
    {
        public float HorizontalFieldOfView;
        public int Width;
        public int Height;
        public CaptureDevicePosition CameraPosition;
        public FrameColorSpace ColorSpace;
        public int TimestampScale;
        public bool HasIntrinsicsCalibration;
        public IntrinsicsCalibration IntrinsicsCalibration;
    }
}
