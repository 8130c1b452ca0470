// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour and the
// player loop: Unity's messages are sent by reflection, as Unity does, and Host.RunFrame is the one
// non-Unity call with which a host runs a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        static int _nextId;
        readonly int _instanceId = ++_nextId;
        internal bool _destroyed;

        public Object() { Live.Add(this); }

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        /// <summary>Destroys at once; Unity waits for the end of the frame.</summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        /// <summary>
        /// Accepts any component, the Transform included, which Unity refuses to destroy.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            obj.OnDestroyObject();
            obj._destroyed = true;
            Live.Remove(obj);
        }

        internal virtual void OnDestroyObject() { }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Includes objects on inactive game objects; Unity's FindObjectOfType skips inactive
            // ones by default.
            return Live.OfType<T>().FirstOrDefault();
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _instanceId;
        /// <summary>
        /// Gives just the name; Unity's ToString adds the type in parentheses.
        /// </summary>
        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf { get; private set; } = true;

        /// <summary>Components added while inactive wake when it is activated, as in Unity.</summary>
        public void SetActive(bool value)
        {
            // Only this object's own behaviours get messages and its children keep running,
            // whereas in Unity deactivating a parent also deactivates its children.
            if (activeSelf == value) return;
            activeSelf = value;
            foreach (var behaviour in Components.OfType<MonoBehaviour>().ToList())
            {
                if (value && !behaviour._awake) Wake(behaviour);
                else if (behaviour.enabled) behaviour.Send(value ? "OnEnable" : "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            if (activeSelf && component is MonoBehaviour behaviour) Wake(behaviour);
            return component;
        }

        static void Wake(MonoBehaviour behaviour)
        {
            behaviour.Send("Awake");
            behaviour._awake = true;
            if (behaviour.enabled) behaviour.Send("OnEnable");
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            component.name = name;
            Components.Add(component);
        }

        public T GetComponent<T>() where T : class => Components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() where T : class
        {
            // Collects from inactive objects too; Unity's GetComponentsInChildren without
            // includeInactive skips inactive game objects.
            var found = new List<T>(Components.OfType<T>());
            foreach (var child in transform.Children) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal override void OnDestroyObject()
        {
            foreach (var component in Components.ToList()) DestroyImmediate(component);
            foreach (var child in transform.Children.ToList()) DestroyImmediate(child.gameObject);
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() where T : class => gameObject.GetComponentsInChildren<T>();

        internal override void OnDestroyObject()
        {
            gameObject?.Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool _awake;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awake && !_destroyed && gameObject.activeSelf && this is MonoBehaviour behaviour) behaviour.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        /// <summary>Calls the most derived method of that name, as Unity does; exceptions reach the caller.</summary>
        internal void Send(string message)
        {
            for (var type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
        }

        internal override void OnDestroyObject()
        {
            if (_awake && enabled && gameObject.activeSelf) Send("OnDisable");
            if (_awake) Send("OnDestroy");
            base.OnDestroyObject();
        }
    }

    /// <summary>Not Unity: the host's part of the player loop.</summary>
    public static class Host
    {
        /// <summary>The webcams the host machine has, as WebCamTexture.devices lists them.</summary>
        public static readonly List<WebCamDevice> WebCamDevices = new List<WebCamDevice>();

        /// <summary>Runs one frame: Start once, Update, then OnPreRender on the objects of the cameras.</summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            foreach (var behaviour in Running())
            {
                if (behaviour._started || !behaviour.enabled || behaviour._destroyed) continue;
                behaviour._started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in Running())
            {
                if (behaviour.enabled && !behaviour._destroyed) behaviour.Send("Update");
            }
            foreach (var camera in Object.Live.OfType<Camera>().Where(c => c.enabled && c.gameObject.activeSelf).ToList())
            {
                foreach (var behaviour in camera.gameObject.Components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.enabled && !behaviour._destroyed) behaviour.Send("OnPreRender");
                }
            }
        }

        static List<MonoBehaviour> Running() => Object.Live.OfType<MonoBehaviour>().Where(b => b._awake && b.gameObject.activeSelf).ToList();
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
    }
}
