/*
 * Shows the About window and keeps its data context in step with the ribbon part of the shared
 * store. The subscription made in the constructor lasts until the window unloads. Both the Cancel
 * click and closing the window dispatch hideAbout back to the store. The window can be dragged
 * only by pressing on the element named HeaderPanel.
 */
#region

using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Ribbon;
using Dorrilia.Addins.Excel.Ribbon.About;
using Dorrilia.Addins.Excel.Utils;
using DialogHelper = Dorrilia.WPF.UI.Classes.DialogHelper;

#endregion

namespace Dorrilia.Addins.UI.Ribbon.About
{
	/// <summary>
	///     Interaction logic for AboutView.xaml
	/// </summary>
	public partial class AboutView
	{
		private readonly IDisposable _subscription;

		public AboutView()
		{
			InitializeComponent();

			Unloaded += Window_Unloaded;
			Closed += Window_Closed;
			MouseLeftButtonDown += WindowMouseLeftButtonDown;

			_subscription = Store.Instance
				.Select(y => Dorrilia.Addins.Excel.Ribbon.RibbonSelectors.RibbonSelector.Invoke(y))
				.Subscribe(Apply);
		}

		public void Apply(RibbonModel ribbonModel)
		{
			// DataContext may be set only on the window's own thread, so the assignment goes
			// through Dispatcher.Invoke whichever thread the store notifies on.
			Dispatcher.Invoke(new Action(() =>
				{
					DataContext = ribbonModel;
				}));
		}

		public void Cancel_OnClick(object sender, RoutedEventArgs e)
		{
			Store.Instance.Dispatch(AboutActions.hideAbout());
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			Store.Instance.Dispatch(AboutActions.hideAbout());
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// With an owner, WPF centres the window on it; without one, DialogHelper centres the
			// window itself.
			if (Owner != null)
			{
				WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			else
			{
				DialogHelper.Center(this);
			}
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			_subscription.Dispose();
		}

		/// <summary>
		/// The link's absolute URI goes to the operating system to open, and setting Handled stops
		/// any further handling of the navigation.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			//sender is an Hyperlink  
			//NavigateUri is set when assigned to sender Hyperlink  

			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}

		private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ButtonState == MouseButtonState.Pressed)
			{
				if (((FrameworkElement)e.OriginalSource).Name == "HeaderPanel")
				{
					DragMove();
				}
			}
		}
	}
}
