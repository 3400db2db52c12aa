using System;
using System.Threading.Tasks;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  /// <summary>
  ///   Provides an interface for a factory that can asynchronously create a view model of the indicated
  ///   type
  /// </summary>
  /// <typeparam name="TViewModel">
  ///   The type of view model to be created
  /// </typeparam>
  /// <remarks>
  ///   This interface is used as a bridge between view and view model in a heterogeneous
  ///   thread environment such as MS Office or CAD.   In this sort of situation, the view model
  ///   must be created on the client's main thread, but the view to should be created on the
  ///   UI thread.  The view, therefore, cannot contain code to create the view model directly
  ///   but should instead call <see cref="CreateAsync" />
  /// </remarks>
  public interface
    IAsyncViewModelFactory<TViewModel>
    where TViewModel
    : IReactiveObject
  {
    /// <summary>
    ///   Schedules code to be executed on the main thread that will create a new instance of the indicated
    ///   view model and returns it to the caller.
    /// </summary>
    /// <param name="preInitializer">
    ///   An action that allows the caller to configure the newly-created
    ///   instance of the view model before it is initialized
    /// </param>
    /// <returns>
    ///   A task asynchronously returning the newly-created instance of the view model
    /// </returns>
    Task<TViewModel>
      CreateAsync(
        Action<TViewModel> preInitializer = null);
  }
}
