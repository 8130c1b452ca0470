namespace Belledex
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// An Object Target is a <see cref="Trackable"/> that represents a <see cref="WTO"/> which 
    /// is recognized and tracked by an <see cref="ObjectTracker"/>.
    /// </summary>
    /// <seealso cref="ObjectTracker"/>
    public class ObjectTrackable : Trackable
    {
        /// <summary>
        /// Serialized event handler representing a delegate. Subscribe to it from the Inspector to be notified when the <see cref="ObjectTrackable"/> has been recognized.
        /// </summary>
        [HideInInspector] public OnObjectRecognizedEvent OnObjectRecognized = new OnObjectRecognizedEvent();
        /// <summary>
        /// Serialized event handler representing a delegate. Subscribe to it from the Inspector to be notified when the <see cref="ObjectTrackable"/> has been lost.
        /// </summary>
        [HideInInspector] public OnObjectLostEvent OnObjectLost = new OnObjectLostEvent();

        /// <summary>
        /// Serializable UnityEvent with an <see cref="ObjectTarget"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnObjectRecognizedEvent : UnityEvent<ObjectTarget> { }
        /// <summary>
        /// Serializable UnityEvent with an <see cref="ObjectTarget"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnObjectLostEvent : UnityEvent<ObjectTarget> { }

        /// <summary>
        /// Serialized though hidden from the Inspector, so the value is stored with the component
        /// and kept across editor reloads.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private bool _reactivatePreviewOnEditModeEnter;
        internal bool ReactivatePreviewOnEditModeEnter
        {
            get { return _reactivatePreviewOnEditModeEnter; }
            set { _reactivatePreviewOnEditModeEnter = value; }
        }

        /// <summary>
        /// Starts at -1. The setter stores any value unchanged.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private int _lastPreviewedMapIndex = -1;
        internal int LastPreviewedMapIndex
        {
            get { return _lastPreviewedMapIndex; }
            set { _lastPreviewedMapIndex = value; }
        }

        /// <summary>
        /// The default of 1 lies between the default bounds of 0.1 and 3. The setters do not clamp,
        /// so keeping the size within the bounds is left to the caller.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private float _pointCloudSize = 1.0f;
        internal float PointCloudSize
        {
            get { return _pointCloudSize; }
            set { _pointCloudSize = value; }
        }

        [SerializeField]
        [HideInInspector]
        private float _pointCloudSizeMin = 0.1f;
        internal float PointCloudSizeMin
        {
            get { return _pointCloudSizeMin; }
            set { _pointCloudSizeMin = value; }
        }

        [SerializeField]
        [HideInInspector]
        private float _pointCloudSizeMax = 3.0f;
        internal float PointCloudSizeMax
        {
            get { return _pointCloudSizeMax; }
            set { _pointCloudSizeMax = value; }
        }

        [SerializeField]
        [HideInInspector]
        private Color _pointCloudColor = Color.red;
        internal Color PointCloudColor
        {
            get { return _pointCloudColor; }
            set { _pointCloudColor = value; }
        }

        /// <summary>
        /// A target of any other RecognizedTarget type reaches listeners as null because of the as
        /// cast. The same holds for the lost event.
        /// </summary>
        internal override void OnTargetRecognized( RecognizedTarget recognizedTarget )
        {
            OnObjectRecognized.Invoke( recognizedTarget as ObjectTarget );
        }

        internal override void OnTargetLost( RecognizedTarget lostTarget )
        {
            OnObjectLost.Invoke( lostTarget as ObjectTarget );
        }
    }
}
