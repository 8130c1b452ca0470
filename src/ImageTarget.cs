namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// An image target recognized by an <see cref="ImageTracker"/>.
    /// </summary>
    public class ImageTarget : RecognizedTarget
    {
        private readonly ImageTargetScale _scale;
        private readonly float _physicalHeight;
        private readonly ImageTargetType _targetType;
        private readonly float _circumferenceBase;
        private readonly float _circumferenceTop;

        internal ImageTarget( string name, long targetId, float[] modelViewMatrix, ImageTargetScale scale, float physicalHeight, ImageTargetType targetType, float circumferenceBase, float circumferenceTop )
            : base( name, targetId, modelViewMatrix )
        {
            _scale = scale;
            _physicalHeight = physicalHeight;
            _targetType = targetType;
            _circumferenceBase = circumferenceBase;
            _circumferenceTop = circumferenceTop;
        }

        /// <summary>
        /// The scale of the target image, x and y.
        /// </summary>
        public Vector3 Scale { get { return new Vector3( _scale.x, _scale.y, 1.0f ); } }

        /// <summary>
        /// The physical height of the target image.
        /// </summary>
        public float PhysicalHeight { get { return _physicalHeight; } }

        public ImageTargetType TargetType { get { return _targetType; } }

        /// <summary>
        /// The circumference of a cylinder target's base.
        /// </summary>
        public float CircumferenceBase { get { return _circumferenceBase; } }

        /// <summary>
        /// The circumference of a cylinder target's top.
        /// </summary>
        public float CircumferenceTop { get { return _circumferenceTop; } }

        /// <summary>
        /// The distance between the camera and this target.
        /// </summary>
        public float GetDistanceToCamera()
        {
            return BelledexSDK.SyteTec.ComputeCameraDistanceToTarget( Name, TargetId );
        }

        /// <summary>
        /// The distance between this target and another recognized image target.
        /// </summary>
        public float GetDistanceTo( ImageTarget otherTarget )
        {
            return BelledexSDK.SyteTec.ComputeDistanceBetweenTargets( Name, TargetId, otherTarget.Name, otherTarget.TargetId );
        }
    }
}
