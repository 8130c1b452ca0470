namespace Belledex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Keeps the registered plugins and hands each native callback to the plugin with its identifier.
    /// </summary>
    internal class PluginManager
    {
        private readonly BelledexSDK _sdk;

        /// <summary>
        /// In registration order; a plugin whose registration failed leaves it again.
        /// </summary>
        private readonly List<Plugin> _plugins = new List<Plugin>();

        internal PluginManager( BelledexSDK sdk )
        {
            _sdk = sdk;
        }

        internal void RegisterPlugin( Plugin plugin )
        {
            plugin._pluginManager = this;
            _plugins.Add( plugin );
            BelledexSDK.SyteTec.RegisterPlugin( plugin.Identifier, plugin.HasInputModule, plugin.RequestsCameraFrameRendering );
        }

        internal void DeregisterPlugin( Plugin plugin )
        {
            if ( _plugins.Remove( plugin ) )
            {
                BelledexSDK.SyteTec.DeregisterPlugin( plugin.Identifier );
            }
        }

        internal bool HasPluginsWithInputModule()
        {
            return _plugins.Any( plugin => plugin.HasInputModule );
        }

        internal bool RequestsCameraFrameRendering()
        {
            return _plugins.Any( plugin => plugin.RequestsCameraFrameRendering );
        }

        internal void CameraFrameAvailable( string identifier, CameraFrame cameraFrame )
        {
            Find( identifier )?.CameraFrameAvailable( cameraFrame );
        }

        internal void OnCameraReleased( string identifier )
        {
            Find( identifier )?.OnCameraReleased();
        }

        internal void OnCameraReleaseFailed( string identifier, Error error )
        {
            Find( identifier )?.OnCameraReleaseFailed( error );
        }

        /// <summary>
        /// Goes to the plugin registered last under the identifier, the one that failed.
        /// </summary>
        internal void OnErrorRegisteringPlugin( string identifier, Error error )
        {
            Plugin plugin = _plugins.LastOrDefault( p => p.Identifier == identifier );
            if ( plugin != null )
            {
                _plugins.Remove( plugin );
                plugin.OnErrorRegisteringPlugin( error );
            }
        }

        private Plugin Find( string identifier )
        {
            return _plugins.FirstOrDefault( plugin => plugin.Identifier == identifier );
        }

        /// <summary>
        /// Sends an input plugin's frame to the native SDK, with its planes copied to native memory
        /// for the call, and to the live preview when the plugin's frames are rendered.
        /// </summary>
        internal void NotifyNewCameraFrame( Plugin plugin, CameraFrame cameraFrame )
        {
            int planeSize = Marshal.SizeOf<CameraFramePlane>();
            IntPtr planes = Marshal.AllocHGlobal( planeSize * System.Math.Max( 1, cameraFrame.ColorData.Count ) );
            try
            {
                for ( int i = 0; i < cameraFrame.ColorData.Count; i++ )
                {
                    Marshal.StructureToPtr( cameraFrame.ColorData[i], planes + i * planeSize, false );
                }

                var unityFrame = new UnityFrame
                {
                    FrameId = cameraFrame.FrameId,
                    Timestamp = cameraFrame.ColorTimestamp,
                    ColorMetadata = cameraFrame.ColorMetadata,
                    Planes = planes,
                    SizeOfPlaneData = planeSize,
                    PlaneCount = cameraFrame.ColorData.Count,
                    HasPose = cameraFrame._hasPose,
                    Matrix = cameraFrame.Matrix
                };
                BelledexSDK.SyteTec.NotifyNewCameraFrame( plugin.Identifier, unityFrame, false );
            }
            finally
            {
                Marshal.FreeHGlobal( planes );
            }

            if ( plugin.RequestsCameraFrameRendering && _sdk.LivePreview != null )
            {
                _sdk.LivePreview.NotifyNewCameraFrame( cameraFrame );
            }
        }
    }
}
