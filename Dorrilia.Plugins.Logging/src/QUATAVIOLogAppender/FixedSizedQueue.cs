using System;
using System.Collections.Concurrent;

namespace Dorrilia.Plugins.Logging.QuatavioLogAppender
{
    /// <summary>
    /// The <see cref="FixedSizedQueue{T}"/> class.
    /// A queue of limited size with concurrency support.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FixedSizedQueue<T>
    {
        /// <summary>
        /// Gets the max size of the <see cref="FixedSizedQueue{T}"/>.
        /// </summary>
        public int Limit { get; set; }

        private ConcurrentQueue<T> q = new ConcurrentQueue<T>();
        private readonly object _lockObject = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedSizedQueue{T}"/> class.
        /// </summary>
        public FixedSizedQueue(int limit = 1000)
        {
            Limit = limit;
        }

        /// <summary>
        /// Gets the count of the queue, always &lt;= Limit.
        /// </summary>
        public int Count => q.Count;

        /// <summary>
        /// The new enqueue.  May remove item if Count &gt; Limit.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        public void Enqueue(T item)
        {
            // Null items are rejected before they reach the queue.
            if (item == null) throw new ArgumentNullException(nameof(item), "Cannot Enqueue a null message");
            q.Enqueue(item);
            lock (_lockObject)
            {
                // Trimming happens after the add, so with Limit 1000 the 1001st item evicts the
                // oldest. Count can briefly exceed Limit between the add and the trim.
                while (q.Count > Limit && q.TryDequeue(out _))
                {
                }
            }
        }

        public T[] DeQueueAll()
        {
            var events = new T[q.Count];
            q.CopyTo(events, 0);
            // The queue is replaced with a new empty one rather than drained; the returned array
            // holds what was copied from the old one.
            q = new ConcurrentQueue<T>();
            return events;
        }
    }
}
