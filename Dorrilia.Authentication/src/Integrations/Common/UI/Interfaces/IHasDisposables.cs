/*
 * A disposable object that accepts other IDisposable instances to register, either one at a time
 * or as a sequence.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface IHasDisposables : IDisposable
    {
        void RegisterDisposable(IDisposable disposable);
        void RegisterDisposables(IEnumerable<IDisposable> disposable);
    }
}
