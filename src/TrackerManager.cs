/*
 * Connects a native tracking library to managed code. Init hands native code a pinned table of
 * function pointers. The static callbacks behind those pointers either run at once or queue a job
 * that runs when ExecuteQueue is called. Target collection resources, cloud recognition services
 * and trackers each get an increasing id when registered, and callbacks use those ids to find the
 * object whose events they fire. UpdateTrackables takes each frame's results, may move the AR
 * camera from the view matrix, and passes image and object targets to the registered trackers of
 * the matching kind.
 */
using AOT;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace Belledex
{
    internal class TrackerManager
    {
        /// <summary>
        /// Next id for a target collection resource. It starts at 0 and is only ever incremented,
        /// so registrations in one manager get distinct ids.
        /// </summary>
        private long _targetCollectionResourceId = 0L;

        /// <summary>
        /// Next id for a cloud recognition service; the constructor sets it.
        /// </summary>
        private long _cloudRecognitionServiceId;

        /// <summary>
        /// Next id for a tracker, returned by RegisterTracker and used as the tracker's key in
        /// _trackers.
        /// </summary>
        private long _trackerId = 0L;

        /// <summary>
        /// Set by Init from the scene, and null if the scene has no BelledexSDK. PrintError and
        /// OnCameraError check for null.
        /// </summary>
        private BelledexSDK _sdk;

        /// <summary>
        /// Holds jobs that native callbacks add and that ExecuteQueue runs later.
        /// </summary>
        private TrackerManagerQueue _queue;

        /// <summary>
        /// Static callbacks reach the manager only through this field. Init must run before native
        /// code invokes any callback, because each callback dereferences it.
        /// </summary>
        private static TrackerManager Instance;

        /// <summary>
        /// Maps the id given at registration to its resource, so native callbacks carrying that id
        /// can fire its events.
        /// </summary>
        private readonly Dictionary<long, TargetCollectionResource> _registeredTargetCollectionResources = new Dictionary<long, TargetCollectionResource>();

        /// <summary>
        /// Maps the id given at registration to its service, for lookup by native callbacks.
        /// </summary>
        private readonly Dictionary<long, CloudRecognitionService> _registeredCloudRecognitionServices = new Dictionary<long, CloudRecognitionService>();

        /// <summary>
        /// Trackers by the id RegisterTracker returned. UpdateTrackables and the tracker callbacks
        /// read it, and DeregisterTracker removes from it.
        /// </summary>
        private readonly Dictionary<long, Tracker> _trackers = new Dictionary<long, Tracker>();

        public TrackerManager()
        {
            // This is the same value the field would have by default, so the first registered
            // service gets id 0.
            _cloudRecognitionServiceId = 0L;
        }

        /// <summary>
        /// Wires the native side to this instance: it records the singleton and the SDK, builds the
        /// table of callback pointers and passes the table to both native bridges.
        /// </summary>
        internal void Init()
        {
            // This is done first, so that a callback fired during the InitializeCSharpFunctions
            // calls below already finds this instance.
            Instance = this;
            _queue = new TrackerManagerQueue();
            // FindObjectOfType returns null when no active BelledexSDK exists, which leaves _sdk
            // null.
            _sdk = UnityEngine.Object.FindObjectOfType<BelledexSDK>();
            // Drops delegates kept by an earlier Init, so the list holds only the delegates
            // created in this call.
            _nativeCallbacks.Clear();

            // Each field is a native function pointer obtained through KeepAlive, so each delegate
            // stays referenced for as long as the list keeps it.
            CSharpFunctions cSharpFunctions = new CSharpFunctions()
            {
                DebugLogError = KeepAlive(new NativeToManagedCallback_DebugLogError(DebugLogError)),
                TargetCollectionResourceFailed = KeepAlive(new NativeToManagedCallback_TargetCollectionResourceFailed(TargetCollectionResourceFailed)),
                TargetCollectionResourceInitialized = KeepAlive(new NativeToManagedCallback_TargetCollectionResourceInitialized(TargetCollectionResourceInitialized)),
                CloudRecognitionServiceFailed = KeepAlive(new NativeToManagedCallback_CloudRecognitionServiceFailed(CloudRecognitionServiceFailed)),
                CloudRecognitionServiceInitialized = KeepAlive(new NativeToManagedCallback_CloudRecognitionServiceInitialized(CloudRecognitionServiceInitialized)),
                CloudRecognitionServiceResponseInterruption = KeepAlive(new NativeToManagedCallback_CloudRecognitionServiceResponseInterruption(CloudRecognitionServiceResponseInterruption)),
                CloudRecognitionServiceResponseSuccessful = KeepAlive(new NativeToManagedCallback_CloudRecognitionServiceResponseSuccessful(CloudRecognitionServiceResponseSuccessful)),
                CloudRecognitionServiceResponseFailed = KeepAlive(new NativeToManagedCallback_CloudRecognitionServiceResponseFailed(CloudRecognitionServiceResponseFailed)),
                TrackerInitializationError = KeepAlive(new NativeToManagedCallback_TrackerInitializationError(TrackerInitializationError)),
                ImageTrackerFinishedLoading = KeepAlive(new NativeToManagedCallback_ImageTrackerFinishedLoading(ImageTrackerFinishedLoading)),
                ErrorLoadingImageTracker = KeepAlive(new NativeToManagedCallback_ErrorLoadingImageTracker(ErrorLoadingImageTracker)),
                ObjectTrackerFinishedLoading = KeepAlive(new NativeToManagedCallback_ObjectTrackerFinishedLoading(ObjectTrackerFinishedLoading)),
                ErrorLoadingObjectTracker = KeepAlive(new NativeToManagedCallback_ErrorLoadingObjectTracker(ErrorLoadingObjectTracker)),
                IsArBridgeSupported = KeepAlive(new NativeToManagedCallback_IsArBridgeSupported(IsArBridgeSupported)),
                OnCameraError = KeepAlive(new NativeToManagedCallback_OnCameraError(OnCameraError)),
                OnCameraOpened = KeepAlive(new NativeToManagedCallback_OnCameraOpened(OnCameraOpened)),
                CameraFrameAvailable = KeepAlive(new NativeToManagedCallback_CameraFrameAvailable(CameraFrameAvailable)),
                OnCameraReleased = KeepAlive(new NativeToManagedCallback_OnCameraReleased(OnCameraReleased)),
                OnCameraReleaseFailed = KeepAlive(new NativeToManagedCallback_OnCameraReleaseFailed(OnCameraReleaseFailed)),
                OnErrorRegisteringPlugin = KeepAlive(new NativeToManagedCallback_OnErrorRegisteringPlugin(OnErrorRegisteringPlugin))
            };
            // The default handle means nothing was allocated, which the finally block relies on.
            GCHandle handle = default(GCHandle);

            try
            {
                // Pinning fixes the struct's address, so the pointer taken next stays valid while
                // the two bridges read it.
                handle = GCHandle.Alloc(cSharpFunctions, GCHandleType.Pinned);
                IntPtr cSharpFunctionsPointer = handle.AddrOfPinnedObject();
                // The same table goes to both bridges. The pin lasts only until the finally block,
                // so the struct's address holds only during these two calls.
                BelledexSDK.PlatformBridge.InitializeCSharpFunctions(cSharpFunctionsPointer);
                BelledexSDK.SyteTec.InitializeCSharpFunctions(cSharpFunctionsPointer);
            }
            catch (Exception e)
            {
                // The failure is logged and not rethrown, so Init returns normally even when
                // native setup failed.
                UnityEngine.Debug.LogError($"Error initializing C# functions! {e}");
            }
            finally
            {
                // Free runs only if Alloc succeeded. An exception thrown by Alloc itself leaves
                // the handle at its default value.
                if (handle != default(GCHandle))
                {
                    handle.Free();
                }
            }
        }

        /// <summary>
        /// Native code keeps the function pointers, so their delegates are kept here; a collected
        /// delegate would leave native code calling freed memory.
        /// </summary>
        private static readonly List<Delegate> _nativeCallbacks = new List<Delegate>();

        /// <summary>
        /// Stores the delegate in the static list before converting it, then returns the pointer
        /// that native code will call.
        /// </summary>
        private static IntPtr KeepAlive(Delegate callback)
        {
            _nativeCallbacks.Add(callback);
            return Marshal.GetFunctionPointerForDelegate(callback);
        }

        /// <summary>
        /// Jobs are stored here and not run, so the objects' events fire only when ExecuteQueue
        /// drains the queue.
        /// </summary>
        private void AddToQueue(Action job)
        {
            _queue.Add(job);
        }

        /// <summary>
        /// Runs the jobs queued by native callbacks. Until this is called, the events of resources,
        /// services, trackers and the camera stay pending.
        /// </summary>
        internal void ExecuteQueue()
        {
            _queue.Execute();
        }

        /// <summary>
        /// The resource is stored under the current id, which is then handed to OnInitialize before
        /// the counter advances. For example, the first resource is stored and initialized with id
        /// 0, and the counter becomes 1. Registering the same resource twice stores it under two
        /// ids.
        /// </summary>
        internal void RegisterTargetCollectionResource(TargetCollectionResource targetCollectionResource)
        {
            _registeredTargetCollectionResources.Add(_targetCollectionResourceId, targetCollectionResource);
            targetCollectionResource.OnInitialize(_targetCollectionResourceId++);
        }

        /// <summary>
        /// Works like RegisterTargetCollectionResource: the service is stored under the current id,
        /// OnInitialize receives that id, and the counter then advances by one.
        /// </summary>
        internal void RegisterCloudRecognitionService(CloudRecognitionService cloudRecognitionService)
        {
            _registeredCloudRecognitionServices.Add(_cloudRecognitionServiceId, cloudRecognitionService);
            cloudRecognitionService.OnInitialize(_cloudRecognitionServiceId++);
        }

        /// <summary>
        /// Returns the id that was used, not the next one. For example, with _trackerId at 2 the
        /// tracker is stored under 2, 2 is returned and the counter becomes 3.
        /// </summary>
        internal long RegisterTracker(Tracker tracker)
        {
            _trackers.Add(_trackerId, tracker);
            return _trackerId++;
        }

        /// <summary>
        /// Looks the tracker up by its TrackerId. Dictionary.Remove returns false for an unknown
        /// id, so deregistering twice does nothing the second time.
        /// </summary>
        public void DeregisterTracker(Tracker tracker)
        {
            _trackers.Remove(tracker.TrackerId);
        }

        /// <summary>
        /// Runs per frame with native results: it may set the AR camera's pose, then hands each
        /// target array to the trackers of the matching kind.
        /// </summary>
        internal void UpdateTrackables(MarshalImageTarget[] imageTargets, MarshalObjectTarget[] objectTargets, float fov, Matrix viewMatrix)
        {
            // When the SDK does not drive the camera pose, the view matrix is ignored and only the
            // targets are passed on.
            if (_sdk.ShouldDriveCameraPose())
            {
                // The 16 values of the 4x4 view matrix are copied into a flat array, built into a
                // Unity matrix in transposed order, and split into a world position and rotation.
                float[] viewMatrixValues = new float[16];
                Matrix.CopyMatrix(viewMatrix, viewMatrixValues);
                Matrix4x4 matrix = Math.CreateTransposeMatrix(viewMatrixValues);
                Math.DecomposeMatrix(ref matrix, out Vector3 position, out Quaternion rotation);
                Transform transform = _sdk.ARCamera.transform;
                transform.position = position;
                transform.rotation = rotation;
            }
            // Dispatch by runtime type: image trackers get imageTargets, object trackers get
            // objectTargets, and any other tracker is skipped. Every tracker of a kind receives
            // the whole array. The loop runs over a copy, because the trackables' events may enable
            // or disable trackers; one that left the manager meanwhile is skipped.
            foreach (Tracker tracker in new List<Tracker>(_trackers.Values))
            {
                if (!_trackers.ContainsKey(tracker.TrackerId))
                {
                    continue;
                }
                if (tracker is ImageTracker imageTracker)
                {
                    imageTracker.UpdateTargets(imageTargets, fov);
                }
                else if (tracker is ObjectTracker objectTracker)
                {
                    objectTracker.UpdateTargets(objectTargets, fov);
                }
            }
        }

        /// <summary>
        /// Output depends on the SDK's PrintErrorsToConsole setting. With no SDK found, errors are
        /// always printed.
        /// </summary>
        private void PrintError(string message, Error error)
        {
            // The message and the whole error chain go into a single LogError call, so they appear
            // as one console entry.
            if (_sdk == null || _sdk.PrintErrorsToConsole)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(message);
                AppendError(stringBuilder, error);
                UnityEngine.Debug.LogError(stringBuilder.ToString());
            }
        }

        /// <summary>
        /// Writes the code, domain and message of this error, then recurses into UnderlyingError
        /// until it is null. An error with one underlying error gives six detail lines and one
        /// header. Nested levels use the same indentation, not a deeper one.
        /// </summary>
        private void AppendError(StringBuilder stringBuilder, Error error)
        {
            stringBuilder.AppendLine($"        Error Code: {error.Code}");
            stringBuilder.AppendLine($"        Error Domain: {error.Domain}");
            stringBuilder.AppendLine($"        Error Message: {error.Message}");
            if (error.UnderlyingError != null)
            {
                stringBuilder.AppendLine("    Underlying Error: ");
                AppendError(stringBuilder, error.UnderlyingError);
            }
        }

        /// <summary>
        /// Logs at once on the calling thread, without going through the queue.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_DebugLogError))]
        private static void DebugLogError(string message)
        {
            UnityEngine.Debug.LogError(message);
        }

        /// <summary>
        /// The Error is built from the native count and pointer inside the callback, before
        /// queueing. The queued job therefore holds the managed Error, not the raw pointer.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_TargetCollectionResourceFailed))]
        private static void TargetCollectionResourceFailed(long identifier, int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.AddToQueue(delegate
            {
                Instance.PrintError("Target Collection Resource Failed", error);
                // An id with no registered resource is skipped silently after the error has been
                // printed.
                if (Instance._registeredTargetCollectionResources.TryGetValue(identifier, out var targetCollectionResource))
                {
                    targetCollectionResource.OnErrorLoading.Invoke(error);
                }
            });
        }

        /// <summary>
        /// Only an id that was registered fires OnFinishLoading. An unknown id does nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_TargetCollectionResourceInitialized))]
        private static void TargetCollectionResourceInitialized(long identifier)
        {
            Instance.AddToQueue(delegate
            {
                if (Instance._registeredTargetCollectionResources.TryGetValue(identifier, out var targetCollectionResource))
                {
                    targetCollectionResource.OnFinishLoading.Invoke();
                }
            });
        }

        /// <summary>
        /// The Error is built before queueing, as in the other failure callbacks. It reaches the
        /// service through OnInitializationError.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_CloudRecognitionServiceFailed))]
        private static void CloudRecognitionServiceFailed(long identifier, int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.AddToQueue(delegate
            {
                Instance.PrintError("Cloud Recognition Service Failed", error);
                if (Instance._registeredCloudRecognitionServices.TryGetValue(identifier, out var cloudRecognitionService))
                {
                    cloudRecognitionService.OnInitializationError.Invoke(error);
                }
            });
        }

        [MonoPInvokeCallback(typeof(NativeToManagedCallback_CloudRecognitionServiceInitialized))]
        private static void CloudRecognitionServiceInitialized(long identifier)
        {
            // The id is looked up only when the job runs, not when native code calls.
            Instance.AddToQueue(delegate
            {
                if (Instance._registeredCloudRecognitionServices.TryGetValue(identifier, out var cloudRecognitionService))
                {
                    cloudRecognitionService.OnInitialized.Invoke();
                }
            });
        }

        /// <summary>
        /// Converts the flat native arguments into a response object when the queued job runs. An
        /// unknown id produces nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_CloudRecognitionServiceResponseSuccessful))]
        private static void CloudRecognitionServiceResponseSuccessful(long identifier, int recognized, string name, int rating, string metadata)
        {
            Instance.AddToQueue(delegate
            {
                if (Instance._registeredCloudRecognitionServices.TryGetValue(identifier, out CloudRecognitionService cloudRecognitionService))
                {
                    // The rating is stored as text, so a rating of 3 becomes "3" under the key
                    // "rating".
                    Dictionary<string, string> info = new Dictionary<string, string>
                    {
                        {
                            "name",
                            name
                        },
                        {
                            "rating",
                            rating.ToString()
                        }
                    };
                    // The whole metadata string is kept as one value under the key "metadata",
                    // without being parsed.
                    Dictionary<string, string> metadataByKey = new Dictionary<string, string>
                    {
                        {
                            "metadata",
                            metadata
                        }
                    };
                    CloudRecognitionServiceResponse response = new CloudRecognitionServiceResponse
                    {
                        Recognized = (recognized != 0),
                        Info = info,
                        Metadata = metadataByKey
                    };
                    cloudRecognitionService.OnRecognitionResponse.Invoke(response);
                }
            });
        }

        [MonoPInvokeCallback(typeof(NativeToManagedCallback_CloudRecognitionServiceResponseFailed))]
        private static void CloudRecognitionServiceResponseFailed(long identifier, int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.AddToQueue(delegate
            {
                Instance.PrintError("Cloud Recognition Service Response Failed", error);
                if (Instance._registeredCloudRecognitionServices.TryGetValue(identifier, out var cloudRecognitionService))
                {
                    cloudRecognitionService.OnRecognitionError.Invoke(error);
                }
            });
        }

        /// <summary>
        /// Passes the native suggested interval unchanged to the service's OnInterruption
        /// listeners.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_CloudRecognitionServiceResponseInterruption))]
        private static void CloudRecognitionServiceResponseInterruption(long identifier, double suggestedInterval)
        {
            Instance.AddToQueue(delegate
            {
                if (Instance._registeredCloudRecognitionServices.TryGetValue(identifier, out var cloudRecognitionService))
                {
                    cloudRecognitionService.OnInterruption.Invoke(suggestedInterval);
                }
            });
        }

        /// <summary>
        /// Unlike the resource and service callbacks, the tracker callbacks log an extra error when
        /// the id has no tracker.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_TrackerInitializationError))]
        private static void TrackerInitializationError(long id, int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.AddToQueue(delegate
            {
                Instance.PrintError("Tracker Initialization Error", error);
                if (Instance._trackers.TryGetValue(id, out var tracker))
                {
                    tracker.OnInitializationError.Invoke(error);
                }
                else
                {
                    UnityEngine.Debug.LogError($"TrackerInitializationError callback called, but tracker with ID {id} was not found!");
                }
            });
        }

        /// <summary>
        /// A successful load is reported through the tracker's internal handler, not through a
        /// public event on this class.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_ImageTrackerFinishedLoading))]
        private static void ImageTrackerFinishedLoading(long id)
        {
            Instance.AddToQueue(delegate
            {
                if (Instance._trackers.TryGetValue(id, out var tracker))
                {
                    tracker.OnTargetsLoadedInternal();
                }
                else
                {
                    UnityEngine.Debug.LogError($"ImageTrackerFinishedLoading callback called, but tracker with ID {id} was not found!");
                }
            });
        }

        /// <summary>
        /// This callback receives the id as an int, unlike the other tracker callbacks. The value
        /// is widened to long for the dictionary lookup, so only ids within int range can match.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_ErrorLoadingImageTracker))]
        private static void ErrorLoadingImageTracker(int id, int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.AddToQueue(delegate
            {
                Instance.PrintError("Error Loading Image Tracker", error);
                if (Instance._trackers.TryGetValue(id, out var tracker))
                {
                    tracker.OnErrorLoadingTargetsInternal(error);
                }
                else
                {
                    UnityEngine.Debug.LogError($"ErrorLoadingImageTracker callback called, but tracker with ID {id} was not found!");
                }
            });
        }

        [MonoPInvokeCallback(typeof(NativeToManagedCallback_ObjectTrackerFinishedLoading))]
        private static void ObjectTrackerFinishedLoading(long id)
        {
            Instance.AddToQueue(delegate
            {
                if (Instance._trackers.TryGetValue(id, out var tracker))
                {
                    tracker.OnTargetsLoadedInternal();
                }
                else
                {
                    UnityEngine.Debug.LogError($"ObjectTrackerFinishedLoading callback called, but tracker with ID {id} was not found!");
                }
            });
        }

        /// <summary>
        /// Both error callbacks for image and object trackers end in the same
        /// OnErrorLoadingTargetsInternal handler.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_ErrorLoadingObjectTracker))]
        private static void ErrorLoadingObjectTracker(long id, int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.AddToQueue(delegate
            {
                Instance.PrintError("Error Loading Object Tracker", error);
                if (Instance._trackers.TryGetValue(id, out var tracker))
                {
                    tracker.OnErrorLoadingTargetsInternal(error);
                }
                else
                {
                    UnityEngine.Debug.LogError($"ErrorLoadingObjectTracker callback called, but tracker with ID {id} was not found!");
                }
            });
        }

        /// <summary>
        /// The native int is cast directly to ArBridgeAvailability, so the two sides must agree on
        /// the enum's numeric values.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_IsArBridgeSupported))]
        private static void IsArBridgeSupported(int arBridgeAvailability)
        {
            Instance.AddToQueue(delegate
            {
                Instance._sdk.OnArBridgeEnabledCheckFinished((ArBridgeAvailability)arBridgeAvailability);
            });
        }

        /// <summary>
        /// Unlike the other camera callbacks, the job checks for a missing SDK before it reaches
        /// DeviceCamera.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_OnCameraError))]
        private static void OnCameraError(int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.AddToQueue(delegate
            {
                Instance.PrintError("On Camera Error", error);
                if (Instance._sdk != null)
                {
                    Instance._sdk.DeviceCamera.OnCameraError.Invoke(error);
                }
            });
        }

        [MonoPInvokeCallback(typeof(NativeToManagedCallback_OnCameraOpened))]
        private static void OnCameraOpened()
        {
            Instance.AddToQueue(delegate
            {
                Instance._sdk.DeviceCamera.OnCameraOpened.Invoke();
            });
        }

        /// <summary>
        /// This callback is not queued. The frame goes to PluginManager at once, in the thread and
        /// call that native code used.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_CameraFrameAvailable))]
        private static void CameraFrameAvailable(string identifier, UnityFrame unityFrame)
        {
            Instance._sdk.PluginManager.CameraFrameAvailable(identifier, new CameraFrame(unityFrame));
        }

        /// <summary>
        /// The release is reported to PluginManager only when the queue runs, along with the
        /// plugin's identifier.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_OnCameraReleased))]
        private static void OnCameraReleased(string identifier)
        {
            Instance.AddToQueue(delegate
            {
                Instance._sdk.PluginManager.OnCameraReleased(identifier);
            });
        }

        /// <summary>
        /// The error is printed first, then passed with the identifier to PluginManager, both
        /// inside the queued job.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_OnCameraReleaseFailed))]
        private static void OnCameraReleaseFailed(string identifier, int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.AddToQueue(delegate
            {
                Instance.PrintError("On Camera Released Failed", error);
                Instance._sdk.PluginManager.OnCameraReleaseFailed(identifier, error);
            });
        }

        /// <summary>
        /// This callback is also not queued. Printing and the PluginManager call happen at once,
        /// inside the native call.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeToManagedCallback_OnErrorRegisteringPlugin))]
        private static void OnErrorRegisteringPlugin(string identifier, int errorCount, IntPtr errorData)
        {
            Error error = new Error(errorCount, errorData);
            Instance.PrintError("On Error Registering Plugin", error);
            Instance._sdk.PluginManager.OnErrorRegisteringPlugin(identifier, error);
        }

        /// <summary>
        /// These delegate types define the signatures behind the function pointers given to native
        /// code. Parameter types and order must match how native code calls each pointer.
        /// </summary>
        private delegate void NativeToManagedCallback_CameraFrameAvailable(string identifier, UnityFrame unityFrame);

        private delegate void NativeToManagedCallback_CloudRecognitionServiceFailed(long identifier, int errorCount, IntPtr errorData);

        private delegate void NativeToManagedCallback_CloudRecognitionServiceInitialized(long identifier);

        private delegate void NativeToManagedCallback_CloudRecognitionServiceResponseFailed(long identifier, int errorCount, IntPtr errorData);

        private delegate void NativeToManagedCallback_CloudRecognitionServiceResponseInterruption(long identifier, double suggestedInterval);

        private delegate void NativeToManagedCallback_CloudRecognitionServiceResponseSuccessful(long identifier, int recognized, string name, int rating, string metadata);

        private delegate void NativeToManagedCallback_DebugLogError(string message);

        private delegate void NativeToManagedCallback_ErrorLoadingImageTracker(int id, int errorCount, IntPtr errorData);

        private delegate void NativeToManagedCallback_ErrorLoadingObjectTracker(long id, int errorCount, IntPtr errorData);

        private delegate void NativeToManagedCallback_ImageTrackerFinishedLoading(long id);

        private delegate void NativeToManagedCallback_IsArBridgeSupported(int arBridgeAvailability);

        private delegate void NativeToManagedCallback_ObjectTrackerFinishedLoading(long id);

        private delegate void NativeToManagedCallback_OnCameraError(int errorCount, IntPtr errorData);

        private delegate void NativeToManagedCallback_OnCameraOpened();

        private delegate void NativeToManagedCallback_OnCameraReleaseFailed(string identifier, int errorCount, IntPtr errorData);

        private delegate void NativeToManagedCallback_OnCameraReleased(string identifier);

        private delegate void NativeToManagedCallback_OnErrorRegisteringPlugin(string identifier, int errorCount, IntPtr errorData);

        private delegate void NativeToManagedCallback_TargetCollectionResourceFailed(long identifier, int errorCount, IntPtr errorData);

        private delegate void NativeToManagedCallback_TargetCollectionResourceInitialized(long identifier);

        private delegate void NativeToManagedCallback_TrackerInitializationError(long id, int errorCount, IntPtr errorData);
    }
}
