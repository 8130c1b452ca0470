using System.Collections.Generic;
using Belledex;
using UnityEngine;
using Xunit;

namespace Belledex.Tests
{
    public class SdkTests
    {
        [Fact]
        public void BridgeFactoryBuildsTheAndroidBridgesByNameAndNothingForAnUnknownName()
        {
            Assert.IsType<AndroidSyteTec>(BridgeFactory.ConstructSyteTec("Android"));
            Assert.IsType<AndroidPlatformBridge>(BridgeFactory.ConstructPlatformBridge("Android"));
            // An unknown platform name yields null from both factory methods rather than an
            // exception.
            Assert.Null(BridgeFactory.ConstructSyteTec("Toaster"));
            Assert.Null(BridgeFactory.ConstructPlatformBridge("Toaster"));
        }

        [Fact]
        public void StartsWithTheCameraOpenAndTargetsLoadedAndStopsCleanly()
        {
            // Stage.Pose puts the target's translation at (0, 0, 1) in the last four numbers of
            // the matrix text.
            using var stage = new Stage("target poster 1 9 " + Stage.Pose(0, 0, 1));
            string collection = Stage.Asset("start.txt", "image poster 0.4 1 1.4\n");
            var events = new List<string>();
            // The listener is added inside configure, before StartSdk reactivates the object, so
            // it is in place before Awake runs.
            stage.StartSdk(sdk => sdk.DeviceCamera.OnCameraOpened.AddListener(() => events.Add("camera opened")));
            ImageTracker tracker = stage.AddTracker<ImageTracker>(t => t.TargetCollectionResource = new TargetCollectionResource { TargetPath = collection });
            tracker.OnTargetsLoaded.AddListener(() => events.Add("targets loaded"));
            // Forcing a collection and pending finalizers before any frame runs means both events
            // must still arrive afterwards.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            Stage.Frames(2);
            // The order is asserted as well: the camera opens before the targets finish loading.
            Assert.Equal(new[] { "camera opened", "targets loaded" }, events);
            Assert.Single(BelledexSDK.SyteTec.GetImageTargets());
            Assert.False(string.IsNullOrEmpty(BelledexSDK.BuildVersion));

            UnityEngine.Object.Destroy(stage.Sdk.gameObject);
            // Destroying the SDK object is expected to clear the native image targets, and Stage
            // must have captured no warnings or errors.
            Assert.Empty(BelledexSDK.SyteTec.GetImageTargets());
            Assert.Empty(stage.Errors);
        }
    
        [Fact]
        public void TheArCameraFollowsTheViewMatrixOnlyWhileTheSdkDrivesTheCameraPose()
        {
            // The last four numbers carry the translation, so one frame should place the AR camera
            // at (1, 2, 3).
            using var stage = new Stage("view 1 0 0 0  0 1 0 0  0 0 1 0  1 2 3 1");
            stage.StartSdk();
            Stage.Frames(1);
            Assert.Equal((1f, 2f, 3f), (stage.ARCamera.transform.position.x, stage.ARCamera.transform.position.y, stage.ARCamera.transform.position.z));

            stage.ARCamera.transform.position = Vector3.zero;
            stage.Sdk.ArBridge = ArBridge.Disabled;
            // With the bridge disabled, a frame must leave the reset position at zero.
            Stage.Frames(1);
            Assert.Equal(0f, stage.ARCamera.transform.position.magnitude);
        }

        [Fact]
        public void TheArBridgeAvailabilityCheckReachesItsEvent()
        {
            using var stage = new Stage("arbridge SupportedUpdateRequired");
            var answers = new List<ArBridgeAvailability>();
            stage.StartSdk().OnArBridgeAvailabilityChecked.AddListener(answers.Add);
            stage.Sdk.CheckArBridgeAvailability();
            Stage.Frames(1);
            Assert.Equal(new[] { ArBridgeAvailability.SupportedUpdateRequired }, answers);
        }
    
        [Fact]
        public void ATrackerMadeWhileTheNativeSdkIsStoppedReportsAnInitializationError()
        {
            using var stage = new Stage();
            stage.StartSdk();
            var errors = new List<string>();
            ImageTracker tracker = stage.AddTracker<ImageTracker>(t => t.TargetCollectionResource = new TargetCollectionResource { TargetPath = Stage.Asset("none.txt", "") });
            tracker.OnInitializationError.AddListener(e => errors.Add(e.Message));
            Stage.Frames(1);

            BelledexSDK.SyteTec.StopBelledexNativeSDK();
            // Toggling enabled reruns tracker initialization while the native SDK is stopped;
            // exactly one error proves the first initialization raised none.
            tracker.enabled = false;
            tracker.enabled = true;
            Stage.Frames(1);
            Assert.Equal(new[] { "The SDK is not running" }, errors);
            Assert.Contains(stage.Errors, e => e.StartsWith("Tracker Initialization Error"));
        }
    }
}
