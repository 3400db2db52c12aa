/*
 * Hosts a dockable WPF user control whose `IDockable` members are backed by dependency properties.
 * The `Id` gets a new GUID in the constructor, and the dock position defaults to Bottom.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Controls
{
  /// <summary>
  /// Interaction logic for TestDockableUserControl.xaml
  /// </summary>
  [ComVisible(true)]
  public partial class TestDockableUserControl : IDockable
  {
    /// <summary>
    /// The metadata default is computed once at registration, so every instance would share it.
    /// This is why the constructor assigns a fresh GUID.
    /// </summary>
    public static readonly DependencyProperty IdProperty =
        DependencyProperty.Register(nameof(Id), typeof(Guid), typeof(TestDockableUserControl),
            new PropertyMetadata(Guid.NewGuid()));

    public static readonly DependencyProperty DockPositionProperty =
        DependencyProperty.Register(nameof(IDockable.DockPosition), typeof(DockPosition),
            typeof(TestDockableUserControl),
            new PropertyMetadata(Dorrilia.Integrations.Common.UI.Enumerations.DockPosition.Bottom));

    public TestDockableUserControl()
    {
      // Set before `InitializeComponent`, so XAML-assigned values can still override it.
      // `SetCurrentValue` leaves bindings or styles on `Id` intact.
      this.SetCurrentValue(IdProperty, Guid.NewGuid());
      this.InitializeComponent();
    }

    #region Implementation of IDockable

    /// <summary>
    /// The id.
    /// </summary>
    public Guid Id
    {
      get => (Guid)this.GetValue(IdProperty);
      set => this.SetValue(IdProperty, value);
    }

    /// <summary>
    /// The dock position.
    /// </summary>
    public DockPosition? DockPosition
    {
      // The stored value is the non-nullable enum registered above, so the getter always returns a
      // value, defaulting to Bottom.
      get => (DockPosition)this.GetValue(DockPositionProperty);
      set => this.SetValue(DockPositionProperty, value);
    }

    #endregion Implementation of IDockable
  }
}
