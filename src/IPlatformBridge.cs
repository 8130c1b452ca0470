/*
 * Declares the per-platform bridge that BridgeFactory.ConstructPlatformBridge builds by name. It
 * covers lifecycle, rendering, surface and orientation updates, frame and rotation input, and
 * capture-device camera control. InstantiatePlatform and GetSDKMutex return IntPtr handles that
 * line up by name with the platformComponent and sdkMutex parameters of
 * ISyteTec.InstantiateBelledexNativeSDK. Camera modes, positions and resolutions travel as plain
 * ints, and any null return from the factory must be handled before calling members.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace Belledex
{
    internal interface IPlatformBridge
    {
        bool IsUsingRemote { get; set; }

        bool IsEditor { get; }

        /// <summary>
        /// The IBelledexSDK given here exposes one callback, OnArBridgeEnabledCheckFinished.
        /// </summary>
        void Init(IBelledexSDK belledexSdk);

        void InitializeCSharpFunctions(IntPtr csharpFunctions);

        IntPtr InstantiatePlatform(string temporaryDirectory);

        IntPtr GetSDKMutex();

        void SetLicenseKey(string licenseKey, string bundleIdentifier = "");

        void InitializeCoordinateSystem(IntPtr spatialCoordinateSystem);

        void Start();

        void Stop();

        void InitializePlatformCamera();

        void DestroyPlatform();

        /// <summary>
        /// This method is void, so an availability answer can only come back by callback, such as
        /// OnArBridgeEnabledCheckFinished on the IBelledexSDK passed to Init.
        /// </summary>
        void IsArBridgeEnabled();

        void InitializeRendering();

        Texture GetRenderTexture();

        void UpdateRenderTexture(Texture texture);

        void SurfaceChanged(uint width, uint height);

        void CameraToSurfaceAngleChanged(float angle);

        void SetMetadata(float cameraFieldOfView, uint frameWidth, uint frameHeight);

        void OnPreRender();

        void Update();

        void UpdateOrientation(ScreenOrientation orientation);

        /// <summary>
        /// The frame id is unsigned here, while UnityFrame and CameraFrame carry FrameId as a
        /// signed long, so values must be converted at this boundary.
        /// </summary>
        void NotifyNewInputFrame(ulong frameId, IntPtr frameData);

        void NotifyNewDeviceRotationEvent(float[] rotation);

        void SetCaptureDeviceResolution(int resolutionMode);

        void SetCaptureDeviceFramerate(int framerateMode);

        int GetCaptureDevicePosition();

        void SetCaptureDevicePosition(int devicePosition);

        bool IsCaptureFocusModeSupported(int focusMode);

        int GetCaptureFocusMode();

        void SetCaptureFocusMode(int focusMode);

        bool IsCaptureExposureModeSupported(int exposureMode);

        int GetCaptureExposureMode();

        void SetCaptureExposureMode(int exposureMode);

        bool IsManualFocusAvailable();

        float GetManualFocusDistance();

        void SetManualFocusDistance(float manualFocusDistance);

        bool IsCaptureAutoFocusRestrictionSupported();

        int GetCaptureAutoFocusRestriction();

        void SetCaptureAutoFocusRestriction(int autoFocusRestriction);

        bool IsCaptureZoomLevelSupported(float zoomLevel);

        float GetCaptureZoomLevel();

        void SetCaptureZoomLevel(float zoomLevel);

        float GetCaptureMaxZoomLevel();

        bool IsCaptureFlashModeSupported(int flashMode);

        int GetCaptureFlashMode();

        void SetCaptureFlashMode(int flashMode);

        bool IsFocusAtPointOfInterestSupported();

        /// <summary>
        /// The point is passed as separate X and Y floats. Check IsFocusAtPointOfInterestSupported
        /// first.
        /// </summary>
        void FocusAtPointOfInterest(float pointOfInterestX, float pointOfInterestY);

        bool IsExposeAtPointOfInterestSupported();

        /// <summary>
        /// Unlike FocusAtPointOfInterest, this also takes an int exposure mode, as
        /// SetCaptureExposureMode does.
        /// </summary>
        void ExposeAtPointOfInterest(float pointOfInterestX, float pointOfInterestY, int exposureMode);

        void EnableCamera2(bool enabled);

        void SetCamera2SupportLevel(int camera2SupportLevel);
    }
}
