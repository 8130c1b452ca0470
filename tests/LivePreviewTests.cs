/*
 * Checks LivePreview as it draws from a static image, a webcam, a remote camera or an input
 * plugin, by recording the calls it makes on the platform bridge. Start adds and configures the
 * preview inside StartSdk's setup callback, then begins recording. Tests step frames and read the
 * recorded argument arrays for each bridge method. Dispose resets the host webcam list and the
 * screen orientation, which tests change and which outlive a stage.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Belledex;
using UnityEngine;
using Xunit;

namespace Belledex.Tests
{
    public class LivePreviewTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose afterwards, so every test
        /// gets its own stage.
        /// </summary>
        private readonly Stage _stage = new Stage();
        private LivePreview _preview;

        /// <summary>
        /// configure runs after the mode is set and before the SDK starts, so sources such as
        /// StaticImage are already in place on the first frame.
        /// </summary>
        private Recorder<IPlatformBridge> Start(LivePreviewMode mode, Action<LivePreview> configure = null)
        {
            _stage.StartSdk(sdk =>
            {
                _preview = sdk.gameObject.AddComponent<LivePreview>();
                _preview.LivePreviewMode = mode;
                configure?.Invoke(_preview);
            });
            return Stage.RecordPlatformBridge();
        }

        public void Dispose()
        {
            _stage.Dispose();
            Host.WebCamDevices.Clear();
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }

        /// <summary>
        /// A texture of the given size filled with one colour. The size and readability are what
        /// the tests depend on.
        /// </summary>
        private static Texture2D Image(int width, int height, byte red)
        {
            var image = new Texture2D(width, height);
            var pixels = new Color32[width * height];
            Array.Fill(pixels, new Color32(red, 0, 0, 255));
            image.SetPixels32(pixels);
            return image;
        }

        [Fact]
        public void AStaticImageFeedsItsFramesAndTheRenderedFramesTextureIsHandedOn()
        {
            var bridge = Start(LivePreviewMode.StaticImage, p => p.StaticImage = Image(64, 48, 10));
            Stage.Frames(3);
            _preview.StaticImage = Image(32, 32, 20);
            Stage.Frames(1);

            Assert.Equal(new[] { "58 64 48", "58 32 32" }, bridge.Of("SetMetadata").ConvertAll(a => string.Join(" ", a)));
            Assert.Equal(new object[] { 1UL, 2UL, 3UL, 4UL }, bridge.Of("NotifyNewInputFrame").ConvertAll(a => a[0]));
            Assert.Equal(4, bridge.Of("NotifyNewDeviceRotationEvent").Count);
            Assert.All(bridge.Of("CameraToSurfaceAngleChanged"), a => Assert.Equal(0f, a[0]));

            // The first two recorded render textures must be one object and the third a different
            // one, with the image size changing from 64x48 to 32x32 in between.
            var rendered = bridge.Of("UpdateRenderTexture").ConvertAll(a => (RenderTexture)a[0]);
            Assert.Same(rendered[0], rendered[1]);
            Assert.NotSame(rendered[1], rendered[2]);
            Assert.Same(BelledexSDK.PlatformBridge.GetRenderTexture(), Graphics.lastDrawnTexture);
        }

        [Fact]
        public void AnUnreadableStaticImageIsReported()
        {
            var image = Image(8, 8, 1);
            // Passing makeNoLongerReadable as true drops the CPU copy of the pixels, which is the
            // state the preview must report.
            image.Apply(false, true);
            Start(LivePreviewMode.StaticImage, p => p.StaticImage = image);
            Stage.Frames(1);
            Assert.Contains("The selected static image is not readable!", _stage.Errors);
        }

        [Fact]
        public void AWebCamFeedsFramesMirroringFlipsTheSceneAModeChangeStopsItAndAnUnknownNameIsReportedOnce()
        {
            Host.WebCamDevices.Add(new WebCamDevice("Back Camera", false));
            Host.WebCamDevices.Add(new WebCamDevice("Front Camera", true));
            var bridge = Start(LivePreviewMode.WebCam);
            Stage.Frames(2);
            Assert.Equal(new object[] { 58f, 640u, 480u }, Assert.Single(bridge.Of("SetMetadata")));
            Assert.True(_stage.ARCamera.GetComponent<SceneRenderer>().FlipHorizontal);
            Assert.True(_stage.ARCamera.projectionMatrix.m00 < 0);

            _preview.WebCamIsMirrored = false;
            Stage.Frames(1);
            Assert.False(_stage.ARCamera.GetComponent<SceneRenderer>().FlipHorizontal);
            Assert.True(_stage.ARCamera.projectionMatrix.m00 > 0);

            // _feed is private, so it is read by reflection. It is read again after each mode
            // change instead of reusing webCam, so each check follows the texture the preview
            // holds at that moment.
            WebCamTexture Feed() => (WebCamTexture)typeof(LivePreview).GetField("_feed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_preview);
            WebCamTexture webCam = Feed();
            _preview.LivePreviewMode = LivePreviewMode.RemoteCamera;
            Stage.Frames(1);
            Assert.False(webCam.isPlaying);
            _preview.LivePreviewMode = LivePreviewMode.WebCam;
            Stage.Frames(1);
            Assert.True(Feed().isPlaying);

            _preview.WebCamName = "Side Camera";
            _preview.LivePreviewMode = LivePreviewMode.StaticImage;
            Stage.Frames(1);
            Assert.False(Feed().isPlaying);
            _preview.LivePreviewMode = LivePreviewMode.WebCam;
            Stage.Frames(2);
            // Two frames in webcam mode with an unknown name yield the error once, not once per
            // frame.
            Assert.Single(_stage.Errors, e => e == "Cannot find any webcams named 'Side Camera'!");
        }

        [Fact]
        public void ARemoteCameraIsAwaitedThenSendsTheGyroAttitudeAndAFrontOneFlips()
        {
            var bridge = Start(LivePreviewMode.RemoteCamera, p => p.RemoteCameraPosition = CaptureDevicePosition.Front);
            Host.WebCamDevices.Add(new WebCamDevice("Remote Back", false));
            Stage.Frames(2);
            Assert.Empty(bridge.Of("NotifyNewInputFrame"));
            Assert.Empty(_stage.Errors);

            Host.WebCamDevices.Add(new WebCamDevice("Remote Front", true));
            Quaternion attitude = Quaternion.Euler(10, 20, 30);
            Input.gyro.attitude = attitude;
            Stage.Frames(1);
            Assert.True(Input.gyro.enabled);
            Assert.Single(bridge.Of("NotifyNewInputFrame"));
            var sent = (float[])Assert.Single(bridge.Of("NotifyNewDeviceRotationEvent"))[0];
            // A 180-degree x rotation applied to the transpose of the attitude's rotation. It is
            // compared element by element to four decimals against the float[16] that was sent.
            Matrix4x4 expected = Math.MakeRotation(180, 0, 0) * Math.MakeRotation(attitude).transpose;
            for (int i = 0; i < 16; i++) Assert.Equal(expected[i], sent[i], 4);
            Assert.True(_stage.ARCamera.GetComponent<SceneRenderer>().FlipHorizontal);
        }

        [Fact]
        public void TheDeviceRotationKeepsClearOfNinetyDegrees()
        {
            var bridge = Start(LivePreviewMode.StaticImage, p => { p.StaticImage = Image(4, 4, 0); p.CameraToHorizonAngle = 0; });
            Stage.Frames(1);
            var sent = (float[])Assert.Single(bridge.Of("NotifyNewDeviceRotationEvent"))[0];
            Matrix4x4 nudged = Math.MakeRotation(180, 0, 0) * Math.MakeRotation(Quaternion.Euler(0, 90.1f, 90)).transpose;
            for (int i = 0; i < 16; i++) Assert.Equal(nudged[i], sent[i], 4);
            Assert.NotEqual(Math.MakeRotation(180, 0, 0) * Math.MakeRotation(Quaternion.Euler(0, 90, 90)).transpose, nudged);
        }

        [Fact]
        public void TheGlMatrixFillsTheScreenAndTurnsWithTheCameraImage()
        {
            Screen.SetResolution(1920, 1080, true);
            Start(LivePreviewMode.StaticImage, p => p.StaticImage = Image(640, 480, 0));
            Stage.Frames(1);
            _preview.SetGL();
            Assert.Equal(1920f / 1080f / (640f / 480f), GL.modelview.m11, 4);
            Assert.Equal(1f, GL.modelview.m00, 4);

            // In portrait the expected ratio uses 480/640, giving 1.778 / 0.75 = 2.370. The scale
            // moves to m10 and m00 drops to 0, a quarter turn of the image.
            Screen.orientation = ScreenOrientation.Portrait;
            Host.WebCamDevices.Add(new WebCamDevice("Remote Back", false));
            _preview.LivePreviewMode = LivePreviewMode.RemoteCamera;
            Stage.Frames(1);
            _preview.SetGL();
            Assert.Equal(0f, GL.modelview.m00, 4);
            Assert.Equal(1920f / 1080f / (480f / 640f), GL.modelview.m10, 4);
        }

        /// <summary>
        /// A plugin with an input module. Send exposes the protected NotifyNewCameraFrame so the
        /// test can push frames.
        /// </summary>
        private class InputPlugin : Plugin
        {
            public InputPlugin() : base("test.input", true, true) { }

            public void Send(CameraFrame frame) => NotifyNewCameraFrame(frame);
        }

        [Fact]
        public void RgbaFramesOfAnInputPluginBecomeThePreviewAndOthersAreWarnedAbout()
        {
            var bridge = Start(LivePreviewMode.StaticImage, p => p.StaticImage = Image(64, 48, 0));
            var plugin = new InputPlugin();
            _stage.Sdk.RegisterPlugin(plugin);
            byte[] bytes = { 1, 2, 3, 4, 5, 6, 7, 8 };
            // The buffer is unmanaged and freed in finally, after the frame step that consumes the
            // first frame.
            IntPtr data = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, data, bytes.Length);
            // Two RGBA pixels in one row: 4 bytes per pixel and 8 per row, matching Width 2 and
            // Height 1.
            var plane = new CameraFramePlane { Data = data, DataSize = 8, PixelStride = 4, RowStride = 8 };
            try
            {
                plugin.Send(new CameraFrame(7, 0, new ColorCameraFrameMetadata { Width = 2, Height = 1, ColorSpace = FrameColorSpace.RGBA }, new List<CameraFramePlane> { plane }));
                Stage.Frames(1);
                plugin.Send(new CameraFrame(8, 0, new ColorCameraFrameMetadata { Width = 2, Height = 1, ColorSpace = FrameColorSpace.YUV_420_NV21 }, new List<CameraFramePlane> { plane }));
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }

            Assert.Empty(bridge.Of("NotifyNewInputFrame"));
            var shown = (RenderTexture)Assert.Single(bridge.Of("UpdateRenderTexture"))[0];
            Assert.Equal((2, 1), (shown.width, shown.height));
            Assert.Contains("Live Preview can only display RGBA frames when using Input Plugins!", _stage.Errors);
        }
    }
}
