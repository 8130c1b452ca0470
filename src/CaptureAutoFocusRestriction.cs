namespace Belledex
{
    /// <summary>
    /// The range auto focus is restricted to
    /// </summary>
    public enum CaptureAutoFocusRestriction
    {
        None = 0,
        Near,
        Far,
    }
}
