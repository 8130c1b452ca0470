namespace Belledex
{
    /// <summary>
    /// Where an ImageTracker's targets come from
    /// </summary>
    public enum TargetSourceType
    {
        TargetCollectionResource = 0,
        CloudRecognitionService,
    }
}
