/*
 * Runs each dispatched action through an optional middleware chain down to a reducer. It publishes
 * every new state through a behavior subject, whose internal subscription keeps the cached current
 * state in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;


namespace Dorrilia.Redux
{
    public class Store<TState> : IStore<TState>
    {
        private static readonly object obj = new object();

        public static Func<IStore<TState>, Dispatcher, List<Middleware<TState>>, Dispatcher> ApplyMiddlewares =
            delegate(IStore<TState> store, Dispatcher dispatcher, List<Middleware<TState>> middlewares)
            {
                var d = dispatcher;

                // The list is reversed so the first middleware ends up outermost: for [A, B], B
                // wraps the base dispatcher, then A wraps that, so a dispatch runs A, then B, then
                // the base.
                foreach (var m in middlewares
                    .Select(m => m)
                    .Reverse()
                    .ToList())
                    d = m(store)(d);

                return d;
            };

        private BehaviorSubject<TState> StateSubject { get; set; }

        private TState CurrentState { get; set; }

        private Dispatcher CurrentDispatcher { get; set; }

        private Reducer<TState> CurrentReducer { get; set; }

        public Store(Reducer<TState> reducer, TState preloadedSate, List<Middleware<TState>> middlewares = null)
        {
            CurrentReducer = reducer;
            CurrentDispatcher = BaseDispatch;

            // A null or empty list leaves actions going straight to BaseDispatch.
            if (middlewares?.Count > 0)
            {
                CurrentDispatcher = ApplyMiddlewares(this, CurrentDispatcher, middlewares);
            }

            StateSubject = new BehaviorSubject<TState>(preloadedSate);

            // The behavior subject replays its initial value here at once, so CurrentState holds
            // the preloaded state once construction ends.
            StateSubject.Subscribe(state => { CurrentState = state; });
        }

        public IDisposable Subscribe(IObserver<TState> observer)
        {
            return StateSubject.Subscribe(observer);
        }

        public TState GetState()
        {
            return CurrentState;
        }

        public IAction Dispatch(IAction action)
        {
            return CurrentDispatcher(action);
        }

        public Task Dispatch(AsyncAction<TState> asyncAction)
        {
            // Passing Dispatch routes the async action's dispatches through the middleware chain.
            return asyncAction(Dispatch, GetState);
        }

        private IAction BaseDispatch(IAction action)
        {
            // The lock object is static, so it serializes reducer calls across every store of the
            // same state type.
            lock (obj)
            {
                StateSubject.OnNext(CurrentReducer(CurrentState, action));
            }

            return action;
        }

        private void SetState(TState state)
        {
            CurrentState = state;
        }
    }
}
