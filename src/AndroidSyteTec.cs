/*
 * Routes every ISyteTec call to a P/Invoke export of the native Android bridge library. A static
 * constructor registers a factory for this class under the "Android" key, so the bridge is built
 * through BridgeFactory and not constructed directly. The class performs no lifecycle or
 * call-order checks: instantiate, start, stop and destroy calls go to native in whatever order
 * callers use. Its only state is the IsUsingRemote property and two cached target arrays. Those
 * arrays are refilled on each query by copying structs out of a short-lived unmanaged buffer that
 * the native side writes into.
 */
namespace Belledex
{
    /// <summary>
    /// Android implementation of ISyteTec. Every member forwards to an export of the native
    /// library, converting arguments only where the native signature differs: asset paths, null
    /// strings, int to uint, and parameter order.
    /// </summary>
    [StaticSyteTecInitializer]
    internal sealed class AndroidSyteTec
        : ISyteTec
    {
        #region Native Interface
        /// <summary>
        /// Every DllImport below names this library. On Android the runtime resolves the name to a
        /// shared library in the app's native libraries, so all exports must be present in that one
        /// binary.
        /// </summary>
        private const string _dllName = "UnityAndroidBridge";

        /// <summary>
        /// The function-pointer block is forwarded untouched. The caller keeps ownership of the
        /// memory behind the pointer, because nothing here copies or frees it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_InitializeCSharpFunctions(System.IntPtr csharpFunctions);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_InstantiateBelledexNativeSDK(string licenseKey, System.IntPtr platformComponent, System.IntPtr sdkMutex);

        /// <summary>
        /// With default P/Invoke marshalling, a bool parameter crosses as a 4-byte integer. The
        /// native signature must therefore take a 4-byte integer, not a 1-byte C++ bool. The same
        /// applies to the other bool parameters in this region.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_StartBelledexNativeSDK(int arBridge, bool loggingEnabled, int loggingLevel);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_StopBelledexNativeSDK();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_DestroyBelledexNativeSDK();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_InstantiateTargetCollectionResource(string path, long identifier);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_InstantiateImageTrackerWithTargetCollectionResource(long trackerId, string physicalTargetImageHeights, uint maximumNumberOfConcurrentTrackableTargets, int rangeExtension, int trackerEfficiencyMode, long targetCollectionResourceIdentifier);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern float UnityBelledexBindings_ComputeDistanceBetweenTargets(string firstTargetName, long firstTargetId, string secondTargetName, long secondTargetId);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern float UnityBelledexBindings_ComputeCameraDistanceToTarget(string targetName, long targetId);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_DestroyImageTracker(long trackerId);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_DestroyTargetCollectionResource(long identifier);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_InstantiateCloudRecognitionService(string clientToken, string groupId, string targetCollectionId, int region, string customServerURL, long identifier);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_InstantiateImageTrackerWithCloudRecognitionService(long trackerId, long cloudRecognitionServiceIdentifier, string physicalTargetImageHeights, int rangeExtension, int trackerEfficiencyMode);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_Recognize(long id);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_StartContinuousRecognition(double interval, long id);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_StopContinuousRecognition(long id);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_DestroyCloudRecognitionService(long identifier);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_InstantiateObjectTrackerWithTargetCollectionResource(long trackerId, uint maximumNumberOfConcurrentTrackableTargets, int trackerEfficiencyMode, long targetCollectionResourceIdentifier);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_DestroyObjectTracker(long trackerId);

        /// <summary>
        /// The enum parameter is marshalled as its underlying integral value, so its member values
        /// must match the native enumeration exactly.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_ChangeRecognitionType(long trackerId, string targetName, ObjectTrackerRecognitionType recognitionType);

        /// <summary>
        /// The Matrix struct is passed by value. Its managed field layout must match the native
        /// struct read by this export and returned by GetViewMatrix.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_UpdateAlignmentPose(long trackerId, Matrix pose);

        /// <summary>
        /// The count export and the fill export below are used as a pair. The count determines how
        /// many bytes are allocated before the fill call writes into that memory.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern uint UnityBelledexBindings_GetImageTargetCount();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_GetImageTargets(System.IntPtr buffer);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern uint UnityBelledexBindings_GetObjectTargetCount();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_GetObjectTargets(System.IntPtr buffer);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern float UnityBelledexBindings_GetFov();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern Matrix UnityBelledexBindings_GetViewMatrix();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern float UnityBelledexBindings_GetCameraToSurfaceAngle();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_RegisterPlugin(string identifier, bool hasInputModule, bool requestsCameraFrameRendering);

        /// <summary>
        /// The UnityFrame is copied by value for the call. Native code receives a snapshot of the
        /// struct, not a reference to the managed instance.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_NotifyNewCameraFrame(string identifier, UnityFrame unityFrame, bool invertFrame);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_SetInputModuleCameraToSurfaceAngle(string identifier, float cameraToSurfaceAngle);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void UnityBelledexBindings_DeregisterPlugin(string identifier);

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern long UnityBelledexBindings_GetRenderFrameId();

        /// <summary>
        /// Each of these string-returning exports gives back a native character pointer. The
        /// marshaller converts it into a new managed string on every call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern string UnityBelledexBindings_GetSDKBuildConfiguration();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern string UnityBelledexBindings_GetSDKBuildNumber();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern string UnityBelledexBindings_GetSDKBuildDate();

        [System.Runtime.InteropServices.DllImport(_dllName, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern string UnityBelledexBindings_GetSDKBuildVersion();
        #endregion

        #region Initialization
        /// <summary>
        /// The static constructor runs once, the first time the type is touched. Until then, no
        /// "Android" constructor exists in BridgeFactory.
        /// </summary>
        static AndroidSyteTec()
        {
            // The registered lambda creates a fresh AndroidSyteTec on each invocation. Each
            // instance has its own cached target arrays and IsUsingRemote value, while all
            // instances share the same native state.
            BridgeFactory.RegisterSyteTecConstructor("Android", () => new AndroidSyteTec());
        }
        #endregion

        #region Properties
        public bool IsUsingRemote { get; set; }
        #endregion

        #region Methods

        #region Setup
        void ISyteTec.InitializeCSharpFunctions(System.IntPtr csharpFunctions)
        {
            UnityBelledexBindings_InitializeCSharpFunctions(csharpFunctions);
        }

        void ISyteTec.InstantiateBelledexNativeSDK(string licenseKey, System.IntPtr platformComponent, System.IntPtr sdkMutex)
        {
            UnityBelledexBindings_InstantiateBelledexNativeSDK(licenseKey, platformComponent, sdkMutex);
        }

        void ISyteTec.StartBelledexNativeSDK(ArBridge arBridge, bool loggingEnabled, int loggingLevel)
        {
            // The enum is cast to int, so native code receives the member's numeric value.
            // Renumbering ArBridge members would silently change which bridge native code selects.
            UnityBelledexBindings_StartBelledexNativeSDK((int)arBridge, loggingEnabled, loggingLevel);
        }

        void ISyteTec.StopBelledexNativeSDK()
        {
            UnityBelledexBindings_StopBelledexNativeSDK();
        }

        void ISyteTec.DestroyBelledexNativeSDK()
        {
            UnityBelledexBindings_DestroyBelledexNativeSDK();
        }

        void ISyteTec.InstantiateTargetCollectionResource(string path, long id)
        {
            // Paths under Unity's streaming assets folder are rewritten to Android asset URLs. All
            // other paths, such as files in persistent storage, pass through unchanged. A null
            // path throws here before native code is reached.
            if (path.StartsWith(UnityEngine.Application.streamingAssetsPath))
            {
                // The extra 1 skips the separator after the prefix. For example, with a prefix "S"
                // and a path "S/targets/a.wtc", relativePath becomes "targets/a.wtc". A path
                // exactly equal to the prefix makes Substring throw ArgumentOutOfRangeException.
                var relativePath = path.Substring(UnityEngine.Application.streamingAssetsPath.Length + 1);
                path = "file:///android_asset/" + relativePath;
            }

            UnityBelledexBindings_InstantiateTargetCollectionResource(path, id);
        }

        void ISyteTec.InstantiateImageTrackerWithTargetCollectionResource(long trackerId, string physicalTargetImageHeights, int maximumNumberOfConcurrentTrackableTargets, int rangeExtension, int trackerEfficiencyMode, long targetCollectionResourceId)
        {
            // The int-to-uint cast runs in the default unchecked context. 5 stays 5, but -1 wraps
            // to 4294967295, so callers must supply a non-negative count.
            UnityBelledexBindings_InstantiateImageTrackerWithTargetCollectionResource(trackerId, physicalTargetImageHeights, (uint)maximumNumberOfConcurrentTrackableTargets, rangeExtension, trackerEfficiencyMode, targetCollectionResourceId);
        }

        float ISyteTec.ComputeDistanceBetweenTargets(string firstImageTargetName, long firstImageTargetId, string secondImageTargetName, long secondImageTargetId)
        {
            return UnityBelledexBindings_ComputeDistanceBetweenTargets(firstImageTargetName, firstImageTargetId, secondImageTargetName, secondImageTargetId);
        }

        float ISyteTec.ComputeCameraDistanceToTarget(string imageTargetName, long imageTargetId)
        {
            return UnityBelledexBindings_ComputeCameraDistanceToTarget(imageTargetName, imageTargetId);
        }

        void ISyteTec.DestroyImageTracker(long trackerId)
        {
            UnityBelledexBindings_DestroyImageTracker(trackerId);
        }

        void ISyteTec.DestroyTargetCollectionResource(long id)
        {
            UnityBelledexBindings_DestroyTargetCollectionResource(id);
        }

        void ISyteTec.InstantiateCloudRecognitionService(string clientToken, string groupId, string targetCollectionId, int region, string customServerURL, long id)
        {
            // A null client token, group id or target collection id is replaced with an empty
            // string. customServerURL is forwarded as given, so native code can receive a null
            // pointer for it.
            UnityBelledexBindings_InstantiateCloudRecognitionService(clientToken ?? "", groupId ?? "", targetCollectionId ?? "", region, customServerURL, id);
        }

        void ISyteTec.InstantiateImageTrackerWithCloudRecognitionService(long trackerId, string physicalTargetImageHeights, int rangeExtension, int trackerEfficiencyMode, long cloudRecognitionServiceId)
        {
            // The native export takes the cloud recognition service id second, whereas the
            // interface takes it last. Reordering either signature without updating this call
            // would swap ids and heights.
            UnityBelledexBindings_InstantiateImageTrackerWithCloudRecognitionService(trackerId, cloudRecognitionServiceId, physicalTargetImageHeights, rangeExtension, trackerEfficiencyMode);
        }

        void ISyteTec.Recognize(long id)
        {
            UnityBelledexBindings_Recognize(id);
        }

        void ISyteTec.StartContinuousRecognition(double interval, long id)
        {
            // The interval and service id are forwarded unchanged. Continuous recognition for this
            // id runs on the native side until StopContinuousRecognition receives the same id.
            UnityBelledexBindings_StartContinuousRecognition(interval, id);
        }

        void ISyteTec.StopContinuousRecognition(long id)
        {
            UnityBelledexBindings_StopContinuousRecognition(id);
        }

        void ISyteTec.DestroyCloudRecognitionService(long id)
        {
            UnityBelledexBindings_DestroyCloudRecognitionService(id);
        }

        void ISyteTec.InstantiateObjectTrackerWithTargetCollectionResource(long trackerId, int maximumNumberOfConcurrentTrackableTargets, int trackerEfficiencyMode, long targetCollectionResourceId)
        {
            // This uses the same unchecked cast as the image tracker: a negative maximum wraps to
            // a very large unsigned value rather than failing.
            UnityBelledexBindings_InstantiateObjectTrackerWithTargetCollectionResource(trackerId, (uint)maximumNumberOfConcurrentTrackableTargets, trackerEfficiencyMode, targetCollectionResourceId);
        }

        void ISyteTec.DestroyObjectTracker(long trackerId)
        {
            UnityBelledexBindings_DestroyObjectTracker(trackerId);
        }

        void ISyteTec.ChangeRecognitionType(long trackerId, string targetName, ObjectTrackerRecognitionType recognitionType)
        {
            // The recognitionType enum is passed straight through and is marshalled as its
            // underlying value, as for the extern declaration.
            UnityBelledexBindings_ChangeRecognitionType(trackerId, targetName, recognitionType);
        }

        void ISyteTec.UpdateAlignmentPose(long trackerId, Matrix pose)
        {
            UnityBelledexBindings_UpdateAlignmentPose(trackerId, pose);
        }

        /// <summary>
        /// The array is reused across GetImageTargets calls and replaced only when the target count
        /// changes. It starts empty, so an empty array is returned until native reports targets.
        /// </summary>
        MarshalImageTarget[] _cachedImageTargets = new MarshalImageTarget[0];

        /// <summary>
        /// The method asks native for a count, allocates an unmanaged buffer of count times the
        /// struct size, and lets native fill it. It then copies each struct into the cached array
        /// and frees the buffer. The returned array is the shared cache: a later call with the same
        /// count overwrites the elements a caller is still holding.
        /// </summary>
        public MarshalImageTarget[] GetImageTargets()
        {
            var numberOfImageTargets = (int)UnityBelledexBindings_GetImageTargetCount();
            var imageTargetSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MarshalImageTarget));
            // For example, with 3 targets of 40 bytes each, this yields a 120-byte buffer. Native
            // must write no more than the counted entries, because the buffer holds exactly that
            // many.
            var totalBufferSize = numberOfImageTargets * imageTargetSize;

            // Reallocation happens only on a size change. With 3 targets and then 3 again, the
            // same array instance is refilled; going from 3 to 2 creates a new 2-element array.
            if (_cachedImageTargets.Length != numberOfImageTargets)
            {
                _cachedImageTargets = new MarshalImageTarget[numberOfImageTargets];
            }

            var imageTargetBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(totalBufferSize);
            UnityBelledexBindings_GetImageTargets(imageTargetBuffer);

            for (int i = 0; i < numberOfImageTargets; ++i)
            {
                // IntPtr plus int advances by bytes. In the 40-byte example, entries are read at
                // offsets 0, 40 and 80.
                var nextImageTargetPtr = imageTargetBuffer + (i * imageTargetSize);
                // PtrToStructure copies the native bytes into a managed struct. The cached element
                // therefore remains valid after the buffer is freed.
                _cachedImageTargets[i] = (MarshalImageTarget)System.Runtime.InteropServices.Marshal.PtrToStructure(nextImageTargetPtr, typeof(MarshalImageTarget));
            }

            // The buffer lives only for this call. Freeing it after the copy loop is safe because
            // no managed value still points into it.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(imageTargetBuffer);

            // Callers needing a stable snapshot must copy this array before the next query.
            return _cachedImageTargets;
        }

        /// <summary>
        /// This cache follows the same reuse rule as _cachedImageTargets, but for object targets.
        /// </summary>
        MarshalObjectTarget[] _cachedObjectTargets = new MarshalObjectTarget[0];

        /// <summary>
        /// This method mirrors GetImageTargets using the object-target count and fill exports. The
        /// returned array is likewise shared and refilled on later calls.
        /// </summary>
        public MarshalObjectTarget[] GetObjectTargets()
        {
            var numberOfObjectTargets = (int)UnityBelledexBindings_GetObjectTargetCount();
            var objectTargetSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MarshalObjectTarget));
            var totalBufferSize = numberOfObjectTargets * objectTargetSize;

            if (_cachedObjectTargets.Length != numberOfObjectTargets)
            {
                _cachedObjectTargets = new MarshalObjectTarget[numberOfObjectTargets];
            }

            // With a count of 0, the loop below copies nothing and the empty cached array is
            // returned.
            var objectTargetBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(totalBufferSize);
            UnityBelledexBindings_GetObjectTargets(objectTargetBuffer);

            for (int i = 0; i < numberOfObjectTargets; ++i)
            {
                var nextObjectTargetPtr = objectTargetBuffer + (i * objectTargetSize);
                _cachedObjectTargets[i] = (MarshalObjectTarget)System.Runtime.InteropServices.Marshal.PtrToStructure(nextObjectTargetPtr, typeof(MarshalObjectTarget));
            }

            // The unmanaged buffer is released here. The only surviving data is the copied structs
            // in _cachedObjectTargets.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(objectTargetBuffer);

            return _cachedObjectTargets;
        }

        float ISyteTec.GetFov()
        {
            return UnityBelledexBindings_GetFov();
        }

        /// <summary>
        /// The Matrix is returned by value from native, so each call produces an independent copy
        /// that the caller may modify.
        /// </summary>
        public Matrix GetViewMatrix()
        {
            return UnityBelledexBindings_GetViewMatrix();
        }

        float ISyteTec.GetCameraToSurfaceAngle()
        {
            return UnityBelledexBindings_GetCameraToSurfaceAngle();
        }

        /// <summary>
        /// The identifier string is the key native code uses for this plugin. The same value must
        /// be passed to NotifyNewCameraFrame, SetInputModuleCameraToSurfaceAngle and
        /// DeregisterPlugin.
        /// </summary>
        void ISyteTec.RegisterPlugin(string identifier, bool hasInputModule, bool requestsCameraFrameRendering)
        {
            UnityBelledexBindings_RegisterPlugin(identifier, hasInputModule, requestsCameraFrameRendering);
        }

        void ISyteTec.NotifyNewCameraFrame(string identifier, UnityFrame unityFrame, bool invertFrame)
        {
            UnityBelledexBindings_NotifyNewCameraFrame(identifier, unityFrame, invertFrame);
        }

        void ISyteTec.SetInputModuleCameraToSurfaceAngle(string identifier, float cameraToSurfaceAngle)
        {
            UnityBelledexBindings_SetInputModuleCameraToSurfaceAngle(identifier, cameraToSurfaceAngle);
        }

        void ISyteTec.DeregisterPlugin(string identifier)
        {
            // Deregistration forwards only the identifier. It must match the string given to
            // RegisterPlugin for native code to find the plugin.
            UnityBelledexBindings_DeregisterPlugin(identifier);
        }

        /// <summary>
        /// The frame id is a 64-bit value read fresh from native on each call; nothing is cached
        /// here.
        /// </summary>
        public long GetRenderFrameId()
        {
            return UnityBelledexBindings_GetRenderFrameId();
        }

        /// <summary>
        /// The build information strings are fetched anew from native each time, and none of them
        /// is stored by this class.
        /// </summary>
        string ISyteTec.GetSDKBuildConfiguration()
        {
            return UnityBelledexBindings_GetSDKBuildConfiguration();
        }

        string ISyteTec.GetSDKBuildNumber()
        {
            return UnityBelledexBindings_GetSDKBuildNumber();
        }

        string ISyteTec.GetSDKBuildDate()
        {
            return UnityBelledexBindings_GetSDKBuildDate();
        }

        string ISyteTec.GetSDKBuildVersion()
        {
            return UnityBelledexBindings_GetSDKBuildVersion();
        }
        #endregion

        #endregion
    }
}
