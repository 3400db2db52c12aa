namespace Dorrilia.Office.AddIn.Views.Dialogs
{
  using System.Windows;
  using ClientLibrary.Areas.PowerPoint.Data;
  using UI.WPF.Controls;
  using UI.WPF.ViewModels.Refresh;
  using WPF.UI.Views;

  /// <summary>
  /// Interaction logic for RefreshDataView.xaml
  /// </summary>
  public partial class RefreshDataView : DorriliaWindow
	{
    /// <summary>
    /// view model property
    /// </summary>
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
        "ViewModel",
        typeof(RefreshDataViewModel),
        typeof(RefreshDataView),
        new UIPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the view model.
    /// </summary>
    /// <value>
    /// The view model.
    /// </value>
    public RefreshDataViewModel ViewModel
    {
      get { return (RefreshDataViewModel)GetValue(ViewModelProperty); }
      set { SetValue(ViewModelProperty, value); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RefreshDataView" />
    /// class.
    /// </summary>
    /// <param name="viewModel">
    /// The view model.
    /// </param>
    public RefreshDataView(RefreshDataViewModel viewModel)
    {
      // Set before InitializeComponent so bindings to ViewModel resolve when the XAML is loaded.
      ViewModel = viewModel;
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
      // DragMove requires the left button to be pressed, so it is called only in that state.
      if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
      {
        DragMove();
      }
    }
  }
}
