namespace Belledex
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// A <see cref="Tracker"/> that recognizes and tracks the objects of a <see cref="TargetCollectionResource"/>.
    /// </summary>
    public class ObjectTracker : Tracker
    {
        [SerializeField, HideInInspector]
        private int _maximumNumberOfConcurrentTrackableTargets = 1;

        /// <see cref="TargetCollectionResource"/>
        [SerializeField, HideInInspector]
        private TargetCollectionResource _targetCollectionResource;

        [SerializeField, HideInInspector]
        private TrackerEfficiencyMode _trackerEfficiencyMode;

        /// <summary>
        /// The targets of the latest update for this tracker.
        /// </summary>
        private readonly HashSet<RecognizedTarget> _recognizedTargets = new HashSet<RecognizedTarget>();

        /// <summary>
        /// The target collection that holds the objects that will be recognized and tracked.
        /// </summary>
        public TargetCollectionResource TargetCollectionResource
        {
            get { return _targetCollectionResource; }
            set { _targetCollectionResource = value; }
        }

        /// <summary>
        /// Defines the maximum number of targets that can be tracked simultaneously.
        /// </summary>
        public int MaximumNumberOfConcurrentTrackableTargets
        {
            get { return _maximumNumberOfConcurrentTrackableTargets; }
            set { _maximumNumberOfConcurrentTrackableTargets = value; }
        }

        public TrackerEfficiencyMode TrackerEfficiencyMode
        {
            get { return _trackerEfficiencyMode; }
            set { _trackerEfficiencyMode = value; }
        }

        protected override void OnInitialize()
        {
            _targetCollectionResource.Register( _sdk.TrackerManager );
        }

        protected override void OnActivate()
        {
            _targetCollectionResource.OnEnable();
            BelledexSDK.SyteTec.InstantiateObjectTrackerWithTargetCollectionResource(
                TrackerId,
                _maximumNumberOfConcurrentTrackableTargets,
                (int)_trackerEfficiencyMode,
                _targetCollectionResource.Identifier );
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Before it is initialized, the tracker has no native tracker or resource of its own.
            if ( !Initialized )
            {
                return;
            }

            _targetCollectionResource.OnDisable();

            BelledexSDK.SyteTec.DestroyObjectTracker( TrackerId );
        }

        private void OnDestroy()
        {
            _targetCollectionResource.OnDestroy();
        }

        internal override void OnTargetsLoadedInternal()
        {
            OnTargetsLoaded.Invoke();
        }

        internal override void OnErrorLoadingTargetsInternal( Error error )
        {
            OnErrorLoadingTargets.Invoke( error );
        }

        /// <summary>
        /// Selects which frames the tracker processes for the named target.
        /// </summary>
        public void ChangeRecognitionType( string targetName, ObjectTrackerRecognitionType recognitionType )
        {
            BelledexSDK.SyteTec.ChangeRecognitionType( TrackerId, targetName, recognitionType );
        }

        /// <summary>
        /// Sets the pose that frames are aligned to when the recognition type is Alignment.
        /// </summary>
        public void UpdateAlignmentPose( Matrix4x4 pose )
        {
            BelledexSDK.SyteTec.UpdateAlignmentPose( TrackerId, new CameraFrame( 0, 0, default( ColorCameraFrameMetadata ), null, pose ).Matrix );
        }

        /// <summary>
        /// Keeps the instance of each target that stays recognized, with its matrix updated.
        /// </summary>
        internal void UpdateTargets( MarshalObjectTarget[] targets, float fov )
        {
            var previous = _recognizedTargets.ToDictionary( target => (target.TargetId, target.Name) );
            _recognizedTargets.Clear();

            foreach ( MarshalObjectTarget target in targets.Where( target => target.TrackerId == TrackerId ) )
            {
                if ( !previous.TryGetValue( (target.TargetId, target.Name), out RecognizedTarget recognized ) )
                {
                    recognized = new ObjectTarget( target.Name, target.TargetId, new float[ 16 ], target.TargetScale );
                }
                Matrix.CopyMatrix( target.ModelViewMatrix, recognized.ModelViewMatrix );
                _recognizedTargets.Add( recognized );
            }

            TrackablesChanged( fov, _recognizedTargets );
        }
    }
}
