namespace Dorrilia.Office.AddIn.Views.Dialogs
{
  #region Namespaces

  using System.Diagnostics.CodeAnalysis;
  using UI.WPF.ViewModels.AddComponent;
  using Utilities;
  using WPF.UI.Classes;
  using WPF.UI.Views;

  #endregion


  /// <summary>
  /// Interaction logic for AddTextView.xaml
  /// </summary>
  [ExcludeFromCodeCoverage]
  public partial class AddTextView : DorriliaWindow
	{
    /// <summary>
    /// Initializes a new instance of the <see cref="AddTextView" />
    /// class.
    /// </summary>
    /// <param name="viewModel">
    /// The view model.
    /// </param>
    public AddTextView(AddTextWizardViewModel viewModel)
    {
      // The view model is set before InitializeComponent so bindings created while the XAML loads
      // resolve against it on first evaluation.
      DataContext = viewModel;

      InitializeComponent();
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
      // DragMove only works while the left button is down; the check keeps it from being called on
      // a release.
      if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
      {
        DragMove();
      }
    }
  }
}
