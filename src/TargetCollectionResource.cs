namespace Belledex
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// A target collection file under the StreamingAssets folder.
    /// </summary>
    [System.Serializable]
    public class TargetCollectionResource : TargetSource
    {
        /// <see cref="TargetPath"/>
        [SerializeField, HideInInspector]
        private string _targetPath;

        /// <summary>
        /// The path of the target collection, relative to the StreamingAssets folder.
        /// </summary>
        public string TargetPath
        {
            get { return _targetPath; }
            set { _targetPath = value; }
        }

        /// <summary>
        /// Invoked when the target collection has been loaded.
        /// </summary>
        [HideInInspector] public OnFinishLoadingEvent OnFinishLoading = new OnFinishLoadingEvent();
        /// <summary>
        /// Invoked when the target collection could not be loaded.
        /// </summary>
        [HideInInspector] public OnErrorLoadingEvent OnErrorLoading = new OnErrorLoadingEvent();

        [System.Serializable]
        public class OnFinishLoadingEvent : UnityEvent { }
        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with an <see cref="Error"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnErrorLoadingEvent : UnityEvent<Error> { }

        internal override void Register( TrackerManager trackerManager )
        {
            trackerManager.RegisterTargetCollectionResource( this );
        }

        internal override void OnEnable()
        {
            BelledexSDK.SyteTec.InstantiateTargetCollectionResource( Application.streamingAssetsPath + "/" + _targetPath, Identifier );
        }

        internal override void OnDisable()
        {
            BelledexSDK.SyteTec.DestroyTargetCollectionResource( Identifier );
        }
    }
}
