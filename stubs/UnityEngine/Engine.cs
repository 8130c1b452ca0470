// Stand-in for Unity's GL, Screen, Input, Debug, Application, Resources, the serialization
// attributes and AOT's MonoPInvokeCallback. GL keeps its matrices as state; IssuePluginEvent calls
// the native function it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class GL
    {
        static readonly Stack<Matrix4x4[]> _saved = new Stack<Matrix4x4[]>();

        public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;
        internal static Matrix4x4 projection { get; private set; } = Matrix4x4.identity;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void RenderEvent(int eventId);

        public static void IssuePluginEvent(IntPtr callback, int eventID) =>
            Marshal.GetDelegateForFunctionPointer<RenderEvent>(callback)(eventID);

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            projection = Matrix4x4.Ortho(left, right, bottom, top, -1, 100);
            modelview = Matrix4x4.identity;
        }

        public static void MultMatrix(Matrix4x4 m) => modelview = modelview * m;
        public static void PushMatrix() => _saved.Push(new[] { modelview, projection });

        public static void PopMatrix()
        {
            var saved = _saved.Pop();
            modelview = saved[0];
            projection = saved[1];
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        /// <summary>
        /// Changes width and height at once and ignores fullscreen; Unity applies a new resolution
        /// at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }

        /// <summary>Unity reads it from the sensor; here the host sets it.</summary>
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    public static class Input
    {
        public static Gyroscope gyro { get; } = new Gyroscope();
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, Console.Out);
        public static void LogWarning(object message) => Write(LogType.Warning, message, Console.Out);
        public static void LogError(object message) => Write(LogType.Error, message, Console.Error);

        static void Write(LogType type, object message, TextWriter writer)
        {
            writer.WriteLine(message);
            Application.Report(message?.ToString(), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Passes an empty stack trace, where Unity passes the stack trace of the log call.
        /// </summary>
        internal static void Report(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);

        /// <summary>
        /// Always Android here, whatever machine runs it; Unity reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing here; Unity unloads unused assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { OpenGLES3 = 11, Vulkan = 21 }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
