namespace Belledex
{
    /// <summary>
    /// Where a tracker's targets come from. Registered once with the tracker manager, which gives
    /// it its identifier; created on the native side while its tracker is active.
    /// </summary>
    public abstract class TargetSource
    {
        /// <summary>
        /// The id the native SDK knows this source by.
        /// </summary>
        internal long Identifier { get; private set; }

        internal abstract void Register( TrackerManager trackerManager );

        internal void OnInitialize( long identifier )
        {
            Identifier = identifier;
        }

        /// <summary>
        /// Creates the native source.
        /// </summary>
        internal abstract void OnEnable();

        /// <summary>
        /// Destroys the native source.
        /// </summary>
        internal abstract void OnDisable();

        /// <summary>
        /// OnDisable, which runs before it, has already destroyed the native source.
        /// </summary>
        internal virtual void OnDestroy()
        {
        }
    }
}
