/*
 * Declares the native SDK wrapper. It instantiates, starts, stops and destroys the SDK. It creates
 * and destroys target collection resources, cloud recognition services, and image and object
 * trackers. It reads tracked targets and camera state, and registers plugins that supply their own
 * camera frames. Resources, services and trackers are addressed by long ids the caller passes in,
 * so each tracker is built from the id of an existing resource or service and later destroyed by
 * its own tracker id.
 */
using System;

namespace Belledex
{
    /// <summary>
    /// Contract for the native SDK wrapper, built by name through BridgeFactory.ConstructSyteTec,
    /// which returns null for an unregistered name.
    /// </summary>
    internal interface ISyteTec
    {
        void InitializeCSharpFunctions(IntPtr csharpFunctions);

        void InstantiateBelledexNativeSDK(string licenseKey, IntPtr platformComponent, IntPtr sdkMutex);

        void StartBelledexNativeSDK(ArBridge arBridge, bool loggingEnabled, int loggingLevel);

        void StopBelledexNativeSDK();

        void DestroyBelledexNativeSDK();

        void InstantiateTargetCollectionResource(string path, long id);

        /// <summary>
        /// All physical target heights travel as a single string rather than an array.
        /// </summary>
        void InstantiateImageTrackerWithTargetCollectionResource(long trackerId, string physicalTargetImageHeights, int maximumNumberOfConcurrentTrackableTargets,
                                                                int rangeExtension, int trackerEfficiencyMode, long targetCollectionResourceId);

        /// <summary>
        /// Each target is named by both its name and its target id, the same pair that
        /// MarshalImageTarget carries as Name and TargetId.
        /// </summary>
        float ComputeDistanceBetweenTargets(string firstImageTargetName, long firstImageTargetId, string secondImageTargetName, long secondImageTargetId);

        float ComputeCameraDistanceToTarget(string imageTargetName, long imageTargetId);

        void DestroyImageTracker(long trackerId);

        void DestroyTargetCollectionResource(long id);

        void InstantiateCloudRecognitionService(string clientToken, string groupId, string targetCollectionId, int region, string customServerURL, long id);

        void InstantiateImageTrackerWithCloudRecognitionService(long trackerId, string physicalTargetImageHeights, int rangeExtension, int trackerEfficiencyMode,
                                                                long cloudRecognitionServiceId);

        void Recognize(long id);

        /// <summary>
        /// The interval is a double, and recognition for that service id runs until
        /// StopContinuousRecognition is called with the same id.
        /// </summary>
        void StartContinuousRecognition(double interval, long id);

        void StopContinuousRecognition(long id);

        void DestroyCloudRecognitionService(long id);

        void InstantiateObjectTrackerWithTargetCollectionResource(long trackerId, int maximumNumberOfConcurrentTrackableTargets,
                                                                int trackerEfficiencyMode, long targetCollectionResourceId);

        void DestroyObjectTracker(long trackerId);

        void ChangeRecognitionType(long trackerId, string targetName, ObjectTrackerRecognitionType recognitionType);

        void UpdateAlignmentPose(long trackerId, Matrix pose);

        /// <summary>
        /// Returns marshalled structs whose Name fields are read from native ANSI strings.
        /// </summary>
        MarshalImageTarget[] GetImageTargets();

        MarshalObjectTarget[] GetObjectTargets();

        Matrix GetViewMatrix();

        float GetFov();

        float GetCameraToSurfaceAngle();

        void RegisterPlugin(string identifier, bool hasInputModule, bool requestsCameraFrameRendering);

        /// <summary>
        /// The identifier is the same string a plugin uses with RegisterPlugin,
        /// SetInputModuleCameraToSurfaceAngle and DeregisterPlugin.
        /// </summary>
        void NotifyNewCameraFrame(string identifier, UnityFrame unityFrame, bool invertFrame);

        void SetInputModuleCameraToSurfaceAngle(string identifier, float cameraToSurfaceAngle);

        void DeregisterPlugin(string identifier);

        /// <summary>
        /// The render frame id is a long, matching the signed FrameId of UnityFrame.
        /// </summary>
        long GetRenderFrameId();

        /// <summary>
        /// The four build-info getters each return a string from the native SDK.
        /// </summary>
        string GetSDKBuildConfiguration();

        string GetSDKBuildNumber();

        string GetSDKBuildDate();

        string GetSDKBuildVersion();
    }
}
