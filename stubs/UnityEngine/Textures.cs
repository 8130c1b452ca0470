// Stand-in for Unity's textures: pixels kept as Color32 arrays, bottom row first, as Unity keeps
// them. A webcam films what the host lists in Host.WebCamDevices: a plain picture that changes
// with the frame count.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }

    public class Texture : Object
    {
        static int _nextNativeId;
        readonly IntPtr _nativeId = (IntPtr)(++_nextNativeId);
        internal Color32[] _pixels = new Color32[0];

        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        /// <summary>
        /// A counter value, not a graphics API handle as Unity returns, so native code cannot use
        /// it as a texture.
        /// </summary>
        public IntPtr GetNativeTexturePtr() => _nativeId;

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            _pixels = new Color32[w * h];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
        }

        public TextureFormat format { get; }

        public bool isReadable { get; private set; } = true;

        /// <summary>Unity throws for a texture that is not readable; this stand-in answers null.</summary>
        public Color32[] GetPixels32() => isReadable ? (Color32[])_pixels.Clone() : null;

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, _pixels, _pixels.Length);

        /// <summary>
        /// updateMipmaps is ignored and nothing is uploaded; Unity sends the pixels to the GPU
        /// here.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            if (makeNoLongerReadable) isReadable = false;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { Resize(width, height); }
    }

    public struct WebCamDevice
    {
        public WebCamDevice(string name, bool isFrontFacing) { this.name = name; this.isFrontFacing = isFrontFacing; }
        public string name { get; }
        public bool isFrontFacing { get; }
    }

    public class WebCamTexture : Texture
    {
        int _requestedWidth, _requestedHeight, _filmedFrame = -1;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            _requestedWidth = requestedWidth;
            _requestedHeight = requestedHeight;
            Resize(16, 16);
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName, requestedWidth, requestedHeight, 30) { }

        public static WebCamDevice[] devices => Host.WebCamDevices.ToArray();
        public string deviceName { get; }
        public bool isPlaying { get; private set; }

        /// <summary>Portrait screens see the landscape camera image turned by 90 degrees.</summary>
        public int videoRotationAngle =>
            Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown ? 90 : 0;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public bool didUpdateThisFrame
        {
            get
            {
                if (!isPlaying || !devices.Any(d => d.name == deviceName)) return false;
                if (_filmedFrame != Time.frameCount) Film();
                return true;
            }
        }

        public void GetPixels32(Color32[] colors)
        {
            if (didUpdateThisFrame) Array.Copy(_pixels, colors, _pixels.Length);
        }

        void Film()
        {
            // Takes the requested size exactly, where a real webcam picks the nearest size its
            // device supports.
            if (width != _requestedWidth || height != _requestedHeight) Resize(_requestedWidth, _requestedHeight);
            _filmedFrame = Time.frameCount;
            for (int i = 0; i < _pixels.Length; i++)
            {
                _pixels[i] = new Color32((byte)(i % width), (byte)(i / width), (byte)_filmedFrame, 255);
            }
        }
    }

    public static class Graphics
    {
        /// <summary>The texture drawn last, for a host that shows the screen.</summary>
        public static Texture lastDrawnTexture { get; private set; }

        /// <summary>
        /// The rect is ignored and nothing is drawn; Unity draws the texture into that rect during
        /// OnGUI.
        /// </summary>
        public static void DrawTexture(Rect screenRect, Texture texture) => lastDrawnTexture = texture;

        /// <summary>Copies source into dest, scaled by nearest pixel.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    dest._pixels[y * dest.width + x] = source._pixels[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
                }
            }
        }
    }
}
