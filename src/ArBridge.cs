namespace Belledex
{
    /// <summary>
    /// Values are explicit and passed to ISyteTec.StartBelledexNativeSDK; keep the numbers
    /// unchanged.
    /// </summary>
    internal enum ArBridge
    {
        Disabled = 0,
        Internal = 1,
        Plugin = 2,
    }
}
