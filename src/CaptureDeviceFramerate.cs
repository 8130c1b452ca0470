namespace Belledex
{
    /// <summary>
    /// The frame rate the device camera films with
    /// </summary>
    public enum CaptureDeviceFramerate
    {
        Hz30 = 0,
        Hz60,
        Auto,
    }
}
