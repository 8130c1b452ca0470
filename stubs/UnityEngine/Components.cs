// Stand-in for Unity's Transform and Camera. Positions and rotations are kept in world space; a
// parent only builds the hierarchy that GetComponentsInChildren walks.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 position { get; set; } = Vector3.zero;
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.Children.Remove(this);
            parent = newParent;
            newParent?.Children.Add(this);
        }
    }

    public class Camera : Behaviour
    {
        Matrix4x4? _projection;

        public float fieldOfView { get; set; } = 60f;
        public float aspect => (float)Screen.width / Screen.height;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        public Matrix4x4 projectionMatrix
        {
            get { return _projection ?? Perspective(); }
            set { _projection = value; }
        }

        public void ResetProjectionMatrix() => _projection = null;

        Matrix4x4 Perspective()
        {
            // System.Numerics builds a right-handed matrix with depth in 0..1, unlike Unity's
            // projectionMatrix, which follows OpenGL with depth in -1..1.
            var n = System.Numerics.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView * Mathf.Deg2Rad, aspect, nearClipPlane, farClipPlane);
            return Matrix4x4.From(n);
        }
    }
}
