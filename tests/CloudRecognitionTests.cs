/*
 * Tests the cloud recognition service of an image tracker from outside, through its events. Each
 * test builds a Stage with one target, starts it and attaches a tracker through CloudTracker. It
 * then records what the service's events report in a list or a counter, and runs the player loop
 * with Stage.Frames between calls. Every assertion comes after a Frames call, so it sees what was
 * reported during those frames, and the lists fix both the content and the order of the events.
 */
using System.Collections.Generic;
using Belledex;
using UnityEngine;
using Xunit;

namespace Belledex.Tests
{
    public class CloudRecognitionTests
    {
        /// <summary>
        /// The collection asset lists one image named painting with the rating 87 and the metadata
        /// that the first test expects back. clientToken is a parameter so that the second test can
        /// pass an empty one.
        /// </summary>
        private static ImageTracker CloudTracker(Stage stage, string clientToken = "token")
        {
            return stage.AddTracker<ImageTracker>(t =>
            {
                t.TargetSourceType = TargetSourceType.CloudRecognitionService;
                t.CloudRecognitionService = new CloudRecognitionService
                {
                    ClientToken = clientToken,
                    GroupId = "group",
                    TargetCollectionId = Stage.Asset("gallery.txt", "image painting 0.6 1 0.8 rating 87 metadata {\"room\": 3}\n"),
                    CustomServerURL = Application.streamingAssetsPath,
                };
            }, "*");
        }

        [Fact]
        public void RecognizeAnswersWithTheTargetInViewWhichIsThenTracked()
        {
            using var stage = new Stage("target painting 3 9 " + Stage.Pose(0, 0, 2));
            stage.StartSdk();
            ImageTracker tracker = CloudTracker(stage);
            CloudRecognitionService service = tracker.CloudRecognitionService;
            var events = new List<string>();
            service.OnInitialized.AddListener(() => events.Add("initialized"));
            service.OnRecognitionResponse.AddListener(r => events.Add(r.Recognized ? $"{r.Info["name"]} {r.Info["rating"]} {r.Metadata["metadata"]}" : "nothing"));
            tracker.GetComponentsInChildren<ImageTrackable>()[0].OnImageRecognized.AddListener(t => events.Add("tracking " + t.Name));

            // Per the assertion, OnInitialized comes first. The Recognize call after one frame
            // reports nothing, and the one after two more frames recognizes painting, after which
            // its trackable reports it as tracked.
            Stage.Frames(1);
            service.Recognize();
            Stage.Frames(2);
            service.Recognize();
            Stage.Frames(1);
            Assert.Equal(new[] { "initialized", "nothing", "painting 87 {\"room\": 3}", "tracking painting" }, events);
        }

        [Fact]
        public void AServiceThatFailsToStartReportsItAndItsRequestsFail()
        {
            using var stage = new Stage("target painting 1 9 " + Stage.Pose(0, 0, 2));
            stage.StartSdk();
            CloudRecognitionService service = CloudTracker(stage, clientToken: "").CloudRecognitionService;
            var errors = new List<string>();
            service.OnInitializationError.AddListener(e => errors.Add("init: " + e.UnderlyingError.Message));
            service.OnRecognitionError.AddListener(e => errors.Add("recognize: " + e.Message));

            // An empty client token fails initialization, and a later request still reaches
            // OnRecognitionError rather than being dropped.
            Stage.Frames(1);
            service.Recognize();
            Stage.Frames(1);
            Assert.Equal(new[] { "init: The client token is empty", "recognize: The recognition request failed" }, errors);
        }

        [Fact]
        public void ContinuousRecognitionAnswersEachIntervalIsInterruptedWhenTooShortAndStops()
        {
            using var stage = new Stage("target painting 1 200 " + Stage.Pose(0, 0, 2));
            stage.StartSdk();
            ImageTracker tracker = CloudTracker(stage);
            CloudRecognitionService service = tracker.CloudRecognitionService;
            // Errors take one away from the count, so the last step expects the request made after
            // the tracker is destroyed to fail, bringing the count from 3 to 2.
            int responses = 0;
            var suggested = new List<double>();
            service.OnRecognitionResponse.AddListener(r => responses++);
            service.OnRecognitionError.AddListener(e => responses--);
            service.OnInterruption.AddListener(suggested.Add);
            Stage.Frames(1);

            service.StartContinuousRecognition(2.0);
            Stage.Frames(61);
            Assert.Equal(1, responses);

            // A 0.1 second interval is turned down with a suggested 1.0 once frames run, and the
            // next 61 frames add two responses.
            service.StartContinuousRecognition(0.1);
            Assert.Empty(suggested);
            Stage.Frames(61);
            Assert.Equal(new[] { 1.0 }, suggested);
            Assert.Equal(3, responses);

            service.StopContinuousRecognition();
            Stage.Frames(61);
            Assert.Equal(3, responses);

            UnityEngine.Object.Destroy(tracker.gameObject);
            service.Recognize();
            Stage.Frames(1);
            Assert.Equal(2, responses);
        }
    }
}
