namespace Belledex
{
    /// <summary>
    /// A plugin registered with the SDK. A plugin with an input module gives the SDK its own camera
    /// frames; the others receive the frames of the device camera.
    /// </summary>
    public abstract class Plugin
    {
        private readonly string _identifier;
        private readonly bool _hasInputModule;
        private readonly bool _requestsCameraFrameRendering;

        internal PluginManager _pluginManager;

        protected Plugin( string identifier, bool hasInputModule, bool requestsCameraFrameRendering )
        {
            _identifier = identifier;
            _hasInputModule = hasInputModule;
            _requestsCameraFrameRendering = requestsCameraFrameRendering;
        }

        /// <summary>
        /// The identifier the SDK knows the plugin by; unique among registered plugins.
        /// </summary>
        public string Identifier { get { return _identifier; } }

        /// <summary>
        /// Whether the plugin gives the SDK its camera frames.
        /// </summary>
        public bool HasInputModule { get { return _hasInputModule; } }

        /// <summary>
        /// Whether the plugin's camera frames are shown by the live preview.
        /// </summary>
        public bool RequestsCameraFrameRendering { get { return _requestsCameraFrameRendering; } }

        /// <summary>
        /// A frame of the device camera.
        /// </summary>
        public virtual void CameraFrameAvailable( CameraFrame cameraFrame )
        {
        }

        /// <summary>
        /// The device camera was released for the plugin's input module.
        /// </summary>
        public virtual void OnCameraReleased()
        {
        }

        public virtual void OnCameraReleaseFailed( Error error )
        {
        }

        public virtual void OnErrorRegisteringPlugin( Error error )
        {
        }

        /// <summary>
        /// Gives the SDK a frame of the plugin's input module.
        /// </summary>
        protected void NotifyNewCameraFrame( CameraFrame cameraFrame )
        {
            _pluginManager.NotifyNewCameraFrame( this, cameraFrame );
        }

        /// <summary>
        /// The angle between the input module's camera and the surface, in degrees.
        /// </summary>
        protected void SetCameraToSurfaceAngle( float cameraToSurfaceAngle )
        {
            BelledexSDK.SyteTec.SetInputModuleCameraToSurfaceAngle( _identifier, cameraToSurfaceAngle );
        }
    }
}
