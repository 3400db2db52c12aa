using System.Threading.Tasks;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  /// <summary>
  ///   Models an object that can control the high-level state of a View Model
  /// </summary>
  /// <remarks>
  ///   <see cref="IViewModelController{TViewModel}" /> is pattern of problem decomposition from
  ///   the MVVM pattern.   MVVM defines a view and a view model as objects that are informationally
  ///   isomorphic and siblings in a third object's composition.  However, how that third object interacts
  ///   with the view and the view model has been left up to implementers.   In  Dorrilia's architecture,
  ///   the <see cref="IViewModelController{TViewModel}" /> is where poor man's dependency injection is replaced
  ///   by repository queries based on the authentication state of the plugin.  The viewModelController
  ///   takes the non-presentational role of a view model, then provides non-GUI services that can fill
  ///   its members based on external state.
  /// </remarks>
  /// <param name="viewModel">The view model to build up/fill with information</param>
  /// <typeparam name="TViewModel">The type of view model to initialize</typeparam>
  /// <returns>An awaitable task</returns>
  public interface IViewModelController<in TViewModel>
    where TViewModel : IReactiveObject
  {
    /// <summary>
    /// Sets up the view model before any data is loaded.
    /// </summary>
    void Initialise(TViewModel viewModel);

    /// <summary>
    /// Loads external data into the view model. The result reports whether that succeeded.
    /// </summary>
    Task<bool> PopulateDataAsync(TViewModel viewModel);
  }
}
