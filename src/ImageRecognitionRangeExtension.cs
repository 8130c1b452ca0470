namespace Belledex
{
    /// <summary>
    /// Whether the image tracker extends its recognition range, at some performance cost
    /// </summary>
    public enum ImageRecognitionRangeExtension
    {
        Auto = 0,
        On,
        Off,
    }
}
