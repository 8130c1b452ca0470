/*
 * Runs ObjectTracker against a scripted stage and a collection holding one object entry and one
 * image entry. Tests check recognition events, load failures, enabling and disabling, the
 * separation between image and object results, and calls forwarded to the native side. Tracker
 * builds a tracker with a chair trackable. The native target lists and the recorder on
 * BelledexSDK.SyteTec show what reached the native tracker.
 */
using System;
using System.Collections.Generic;
using Belledex;
using UnityEngine;
using Xunit;

namespace Belledex.Tests
{
    public class ObjectTrackingTests
    {
        /// <summary>
        /// A null path writes objects.txt and loads it. Any other path is used as given, so
        /// "nowhere.txt" makes loading fail.
        /// </summary>
        private static ObjectTracker Tracker(Stage stage, string path = null) =>
            stage.AddTracker<ObjectTracker>(t => t.TargetCollectionResource = new TargetCollectionResource
            {
                TargetPath = path ?? Stage.Asset("objects.txt", "object chair 0.5 0.9 0.4\nimage poster 0.4 1 1\n")
            }, "chair");

        /// <summary>
        /// The order must be loaded, recognized, lost. Chair has TargetId 0 as the collection's
        /// first entry, and its Scale is the three collection values. Matrix element 13 and the
        /// transform follow the pose. A second tracker destroyed before it starts must change
        /// nothing.
        /// </summary>
        [Fact]
        public void AnObjectInViewIsRecognizedOnceFollowedAndLostEvenWhenATrackerIsDestroyedBeforeItStarts()
        {
            using var stage = new Stage("target chair 2 3 " + Stage.Pose(0, -0.5f, 2));
            stage.StartSdk();
            ObjectTracker tracker = Tracker(stage);
            ObjectTrackable chair = tracker.GetComponentsInChildren<ObjectTrackable>()[0];
            var events = new List<string>();
            tracker.OnTargetsLoaded.AddListener(() => events.Add("loaded"));
            // FormattableString.Invariant formats the interpolated values with the invariant
            // culture, so the expected string does not depend on the machine's locale.
            chair.OnObjectRecognized.AddListener(t => events.Add(FormattableString.Invariant($"recognized {t.Name} {t.TargetId} {t.Scale} {t.ModelViewMatrix[13]} at {chair.transform.position}")));
            chair.OnObjectLost.AddListener(t => events.Add("lost " + t.Name));

            Stage.Frames(1);
            UnityEngine.Object.Destroy(Tracker(stage).gameObject);
            Stage.Frames(3);
            Assert.Equal(new[] { "loaded", "recognized chair 0 (0.50, 0.90, 0.40) -0.5 at (0.00, -0.50, 2.00)", "lost chair" }, events);
        }

        [Fact]
        public void ABadCollectionFailsAndDisablingDestroysTheNativeTrackerUntilEnabled()
        {
            using var stage = new Stage("target chair 1 9 " + Stage.Pose(0, 0, 2));
            stage.StartSdk();
            var errors = new List<Error>();
            Tracker(stage, "nowhere.txt").OnErrorLoadingTargets.AddListener(errors.Add);
            ObjectTracker tracker = Tracker(stage);
            int loaded = 0;
            tracker.OnTargetsLoaded.AddListener(() => loaded++);

            Stage.Frames(1);
            // The failing tracker's error carries an underlying "is not loaded" message, while the
            // good tracker still gets its one native object target.
            Assert.Contains("is not loaded", Assert.Single(errors).UnderlyingError.Message);
            Assert.Single(BelledexSDK.SyteTec.GetObjectTargets());
            tracker.enabled = false;
            // No frame passes between disabling and this check, so the native tracker is removed
            // during the disable itself. Re-enabling loads again on the next frame, bringing
            // loaded to 2.
            Assert.Empty(BelledexSDK.SyteTec.GetObjectTargets());
            tracker.enabled = true;
            Stage.Frames(1);
            Assert.Equal(2, loaded);
            Assert.Single(BelledexSDK.SyteTec.GetObjectTargets());
        }

        /// <summary>
        /// Feeds the manager an image result carrying the object tracker's id, and an object result
        /// carrying the image tracker's id. Neither listener fires, so a result reaches a tracker
        /// only through the list matching its kind.
        /// </summary>
        [Fact]
        public void ImageTargetsNeverReachObjectTrackersNorObjectTargetsImageTrackers()
        {
            using var stage = new Stage();
            stage.StartSdk();
            ObjectTracker objectTracker = Tracker(stage);
            // This reuses the objects.txt file that the Tracker call above wrote.
            ImageTracker imageTracker = stage.AddTracker<ImageTracker>(t => t.TargetCollectionResource = new TargetCollectionResource { TargetPath = "objects.txt" }, "chair");
            var events = new List<string>();
            objectTracker.GetComponentsInChildren<ObjectTrackable>()[0].OnObjectRecognized.AddListener(t => events.Add("object"));
            imageTracker.GetComponentsInChildren<ImageTrackable>()[0].OnImageRecognized.AddListener(t => events.Add("image"));
            Stage.Frames(1);

            var images = new[] { new MarshalImageTarget { Name = "chair", TrackerId = objectTracker.TrackerId } };
            var objects = new[] { new MarshalObjectTarget { Name = "chair", TrackerId = imageTracker.TrackerId } };
            stage.Sdk.TrackerManager.UpdateTrackables(images, objects, 60, default(Matrix));
            Assert.Empty(events);
        }

        [Fact]
        public void RecognitionTypeAndTheTransposedAlignmentPoseReachTheNativeSide()
        {
            using var stage = new Stage();
            stage.StartSdk();
            ObjectTracker tracker = Tracker(stage);
            Stage.Frames(1);
            // Recording starts after the first frame, so only the two calls below are captured.
            var recorder = Stage.RecordSyteTec();
            tracker.ChangeRecognitionType("chair", ObjectTrackerRecognitionType.Alignment);
            tracker.UpdateAlignmentPose(Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.identity, Vector3.one));

            Assert.Equal(new object[] { tracker.TrackerId, "chair", ObjectTrackerRecognitionType.Alignment }, recorder.Of("ChangeRecognitionType")[0]);
            var pose = (Matrix)recorder.Of("UpdateAlignmentPose")[0][1];
            // The translation (1,2,3) arrives in m30, m31 and m32, with m03 at 0. It sits in the
            // bottom row, the transpose of Unity's last-column layout.
            Assert.Equal((1f, 2f, 3f, 0f), (pose.m30, pose.m31, pose.m32, pose.m03));
        }
    }
}
