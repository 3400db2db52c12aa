/*
 * Bounded buffer that drops its oldest items when full and can be emptied in one call; the
 * appender uses it to hold events until a client exists.
 */
using System;
using System.Collections.Concurrent;

namespace Dorrilia.Plugins.Excel.Logging.QUATAVIOLogAppender
{
    public class FixedSizedQueue<T>
    {
        ConcurrentQueue<T> q = new ConcurrentQueue<T>();
        private readonly object _lockObject = new object();

        public int Limit { get; set; }

        public FixedSizedQueue(int limit = 1000) { Limit = limit; }

        public int Count => q.Count;

        public void Enqueue(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item), $"Cannot {nameof(Enqueue)} a null message");
            }

            q.Enqueue (item);
            // The item is added first and then trimmed from the front, so with Limit 1000 the
            // 1001st enqueue removes the oldest item.
            lock (_lockObject)
            {
                T overflow;
                while (q.Count > Limit && q.TryDequeue (out overflow))
                {
                }
            }
        }

        /// <summary>
        /// Copies the current contents in FIFO order, then swaps in a fresh queue so the next
        /// Enqueue starts empty.
        /// </summary>
        public T[] DeQueueAll()
        {
            T[] current = new T[q.Count];
            q.CopyTo(current, 0);

            q = new ConcurrentQueue<T>();

            return current;
        }
    }
}
