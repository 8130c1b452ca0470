namespace Belledex
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// A target source that recognizes targets through a cloud recognition server.
    /// </summary>
    [System.Serializable]
    public class CloudRecognitionService : TargetSource
    {
        [SerializeField, HideInInspector]
        private string _clientToken;

        [SerializeField, HideInInspector]
        private string _groupId;

        [SerializeField, HideInInspector]
        private string _targetCollectionId;

        [SerializeField, HideInInspector]
        private int _region;

        /// <summary>
        /// The address of a server that answers in place of the cloud; none means the cloud itself.
        /// </summary>
        [SerializeField, HideInInspector]
        private string _customServerURL;

        public string ClientToken
        {
            get { return _clientToken; }
            set { _clientToken = value; }
        }

        public string GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }

        public string TargetCollectionId
        {
            get { return _targetCollectionId; }
            set { _targetCollectionId = value; }
        }

        public int Region
        {
            get { return _region; }
            set { _region = value; }
        }

        public string CustomServerURL
        {
            get { return _customServerURL; }
            set { _customServerURL = value; }
        }

        /// <summary>
        /// Invoked when the service is ready to recognize.
        /// </summary>
        [HideInInspector] public OnInitializedEvent OnInitialized = new OnInitializedEvent();
        /// <summary>
        /// Invoked when the service could not be initialized.
        /// </summary>
        [HideInInspector] public OnErrorEvent OnInitializationError = new OnErrorEvent();
        /// <summary>
        /// Invoked with the answer of a recognition request.
        /// </summary>
        [HideInInspector] public OnRecognitionResponseEvent OnRecognitionResponse = new OnRecognitionResponseEvent();
        /// <summary>
        /// Invoked when a recognition request failed.
        /// </summary>
        [HideInInspector] public OnErrorEvent OnRecognitionError = new OnErrorEvent();
        /// <summary>
        /// Invoked with the suggested interval when continuous recognition asks too often.
        /// </summary>
        [HideInInspector] public OnInterruptionEvent OnInterruption = new OnInterruptionEvent();

        [System.Serializable]
        public class OnInitializedEvent : UnityEvent { }
        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with an <see cref="Error"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnErrorEvent : UnityEvent<Error> { }
        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with a <see cref="CloudRecognitionServiceResponse"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnRecognitionResponseEvent : UnityEvent<CloudRecognitionServiceResponse> { }
        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with the suggested interval in seconds
        /// </summary>
        [System.Serializable]
        public class OnInterruptionEvent : UnityEvent<double> { }

        internal override void Register( TrackerManager trackerManager )
        {
            trackerManager.RegisterCloudRecognitionService( this );
        }

        internal override void OnEnable()
        {
            BelledexSDK.SyteTec.InstantiateCloudRecognitionService( _clientToken, _groupId, _targetCollectionId, _region, _customServerURL, Identifier );
        }

        internal override void OnDisable()
        {
            BelledexSDK.SyteTec.DestroyCloudRecognitionService( Identifier );
        }

        /// <summary>
        /// Sends the current camera frame to the server once.
        /// </summary>
        public void Recognize()
        {
            BelledexSDK.SyteTec.Recognize( Identifier );
        }

        /// <summary>
        /// Sends a camera frame to the server every interval seconds.
        /// </summary>
        public void StartContinuousRecognition( double interval )
        {
            BelledexSDK.SyteTec.StartContinuousRecognition( interval, Identifier );
        }

        public void StopContinuousRecognition()
        {
            BelledexSDK.SyteTec.StopContinuousRecognition( Identifier );
        }
    }
}
