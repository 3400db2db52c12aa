/*
 * Declares a publish/subscribe contract keyed by message type, with separate plain and stateful
 * stream pairs.
 */
using System;

namespace Dorrilia.CoreLib.Interfaces
{
    public interface IReactiveMessageQueue
    {
        IObservable<TMessage> MessageStream<TMessage>();
        void Publish<TMessage>(TMessage payload);

        IObservable<TMessage> StatefulMessageStream<TMessage>();
        void PublishStateful<TMessage>(TMessage payload);
    }
}
