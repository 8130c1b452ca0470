namespace Belledex
{
    /// <summary>
    /// The flash (torch) of the device camera
    /// </summary>
    public enum CaptureFlashMode
    {
        Off = 0,
        On,
        Auto,
    }
}
