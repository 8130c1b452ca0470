namespace Belledex
{
    /// <summary>
    /// Type of the image target
    /// </summary>
    public enum ImageTargetType
    {
        /// <summary>
        /// The target is a flat 2D image
        /// </summary>
        Image,
        /// <summary>
        /// The target is a two-dimensional curved image
        /// </summary>
        Cylinder,
    }
}
