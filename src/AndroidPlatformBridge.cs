/*
 * Implements the SDK's platform bridge for Android by forwarding each call through P/Invoke to a
 * native library, with the Unity activity serving as the native side's Android context. A static
 * constructor registers a factory under "Android", so BridgeFactory can build the bridge without
 * naming the type. The instance constructor fetches the current activity, which
 * InstantiatePlatform later hands to native code as a raw JNI reference. SurfaceChanged allocates
 * a Unity texture and passes its native id and the surface size to the native renderer, and
 * OnPreRender then triggers native drawing through a plugin render event. Many interface members
 * are empty or return fixed values, so on Android those settings have no effect.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Belledex
{
    [StaticPlatformBridgeInitializer]
    internal sealed class AndroidPlatformBridge : IPlatformBridge
    {

        /// <summary>
        /// Every import below resolves against this single native library name, so renaming the
        /// library means changing only this constant.
        /// </summary>
        const string dllName = "UnityAndroidBridge";

        [DllImport(dllName)]
        static extern void UnityAndroidBindings_InitializeCSharpFunctions(IntPtr  csharpFunctions);

        [DllImport(dllName)]
        static extern IntPtr UnityAndroidBindings_InstantiatePlatform(IntPtr context);
        [DllImport(dllName)]
        static extern IntPtr UnityAndroidBindings_GetSDKMutex();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetLicenseKey(string licenseKey);
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_Start();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_InitializePlatformCamera();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_DestroyPlatform();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_IsArBridgeSupported();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetOpenGLESRenderTargetTextureId(int renderTargetTexture);
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SurfaceChanged(UInt32 width, UInt32 height);
        [DllImport(dllName)]
        static extern IntPtr UnityAndroidBindings_GetRenderEventFunc();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_Update();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetCameraResolution(Int32 resolutionMode);
        [DllImport(dllName)]
        static extern Int32 UnityAndroidBindings_GetCameraPosition();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetCameraPosition(Int32 cameraPosition);
        /// <summary>
        /// With no MarshalAs attribute, the bool returns on these imports are marshaled as 4-byte
        /// integers, where any nonzero value reads as true.
        /// </summary>
        [DllImport(dllName)]
        static extern bool UnityAndroidBindings_IsFocusModeSupported(System.Int32 focusMode);
        [DllImport(dllName)]
        static extern Int32 UnityAndroidBindings_GetFocusMode();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetFocusMode(Int32 focusMode);
        [DllImport(dllName)]
        static extern bool UnityAndroidBindings_IsExposureModeSupported(Int32 exposureMode);
        [DllImport(dllName)]
        static extern Int32 UnityAndroidBindings_GetExposureMode();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetExposureMode(Int32 exposureMode);
        [DllImport(dllName)]
        static extern bool UnityAndroidBindings_IsManualFocusSupported();
        [DllImport(dllName)]
        static extern float UnityAndroidBindings_GetManualFocusDistance();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetManualFocusDistance(float manualFocusDistance);
        [DllImport(dllName)]
        static extern bool UnityAndroidBindings_IsZoomFactorSupported(float zoomFactor);
        [DllImport(dllName)]
        static extern float UnityAndroidBindings_GetZoomFactor();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetZoomFactor(float newZoomLevel);
        [DllImport(dllName)]
        static extern float UnityAndroidBindings_GetMaximumZoomFactor();
        [DllImport(dllName)]
        static extern bool UnityAndroidBindings_IsTorchModeSupported(Int32 torchMode);
        [DllImport(dllName)]
        static extern Int32 UnityAndroidBindings_GetTorchMode();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetTorchMode(Int32 torchMode);
        [DllImport(dllName)]
        static extern bool UnityAndroidBindings_IsFocusPointOfInterestSupported();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_FocusPointOfInterest(Int32 pointOfInterestX, Int32 pointOfInterestY);
        [DllImport(dllName)]
        static extern bool UnityAndroidBindings_IsExposurePointOfInterestSupported();
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_ExposurePointOfInterest(Int32 pointOfInterestX, Int32 pointOfInterestY);
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_EnableCamera2(bool enabled);
        [DllImport(dllName)]
        static extern void UnityAndroidBindings_SetCamera2SupportLevel(int camera2SupportLevel);


        /// <summary>
        /// Set once in the constructor and possibly null if the lookup failed, in which case
        /// InstantiatePlatform throws when it asks for the raw object.
        /// </summary>
        private readonly AndroidJavaObject currentActivity;

        /// <summary>
        /// Created and replaced only by SurfaceChanged, so GetRenderTexture returns null until a
        /// surface with a new size has been reported.
        /// </summary>
        private Texture2D _renderTexture;

        /// <summary>
        /// Last surface size forwarded to native code; both start at zero, so a first
        /// SurfaceChanged(0, 0) matches and creates no texture.
        /// </summary>
        private UInt32 _surfaceWidth;
        private UInt32 _surfaceHeight;

        /// <summary>
        /// Runs once, before the type is first used, and registers a factory that builds a fresh
        /// bridge on each invocation.
        /// </summary>
        static AndroidPlatformBridge()
        {
            BridgeFactory.RegisterPlatformBridgeConstructor("Android", () => 
            {
                return new AndroidPlatformBridge();
            });
        }

        public AndroidPlatformBridge()
        {
            // The field already defaults to zero; only the width is reset explicitly, and the
            // height keeps its default of zero.
            _surfaceWidth = 0;

            // Attaches the calling thread to the Java VM so the JNI calls that follow can run on
            // whichever thread constructs the bridge.
            AndroidJNI.AttachCurrentThread();
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // UnityPlayer exposes the running activity as a static field; the bridge keeps it as
            // the Android context for the native platform.
            currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            // A missing activity is only logged, and construction still completes.
            if (currentActivity == null)
            {
                Debug.LogError("Error getting Android Context!");
            }
        }

        /// <summary>
        /// Android never uses a remote connection, so the getter is fixed at false and the setter
        /// discards its value.
        /// </summary>
        bool IPlatformBridge.IsUsingRemote
        {
            get { return false; }
            set { }
        }

        bool IPlatformBridge.IsEditor
        {
            get { return false; }
        }

        /// <summary>
        /// Nothing to prepare on Android; the SDK reference is not stored.
        /// </summary>
        public void Init(IBelledexSDK belledexSdk)
        {
        }

        void IPlatformBridge.InitializeCSharpFunctions(IntPtr csharpFunctions)
        {
            UnityAndroidBindings_InitializeCSharpFunctions(csharpFunctions);
        }

        /// <summary>
        /// The temporary directory is ignored; native code receives the activity's raw JNI object
        /// and returns an opaque handle to the caller.
        /// </summary>
        IntPtr IPlatformBridge.InstantiatePlatform(string temporaryDirectory)
        {
            return UnityAndroidBindings_InstantiatePlatform(currentActivity.GetRawObject());
        }

        IntPtr IPlatformBridge.GetSDKMutex()
        {
            return UnityAndroidBindings_GetSDKMutex();
        }

        /// <summary>
        /// Only the license key reaches native code; the bundle identifier is dropped on Android.
        /// </summary>
        void IPlatformBridge.SetLicenseKey(string licenseKey, string bundleIdentifier)
        {
            UnityAndroidBindings_SetLicenseKey(licenseKey);
        }

        void IPlatformBridge.InitializeCoordinateSystem(IntPtr spatialCoordinateSystem)
        {
        }

        void IPlatformBridge.Start()
        {
            UnityAndroidBindings_Start();
        }

        void IPlatformBridge.Stop()
        {
        }

        void IPlatformBridge.InitializePlatformCamera()
        {
            UnityAndroidBindings_InitializePlatformCamera();
        }

        void IPlatformBridge.DestroyPlatform()
        {
            UnityAndroidBindings_DestroyPlatform();
        }

        void IPlatformBridge.IsArBridgeEnabled()
        {
            UnityAndroidBindings_IsArBridgeSupported();
        }

        public void InitializeRendering()
        {
        }

        Texture IPlatformBridge.GetRenderTexture()
        {
            return _renderTexture;
        }

        /// <summary>
        /// Rebuilds the render target only when the size differs from the last one. For example,
        /// after 1080x1920, a repeated 1080x1920 does nothing, while 1920x1080 destroys the old
        /// texture, creates a 1920x1080 texture and sends its id and then the new size to native
        /// code.
        /// </summary>
        void IPlatformBridge.SurfaceChanged(UInt32 width, UInt32 height)
        {
            if( _surfaceWidth != width || _surfaceHeight != height )
            {

                _surfaceWidth = width;
                _surfaceHeight = height;

                // Unity's implicit bool conversion is false for both null and destroyed objects,
                // so the first resize skips the destroy step.
                if(_renderTexture)
                {
                    UnityEngine.Object.Destroy(_renderTexture);
                    // Starts an asynchronous sweep that frees assets no longer referenced, such as
                    // the texture just destroyed.
                    Resources.UnloadUnusedAssets();
                }

                // RGBA32 without mipmaps; the unsigned sizes are cast to int, so each is expected
                // to fit in the int range.
                _renderTexture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false);

                // On OpenGL ES the native pointer carries the GL texture name, which is sent
                // before the new size so the target id is already set when native code handles the
                // resize.
                UnityAndroidBindings_SetOpenGLESRenderTargetTextureId(_renderTexture.GetNativeTexturePtr().ToInt32());     
                UnityAndroidBindings_SurfaceChanged(_surfaceWidth, _surfaceHeight);           
            }
        }

        /// <summary>
        /// These callbacks have no Android counterpart and intentionally do nothing.
        /// </summary>
        void IPlatformBridge.CameraToSurfaceAngleChanged(float angle)
        {
        }

        void IPlatformBridge.SetMetadata(float cameraFieldOfView, UInt32 frameWidth, UInt32 frameHeight) //irrelevant
        {
        }

        void IPlatformBridge.UpdateRenderTexture(Texture texture) //irrelevant
        {
        }

        /// <summary>
        /// Looks up the native render callback each frame and has Unity call it on the render
        /// thread with event id 0.
        /// </summary>
        void IPlatformBridge.OnPreRender()
        {
            GL.IssuePluginEvent(UnityAndroidBindings_GetRenderEventFunc(), 0);
        }

        /// <summary>
        /// Forwards each per-frame update straight to native code, with no state kept on the
        /// managed side.
        /// </summary>
        void IPlatformBridge.Update()
        {
            UnityAndroidBindings_Update();
        }

        void IPlatformBridge.UpdateOrientation(ScreenOrientation orientation)
        {
        }

        void IPlatformBridge.NotifyNewInputFrame(UInt64 frameId, IntPtr frameData) //irrelevant 
        {
        }

        void IPlatformBridge.NotifyNewDeviceRotationEvent(float[] rotation) //irrelevant
        {
        }

        /// <summary>
        /// The resolution mode is passed through unchanged as an Int32; its meaning is defined on
        /// the native side.
        /// </summary>
        void IPlatformBridge.SetCaptureDeviceResolution(int resolutionMode)
        {
            UnityAndroidBindings_SetCameraResolution(resolutionMode);
        }

        /// <summary>
        /// The frame rate cannot be chosen on Android, so the request is ignored.
        /// </summary>
        void IPlatformBridge.SetCaptureDeviceFramerate(int framerateMode) //do nothing
        {
        }

        int IPlatformBridge.GetCaptureDevicePosition()
        {
            return UnityAndroidBindings_GetCameraPosition();
        }

        void IPlatformBridge.SetCaptureDevicePosition(int cameraPosition)
        {
            UnityAndroidBindings_SetCameraPosition(cameraPosition);          
        }

        bool IPlatformBridge.IsCaptureFocusModeSupported(int focusMode)
        {
            return UnityAndroidBindings_IsFocusModeSupported(focusMode);
        }

        int IPlatformBridge.GetCaptureFocusMode()
        {
            return UnityAndroidBindings_GetFocusMode();
        }

        void IPlatformBridge.SetCaptureFocusMode(int focusMode)
        {
            UnityAndroidBindings_SetFocusMode(focusMode);            
        }

        bool IPlatformBridge.IsCaptureExposureModeSupported(int exposureMode)
        {
            return UnityAndroidBindings_IsExposureModeSupported(exposureMode);
        }

        int IPlatformBridge.GetCaptureExposureMode()
        {
            return UnityAndroidBindings_GetExposureMode();
        }

        void IPlatformBridge.SetCaptureExposureMode(int exposureMode)
        {
            UnityAndroidBindings_SetExposureMode(exposureMode);   
        }

        bool IPlatformBridge.IsManualFocusAvailable()
        {
            return UnityAndroidBindings_IsManualFocusSupported();
        }

        float IPlatformBridge.GetManualFocusDistance()
        {
            return UnityAndroidBindings_GetManualFocusDistance();
        }

        void IPlatformBridge.SetManualFocusDistance(float manualFocusDistance)
        {
            UnityAndroidBindings_SetManualFocusDistance(manualFocusDistance);
        }

        /// <summary>
        /// Auto-focus restriction is reported as unsupported, the getter is fixed at None, and the
        /// setter below ignores its argument.
        /// </summary>
        bool IPlatformBridge.IsCaptureAutoFocusRestrictionSupported()
        {
            return false;
        }

        int IPlatformBridge.GetCaptureAutoFocusRestriction()
        {
            return (int)CaptureAutoFocusRestriction.None;
        }

        void IPlatformBridge.SetCaptureAutoFocusRestriction(int newAutoFocusRestriction) //do nothing
        {
        }

        /// <summary>
        /// Zoom queries and changes go straight to native code; callers can compare against
        /// GetCaptureMaxZoomLevel before setting a factor.
        /// </summary>
        bool IPlatformBridge.IsCaptureZoomLevelSupported(float zoomFactor)
        {
            return UnityAndroidBindings_IsZoomFactorSupported(zoomFactor);
        }

        float IPlatformBridge.GetCaptureZoomLevel()
        {
            return UnityAndroidBindings_GetZoomFactor();
        }

        void IPlatformBridge.SetCaptureZoomLevel(float zoomFactor)
        {
            UnityAndroidBindings_SetZoomFactor(zoomFactor);
        }

        float IPlatformBridge.GetCaptureMaxZoomLevel()
        {
            return UnityAndroidBindings_GetMaximumZoomFactor();
        }

        /// <summary>
        /// Flash requests are mapped onto the native torch-mode calls, passing the mode value
        /// through unchanged.
        /// </summary>
        bool IPlatformBridge.IsCaptureFlashModeSupported(int torchMode)
        {
            return UnityAndroidBindings_IsTorchModeSupported(torchMode);
        }

        int IPlatformBridge.GetCaptureFlashMode()
        {
            return UnityAndroidBindings_GetTorchMode();
        }

        void IPlatformBridge.SetCaptureFlashMode(int torchMode)
        {
            UnityAndroidBindings_SetTorchMode(torchMode);
        }

        bool IPlatformBridge.IsFocusAtPointOfInterestSupported()
        {
            return UnityAndroidBindings_IsFocusPointOfInterestSupported();
        }

        /// <summary>
        /// Converts Unity screen coordinates, which have a bottom-left origin, to a top-left origin
        /// and truncates them to whole pixels. With Screen.height 1920, the point (300.7, 500.2)
        /// becomes (300, 1420).
        /// </summary>
        void IPlatformBridge.FocusAtPointOfInterest(float pointOfInterestX, float pointOfInterestY)
        {
            UnityAndroidBindings_FocusPointOfInterest((int)pointOfInterestX, Screen.height - (int)pointOfInterestY);
        }

        bool IPlatformBridge.IsExposeAtPointOfInterestSupported()
        {
            return UnityAndroidBindings_IsExposurePointOfInterestSupported();
        }

        /// <summary>
        /// Uses the same coordinate flip as FocusAtPointOfInterest; the exposure mode argument is
        /// not forwarded.
        /// </summary>
        void IPlatformBridge.ExposeAtPointOfInterest(float pointOfInterestX, float pointOfInterestY, int exposureMode)
        {
            UnityAndroidBindings_ExposurePointOfInterest((int) pointOfInterestX, Screen.height - (int)pointOfInterestY);       
        }

        /// <summary>
        /// Both Camera2 settings are passed straight through to native code without any checking.
        /// </summary>
        void IPlatformBridge.EnableCamera2(bool enabled)
        {
            UnityAndroidBindings_EnableCamera2(enabled);
        }

        void IPlatformBridge.SetCamera2SupportLevel(int camera2SupportLevel)
        {
            UnityAndroidBindings_SetCamera2SupportLevel(camera2SupportLevel);
        }
    }
}
