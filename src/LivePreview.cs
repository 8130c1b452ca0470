/*
 * Selects a camera source (webcam, remote camera, static image, or frames from input plugins),
 * sends its pixels to the native platform bridge once per update, and stores the matching texture
 * in a ring buffer for later rendering. Initialize must run first, because every other method
 * reads _sdk. UpdateLivePreview opens a new source whenever LivePreviewMode changes, copies the
 * current pixels, sends them with a rising frame index, stores the texture under that index and
 * reports a device rotation. UpdateRenderTexture then picks the stored texture for the native
 * render frame id, and SetGL sets up the GL matrix that fits, rotates and mirrors that texture on
 * screen. When input plugins are present, NotifyNewCameraFrame fills a separate texture, and
 * CurrentTexture returns it whatever the mode is.
 */
namespace Belledex
{
    using System;
    using System.Runtime.InteropServices;
    using UnityEngine;
    using Input = UnityEngine.Input;

    /// <summary>
    /// LivePreview component. Defines the live camera feed shown to the user while running a Belledex Experience.
    /// </summary>
    public class LivePreview : MonoBehaviour
    {
        /// <see cref="LivePreviewMode"/>
        [SerializeField, HideInInspector]
        private LivePreviewMode _livePreviewMode = LivePreviewMode.WebCam;

        /// <see cref="StaticImage"/>
        [SerializeField, HideInInspector]
        private Texture2D _staticImage;

        /// <see cref="WebCamName"/>
        [SerializeField, HideInInspector]
        private string _webCamName;

        /// <see cref="WebCamIsMirrored"/>
        [SerializeField, HideInInspector]
        private bool _webCamIsMirrored = true;

        /// <see cref="RemoteCameraPosition"/>
        [SerializeField, HideInInspector]
        private CaptureDevicePosition _remoteCameraPosition;

        /// <see cref="CameraToHorizonAngle"/>
        [SerializeField, HideInInspector]
        private float _cameraToHorizonAngle = 45;

        /// <summary>
        /// While this is -1, CurrentRenderTexture uses the ring buffer's latest texture.
        /// UpdateRenderTexture replaces it with the native render frame id.
        /// </summary>
        private long _renderFrameIndex = -1;

        [Obsolete( "This flag is not needed anymore, as the data is now sent every frame." )]
        public bool ForceResendData { get; set; }
        public LivePreviewMode LivePreviewMode
        {
            get { return _livePreviewMode; }
            set { _livePreviewMode = value; }
        }

        public Texture2D StaticImage
        {
            get { return _staticImage; }
            set { _staticImage = value; }
        }

        public string WebCamName
        {
            get { return _webCamName; }
            set { _webCamName = value; }
        }

        /// <summary>
        /// When this is false, the WebCam mode opens the first device it finds instead of matching
        /// by name.
        /// </summary>
        private bool IsWebCamNameValid
        {
            get { return !string.IsNullOrEmpty( _webCamName ); }
        }

        /// <summary>
        /// Allow changing the Webcam preview live,
        /// </summary>
        public bool WebCamIsMirrored
        {
            get { return _webCamIsMirrored; }
            set { _webCamIsMirrored = value; }
        }

        /// <summary>
        /// Changing RemoteCameraPosition property after initialization has no effect
        /// </summary>
        public CaptureDevicePosition RemoteCameraPosition
        {
            get { return _remoteCameraPosition; }
            set { _remoteCameraPosition = value; }
        }

        /// <summary>
        /// Relevant for RemoteCamera mode 
        /// </summary>
        public float CameraToHorizonAngle
        {
            get { return _cameraToHorizonAngle; }
            set { _cameraToHorizonAngle = value; }
        }

        /// <summary>
        /// Input plugins take priority over every mode. WebCam and RemoteCamera share _feed. The
        /// result can be null before a feed exists, when no static image is set, or before any
        /// plugin frame arrives, so callers check it before using it.
        /// </summary>
        private Texture CurrentTexture
        {
            get
            {
                if ( _sdk.PluginManager.HasPluginsWithInputModule() )
                {
                    return _inputPluginTexture;
                }
                switch ( LivePreviewMode )
                {
                    case LivePreviewMode.WebCam:
                    case LivePreviewMode.RemoteCamera:
                        return _feed;

                    case LivePreviewMode.StaticImage:
                        return StaticImage;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Ring buffer entries are keyed by the frame index that was sent in UpdateLivePreview, so
        /// a render frame id selects the texture for that same frame.
        /// </summary>
        private RenderTexture CurrentRenderTexture => _renderFrameIndex == -1 ? _ringBuffer.GetLatestTexture() : _ringBuffer.GetTexture( (ulong)_renderFrameIndex );

        private BelledexSDK _sdk;
        private SceneRenderer _sceneRenderer;
        /// <summary>
        /// Null until the first source opens, and reset to null when no remote camera is found.
        /// Either case makes UpdateLivePreview open a source on its next call.
        /// </summary>
        private LivePreviewMode? _previousMode;

        private readonly RingBuffer _ringBuffer = new RingBuffer();
        private WebCamTexture _feed;
        /// <summary>
        /// Shared by the camera path and the input plugin path. Each path reallocates it only when
        /// its frame size changes.
        /// </summary>
        private Color32[] _pixels;
        private byte[] _bytes;

        /// <summary>
        /// Incremented before each send, so the first frame sent has index 1.
        /// </summary>
        private ulong _frameIndex;
        private Texture2D _inputPluginTexture;
        /// <summary>
        /// Both start at 0, so the first frame with a real size triggers SetMetadata, ring buffer
        /// sizing and pixel buffer allocation.
        /// </summary>
        private int _previousWidth;
        private int _previousHeight;

        /// <summary>
        /// These dereference CurrentTexture with no null check, so they are only used after
        /// UpdateLivePreview has confirmed that it is non-null.
        /// </summary>
        private int CurrentWidth => CurrentTexture.width;
        private int CurrentHeight => CurrentTexture.height;

        /// <summary>
        /// _sceneRenderer stays null when there is no ARCamera. SetGL checks for this before
        /// setting FlipHorizontal.
        /// </summary>
        internal void Initialize( BelledexSDK sdk )
        {
            _sdk = sdk;

            if ( _sdk.ARCamera != null )
            {
                _sceneRenderer = _sdk.ARCamera.gameObject.GetComponent< SceneRenderer >();
            }
        }

        /// <summary>
        /// With no texture, this loads a unit pixel matrix and returns. Otherwise it builds an
        /// aspect-fill transform, so the texture covers the whole screen and the overflow on one
        /// axis falls outside it.
        /// </summary>
        internal void SetGL()
        {
            if ( CurrentTexture == null )
            {
                GL.LoadPixelMatrix( 0, 1, 0, 1 );
                return;
            }

            // One axis is stretched above 1. For example, on a 1920x1080 screen (aspect 1.78) with
            // a 640x480 texture (aspect 1.33) at angle 0, y becomes 1.78/1.33 = 1.33. The width
            // then fills the screen and the height overflows it, which keeps the texture's
            // proportions.
            Vector3 sizeManipulator = Vector3.one;

            // transform the aspect ratio because the landscape webcam image always needs to be resized 
            // according to the screen size, because portrait orientation of webcam is not reliable and 
            // depends on the manufacturer

            float angle = 0; // default in static image and webcam mode
            if ( LivePreviewMode == LivePreviewMode.RemoteCamera )
            {
                angle = _feed.videoRotationAngle;
            }

            // determine aspect ratios
            float screenAspect = (float)Screen.width / Screen.height;
            float textureAspect;
            // Near 0 or 180 degrees (tolerance 0.01) the texture is upright. At any other angle,
            // such as 90, width and height swap places in the aspect calculation.
            if ( System.Math.Abs( angle ) < 0.01f || System.Math.Abs( angle - 180f ) < 0.01f )
            {
                textureAspect = (float)CurrentTexture.width / CurrentTexture.height;
            } else
            {
                textureAspect = (float)CurrentTexture.height / CurrentTexture.width;
            }

            if ( System.Math.Abs( angle ) < 0.01f || System.Math.Abs( angle - 180f ) < 0.01f )
            {
                if ( screenAspect > textureAspect )
                {
                    sizeManipulator.y = screenAspect / textureAspect;
                } else
                {
                    sizeManipulator.x = textureAspect / screenAspect;
                }
            }
            else
            {
                // Scale is applied before rotation in the matrix below. After a quarter turn, the
                // texture's x axis lies along the screen's y axis, so the axis to stretch is
                // swapped compared with the upright case.
                if ( screenAspect > textureAspect )
                {
                    sizeManipulator.x = screenAspect / textureAspect;
                } else
                {
                    sizeManipulator.y = textureAspect / screenAspect;
                }
            }

            // The front remote camera and a mirrored webcam also flip x, by swapping left and
            // right in the pixel matrix. Both branches flip y. The SceneRenderer flag is set to
            // match, so the rendered scene mirrors together with the preview.
            if ( ( _livePreviewMode == LivePreviewMode.RemoteCamera && _remoteCameraPosition == CaptureDevicePosition.Front )
                || ( _livePreviewMode == LivePreviewMode.WebCam && _webCamIsMirrored ) )
            {
                GL.LoadPixelMatrix( 1, 0, 1, 0 );
                if ( _sceneRenderer != null )
                {
                    _sceneRenderer.FlipHorizontal = true;
                }
            } else
            {
                GL.LoadPixelMatrix( 0, 1, 1, 0 );
                if ( _sceneRenderer != null )
                {
                    _sceneRenderer.FlipHorizontal = false;
                }
            }

            // The texture is moved to the origin, rotated about z by the video angle and scaled,
            // then moved back. This way the rotation and scaling happen around the screen centre
            // (0.5, 0.5) rather than a corner.
            GL.MultMatrix( Matrix4x4.TRS( new Vector3( 0.5f, 0.5f, 0.0f ), Quaternion.identity, Vector3.one )
                           * Matrix4x4.TRS( Vector3.zero, Quaternion.Euler( 0, 0, angle ), sizeManipulator )
                           * Matrix4x4.TRS( new Vector3( -0.5f, -0.5f, 0.0f ), Quaternion.identity, Vector3.one ) );
        }

        /// <summary>
        /// Runs once per frame. The steps happen in this order: open the source on a mode change,
        /// check that a fresh frame exists, resize buffers, send pixels, store the texture, then
        /// report the rotation.
        /// </summary>
        internal void UpdateLivePreview()
        {
            if ( _sdk.PluginManager.HasPluginsWithInputModule() == false )
            {
                // A source is opened only on the first call or after LivePreviewMode changes, so
                // an unchanged mode keeps its running feed.
                if ( _previousMode.HasValue == false || LivePreviewMode != _previousMode.Value )
                {
                    // The previous mode's camera stops before another source is opened.
                    DestroyLivePreview();
                    switch ( LivePreviewMode )
                    {
                        case LivePreviewMode.StaticImage:
                            BelledexSDK.PlatformBridge.IsUsingRemote = false;
                            break;
                        case LivePreviewMode.WebCam:
                            {
                                BelledexSDK.PlatformBridge.IsUsingRemote = false;
                                bool webCamFound = false;
                                foreach ( WebCamDevice camera in WebCamTexture.devices )
                                {
                                    // If we cannot pick a camera by name, we just pick the first one
                                    if ( !IsWebCamNameValid || _webCamName == camera.name )
                                    {
                                        // 640x480 at 60 fps is only requested. The real size is
                                        // read from the texture later, which is why buffers are
                                        // sized from CurrentWidth and CurrentHeight.
                                        _feed = new WebCamTexture( camera.name, 640, 480, 60 );
                                        _feed.Play();
                                        webCamFound = true;
                                        break;
                                    }
                                }

                                if ( !webCamFound && IsWebCamNameValid )
                                {
                                    Debug.LogError( "Cannot find any webcams named '" + _webCamName + "'!" );
                                }
                                break;
                            }

                        case LivePreviewMode.RemoteCamera:
                            {
                                // The gyro is enabled here because this mode reports
                                // Input.gyro.attitude as the device rotation at the end of
                                // UpdateLivePreview.
                                Input.gyro.enabled = true;
                                BelledexSDK.PlatformBridge.IsUsingRemote = true;
                                bool remoteFound = false;
                                foreach ( WebCamDevice camera in WebCamTexture.devices )
                                {
                                    // search for camera that has 'Remote' in name and is facing according to config
                                    if ( camera.name.Contains( "Remote" ) && ( RemoteCameraPosition == CaptureDevicePosition.Front ) == camera.isFrontFacing )
                                    {
                                        _feed = new WebCamTexture( camera.name, 640, 480 );
                                        _feed.Play();
                                        remoteFound = true;
                                        break;
                                    }
                                }

                                if ( !remoteFound )
                                {
                                    // Clearing _previousMode makes the next frame search again,
                                    // until a matching remote camera appears, and makes a switch
                                    // back to the mode before open its stopped camera again.
                                    _previousMode = null;
                                    return;
                                }
                                break;
                            }
                    }

                    // Recorded only after the source is set up, since the remote branch returns
                    // earlier when no camera matched.
                    _previousMode = LivePreviewMode;
                }
            }

            // With input plugins, a null texture only means that NotifyNewCameraFrame has not run
            // yet, so the error is not logged in that case.
            if ( CurrentTexture == null )
            {
                if ( _sdk.PluginManager.HasPluginsWithInputModule() == false )
                {
                    Debug.LogError( "Invalid live preview texture." );
                }
                return;
            }

            // cancel update if we cannot update pixels yet
            if ( _sdk.PluginManager.HasPluginsWithInputModule() == false )
            {
                switch ( LivePreviewMode )
                {
                    case LivePreviewMode.StaticImage:
                        if ( StaticImage == null )
                        {
                            return;
                        }
                        break;
                    case LivePreviewMode.WebCam:
                        if ( _feed.didUpdateThisFrame == false )
                        {
                            return;
                        }
                        break;
                    case LivePreviewMode.RemoteCamera:
                        if ( _feed.didUpdateThisFrame == false )
                        {
                            return;
                        }
                        // Remote frames below 64 pixels in either dimension are skipped, so a feed
                        // that is not yet delivering full frames is never sent.
                        if ( CurrentWidth < 64 || CurrentHeight < 64 )
                        {
                            return;
                        }
                        break;
                }
            }

            // This only logs; the method carries on with the odd size.
            if ( CurrentWidth <= 0 || CurrentHeight <= 0 )
            {
                Debug.LogError( string.Format( "Camera feed has unexpected size. Width: {0} Height: {1}", CurrentWidth, CurrentHeight ) );
            }

            // create pixel array whenever the size changes
            if ( CurrentWidth != _previousWidth || CurrentHeight != _previousHeight )
            {
                BelledexSDK.PlatformBridge.SetMetadata( 58f, (uint)CurrentWidth, (uint)CurrentHeight );

                _ringBuffer.SetSize( CurrentWidth, CurrentHeight );

                _previousWidth = CurrentWidth;
                _previousHeight = CurrentHeight;

                if ( _sdk.PluginManager.HasPluginsWithInputModule() == false )
                {
                    switch ( LivePreviewMode )
                    {
                        case LivePreviewMode.StaticImage:
                            _pixels = StaticImage.GetPixels32();
                            if ( _pixels == null )
                            {
                                Debug.LogError( "The selected static image is not readable!" );
                            }
                            break;
                        case LivePreviewMode.WebCam:
                        case LivePreviewMode.RemoteCamera:
                            _pixels = new Color32[ CurrentWidth * CurrentHeight ];
                            break;
                    }
                }
            }

            if ( _sdk.PluginManager.HasPluginsWithInputModule() == false )
            {
                switch ( LivePreviewMode )
                {
                    case LivePreviewMode.StaticImage:
                        // The static image is read on every frame, so replacing StaticImage with
                        // another image of the same size still updates what is sent.
                        _pixels = StaticImage.GetPixels32();
                        if ( _pixels == null )
                        {
                            Debug.LogError( "The selected static image is not readable!" );
                        }
                        break;
                    case LivePreviewMode.WebCam:
                    case LivePreviewMode.RemoteCamera:
                        // Fills the existing buffer instead of allocating a new array each frame.
                        // The buffer must match the feed size, which the block above guarantees.
                        _feed.GetPixels32( _pixels );
                        break;
                }
            }

            // The array is pinned so that its address stays fixed while NotifyNewInputFrame
            // receives the pointer, and the handle is freed once that call returns.
            if ( _pixels != null && !_sdk.PluginManager.HasPluginsWithInputModule() )
            {
                GCHandle handle = new GCHandle();
                try
                {
                    handle = GCHandle.Alloc( _pixels, GCHandleType.Pinned );
                    IntPtr ptr = handle.AddrOfPinnedObject();
                    BelledexSDK.PlatformBridge.NotifyNewInputFrame( ++_frameIndex, ptr );
                } finally
                {
                    // Alloc may throw before handle is assigned, and the default check avoids freeing a
                    // handle that was never allocated.
                    if ( handle != default(GCHandle) )
                    {
                        handle.Free();
                    }
                }
            }

            // The texture is stored under the frame index just sent, so UpdateRenderTexture can
            // later look it up by render frame id.
            if ( !_sdk.PluginManager.HasPluginsWithInputModule() || _sdk.PluginManager.RequestsCameraFrameRendering() )
            {
                _ringBuffer.AddTexture( _frameIndex, CurrentTexture );
            }

            // Stays 0 for a static image. The angle is only sent to the bridge when no input
            // plugins are present.
            float cameraToSurfaceAngle = 0.0f;
            if ( !_sdk.PluginManager.HasPluginsWithInputModule() )
            {
                switch ( LivePreviewMode )
                {
                    case LivePreviewMode.WebCam:
                    case LivePreviewMode.RemoteCamera:
                        cameraToSurfaceAngle = _feed.videoRotationAngle;
                        break;
                }
                BelledexSDK.PlatformBridge.CameraToSurfaceAngleChanged( cameraToSurfaceAngle );
            }

            switch ( LivePreviewMode )
            {
                case LivePreviewMode.StaticImage:
                case LivePreviewMode.WebCam:
                {
                    // make sure quaternion is never exactly 90 as this results in singularity in Math.MakeRotation
                    // by implication SLAM will not work in this exact orientation.
                    float deviceAngleY = 90.0f - _cameraToHorizonAngle;
                    deviceAngleY = Mathf.Approximately( Mathf.Abs( deviceAngleY ), 90.0f ) ? deviceAngleY + 0.1f : deviceAngleY;
                    NotifyNewDeviceRotationEvent( Quaternion.Euler( 0, deviceAngleY, 90.0f ), cameraToSurfaceAngle );
                    break;
                }
                
                case LivePreviewMode.RemoteCamera:
                    // Only this mode uses the real gyro attitude, which was enabled when the mode
                    // was opened.
                    NotifyNewDeviceRotationEvent( Input.gyro.attitude, cameraToSurfaceAngle );
                    break;
            }
        }

        internal void UpdateRenderTexture()
        {
            if ( !_sdk.PluginManager.HasPluginsWithInputModule() || _sdk.PluginManager.RequestsCameraFrameRendering() )
            {
                _renderFrameIndex = BelledexSDK.SyteTec.GetRenderFrameId();
                BelledexSDK.PlatformBridge.UpdateRenderTexture( CurrentRenderTexture );
            }
        }

        /// <summary>
        /// Combines a fixed 180 rotation, the camera-to-surface rotation and the transposed device
        /// rotation, where the transpose of a rotation is its inverse. The result is flattened
        /// through Matrix4x4's single index, which is column-major, so the 16 floats go out in
        /// column order.
        /// </summary>
        private void NotifyNewDeviceRotationEvent( Quaternion rotation, float cameraToSurfaceAngle )
        {
            Matrix4x4 matrixForBelledex = Math.MakeRotation( 180, 0, 0 ) * Math.MakeRotation( 0, 0, cameraToSurfaceAngle )
                                          * Math.MakeRotation( rotation ).transpose;
            var matrixFloats = new float[ 16 ];
            for ( var i = 0; i < 16; i++ )
            {
                matrixFloats[i] = matrixForBelledex[i];
            }
            BelledexSDK.PlatformBridge.NotifyNewDeviceRotationEvent( matrixFloats );
        }

        /// <summary>
        /// Accepts RGBA frames only. On a size change, the old texture is destroyed and the texture
        /// and both buffers are reallocated. For example, 640x480 needs 307200 pixels and 1228800
        /// bytes. Bytes are copied from the first color plane into _bytes, then into the pinned
        /// _pixels, and then uploaded. Apply(false, false) skips mipmap updates and keeps the
        /// texture readable.
        /// </summary>
        internal void NotifyNewCameraFrame( CameraFrame cameraFrame )
        {
            if ( cameraFrame.ColorMetadata.ColorSpace != FrameColorSpace.RGBA )
            {
                Debug.LogWarning( "Live Preview can only display RGBA frames when using Input Plugins!" );
                return;
            }

            int width = cameraFrame.ColorMetadata.Width;
            int height = cameraFrame.ColorMetadata.Height;
            int numPixels = width * height;

            if ( _inputPluginTexture == null || _inputPluginTexture.width != width || _inputPluginTexture.height != height )
            {
                if ( _inputPluginTexture != null )
                {
                    Destroy( _inputPluginTexture );
                }

                _inputPluginTexture = new Texture2D( width, height, TextureFormat.RGBA32, false );
                _pixels = new Color32[ numPixels ];
                _bytes = new byte[ numPixels * 4 ];
            }

            // copy the plugin image to the simple byte array
            Marshal.Copy( cameraFrame.ColorData[0].Data, _bytes, 0, numPixels * 4 );

            GCHandle handle = new GCHandle();

            try
            {
                handle = GCHandle.Alloc( _pixels, GCHandleType.Pinned );
                IntPtr ptr = handle.AddrOfPinnedObject();
                Marshal.Copy( _bytes, 0, ptr, numPixels * 4 );
            } finally
            {
                if ( handle != default(GCHandle) )
                {
                    handle.Free();
                }
            }

            _inputPluginTexture.SetPixels32( _pixels );
            _inputPluginTexture.Apply( false, false );
        }

        /// <summary>
        /// Only stops the feed. The _feed reference stays, so CurrentTexture can still return the
        /// stopped texture until a new camera is opened.
        /// </summary>
        internal void DestroyLivePreview()
        {
            if ( _feed != null )
            {
                _feed.Stop();
            }
        }
    }
}
