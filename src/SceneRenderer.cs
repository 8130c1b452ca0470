namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// Sits on the AR camera. Before the camera renders, lets the platform render its frame and
    /// draws it as the background; mirrors the augmentations when the background is mirrored.
    /// </summary>
    public class SceneRenderer : MonoBehaviour
    {
        /// <summary>
        /// Set by the live preview when it mirrors the camera image.
        /// </summary>
        internal bool FlipHorizontal { get; set; }

        /// <summary>
        /// Looked up once, on the first frame that draws a background.
        /// </summary>
        private BelledexSDK _sdk;

        private void OnPreRender()
        {
            BelledexSDK.PlatformBridge.OnPreRender();

            Texture background = BelledexSDK.PlatformBridge.GetRenderTexture();
            if ( background != null )
            {
                GL.PushMatrix();
                if ( _sdk == null )
                {
                    _sdk = FindObjectOfType<BelledexSDK>();
                }
                if ( _sdk != null && _sdk.LivePreview != null )
                {
                    _sdk.LivePreview.SetGL();
                }
                else
                {
                    GL.LoadPixelMatrix( 0, 1, 0, 1 );
                }
                Graphics.DrawTexture( new Rect( 0, 0, 1, 1 ), background );
                GL.PopMatrix();
            }

            Camera arCamera = GetComponent<Camera>();
            arCamera.ResetProjectionMatrix();
            if ( FlipHorizontal )
            {
                arCamera.projectionMatrix = arCamera.projectionMatrix * Matrix4x4.Scale( new Vector3( -1, 1, 1 ) );
            }
        }
    }
}
