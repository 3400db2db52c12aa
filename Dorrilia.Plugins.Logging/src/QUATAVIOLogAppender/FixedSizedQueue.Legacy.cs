/*
 * Holds at most Limit items and drops the oldest on overflow. The appender uses it to keep events
 * until a client exists, then takes them all at once.
 */
using System;
using System.Collections.Concurrent;

namespace Dorrilia.Plugins.Logging.QUATAVIOLogAppender
{
  public class FixedSizedQueue<T>
  {
    public int Limit { get; set; }
    private readonly object _lockObject = new object();
    private ConcurrentQueue<T> q = new ConcurrentQueue<T>();

    public FixedSizedQueue(int limit = 1000)
    {
      Limit = limit;
    }

    public int Count => q.Count;

    public void Enqueue(T item)
    {
      if (null == item) throw new ArgumentNullException(nameof(item), "Cannot Enqueue a null message");
      q.Enqueue(item);
      // Trimming happens after the add: with Limit 3 holding a, b, c, enqueuing d raises Count to
      // 4 and removes a.
      lock (_lockObject)
      {
        T overflow;
        while (q.Count > Limit && q.TryDequeue(out overflow)) ;
      }

    }

    public T[] DeQueueAll()
    {
      // Copies the items in FIFO order, then swaps in an empty queue.
      var copy = new T[q.Count];
      q.CopyTo(copy, 0);
      q = new ConcurrentQueue<T>();
      return copy;
    }
  }
}
