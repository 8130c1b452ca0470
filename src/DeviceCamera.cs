/*
 * Forwards each camera setting to the platform bridge on every access, casting the enums to the
 * bridge's ints and back, and stores nothing itself. Setters that have a support query ask it
 * first and, on refusal through Supported, make no bridge call. Resolution, Framerate, Position,
 * Camera2SupportLevel and EnableCamera2 are forwarded without a check, and Resolution, Framerate
 * and Camera2SupportLevel are write-only. CameraToSurfaceAngle is read from SyteTec instead of the
 * bridge. Both bridges are statics of BelledexSDK assigned in its Awake, so every member depends
 * on an SDK having awoken.
 */
namespace Belledex
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// The device camera the SDK films with. Each setting goes to the platform bridge; a setting
    /// the device does not support is refused with an error log.
    /// </summary>
    public class DeviceCamera
    {
        /// <summary>
        /// Invoked when the device camera has been opened.
        /// </summary>
        [HideInInspector] public OnCameraOpenedEvent OnCameraOpened = new OnCameraOpenedEvent();
        /// <summary>
        /// Invoked when the device camera failed.
        /// </summary>
        [HideInInspector] public OnCameraErrorEvent OnCameraError = new OnCameraErrorEvent();

        [System.Serializable]
        public class OnCameraOpenedEvent : UnityEvent { }
        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with an <see cref="Error"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnCameraErrorEvent : UnityEvent<Error> { }

        /// <summary>
        /// Read on every access rather than cached, so each member uses whatever bridge
        /// BelledexSDK.Awake last assigned.
        /// </summary>
        private static IPlatformBridge Bridge { get { return BelledexSDK.PlatformBridge; } }

        /// <summary>
        /// Returns the flag unchanged and logs only when it is false; for example, a refused "Flash
        /// mode " + On logs "Flash mode On is not supported by the device camera."
        /// </summary>
        private static bool Supported( bool supported, string setting )
        {
            if ( !supported )
            {
                Debug.LogError( setting + " is not supported by the device camera." );
            }
            return supported;
        }

        public CaptureDeviceResolution Resolution
        {
            // The enum's numeric value is what the bridge receives, so HD_1280x720 goes as 1 and
            // AUTO as 3.
            set { Bridge.SetCaptureDeviceResolution( (int)value ); }
        }

        public CaptureDeviceFramerate Framerate
        {
            set { Bridge.SetCaptureDeviceFramerate( (int)value ); }
        }

        public CaptureDevicePosition Position
        {
            // An int with no matching member is cast without error and comes back as an unnamed
            // enum value.
            get { return (CaptureDevicePosition)Bridge.GetCaptureDevicePosition(); }
            set { Bridge.SetCaptureDevicePosition( (int)value ); }
        }

        public CaptureFocusMode FocusMode
        {
            get { return (CaptureFocusMode)Bridge.GetCaptureFocusMode(); }
            set
            {
                // Support is asked per mode, so setting Manual calls
                // IsCaptureFocusModeSupported(3) before SetCaptureFocusMode(3).
                if ( Supported( Bridge.IsCaptureFocusModeSupported( (int)value ), "Focus mode " + value ) )
                {
                    Bridge.SetCaptureFocusMode( (int)value );
                }
            }
        }

        public CaptureExposureMode ExposureMode
        {
            get { return (CaptureExposureMode)Bridge.GetCaptureExposureMode(); }
            set
            {
                if ( Supported( Bridge.IsCaptureExposureModeSupported( (int)value ), "Exposure mode " + value ) )
                {
                    Bridge.SetCaptureExposureMode( (int)value );
                }
            }
        }

        /// <summary>
        /// The focus distance used in manual focus mode.
        /// </summary>
        public float ManualFocusDistance
        {
            get { return Bridge.GetManualFocusDistance(); }
            set
            {
                // The check does not take the distance; once manual focus is available, any value
                // is passed on.
                if ( Supported( Bridge.IsManualFocusAvailable(), "Manual focus" ) )
                {
                    Bridge.SetManualFocusDistance( value );
                }
            }
        }

        public CaptureAutoFocusRestriction AutoFocusRestriction
        {
            get { return (CaptureAutoFocusRestriction)Bridge.GetCaptureAutoFocusRestriction(); }
            set
            {
                // Unlike the mode setters, this check is not per value: all three restrictions are
                // accepted or refused together.
                if ( Supported( Bridge.IsCaptureAutoFocusRestrictionSupported(), "Auto focus restriction" ) )
                {
                    Bridge.SetCaptureAutoFocusRestriction( (int)value );
                }
            }
        }

        public float ZoomLevel
        {
            get { return Bridge.GetCaptureZoomLevel(); }
            set
            {
                // The level itself is checked, so individual levels can be refused; a refused 2.5
                // logs "Zoom level 2.5 is not supported by the device camera."
                if ( Supported( Bridge.IsCaptureZoomLevelSupported( value ), "Zoom level " + value ) )
                {
                    Bridge.SetCaptureZoomLevel( value );
                }
            }
        }

        public float MaxZoomLevel
        {
            get { return Bridge.GetCaptureMaxZoomLevel(); }
        }

        public CaptureFlashMode FlashMode
        {
            get { return (CaptureFlashMode)Bridge.GetCaptureFlashMode(); }
            set
            {
                if ( Supported( Bridge.IsCaptureFlashModeSupported( (int)value ), "Flash mode " + value ) )
                {
                    Bridge.SetCaptureFlashMode( (int)value );
                }
            }
        }

        /// <summary>
        /// Focuses at a point given in screen coordinates.
        /// </summary>
        public void FocusAtPointOfInterest( Vector3 point )
        {
            if ( Supported( Bridge.IsFocusAtPointOfInterestSupported(), "Focus at a point of interest" ) )
            {
                // Only x and y reach the bridge; z is dropped.
                Bridge.FocusAtPointOfInterest( point.x, point.y );
            }
        }

        /// <summary>
        /// Exposes for a point given in screen coordinates.
        /// </summary>
        public void ExposeAtPointOfInterest( Vector3 point, CaptureExposureMode exposureMode )
        {
            if ( Supported( Bridge.IsExposeAtPointOfInterestSupported(), "Exposure at a point of interest" ) )
            {
                // Only point-of-interest support is checked; the exposure mode goes to the bridge
                // as its int without IsCaptureExposureModeSupported.
                Bridge.ExposeAtPointOfInterest( point.x, point.y, (int)exposureMode );
            }
        }

        public void EnableCamera2( bool enabled )
        {
            // Forwarded without a support check, like Camera2SupportLevel below.
            Bridge.EnableCamera2( enabled );
        }

        public Camera2SupportLevel Camera2SupportLevel
        {
            set { Bridge.SetCamera2SupportLevel( (int)value ); }
        }

        /// <summary>
        /// The angle between the device camera and the surface, in degrees.
        /// </summary>
        public float CameraToSurfaceAngle
        {
            // Comes from the native SDK through SyteTec, not from the platform bridge.
            get { return BelledexSDK.SyteTec.GetCameraToSurfaceAngle(); }
        }
    }
}
