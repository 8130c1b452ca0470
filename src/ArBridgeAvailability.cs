namespace Belledex
{
    /// <summary>
    /// Supported levels of the AR_Bridge that is available on the current device.
    /// </summary>
    public enum ArBridgeAvailability
    {
        /// <summary>
        /// Indicates that the availability check failed.
        /// </summary>
        IndeterminateQueryFailed,
        /// <summary>
        /// Indicates that the availability check is currently ongoing.
        /// </summary>
        CheckingQueryOngoing,
        /// <summary>
        /// Indicates that the AR_Bridge is not available on the device, which means the device is incompatible with AR functionality.
        /// </summary>
        Unsupported,
        /// <summary>
        /// Indicates that the AR_Bridge is supported, but the device is lacking necessary software support, which means the user has to install or update the needed software.
        /// </summary>
        SupportedUpdateRequired,
        /// <summary>
        /// Indicates that the AR_Bridge is supported and can be used immediately.
        /// </summary>
        Supported
    }
}
