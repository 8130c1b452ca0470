namespace Belledex
{
    /// <summary>
    /// Supported color spaces
    /// </summary>
    public enum FrameColorSpace : int
    {
        /// <summary>
        /// Later values are implicit, so inserting a member renumbers every member after it.
        /// UNKNOWN is 6.
        /// </summary>
        YUV_420_NV21 = 0,
        YUV_420_YV12,
        YUV_420_888,
        YUV_420_NV12,
        RGB,
        RGBA,
        UNKNOWN
    };
}
