using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Belledex;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belledex.Tests
{
    /// <summary>
    /// What a Unity scene holds for one test: the scene the stand-in camera films, the SDK object
    /// with its AR camera, and the objects a test adds. Disposing destroys them, newest first.
    /// </summary>
    internal sealed class Stage : IDisposable
    {
        [DllImport("UnityAndroidBridge")]
        private static extern int StandIn_LoadScene(string path);

        private readonly List<GameObject> _objects = new List<GameObject>();

        public readonly List<string> Errors = new List<string>();

        public BelledexSDK Sdk { get; private set; }

        public Camera ARCamera { get; private set; }

        public Stage(string scene = "")
        {
            string path = Path.Combine(Path.GetTempPath(), $"belledex-scene-{Environment.ProcessId}.txt");
            File.WriteAllText(path, scene);
            Assert.Equal(1, StandIn_LoadScene(path));
            File.Delete(path);
            Application.logMessageReceived += OnLog;
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            if (type != LogType.Log) Errors.Add(message);
        }

        /// <summary>Writes a file under StreamingAssets and returns its path relative to it.</summary>
        public static string Asset(string name, string text)
        {
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, name), text);
            return name;
        }

        /// <summary>Starts the SDK as Unity does: settings first, then Awake.</summary>
        public BelledexSDK StartSdk(Action<BelledexSDK> configure = null)
        {
            ARCamera = Add("AR Camera").AddComponent<Camera>();
            GameObject sdkObject = Add("Belledex SDK");
            sdkObject.SetActive(false);
            Sdk = sdkObject.AddComponent<BelledexSDK>();
            Sdk.ARCamera = ARCamera;
            configure?.Invoke(Sdk);
            sdkObject.SetActive(true);
            return Sdk;
        }

        public GameObject Add(string name, GameObject parent = null)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent?.transform);
            _objects.Add(gameObject);
            return gameObject;
        }

        /// <summary>A tracker with one trackable per target name, configured before it wakes.</summary>
        public T AddTracker<T>(Action<T> configure, params string[] targetNames) where T : Tracker, new()
        {
            GameObject trackerObject = Add(typeof(T).Name);
            trackerObject.SetActive(false);
            T tracker = trackerObject.AddComponent<T>();
            configure(tracker);
            foreach (string name in targetNames)
            {
                GameObject trackableObject = Add(name, trackerObject);
                Trackable trackable = tracker is ObjectTracker ? trackableObject.AddComponent<ObjectTrackable>() : trackableObject.AddComponent<ImageTrackable>();
                trackable.TargetName = name;
            }
            trackerObject.SetActive(true);
            return tracker;
        }

        /// <summary>Puts a recorder between the SDK and its platform bridge.</summary>
        public static Recorder<IPlatformBridge> RecordPlatformBridge()
        {
            var (proxy, recorder) = Recorder<IPlatformBridge>.Wrap(BelledexSDK.PlatformBridge);
            BelledexSDK.PlatformBridge = proxy;
            return recorder;
        }

        public static Recorder<ISyteTec> RecordSyteTec()
        {
            var (proxy, recorder) = Recorder<ISyteTec>.Wrap(BelledexSDK.SyteTec);
            BelledexSDK.SyteTec = proxy;
            return recorder;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Host.RunFrame();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            for (int i = _objects.Count - 1; i >= 0; i--) UnityEngine.Object.Destroy(_objects[i]);
        }

        /// <summary>A model view matrix with that translation, as the scene file writes it.</summary>
        public static string Pose(float x, float y, float z) => FormattableString.Invariant($"1 0 0 0  0 1 0 0  0 0 1 0  {x} {y} {z} 1");
    }

    /// <summary>Forwards each call to the real bridge and records it, by method name.</summary>
    public class Recorder<T> : DispatchProxy where T : class
    {
        private T _inner;

        public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();

        public static (T Proxy, Recorder<T> Recorder) Wrap(T inner)
        {
            T proxy = Create<T, Recorder<T>>();
            var recorder = (Recorder<T>)(object)proxy;
            recorder._inner = inner;
            return (proxy, recorder);
        }

        public List<object[]> Of(string name) => Calls.FindAll(call => call.Name == name).ConvertAll(call => call.Args);

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add((targetMethod.Name, args));
            try
            {
                return targetMethod.Invoke(_inner, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
