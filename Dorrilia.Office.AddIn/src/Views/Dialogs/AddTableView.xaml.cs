namespace Dorrilia.Office.AddIn.Views.Dialogs
{
  #region Namespaces

  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using Dorrilia.Integrations.Common.Settings.Interfaces;
  using BusinessLibrary.Data.Models;
  using ClientLibrary.Areas.PowerPoint.Builders;
  using ClientLibrary.Areas.PowerPoint.Data;
  using ClientLibrary.Enums;
  using Interfaces;
  using UI.WPF.ViewModels.AddComponent;
  using WPF.UI.Views;
  using IApplicationSettings = Dorrilia.Integrations.Common.Settings.Interfaces.IApplicationSettings;

  #endregion

  /// <summary>
  /// Interaction logic for AddTableView.xaml
  /// </summary>
  public partial class AddTableView : DorriliaWindow
  {
    /// <summary>
    /// View model property
    /// </summary>
    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register(
            "ViewModel",
            typeof(AddTableWizardViewModel),
            typeof(AddTableView),
            new UIPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the view model.
    /// </summary>
    /// <value>
    /// The view model.
    /// </value>
    public AddTableWizardViewModel ViewModel
    {
      get
      {
        return (AddTableWizardViewModel)GetValue(ViewModelProperty);
      }
      set
      {
        SetValue(ViewModelProperty, value);
      }
    }

    /// <summary>
    /// messageText property
    /// </summary>
    public static readonly DependencyProperty MessageTextProperty =
        DependencyProperty.Register(
            "MessageText",
            typeof(string),
            typeof(AddTableView),
            new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the MessageText.
    /// </summary>
    /// <value>
    /// The MessageText.
    /// </value>
    public string MessageText
    {
      get
      {
        return (string)GetValue(MessageTextProperty);
      }
      set
      {
        SetValue(MessageTextProperty, value);
      }
    }

    /// <summary>
    /// icon type property
    /// </summary>
    public static readonly DependencyProperty IconTypeProperty =
        DependencyProperty.Register(
            "IconType",
            typeof(NotificationTypes),
            typeof(AddTableView),
            new PropertyMetadata(NotificationTypes.Information));

    /// <summary>
    /// Gets or sets the type of the icon.
    /// </summary>
    /// <value>
    /// The type of the icon.
    /// </value>
    public NotificationTypes IconType
    {
      get
      {
        return (NotificationTypes)GetValue(IconTypeProperty);
      }
      set
      {
        SetValue(IconTypeProperty, value);
      }
    }

    /// <summary>
    /// Sets the message text.
    /// </summary>
    /// <param name="errors">List of error messages</param>
    private void SetMessageText(List<string> errors)
    {
      // Chooses the message by wizard step; with no errors both branches show the same information
      // text.
      if (ViewModel.SelectConnectionWizardStep.IsActive)
      {
        SetConnectionStepText(errors);
      }
      else
      {
        SetPagesStepText(errors);
      }
    }

    /// <summary>
    /// Sets the connection step text.
    /// </summary>
    /// <param name="errors">The errors.</param>
    private void SetConnectionStepText(List<string> errors)
    {
      var errorMessage = string.Empty;
      // A null or empty list counts as no errors and restores the information icon and the
      // connection hint.
      if (errors == null || !errors.Any())
      {
        IconType = NotificationTypes.Information;
        MessageText = global::Dorrilia.Office.Resources.LocalisedResource.AddConnectionInfo;
        return;
      }

      // Joins the errors in order; the first has no separator, each later one is preceded by
      // "<\n>".
      foreach (var item in errors)
      {
        if (string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = item;
        }
        else
        {
          // For errors "A" and "B" this gives "A<\n>B", where \n is a line break inside the angle
          // brackets.
          errorMessage += $"<\n>{item}";
        }
      }
      IconType = NotificationTypes.Error;
      MessageText = errorMessage;
    }

    /// <summary>
    /// Sets the pages step text.
    /// </summary>
    /// <param name="errors">The errors.</param>
    private void SetPagesStepText(List<string> errors)
    {
      var errorMessage = string.Empty;
      // Same rule as the connection step: null or empty means information, otherwise the joined
      // errors with the error icon.
      if (errors == null || !errors.Any())
      {
        IconType = NotificationTypes.Information;
        MessageText = global::Dorrilia.Office.Resources.LocalisedResource.AddConnectionInfo;
        return;
      }

      foreach (var item in errors)
      {
        if (string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = item;
        }
        else
        {
          errorMessage += $"<\n>{item}";
        }
      }
      IconType = NotificationTypes.Error;
      MessageText = errorMessage;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AddTableView" />
    /// class.
    /// </summary>
    public AddTableView(object slide, DocumentCache documentCache, Rect bounds, DorriliaObject selectedObject,
        IDorriliaDataSource dataSource, IApplicationSettings settings)
    {
      // ViewModel must be set before InitializeComponent so XAML bindings find it; the component
      // type is fixed to Table.
      ViewModel = new AddTableWizardViewModel(slide, documentCache, selectedObject, ComponentType.Table, dataSource, settings);

      InitializeComponent();

      // Hidden dimensions are copied only when editing an existing object and the pages step
      // exists; a new table starts with none.
      if (ViewModel.SelectPagesWizardStep != null && selectedObject != null)
      {
        ViewModel.SelectPagesWizardStep.SetHiddenDimensions(selectedObject.ShapeTag.HiddenDimensions);
      }

      // Passing null shows the information icon and connection hint as the opening message.
      SetMessageText(null);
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
    }
  }
}
