/*
 * Code-behind of the conflict window, which shows a summary kept in step with the store. Choosing
 * mine or theirs dispatches AcceptMine or AcceptTheir, each followed by HideConflict, and closing
 * the window dispatches HideConflict too.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Dorrilia.Addins.Excel.Selectors;
using Dorrilia.Addins.Excel.Utils;
using DialogHelper = Dorrilia.WPF.UI.Classes.DialogHelper;

namespace Dorrilia.Addins.Excel.Import.Conflict
{
	public partial class ConflictView : IDisposable
	{
		/// <summary>
		/// Store subscription created in the constructor. It is disposed on Unloaded or by Dispose,
		/// after which Apply is no longer called.
		/// </summary>
		private readonly IDisposable _subscription;

		public ConflictView()
		{
			InitializeComponent();
			Loaded += Window_Loaded;
			Closed += Window_Closed;
			Mine.Click += AcceptMine_Click;
			Their.Click += AcceptTheir_Click;
			Unloaded += Window_Unloaded;
			// The view is rebuilt only when the Import or Connection slice changes, not on every store update.
			_subscription = Store.Instance
				.DistinctUntilChanged(state => new { state.Import, state.Connection })
				.Select(ConflictSelectors.ConflictSelector.Invoke)
				.Subscribe(Apply);
		}

		public void Apply(ConflictViewModel model)
		{
			// Dispatcher.Invoke runs the update synchronously on the window's UI thread, so Apply
			// can be called from whichever thread the store notifies on.
			Dispatcher.Invoke(new Action(() =>
			{
				Summary.Text = model.Summary;
				Title.Text = string.Format(Properties.Resources.ConflictView_Title);
			}));
		}

		private static void Window_Closed(object sender, EventArgs e)
		{
			Store.Instance.Dispatch(ConflictActions.HideConflict());
		}

		private static void AcceptMine_Click(object sender, RoutedEventArgs e)
		{
			Store.Instance.Dispatch(ConflictActions.AcceptMine());
			Store.Instance.Dispatch(ConflictActions.HideConflict());
		}

		private static void AcceptTheir_Click(object sender, RoutedEventArgs e)
		{
			Store.Instance.Dispatch(ConflictActions.AcceptTheir());
			Store.Instance.Dispatch(ConflictActions.HideConflict());
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			_subscription.Dispose();
		}

		public void Dispose()
		{
			_subscription.Dispose();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// With an owner the window centers on it; otherwise DialogHelper centers it.
			if (Owner != null)
			{
				WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			else
			{
				DialogHelper.Center(this);
			}
		}
	}
}
