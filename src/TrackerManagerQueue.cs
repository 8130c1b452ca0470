namespace Belledex
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Jobs added from any thread, run in order on the main thread.
    /// </summary>
    internal class TrackerManagerQueue
    {
        private readonly Queue<Action> _jobs = new Queue<Action>();

        internal void Add( Action job )
        {
            lock ( _jobs )
            {
                _jobs.Enqueue( job );
            }
        }

        /// <summary>
        /// Runs the jobs queued so far; a job added while they run waits for the next call.
        /// </summary>
        internal void Execute()
        {
            Action[] jobs;
            lock ( _jobs )
            {
                jobs = _jobs.ToArray();
                _jobs.Clear();
            }

            foreach ( Action job in jobs )
            {
                job();
            }
        }
    }
}
