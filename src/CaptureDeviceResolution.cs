namespace Belledex
{
    /// <summary>
    /// The resolution the device camera films with
    /// </summary>
    public enum CaptureDeviceResolution
    {
        SD_640x480 = 0,
        HD_1280x720,
        FULL_HD_1920x1080,
        AUTO,
    }
}
