namespace Belledex
{
    /// <summary>
    /// How a trackable's content is scaled to its target
    /// </summary>
    public enum ScalingMode
    {
        Automatic = 0,
        Custom,
    }
}
