namespace Belledex
{
    /// <summary>
    /// A target the native SDK recognizes. The same instance stays while the target stays
    /// recognized; only its model view matrix changes.
    /// </summary>
    public class RecognizedTarget
    {
        private readonly string _name;
        private readonly long _targetId;
        private readonly float[] _modelViewMatrix;

        internal RecognizedTarget( string name, long targetId, float[] modelViewMatrix )
        {
            _name = name;
            _targetId = targetId;
            _modelViewMatrix = modelViewMatrix;
        }

        /// <summary>
        /// The name of the target.
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// The id the native SDK gave the target.
        /// </summary>
        public long TargetId { get { return _targetId; } }

        /// <summary>
        /// The model view matrix of the target, sixteen floats written in place on every update.
        /// </summary>
        public float[] ModelViewMatrix { get { return _modelViewMatrix; } }
    }
}
