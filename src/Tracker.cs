namespace Belledex
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Base of the trackers. Registers with the SDK's <see cref="TrackerManager"/> once the SDK has
    /// started, and moves the <see cref="Trackable">Trackables</see> under it as their targets are
    /// recognized, tracked and lost.
    /// </summary>
    public abstract class Tracker : MonoBehaviour
    {
        internal BelledexSDK _sdk;

        /// <summary>
        /// Targets of the previous update, to tell recognized and lost targets apart.
        /// </summary>
        private readonly HashSet<RecognizedTarget> _previousTargets = new HashSet<RecognizedTarget>();

        /// <summary>
        /// The id under which the tracker is registered with the tracker manager and the native SDK.
        /// </summary>
        internal long TrackerId { get; private set; }

        /// <summary>
        /// True once the tracker has registered its target source.
        /// </summary>
        internal bool Initialized { get; private set; }

        /// <summary>
        /// Invoked when the targets of the tracker have been loaded.
        /// </summary>
        [HideInInspector] public OnTargetsLoadedEvent OnTargetsLoaded = new OnTargetsLoadedEvent();
        /// <summary>
        /// Invoked when the targets of the tracker could not be loaded.
        /// </summary>
        [HideInInspector] public OnErrorLoadingTargetsEvent OnErrorLoadingTargets = new OnErrorLoadingTargetsEvent();
        /// <summary>
        /// Invoked when the native tracker could not be initialized.
        /// </summary>
        [HideInInspector] public OnInitializationErrorEvent OnInitializationError = new OnInitializationErrorEvent();

        [System.Serializable]
        public class OnTargetsLoadedEvent : UnityEvent { }
        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with an <see cref="Error"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnErrorLoadingTargetsEvent : UnityEvent<Error> { }
        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with an <see cref="Error"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnInitializationErrorEvent : UnityEvent<Error> { }

        /// <summary>
        /// Runs after every Awake, so the SDK has started by now.
        /// </summary>
        private void Start()
        {
            _sdk = FindObjectOfType<BelledexSDK>();
            TrackerId = _sdk.TrackerManager.RegisterTracker( this );
            OnInitialize();
            Initialized = true;
            OnActivate();
        }

        /// <summary>
        /// Registers again under a new id; the previous one left with the previous native tracker.
        /// </summary>
        protected virtual void OnEnable()
        {
            if ( Initialized )
            {
                TrackerId = _sdk.TrackerManager.RegisterTracker( this );
                OnActivate();
            }
        }

        /// <summary>
        /// Leaves the tracker manager and loses the tracked targets; derived trackers destroy their
        /// native tracker after calling it.
        /// </summary>
        protected virtual void OnDisable()
        {
            if ( Initialized )
            {
                _sdk.TrackerManager.DeregisterTracker( this );
                TrackablesChanged( _sdk.ARCamera.fieldOfView, new HashSet<RecognizedTarget>() );
            }
        }

        protected virtual void OnInitialize()
        {
        }

        protected abstract void OnActivate();

        internal abstract void OnTargetsLoadedInternal();

        internal abstract void OnErrorLoadingTargetsInternal( Error error );

        /// <summary>
        /// Tells the trackables of lost and new targets, moves the trackables of the current ones to
        /// their pose and sets the AR camera's field of view.
        /// </summary>
        internal void TrackablesChanged( float fov, HashSet<RecognizedTarget> targets )
        {
            Trackable[] trackables = GetComponentsInChildren<Trackable>();

            foreach ( RecognizedTarget lost in _previousTargets )
            {
                if ( !targets.Contains( lost ) )
                {
                    foreach ( Trackable trackable in trackables )
                    {
                        if ( trackable.Matches( lost ) )
                        {
                            trackable.OnTargetLost( lost );
                        }
                    }
                }
            }

            foreach ( RecognizedTarget target in targets )
            {
                bool isNew = !_previousTargets.Contains( target );
                Matrix4x4 pose = Math.CreateTransposeMatrix( target.ModelViewMatrix );
                Matrix4x4 world = Matrix4x4.TRS( _sdk.ARCamera.transform.position, _sdk.ARCamera.transform.rotation, Vector3.one ) * pose;
                Math.DecomposeMatrix( ref world, out Vector3 position, out Quaternion rotation );

                foreach ( Trackable trackable in trackables )
                {
                    if ( trackable.Matches( target ) )
                    {
                        trackable.transform.position = position;
                        trackable.transform.rotation = rotation;
                        if ( isNew )
                        {
                            trackable.OnTargetRecognized( target );
                        }
                    }
                }
            }

            _previousTargets.Clear();
            _previousTargets.UnionWith( targets );
            _sdk.ARCamera.fieldOfView = fov;
        }
    }
}
