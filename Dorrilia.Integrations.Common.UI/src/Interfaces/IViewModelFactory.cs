/*
 * Extends the controller contract with Create, which builds a view model and accepts an optional
 * configuration action.
 */
using System;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  public interface IViewModelFactory<TViewModel>
    : IViewModelController<TViewModel>
    where TViewModel
    : IReactiveObject
  {
    new TViewModel
      Create(
        Action<TViewModel>
          preInitializer = null
      );
  }
}
