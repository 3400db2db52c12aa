/*
 * Shows the wait cursor while any UseWaitCursorMessage from the message queue is still unmatched
 * by a StopUseWaitCursorMessage, using a shared interlocked counter. Cursor changes run through
 * the injected task scheduler, and the earlier override cursor is put back once the count returns
 * to zero.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Core.WPF.UI.Messages;
using Dorrilia.Integrations.Common.Interfaces;

namespace Dorrilia.Core.WPF.UI.Models
{
    public class WaitCursorController
    {
        private readonly ITaskScheduler _taskScheduler;

        private int _waitingCount;
        private Cursor _previousCursor;

        public WaitCursorController(ITaskScheduler taskScheduler, IReactiveMessageQueue reactiveMessageQueue)
        {
            _taskScheduler = taskScheduler;
            reactiveMessageQueue.MessageStream<UseWaitCursorMessage>().Subscribe(StartUseWaitCursor);
            reactiveMessageQueue.MessageStream<StopUseWaitCursorMessage>().Subscribe(StopUseWaitCursor);
        }

        private void StartUseWaitCursor(object o)
        {
            // Only the first outstanding start records the prior cursor, and not when it is
            // already Wait; start, start, stop leaves the count at 1 and the wait cursor shown.
            if (Interlocked.Increment(ref _waitingCount) == 1 && Mouse.OverrideCursor != Cursors.Wait)
            {
                _previousCursor = Mouse.OverrideCursor;
            }

            _taskScheduler.Schedule(() =>
                Mouse.OverrideCursor = Cursors.Wait
            );
        }

        private void StopUseWaitCursor(object o)
        {
            // Restores the saved cursor only when the last outstanding start has been matched.
            if (Interlocked.Decrement(ref _waitingCount) == 0)
            {
                _taskScheduler.Schedule(() =>
                    Mouse.OverrideCursor = _previousCursor
                );
            }
        }
    }
}
