/*
 * Routes messages by runtime type through Rx subjects. Publish feeds one shared subject that each
 * MessageStream filters, so late subscribers miss earlier messages. The stateful pair keeps one
 * BehaviorSubject per type argument, so a new subscriber gets the latest payload at once.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dorrilia.CoreLib.Interfaces;

namespace Dorrilia.CoreLib.Messaging
{
    internal class ReactiveMessageQueue : IReactiveMessageQueue
    {
        private readonly ISubject<object> _subject = new Subject<object>();

        public IObservable<TMessage> MessageStream<TMessage>() =>
            _subject.OfType<TMessage>().AsObservable();

        public void Publish<TMessage>(TMessage payload) => _subject.OnNext(payload);


        private readonly ConcurrentDictionary<Type, BehaviorSubject<object>> _statefulChannel =
            new ConcurrentDictionary<Type, BehaviorSubject<object>>();


        public IObservable<TMessage> StatefulMessageStream<TMessage>()
        {
            var type = typeof(TMessage);
            if (_statefulChannel.TryGetValue(type, out BehaviorSubject<object> behavior))
                return behavior.OfType<TMessage>().AsObservable();

            behavior = new BehaviorSubject<object>(null);
            // If another thread added a subject first, GetOrAdd returns that one, so publishers
            // and subscribers share a single subject per type.
            behavior = _statefulChannel.GetOrAdd(type, behavior);

            // OfType drops the null seed and any published null, so nothing arrives before a real
            // payload.
            return behavior.OfType<TMessage>().AsObservable();
        }

        public void PublishStateful<TMessage>(TMessage payload)
        {
            var type = typeof(TMessage);
            if (!_statefulChannel.TryGetValue(type, out BehaviorSubject<object> behavior))
            {
                behavior = new BehaviorSubject<object>(null);
                behavior = _statefulChannel.GetOrAdd(type, behavior);
            }

            behavior.OnNext(payload);
        }
    }
}
