/*
 * Relays sheet change vectors through an Rx Subject: values pushed in through OnNext, OnError or
 * OnCompleted are forwarded to every observer registered with Subscribe. Dispose releases the
 * upstream subscription given at construction, then the subject.
 */
using System;
using System.Reactive.Subjects;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Excel.ExcelDna
{
    internal class SheetChangeObserver : ISheetChangeObserver
    {
        private readonly IDisposable _allChangesSubscription;
        private readonly Subject<ImmutableVector> _changesStream;

        public SheetChangeObserver(IDisposable allChangesSubscription, Subject<ImmutableVector> changesStream)
        {
            _allChangesSubscription = allChangesSubscription;
            _changesStream = changesStream;
        }

        public IDisposable Subscribe(IObserver<ImmutableVector> observer)
        {
            return _changesStream.Subscribe(observer);
        }

        public void Dispose()
        {
            // The subscription may be null. It is released before the subject it feeds.
            _allChangesSubscription?.Dispose();
            _changesStream.Dispose();
        }

        /// <summary>
        /// Once disposed, the subject throws ObjectDisposedException here.
        /// </summary>
        public void OnNext(ImmutableVector value)
        {
            _changesStream.OnNext(value);
        }

        public void OnError(Exception error)
        {
            _changesStream.OnError(error);
        }

        public void OnCompleted()
        {
            _changesStream.OnCompleted();
        }
    }
}
