using System;
using System.Collections.Generic;
using System.Threading;

namespace ETModel
{
    /// <summary>
    /// Init installs it on the game thread: work posted to it (continuations of awaits that
    /// capture the context) is queued and run by Update, which Init calls once a frame. Work
    /// posted while Update runs waits for the next frame.
    /// </summary>
    public class OneThreadSynchronizationContext : SynchronizationContext
    {
        public static OneThreadSynchronizationContext Instance { get; } = new OneThreadSynchronizationContext();

        private readonly object gate = new object();

        private readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (this.gate)
            {
                this.queue.Enqueue((callback, state));
            }
        }

        public void Update()
        {
            int count;
            lock (this.gate)
            {
                count = this.queue.Count;
            }
            for (int i = 0; i < count; i++)
            {
                (SendOrPostCallback callback, object state) item;
                lock (this.gate)
                {
                    if (this.queue.Count == 0)
                    {
                        return;
                    }
                    item = this.queue.Dequeue();
                }
                try
                {
                    item.callback(item.state);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Drops the queued work (Game.Close, before a new boot).
        /// </summary>
        public void Clear()
        {
            lock (this.gate)
            {
                this.queue.Clear();
            }
        }
    }
}
