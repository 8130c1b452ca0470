/*
 * Drives image trackers through a scripted Stage scene, frame by frame, and checks the events,
 * target data and native calls they produce. Tracker builds a tracker over one shared text
 * collection. Watch subscribes to every trackable under a tracker and logs each recognition or
 * loss with the Unity frame count at which it fired. Tests read Time.frameCount before stepping
 * with Stage.Frames, then compare the logs against offsets from that start, so each assertion pins
 * both what happened and when.
 */
using System.Collections.Generic;
using System.Globalization;
using Belledex;
using UnityEngine;
using Xunit;

namespace Belledex.Tests
{
    public class ImageTrackingTests
    {
        /// <summary>
        /// Three targets, one per line. The third token is what the assertions read back as
        /// physical height: 0.4 for poster and 0.12 for can. The can line adds cylinder base and
        /// top circumferences of 0.2 and 0.25. Tracker writes this text as images.txt, and a later
        /// test reuses that path without rewriting it.
        /// </summary>
        private const string Collection = "image poster 0.4 1 1.4\nimage can 0.12 1 1 cylinder 0.2 0.25\nimage flyer 0.2 1 1\n";

        /// <summary>
        /// Adds an ImageTracker that loads Collection and allows at most maximum targets at once.
        /// trackables names the child trackables to create. Tests that accept any target pass "*".
        /// </summary>
        private static ImageTracker Tracker(Stage stage, int maximum, params string[] trackables) =>
            stage.AddTracker<ImageTracker>(t =>
            {
                t.TargetCollectionResource = new TargetCollectionResource { TargetPath = Stage.Asset("images.txt", Collection) };
                t.MaximumNumberOfConcurrentTrackableTargets = maximum;
            }, trackables);

        /// <summary>
        /// Returns a list that keeps filling as events arrive, with entries of the form "frame
        /// trackableName recognized|lost targetName", so tests can check timing and which trackable
        /// reported which target. trackableName is copied per iteration so that each listener
        /// reports its own trackable.
        /// </summary>
        private static List<string> Watch(ImageTracker tracker)
        {
            var events = new List<string>();
            foreach (ImageTrackable trackable in tracker.GetComponentsInChildren<ImageTrackable>())
            {
                string trackableName = trackable.TargetName;
                trackable.OnImageRecognized.AddListener(t => events.Add($"{Time.frameCount} {trackableName} recognized {t.Name}"));
                trackable.OnImageLost.AddListener(t => events.Add($"{Time.frameCount} {trackableName} lost {t.Name}"));
            }
            return events;
        }

        /// <summary>
        /// The scene lists the can twice with different poses. The first pose should be reported on
        /// recognition and the second after it. Recognition and loss should each fire exactly once.
        /// </summary>
        [Fact]
        public void ATargetInViewIsRecognizedOnceFollowedAndLost()
        {
            using var stage = new Stage(
                "target can 2 3 1 0 0 0  0 1 0 0  0 0 1 0  0.3 0.1 0.8 1\n" +
                "target can 4 4 1 0 0 0  0 1 0 0  0 0 1 0  0.5 0.1 0.9 1\n");
            stage.StartSdk();
            ImageTracker tracker = Tracker(stage, 1, "can", "poster");
            var recognized = new List<ImageTarget>();
            var lost = new List<ImageTarget>();
            // Index 0 is the trackable made for "can", the first name passed to Tracker, as the
            // recognized target's name confirms.
            ImageTrackable can = tracker.GetComponentsInChildren<ImageTrackable>()[0];
            can.OnImageRecognized.AddListener(recognized.Add);
            can.OnImageLost.AddListener(lost.Add);
            var events = Watch(tracker);
            int start = Time.frameCount;

            Stage.Frames(3);
            ImageTarget target = Assert.Single(recognized);
            // The target must carry the collection data: TargetId 1 for can, the second entry of
            // Collection, plus the cylinder type and both circumferences.
            Assert.Equal(("can", 1L, 0.12f, ImageTargetType.Cylinder, 0.2f, 0.25f), (target.Name, target.TargetId, target.PhysicalHeight, target.TargetType, target.CircumferenceBase, target.CircumferenceTop));
            Assert.Equal(0.8f, target.ModelViewMatrix[14]);
            Assert.Equal(0.3f, can.transform.position.x, 4);

            // Two frames later, the very object handed out at recognition holds the second pose
            // and is the one reported lost. The ImageTarget is therefore updated in place, not
            // replaced.
            Stage.Frames(2);
            Assert.Equal(0.9f, target.ModelViewMatrix[14]);
            Assert.Equal(0.5f, can.transform.position.x, 4);
            Assert.Same(target, Assert.Single(lost));
            // Only two events in total, at start+2 and start+5, even though the target stays in
            // view across the frames between.
            Assert.Equal(new[] { $"{start + 2} can recognized can", $"{start + 5} can lost can" }, events);
        }

        /// <summary>
        /// Under de-DE the decimal separator is a comma, so culture-sensitive formatting or parsing
        /// of heights such as 0.4 would change the values read back. The culture is restored in
        /// finally because CurrentCulture belongs to the thread and would otherwise leak into later
        /// tests.
        /// </summary>
        [Fact]
        public void TheMaximumCapsTheTargetsAndPhysicalHeightsReachTheNativeSideInAnyCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                CapTargetsAndSetPhysicalHeights();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Two trackers share images.txt while poster and flyer are both in view. The first is
        /// capped at one concurrent target. The second allows two, and PhysicalTargetImageHeights
        /// overrides flyer to 0.5; its can entry names a target that is not in the scene. Poster
        /// keeps its collection height of 0.4.
        /// </summary>
        private static void CapTargetsAndSetPhysicalHeights()
        {
            string scene = "target poster 1 9 " + Stage.Pose(0, 0, 1) + "\ntarget flyer 1 9 " + Stage.Pose(0, 0, 2) + "\n";
            using var stage = new Stage(scene);
            stage.StartSdk();
            ImageTracker one = Tracker(stage, 1, "*");
            ImageTracker two = stage.AddTracker<ImageTracker>(t =>
            {
                // The bare path works only because the Tracker call above has already written
                // images.txt.
                t.TargetCollectionResource = new TargetCollectionResource { TargetPath = "images.txt" };
                t.MaximumNumberOfConcurrentTrackableTargets = 2;
                t.PhysicalTargetImageHeights = new Dictionary<string, float> { { "flyer", 0.5f }, { "can", 0.3f } };
            }, "*");
            var heights = new Dictionary<string, float>();
            // A single "*" trackable receives every target, so the listener on index 0 sees both
            // names.
            two.GetComponentsInChildren<ImageTrackable>()[0].OnImageRecognized.AddListener(t => heights[t.Name] = t.PhysicalHeight);
            var events = Watch(one);

            Stage.Frames(2);
            // Two targets are in view, but the tracker capped at one reports a single recognition.
            Assert.Single(events);
            Assert.Equal(new Dictionary<string, float> { { "poster", 0.4f }, { "flyer", 0.5f } }, heights);
        }

        /// <summary>
        /// Runs once with console printing on and once with it off. Each pass expects the same two
        /// errors. stage.Errors gains the "Target Collection Resource Failed ... Underlying Error"
        /// line only when printing is on.
        /// </summary>
        [Fact]
        public void AMissingCollectionReportsItsErrorChainAndPrintsItOnlyWhenAsked()
        {
            foreach (bool print in new[] { true, false })
            {
                // The using declaration sits inside the loop, so each pass disposes its stage and
                // starts fresh.
                using var stage = new Stage();
                stage.StartSdk(sdk => sdk.PrintErrorsToConsole = print);
                var errors = new List<Error>();
                ImageTracker tracker = stage.AddTracker<ImageTracker>(t =>
                {
                    t.TargetCollectionResource = new TargetCollectionResource { TargetPath = "missing.txt" };
                    t.TargetCollectionResource.OnErrorLoading.AddListener(errors.Add);
                    t.OnErrorLoadingTargets.AddListener(errors.Add);
                });
                Stage.Frames(1);

                // The resource's error, code 101, arrives before the tracker's, code 111. Its
                // cause names the missing file and has no deeper cause of its own.
                Assert.Equal(2, errors.Count);
                Assert.Equal(101, errors[0].Code);
                Assert.Contains("missing.txt", errors[0].UnderlyingError.Message);
                Assert.Null(errors[0].UnderlyingError.UnderlyingError);
                Assert.Equal(111, errors[1].Code);
                Assert.Equal(print, stage.Errors.Exists(e => e.StartsWith("Target Collection Resource Failed") && e.Contains("Underlying Error")));
            }
        }

        /// <summary>
        /// Recognition comes at start+1. Disabling loses the target at start+2. Re-enabling reloads
        /// the targets, so loaded reaches 2, and recognizes again at start+4. A second tracker
        /// destroyed before it starts must not disturb the first.
        /// </summary>
        [Fact]
        public void DisablingStopsTrackingEnablingTracksAgainDestroyingLeavesTheManagerAndATrackerDestroyedBeforeItStartsStopsNoOther()
        {
            using var stage = new Stage("target poster 1 20 " + Stage.Pose(0, 0, 1));
            stage.StartSdk();
            ImageTracker tracker = Tracker(stage, 1, "poster");
            var events = Watch(tracker);
            int loaded = 0;
            tracker.OnTargetsLoaded.AddListener(() => loaded++);
            int start = Time.frameCount;

            Stage.Frames(1);
            // This tracker is created and destroyed within one frame. The first tracker's single
            // recognition has to survive it.
            UnityEngine.Object.Destroy(Tracker(stage, 1, "poster").gameObject);
            Stage.Frames(1);
            Assert.Single(events);
            tracker.enabled = false;
            Stage.Frames(1);
            tracker.enabled = true;
            Stage.Frames(1);
            Assert.Equal(2, loaded);
            Assert.Equal(new[] { $"{start + 1} poster recognized poster", $"{start + 2} poster lost poster", $"{start + 4} poster recognized poster" }, events);

            // Snapshot of the native targets, taken while they still carry the live tracker's id.
            var marshalled = BelledexSDK.SyteTec.GetImageTargets();
            // Destroying the tracker clears its native targets at once and reports the loss within
            // the same frame, start+4.
            UnityEngine.Object.Destroy(tracker.gameObject);
            Assert.Empty(BelledexSDK.SyteTec.GetImageTargets());
            // Replaying the stale snapshot straight into the manager after destruction must
            // produce nothing new. The log stays at four events.
            stage.Sdk.TrackerManager.UpdateTrackables(marshalled, new MarshalObjectTarget[0], 60, BelledexSDK.SyteTec.GetViewMatrix());
            Assert.Equal($"{start + 4} poster lost poster", Assert.Single(events, e => e.Contains("lost") && !e.StartsWith($"{start + 2} ")));
            Assert.Equal(4, events.Count);
        }

        /// <summary>
        /// The first tracker's recognitions toggle the second tracker on or off from inside an
        /// event. The expected log shows the second tracker silent while switched off, then a
        /// single recognition at start+3 with no loss.
        /// </summary>
        [Fact]
        public void ARecognitionMayDisableAndEnableAnotherTracker()
        {
            using var stage = new Stage("target poster 1 20 " + Stage.Pose(0, 0, 1));
            stage.StartSdk();
            ImageTracker first = Tracker(stage, 1, "poster");
            ImageTracker second = Tracker(stage, 1, "poster");
            first.GetComponentsInChildren<ImageTrackable>()[0].OnImageRecognized.AddListener(t => second.enabled = !second.enabled);
            var events = Watch(second);
            int start = Time.frameCount;

            Stage.Frames(1);
            // Disabling and re-enabling within one frame makes the first tracker reload and
            // recognize again, which fires its toggle once more.
            first.enabled = false;
            first.enabled = true;
            Stage.Frames(3);
            Assert.Equal(new[] { $"{start + 3} poster recognized poster" }, events);
        }

        /// <summary>
        /// Stage.Pose takes positions (3,0,4) and (0,0,4). The poster lies sqrt(9+16) = 5 from the
        /// camera, and the two targets lie 3 apart along x.
        /// </summary>
        [Fact]
        public void ImageTargetsMeasureTheirDistanceToTheCameraAndToEachOther()
        {
            using var stage = new Stage("target poster 1 9 " + Stage.Pose(3, 0, 4) + "\ntarget flyer 1 9 " + Stage.Pose(0, 0, 4) + "\n");
            stage.StartSdk();
            var targets = new Dictionary<string, ImageTarget>();
            // One "*" trackable, with a cap of two, collects both targets by name.
            Tracker(stage, 2, "*").GetComponentsInChildren<ImageTrackable>()[0].OnImageRecognized.AddListener(t => targets[t.Name] = t);
            Stage.Frames(1);

            Assert.Equal(5f, targets["poster"].GetDistanceToCamera(), 4);
            Assert.Equal(3f, targets["poster"].GetDistanceTo(targets["flyer"]), 4);
        }
    }
}
