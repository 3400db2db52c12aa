/*
 * Rebuilds the page selector panel's view model each time a synchronise completes, reading the
 * current page selector from the store. Page changes made in that view model go back to the store
 * as a SelectPage dispatch. Refresh requests start a new synchronise.
 */
#region

using System;
using System.Windows;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Classes;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.TaskPane.PageSelectors.Actions;
using Dorrilia.Addins.Excel.ViewModels;

#endregion

namespace Dorrilia.Addins.UI.TaskPane.PageSelectors.Views
{
	/// <summary>
	///     Interaction logic for PageSelectorsView.xaml
	/// </summary>
	public partial class PageSelectorsView
	{
		public PageSelectorsView()
		{
			InitializeComponent();
			SynchronizeActions.OnSynchroniseComplete += SynchronizeActions_OnSynchroniseComplete;
		}

		private void SynchronizeActions_OnSynchroniseComplete()
		{
			var pageSelector = Dorrilia.Addins.Excel.TaskPane.PageSelectors.PageSelectors.PageSelector.Invoke(Store.Instance.GetState());
			NewPageSelectorViewModel vm;

			// With no page selector in state, the view model gets no handlers, so it raises
			// nothing back to this view.
			if (pageSelector == null)
				vm = new NewPageSelectorViewModel(null);
			else
			{
				vm = new NewPageSelectorViewModel(pageSelector);
				vm.OnPageSelectorChanged += vm_OnPageSelectorChanged;
				vm.OnUserRequestedRefresh += Vm_OnUserRequestedRefresh;

				vm.NeedsRefresh = pageSelector.ShowSynchronizeWarning;
			}

			// The completion event may be raised away from the view's thread, so the DataContext
			// assignment goes through the Dispatcher.
			Dispatcher.Invoke(new Action(() =>
				{
					DataContext = vm;
				}));
		}

		/// <summary>
		/// User clicked on the refresh button.
		/// Re-synchronize
		/// </summary>
		private void Vm_OnUserRequestedRefresh(object sender)
		{
			if (!Store.Instance.GetState().Ui.RibbonActionEnabled)
			{
				return; //ignore button presses if the button is disabled
			}
			SynchronizeActions.Synchronize(false);
		}

		private void pageSelectorTreeList_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void vm_OnPageSelectorChanged(object sender, Quatavio.Service.Client.BModel.DimensionMember member)
		{
			// The sender is cast to PageSelector, and its dimension id together with the chosen
			// member id identify the selection in the store.
			Store.Instance.Dispatch(PageSelectorActions.SelectPage(((PageSelector)sender).Dimension.Id, member.Id));
		}
	}
}
