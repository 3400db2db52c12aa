/*
 * Disposable object that takes in other disposables through its register methods, either one at a
 * time or as a batch.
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
