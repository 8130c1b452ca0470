/*
 * Exercises plugin registration, camera frame delivery, device camera events and capture settings.
 * TestPlugin logs each callback it receives into Events. Its Send lets a test push its own frame
 * and surface angle, as an input module does. Tests step frames and compare these logs, the
 * stage's error output, and the platform bridge calls recorded after startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Belledex;
using UnityEngine;
using Xunit;

namespace Belledex.Tests
{
    public class PluginAndCameraTests
    {
        private class TestPlugin : Plugin
        {
            /// <summary>
            /// Callback log in arrival order, which the tests compare entry by entry.
            /// </summary>
            public readonly List<string> Events = new List<string>();

            public TestPlugin(string identifier, bool hasInputModule) : base(identifier, hasInputModule, false) { }

            /// <summary>
            /// Copies DataSize bytes of the first colour plane into a managed array, so the log
            /// records actual pixel values as well as id and size.
            /// </summary>
            public override void CameraFrameAvailable(CameraFrame frame)
            {
                var bytes = new byte[frame.ColorData[0].DataSize];
                Marshal.Copy(frame.ColorData[0].Data, bytes, 0, bytes.Length);
                Events.Add($"frame {frame.FrameId} {frame.ColorMetadata.Width}x{frame.ColorMetadata.Height} {string.Join(",", bytes)}");
            }

            public override void OnCameraReleased() => Events.Add("released");
            public override void OnCameraReleaseFailed(Error error) => Events.Add("release failed: " + error.Message);
            public override void OnErrorRegisteringPlugin(Error error) => Events.Add("not registered: " + error.Message);

            /// <summary>
            /// Sends the frame first, then the angle.
            /// </summary>
            public void Send(CameraFrame frame, float angle)
            {
                NotifyNewCameraFrame(frame);
                SetCameraToSurfaceAngle(angle);
            }
        }

        [Fact]
        public void PluginsRegisterReceiveCameraFramesGiveTheirOwnAndDeregister()
        {
            using var stage = new Stage();
            stage.StartSdk();
            var watcher = new TestPlugin("test.watcher", false);
            stage.Sdk.RegisterPlugin(watcher);
            Assert.False(stage.Sdk.PluginManager.HasPluginsWithInputModule());
            Stage.Frames(1);
            // 4x4 pixels at 4 bytes each give 64 values, all 1.
            Assert.Equal("frame 1 4x4 " + string.Join(",", Enumerable.Repeat(1, 64)), Assert.Single(watcher.Events));

            var camera = new TestPlugin("test.camera", true);
            stage.Sdk.RegisterPlugin(camera);
            Assert.True(stage.Sdk.PluginManager.HasPluginsWithInputModule());
            byte[] pixels = { 9, 8, 7, 6, 5, 4, 3, 2 };
            GCHandle pinned = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                var plane = new CameraFramePlane { Data = pinned.AddrOfPinnedObject(), DataSize = 8, PixelStride = 4, RowStride = 8 };
                var metadata = new ColorCameraFrameMetadata { Width = 2, Height = 1, ColorSpace = FrameColorSpace.RGBA };
                camera.Send(new CameraFrame(42, 0, metadata, new List<CameraFramePlane> { plane }, Matrix4x4.identity), 30f);
            }
            finally
            {
                pinned.Free();
            }
            Stage.Frames(1);
            // The input plugin only gets "released"; its own frame goes to the watcher, not back
            // to itself.
            Assert.Equal(new[] { "released" }, camera.Events);
            Assert.Equal("frame 42 2x1 9,8,7,6,5,4,3,2", watcher.Events[1]);
            Assert.Equal(30f, stage.Sdk.DeviceCamera.CameraToSurfaceAngle);

            stage.Sdk.DeregisterPlugin(camera);
            stage.Sdk.DeregisterPlugin(watcher);
            Assert.False(stage.Sdk.PluginManager.HasPluginsWithInputModule());
            Stage.Frames(1);
            // Still two entries, so the frame step after deregistering delivered nothing.
            Assert.Equal(2, watcher.Events.Count);
        }

        [Fact]
        public void ASecondPluginUnderTheSameIdentifierAndAReleaseOfAFailedCameraReachThatPlugin()
        {
            using var stage = new Stage("camera error");
            stage.StartSdk();
            var first = new TestPlugin("test.camera", true);
            var second = new TestPlugin("test.camera", false);
            stage.Sdk.RegisterPlugin(first);
            stage.Sdk.RegisterPlugin(second);
            Stage.Frames(1);

            Assert.Equal(new[] { "release failed: The camera is not open and can't be released" }, first.Events);
            Assert.Equal(new[] { "not registered: A plugin with this identifier is already registered" }, second.Events);
            Assert.Contains(stage.Errors, e => e.StartsWith("On Error Registering Plugin"));
            Assert.Contains(stage.Errors, e => e.StartsWith("On Camera Released Failed"));
        }

        [Fact]
        public void TheDeviceCameraReportsOpeningOrItsError()
        {
            foreach (string scene in new[] { "", "camera error" })
            {
                using var stage = new Stage(scene);
                var events = new List<string>();
                stage.StartSdk(sdk =>
                {
                    sdk.DeviceCamera.OnCameraOpened.AddListener(() => events.Add("opened"));
                    sdk.DeviceCamera.OnCameraError.AddListener(e => events.Add($"error {e.Code}: {e.Message}"));
                });
                Stage.Frames(1);
                Assert.Equal(scene == "" ? "opened" : "error 301: The camera could not be opened", Assert.Single(events));
            }
        }

        [Fact]
        public void CaptureSettingsReachThePlatformAndReadBackAndUnsupportedOnesAreRefused()
        {
            using var stage = new Stage();
            DeviceCamera camera = stage.StartSdk().DeviceCamera;
            // Recording starts after startup, so each single call below comes from a setter or
            // method in this test.
            var bridge = Stage.RecordPlatformBridge();

            camera.Position = CaptureDevicePosition.Front;
            camera.FocusMode = CaptureFocusMode.Manual;
            camera.ManualFocusDistance = 0.25f;
            camera.ExposureMode = CaptureExposureMode.Locked;
            camera.ZoomLevel = 2.5f;
            camera.FlashMode = CaptureFlashMode.On;
            camera.Resolution = CaptureDeviceResolution.HD_1280x720;
            camera.Framerate = CaptureDeviceFramerate.Hz60;
            camera.EnableCamera2(true);
            camera.Camera2SupportLevel = Camera2SupportLevel.Full;
            camera.FocusAtPointOfInterest(new Vector3(10, 20, 0));
            camera.ExposeAtPointOfInterest(new Vector3(10, 20, 0), CaptureExposureMode.AutoExposure);
            Assert.Equal((CaptureDevicePosition.Front, CaptureFocusMode.Manual, 0.25f, CaptureExposureMode.Locked, 2.5f, CaptureFlashMode.On),
                (camera.Position, camera.FocusMode, camera.ManualFocusDistance, camera.ExposureMode, camera.ZoomLevel, camera.FlashMode));
            foreach (string call in new[] { "SetCaptureDeviceResolution", "SetCaptureDeviceFramerate", "EnableCamera2", "SetCamera2SupportLevel", "FocusAtPointOfInterest", "ExposeAtPointOfInterest" })
            {
                Assert.Single(bridge.Of(call));
            }

            // A zoom above MaxZoomLevel leaves 2.5, and AutoFocusRestriction Near leaves None.
            // Each refusal logs one error, two in all, and the restriction never reaches the
            // bridge.
            camera.ZoomLevel = camera.MaxZoomLevel + 1;
            camera.AutoFocusRestriction = CaptureAutoFocusRestriction.Near;
            Assert.Equal((2.5f, CaptureAutoFocusRestriction.None), (camera.ZoomLevel, camera.AutoFocusRestriction));
            Assert.Equal(2, stage.Errors.Count);
            Assert.Empty(bridge.Of("SetCaptureAutoFocusRestriction"));
        }
    }
}
