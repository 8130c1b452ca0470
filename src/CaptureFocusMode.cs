namespace Belledex
{
    /// <summary>
    /// How the device camera focuses
    /// </summary>
    public enum CaptureFocusMode
    {
        Locked = 0,
        AutoFocus,
        ContinuousAutoFocus,
        Manual,
    }
}
