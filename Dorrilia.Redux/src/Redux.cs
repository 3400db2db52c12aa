/*
 * Contracts for a Redux-style store: reducers turn a state and an action into a new state,
 * middleware wraps one dispatcher in another, and async actions get dispatch and state access.
 */
using System;
using System.Threading.Tasks;

namespace Dorrilia.Redux
{
    public delegate TState Reducer<TState>(TState previousState, IAction action);

    public delegate Func<Dispatcher, Dispatcher> Middleware<TState>(IStore<TState> store);

    public delegate IAction Dispatcher(IAction action);

    public delegate Task AsyncAction<TState>(Dispatcher dispatcher, Func<TState> getState);

    public interface IStore<TState> : IObservable<TState>
    {
        IAction Dispatch(IAction action);
        Task Dispatch(AsyncAction<TState> asyncAction);
        TState GetState();
    }
}
