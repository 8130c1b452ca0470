namespace Belledex
{
    /// <summary>
    /// Whether a tracker favours accuracy or energy
    /// </summary>
    public enum TrackerEfficiencyMode
    {
        HighAccuracy = 0,
        EnergyEfficiency,
    }
}
