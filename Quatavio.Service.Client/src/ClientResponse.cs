/*
 * Carries the outcome of one service call: a status, the payload when it succeeded, a message and,
 * once the caller stamps it, the time the call took. Paged list bodies deserialize into Paged
 * before being unwrapped.
 */
using System;
using System.Collections.Generic;

namespace Quatavio.Service.Client
{
    public class ClientResponse<T>
        where T : class
    {
        /// <summary>
        /// Shortcut for a successful call: status Success with an empty message.
        /// </summary>
        public ClientResponse(T item) : this(item, ClientStatus.Success, string.Empty)
        { }

        public ClientResponse(T item, ClientStatus status, string message)
        {
            Item = item;
            Status = status;
            Message = message;
        }

        public ClientStatus Status { get; private set; }
        public T Item { get; private set; }
        public string Message { get; private set; }
        /// <summary>
        /// Left null by both constructors; the executing code fills it in after the request
        /// finishes.
        /// </summary>
        public TimeSpan? ExecutionTime { get; set; }
    }

    public class Paged<T>
    {
        public int? Limit { get; set; }

        public int? Offset { get; set; }

        public bool? More { get; set; }

        public int? Total { get; set; }

        public List<T> Items { get; set; }
    }
}
