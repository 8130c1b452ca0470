namespace Belledex
{
    /// <summary>
    /// The feed a LivePreview shows and hands to the SDK
    /// </summary>
    public enum LivePreviewMode
    {
        WebCam = 0,
        StaticImage,
        RemoteCamera,
    }
}
