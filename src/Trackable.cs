namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// A GameObject under a <see cref="Tracker"/> that stands for one of its targets, by name, or
    /// for any target with "*". It follows the target's pose while the target is recognized.
    /// </summary>
    public abstract class Trackable : MonoBehaviour
    {
        /// <see cref="TargetName"/>
        [SerializeField, HideInInspector]
        private string _targetName = "*";

        /// <summary>
        /// The name of the target this trackable stands for; "*" stands for any target.
        /// </summary>
        public string TargetName
        {
            get { return _targetName; }
            set { _targetName = value; }
        }

        internal bool Matches( RecognizedTarget target )
        {
            return _targetName == "*" || _targetName == target.Name;
        }

        internal abstract void OnTargetRecognized( RecognizedTarget recognizedTarget );

        internal abstract void OnTargetLost( RecognizedTarget lostTarget );
    }
}
