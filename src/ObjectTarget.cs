namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// An object target recognized by an <see cref="ObjectTracker"/>.
    /// </summary>
    public class ObjectTarget : RecognizedTarget
    {
        private readonly ObjectTargetScale _scale;

        internal ObjectTarget( string name, long targetId, float[] modelViewMatrix, ObjectTargetScale scale )
            : base( name, targetId, modelViewMatrix )
        {
            _scale = scale;
        }

        /// <summary>
        /// The scale of the object target, x, y and z.
        /// </summary>
        public Vector3 Scale { get { return new Vector3( _scale.x, _scale.y, _scale.z ); } }
    }
}
