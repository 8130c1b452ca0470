namespace Belledex
{
    /// <summary>
    /// Filtering parameter used for selecting the type of frames being processed by the object tracker
    /// </summary>
    public enum ObjectTrackerRecognitionType
    {
        /// <summary>
        /// Only process frames aligned to the same position and orientation as the source target used for recognition.
        /// </summary>
        Alignment,
        /// <summary>
        /// Process frames not aligned to the source target used for recognition.
        /// </summary>
        Recognition
    }
}
