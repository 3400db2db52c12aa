namespace Dorrilia.Office.AddIn.Views.Dialogs
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using ClientLibrary.Enums;
  using ViewModels;
  using Views;
  using WPF.UI.Classes;
  using WPF.UI.Views;

  /// <summary>
  /// Interaction logic for CreateConnectionView.xaml
  /// </summary>
  [ExcludeFromCodeCoverage]
  public partial class CreateConnectionView : DorriliaWindow
  {
    private CreateConnectionViewModel _vm;

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateConnectionView" />
    /// class.
    /// </summary>
    public CreateConnectionView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Handles the DataContextChanged event of the Window control.
    /// </summary>
    /// <param name="sender">
    /// The source of the event.
    /// </param>
    /// <param name="e">
    /// The <see cref="DependencyPropertyChangedEventArgs"/> instance containing
    /// the event data.
    /// </param>
    private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Caches the data context; anything other than a CreateConnectionViewModel leaves the field
      // null, which the click handlers check.
      _vm = DataContext as CreateConnectionViewModel;
    }

    /// <summary>
    /// Handles the Click event of the Finish control.
    /// </summary>
    /// <param name="sender">
    /// The source of the event.
    /// </param>
    /// <param name="e">
    /// The <see cref="RoutedEventArgs"/> instance containing
    /// the event data.
    /// </param>
    /// <exception cref="System.NullReferenceException">ViewModel is null</exception>
    private void Finish_Click(object sender, RoutedEventArgs e)
    {
      // Finish cannot proceed without the pivot and filter view model, so it logs and throws
      // rather than closing with a result.
      if (_vm == null || _vm.PivotAndFilterVM == null)
      {
        _log.Error($"{nameof(CreateConnectionView)}.xaml Finish_Click: ViewModel = null");
        throw new System.NullReferenceException("ViewModel is null");
      }

      // When validation fails the dialog stays open so the user can correct the settings.
      if (!_vm.PivotAndFilterVM.ValidateConnection())
      {
        return;
      }

      // Setting DialogResult closes a modal window and returns true to the caller.
      DialogResult = true;
    }

    /// <summary>
    /// Handles the Click event of the Cancel control.
    /// </summary>
    /// <param name="sender">
    /// The source of the event.
    /// </param>
    /// <param name="e">
    /// The <see cref="RoutedEventArgs"/> instance containing
    /// the event data.
    /// </param>
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      // Cancel still closes with false when no view model is attached.
      if (_vm != null)
      {
        _vm.Cancel();
      }

      DialogResult = false;
    }

    /// <summary>
    /// Handles the MouseLeftButtonDown event of the Border control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/>
    /// instance containing the event data.</param>
    private void Border_MouseLeftButtonDown(
        object sender,
        System.Windows.Input.MouseButtonEventArgs e)
    {
      if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
      {
        DragMove();
      }
    }

    /// <summary>
    /// Handles the Loaded event of the Window control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Resets any override cursor left by the caller unless work is still running.
      if (_vm == null || !_vm.IsBusy)
      {
        Mouse.OverrideCursor = Cursors.Arrow;
      }

      if (_vm != null)
      {
        // Hands the window's dispatcher to the view model through a static member, so the last
        // loaded window's dispatcher is the one used.
        CreateConnectionViewModel.Dispatcher = Dispatcher;
      }

      // Centres on the owner when one is set; otherwise DialogHelper positions the window.
      if (Owner != null)
      {
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }
      else
      {
        DialogHelper.Center(this);
      }
    }

    /// <summary>
    /// Handles the MouseEnter event of the buttons control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
    private void Button_MouseEnter(object sender, MouseEventArgs e)
    {
      // While busy the pointer over a button shows the working-in-background cursor rather than
      // the wait cursor.
      Mouse.OverrideCursor = _vm != null && _vm.IsBusy ? Cursors.AppStarting : Cursors.Arrow;
    }

    /// <summary>
    /// Handles the MouseLeave event of the buttons control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
    private void Button_MouseLeave(object sender, MouseEventArgs e)
    {
      // On leaving a button the busy state reverts to the wait cursor, otherwise to the arrow.
      Mouse.OverrideCursor = _vm != null && _vm.IsBusy ? Cursors.Wait : Cursors.Arrow;
    }
  }
}
