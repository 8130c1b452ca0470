namespace Belledex
{
    /// <summary>
    /// The position of the camera device
    /// </summary>
    public enum CaptureDevicePosition
    {
        /// <summary>
        /// Capture device is facing the opposite direction as the screen
        /// </summary>
        Back = 0,

        /// <summary>
        /// Capture device is facing the same direction as the screen
        /// </summary>
        Front = 1
    };
}
