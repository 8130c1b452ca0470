namespace Belledex
{
    /// <summary>
    /// How the device camera sets its exposure
    /// </summary>
    public enum CaptureExposureMode
    {
        Locked = 0,
        AutoExposure,
        ContinuousAutoExposure,
    }
}
