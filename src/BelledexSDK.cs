namespace Belledex
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// The SDK component. Starts the native SDK with the license key through the bridges of the
    /// running platform, drives the trackers and the live preview every frame, and stops and
    /// destroys the native SDK when it is destroyed.
    /// </summary>
    public class BelledexSDK : MonoBehaviour, IBelledexSDK
    {
        /// <summary>
        /// Passed to the native SDK as given.
        /// </summary>
        [SerializeField, HideInInspector]
        private string _licenseKey;

        /// <see cref="ARCamera"/>
        [SerializeField, HideInInspector]
        private Camera _arCamera;

        [SerializeField, HideInInspector]
        private bool _printErrorsToConsole = true;

        /// <summary>
        /// Disabled leaves the AR camera where the application puts it.
        /// </summary>
        [SerializeField, HideInInspector]
        private ArBridge _arBridge = ArBridge.Internal;

        private bool _running;
        private LivePreview _livePreview;

        internal static ISyteTec SyteTec { get; set; }

        internal static IPlatformBridge PlatformBridge { get; set; }

        internal TrackerManager TrackerManager { get; private set; }

        internal PluginManager PluginManager { get; private set; }

        /// <summary>
        /// The live preview on the SDK's GameObject, or null.
        /// </summary>
        internal LivePreview LivePreview
        {
            get { return _livePreview; }
        }

        /// <summary>
        /// The license key the native SDK is started with.
        /// </summary>
        public string LicenseKey
        {
            get { return _licenseKey; }
            set { _licenseKey = value; }
        }

        /// <summary>
        /// The camera that renders the augmentations; the camera feed is drawn as its background.
        /// </summary>
        public Camera ARCamera
        {
            get { return _arCamera; }
            set { _arCamera = value; }
        }

        /// <summary>
        /// Whether errors reported by the native SDK are printed to the console.
        /// </summary>
        public bool PrintErrorsToConsole
        {
            get { return _printErrorsToConsole; }
            set { _printErrorsToConsole = value; }
        }

        internal ArBridge ArBridge
        {
            get { return _arBridge; }
            set { _arBridge = value; }
        }

        /// <summary>
        /// The device camera that the native SDK films with.
        /// </summary>
        public DeviceCamera DeviceCamera { get; } = new DeviceCamera();

        /// <summary>
        /// Invoked with the answer of <see cref="CheckArBridgeAvailability"/>.
        /// </summary>
        [HideInInspector] public OnArBridgeAvailabilityCheckedEvent OnArBridgeAvailabilityChecked = new OnArBridgeAvailabilityCheckedEvent();

        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with an <see cref="ArBridgeAvailability"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnArBridgeAvailabilityCheckedEvent : UnityEvent<ArBridgeAvailability> { }

        public static string BuildConfiguration { get { return SyteTec.GetSDKBuildConfiguration(); } }

        public static string BuildNumber { get { return SyteTec.GetSDKBuildNumber(); } }

        public static string BuildDate { get { return SyteTec.GetSDKBuildDate(); } }

        public static string BuildVersion { get { return SyteTec.GetSDKBuildVersion(); } }

        private void Awake()
        {
            string platformName = Application.platform.ToString();
            SyteTec = BridgeFactory.ConstructSyteTec( platformName );
            PlatformBridge = BridgeFactory.ConstructPlatformBridge( platformName );
            PlatformBridge.Init( this );

            PluginManager = new PluginManager( this );
            TrackerManager = new TrackerManager();
            TrackerManager.Init();

            var platform = PlatformBridge.InstantiatePlatform( Application.temporaryCachePath );
            PlatformBridge.SetLicenseKey( _licenseKey );
            SyteTec.InstantiateBelledexNativeSDK( _licenseKey, platform, PlatformBridge.GetSDKMutex() );
            PlatformBridge.InitializeRendering();
            PlatformBridge.InitializePlatformCamera();
            SyteTec.StartBelledexNativeSDK( _arBridge, false, 0 );
            PlatformBridge.Start();
            _running = true;

            if ( _arCamera != null && _arCamera.GetComponent<SceneRenderer>() == null )
            {
                _arCamera.gameObject.AddComponent<SceneRenderer>();
            }

            _livePreview = GetComponent<LivePreview>();
            if ( _livePreview != null )
            {
                _livePreview.Initialize( this );
            }
        }

        private void Update()
        {
            PlatformBridge.SurfaceChanged( (uint)Screen.width, (uint)Screen.height );
            PlatformBridge.Update();

            if ( _livePreview != null )
            {
                _livePreview.UpdateLivePreview();
                _livePreview.UpdateRenderTexture();
            }

            TrackerManager.ExecuteQueue();
            TrackerManager.UpdateTrackables( SyteTec.GetImageTargets(), SyteTec.GetObjectTargets(), SyteTec.GetFov(), SyteTec.GetViewMatrix() );
        }

        private void OnDestroy()
        {
            if ( _livePreview != null )
            {
                _livePreview.DestroyLivePreview();
            }

            _running = false;
            SyteTec.StopBelledexNativeSDK();
            PlatformBridge.Stop();
            SyteTec.DestroyBelledexNativeSDK();
            PlatformBridge.DestroyPlatform();
        }

        /// <summary>
        /// True while the SDK runs with an AR bridge: the AR camera then follows the native view matrix.
        /// </summary>
        internal bool ShouldDriveCameraPose()
        {
            return _running && _arBridge != ArBridge.Disabled;
        }

        /// <summary>
        /// Asks the platform whether the AR bridge is available. The answer arrives through
        /// <see cref="OnArBridgeAvailabilityChecked"/>.
        /// </summary>
        public void CheckArBridgeAvailability()
        {
            PlatformBridge.IsArBridgeEnabled();
        }

        public void OnArBridgeEnabledCheckFinished( ArBridgeAvailability arBridgeAvailability )
        {
            OnArBridgeAvailabilityChecked.Invoke( arBridgeAvailability );
        }

        /// <summary>
        /// Registers a plugin with the SDK.
        /// </summary>
        public void RegisterPlugin( Plugin plugin )
        {
            PluginManager.RegisterPlugin( plugin );
        }

        public void DeregisterPlugin( Plugin plugin )
        {
            PluginManager.DeregisterPlugin( plugin );
        }
    }
}
