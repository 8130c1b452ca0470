namespace Belledex
{
    /// <summary>
    /// The least Camera2 support a device needs for the SDK to use Camera2
    /// </summary>
    public enum Camera2SupportLevel
    {
        None = 0,
        Legacy,
        Limited,
        Full,
    }
}
