/*
 * Tests Store<int> with a reducer that adds Add.N to the state. The checks cover middleware order
 * against the reducer, what subscribers receive, and thunk dispatch that reads fresh state and
 * sends its actions through middleware.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrilia.Redux;
using Xunit;

namespace Dorrilia.Redux.Tests
{
    public class StoreTests
    {
        class Add : IAction { public int N; }

        /// <summary>
        /// Any action other than Add leaves the state unchanged.
        /// </summary>
        static int Reduce(int state, IAction action) => action is Add a ? state + a.N : state;

        [Fact]
        public void FirstMiddlewareSeesActionFirstThenReducerRuns()
        {
            var log = new List<string>();
            // Logs the middleware's name with the state it sees before passing the action on. Both
            // entries show 1, so both middlewares run before the reducer.
            Middleware<int> Tag(string name) => store => next => action =>
            {
                log.Add(name + store.GetState());
                return next(action);
            };
            var store = new Store<int>(Reduce, 1, new List<Middleware<int>> { Tag("a"), Tag("b") });
            var seen = new List<int>();
            store.Subscribe(seen.Add);

            store.Dispatch(new Add { N = 2 });

            Assert.Equal(new[] { "a1", "b1" }, log);
            // The subscriber first receives the current state, 1, then 3 after the dispatch: 1 + 2
            // = 3.
            Assert.Equal(new[] { 1, 3 }, seen);
            Assert.Equal(3, store.GetState());
        }

        [Fact]
        public async Task AsyncActionReadsFreshStateAndDispatchesThroughMiddleware()
        {
            var passed = 0;
            Middleware<int> count = s => next => a => { passed++; return next(a); };
            var store = new Store<int>(Reduce, 0, new List<Middleware<int>> { count });

            // The first dispatch moves the state from 0 to 5. After the yield, getState returns 5,
            // so the second adds 5 to reach 10. Only the two actions pass through count, not the
            // thunk itself, so passed is 2.
            await store.Dispatch(async (dispatch, getState) =>
            {
                dispatch(new Add { N = 5 });
                await Task.Yield();
                dispatch(new Add { N = getState() });
            });

            Assert.Equal(10, store.GetState());
            Assert.Equal(2, passed);
        }
    }
}
