namespace Belledex
{
    using System.Collections.Generic;

    /// <summary>
    /// The answer of the cloud recognition server to one recognition request.
    /// </summary>
    public class CloudRecognitionServiceResponse
    {
        /// <summary>
        /// Whether a target was recognized.
        /// </summary>
        public bool Recognized { get; set; }

        /// <summary>
        /// The recognized target's "name" and "rating".
        /// </summary>
        public Dictionary<string, string> Info { get; set; }

        /// <summary>
        /// The target's metadata under "metadata".
        /// </summary>
        public Dictionary<string, string> Metadata { get; set; }
    }
}
