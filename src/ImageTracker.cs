namespace Belledex
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// An IR Tracker (image recognition tracker) is a <see cref="Tracker"/> that tracks <see cref="Trackable">Trackables</see>
    /// representing 2D images (textures).
    /// </summary>
    public class ImageTracker : Tracker
    {
        /// <summary>
        /// This is passed to the native tracker only when the source is a target collection. The
        /// cloud path does not take it.
        /// </summary>
        [SerializeField, HideInInspector]
        private int _maximumNumberOfConcurrentTrackableTargets = 1;

        /// <see cref="TargetSourceType"/>
        [SerializeField, HideInInspector]
        private TargetSourceType _targetSourceType;

        [SerializeField, HideInInspector]
        private ImageRecognitionRangeExtension _rangeExtension = ImageRecognitionRangeExtension.Auto;

        /// <see cref="TargetCollectionResource"/>
        [SerializeField, HideInInspector]
        private TargetCollectionResource _targetCollectionResource;

        /// <see cref="CloudRecognitionService"/>
        [SerializeField, HideInInspector]
        private CloudRecognitionService _cloudRecognitionService;

        /// <summary>
        /// This and RangeExtension are cast to int for the native bridge, so the native side
        /// receives the numeric enum values.
        /// </summary>
        [SerializeField, HideInInspector]
        private TrackerEfficiencyMode _trackerEfficiencyMode;

        /// <summary>
        /// The source type (see <see cref="TargetSourceType"/>) of the <see cref="TargetSource"/> (target collection or cloud recognition service).
        /// </summary>
        public TargetSourceType TargetSourceType
        {
            get { return _targetSourceType; }
            set { _targetSourceType = value; }
        }

        /// <summary>
        /// The target collection that holds all the <see cref="Trackable">Trackables</see> (in the form of target images) that will be recognized and tracked.
        /// </summary>
        public TargetCollectionResource TargetCollectionResource
        {
            get { return _targetCollectionResource; }
            set { _targetCollectionResource = value; }
        }

        /// <summary>
        /// A cloud recognition service that is used when the source type is not a target collection.
        /// </summary>
        public CloudRecognitionService CloudRecognitionService
        {
            get { return _cloudRecognitionService; }
            set { _cloudRecognitionService = value; }
        }

        /// <summary>
        /// Defines the maximum number of targets that can be tracked simultaneously.
        /// </summary>
        public int MaximumNumberOfConcurrentTrackableTargets
        {
            get { return _maximumNumberOfConcurrentTrackableTargets; }
            set
            {
                _maximumNumberOfConcurrentTrackableTargets = value;
            }
        }

        /// <see cref="ImageRecognitionRangeExtension"/>
        public ImageRecognitionRangeExtension RangeExtension
        {
            get { return _rangeExtension; }
            set { _rangeExtension = value; }
        }

        public TrackerEfficiencyMode TrackerEfficiencyMode
        {
            get {  return _trackerEfficiencyMode; }
            set { _trackerEfficiencyMode = value; }
        }

        /// <summary>
        /// A dictionary containing the names and the physical heights of image targets.
        /// </summary>
        public Dictionary<string, float> PhysicalTargetImageHeights { get; set; }

        /// <summary>
        /// Any source type other than TargetCollectionResource selects the cloud recognition
        /// service.
        /// </summary>
        private TargetSource TargetSource
        {
            get
            {
                if ( TargetSourceType == TargetSourceType.TargetCollectionResource )
                {
                    return TargetCollectionResource;
                } else
                {
                    return CloudRecognitionService;
                }
            }
        }

        /// <summary>
        /// Set once the native tracker is created in OnActivate, and cleared when it is destroyed
        /// in OnDisable.
        /// </summary>
        private bool IsRegistered {get;set;}

        /// <summary>
        /// _recognizedTargets holds the targets from the latest update. _updatedTargets is scratch
        /// space for building the next set.
        /// </summary>
        private readonly HashSet<RecognizedTarget> _recognizedTargets = new HashSet<RecognizedTarget>();
        private readonly HashSet<RecognizedTarget> _updatedTargets = new HashSet<RecognizedTarget>();

        /// <summary>
        /// Registers the <see cref="TargetSource"/> with the tracker manager.
        /// </summary>
        protected override void OnInitialize()
        {
            TargetSource.Register( _sdk.TrackerManager );
        }

        /// <summary>
        /// Activates the underlying image tracker. The specified <see cref="TargetSource"/> (target image collection or 
        /// cloud recognition service) will be opened.
        /// </summary>
        protected override void OnActivate()
        {
            // Before initialization the target source is not registered yet, so activation creates
            // nothing.
            if ( Initialized )
            {
                TargetSource.OnEnable();

                // Stays null when no heights are set, and null is then passed to the native call.
                string physicalTargetImageHeightParameter = null;
                if ( PhysicalTargetImageHeights != null )
                {
                    StringBuilder builder = new StringBuilder();
                    bool isFirst = true;
                    // Flattened to name||height pairs joined by ||. For example, {"a": 0.2, "b":
                    // 0.3} becomes "a||0.2||b||0.3". Heights are formatted with the invariant
                    // culture, whatever the device's language.
                    foreach ( KeyValuePair<string,float> kvp in PhysicalTargetImageHeights )
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                        }
                        else
                        {
                            builder.Append("||");
                        }
                        builder.Append( kvp.Key );
                        builder.Append("||");
                        builder.Append( kvp.Value.ToString( CultureInfo.InvariantCulture ) );
                    }
                    physicalTargetImageHeightParameter = builder.ToString();
                }

                if ( TargetSourceType == TargetSourceType.TargetCollectionResource )
                { 
                    BelledexSDK.SyteTec.InstantiateImageTrackerWithTargetCollectionResource(
                        TrackerId, 
                        physicalTargetImageHeightParameter, 
                        _maximumNumberOfConcurrentTrackableTargets, 
                        (int)RangeExtension,
                        (int)TrackerEfficiencyMode, 
                        TargetSource.Identifier);
                } else
                {
                    BelledexSDK.SyteTec.InstantiateImageTrackerWithCloudRecognitionService(
                        TrackerId, 
                        physicalTargetImageHeightParameter, 
                        (int)RangeExtension,
                        (int)TrackerEfficiencyMode, 
                        TargetSource.Identifier);
                }
                IsRegistered = true;
            }
        }

        /// <summary>
        /// Calls the base class method to deactivate the <see cref="Tracker"/> and all the data sources that it uses.
        /// </summary>
        protected override void OnDisable()
        {
            // Each disable of an activated tracker destroys the native tracker. The next OnActivate
            // creates a new one from the current settings. Before its first activation, the tracker's
            // id and its source's identifier are still 0, which another tracker's may be.
            base.OnDisable();
            if ( !IsRegistered )
            {
                return;
            }

            TargetSource.OnDisable();

            BelledexSDK.SyteTec.DestroyImageTracker( TrackerId );
            IsRegistered = false;
        }

        private void OnDestroy()
        {
            TargetSource.OnDestroy();
        }

        internal override void OnTargetsLoadedInternal()
        {
            OnTargetsLoaded.Invoke();
        }

        internal override void OnErrorLoadingTargetsInternal( Error error )
        {
            OnErrorLoadingTargets.Invoke( error );
        }

        #region Internal
        /// <summary>
        /// Receives targets of every tracker, and entries carrying another TrackerId are skipped. A
        /// known target is matched by both id and name.
        /// </summary>
        internal void UpdateTargets( MarshalImageTarget [] targets, float fov )
        {
            _updatedTargets.Clear();

            foreach ( MarshalImageTarget marshalTarget in targets )
            {
                if ( marshalTarget.TrackerId != TrackerId )
                {
                    continue;
                }

                // check if it is a update or a new target
                bool isKnownTarget = false;
                foreach ( RecognizedTarget recognizedTarget in _recognizedTargets )
                {
                    if ( marshalTarget.TargetId == recognizedTarget.TargetId && string.Equals( marshalTarget.Name, recognizedTarget.Name ) )
                    {
                        // new pose
                        Matrix.CopyMatrix( marshalTarget.ModelViewMatrix, recognizedTarget.ModelViewMatrix );
                        // Keeping the same instance means a target that stays recognized is the
                        // same object from frame to frame. Only its matrix is overwritten.
                        _updatedTargets.Add( recognizedTarget );
                        isKnownTarget = true;
                        break;
                    }
                }

                // new target
                if ( !isKnownTarget )
                {
                    // A new target gets its own 16-element array to receive the model-view matrix.
                    float [] modelViewMatrix = new float [ 16 ] ;
                    Matrix.CopyMatrix( marshalTarget.ModelViewMatrix, modelViewMatrix );
                    ImageTarget newTarget = new ImageTarget( marshalTarget.Name, marshalTarget.TargetId, modelViewMatrix, marshalTarget.TargetScale, marshalTarget.PhysicalTargetHeight, marshalTarget.TargetType, marshalTarget.TargetCircumferenceBase, marshalTarget.TargetCircumferenceTop );
                    _updatedTargets.Add( newTarget );
                }
            }

            // Targets missing from this update drop out here, so the recognized set holds exactly
            // what the latest update reported for this tracker.
            _recognizedTargets.Clear();
            foreach ( RecognizedTarget target in _updatedTargets )
            {
                _recognizedTargets.Add( target );
            }

            TrackablesChanged( fov, _recognizedTargets );
        }
        #endregion
    }
}
