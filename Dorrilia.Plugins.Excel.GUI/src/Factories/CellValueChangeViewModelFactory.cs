/*
 * Provides the async factory for CellValueChangeViewModel, which sets up no subscriptions and
 * loads no data. The task scheduler is only handed on to the base class.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Factories
{
	public class CellValueChangeViewModelFactory : AsyncViewModelFactoryBase<CellValueChangeViewModel>, 
		ICellValueChangeViewModelFactory
	{
		public CellValueChangeViewModelFactory(ITaskScheduler scheduler) 
			: base(scheduler)
		{
		}

        #region IViewModelFactory

        /// <summary>
        /// Returns an empty list, so there is nothing to dispose.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(CellValueChangeViewModel viewModel)
        {
	        return new List<IDisposable>();
        }

        /// <summary>
        /// Marked async but never awaits, so it completes at once and always reports success.
        /// </summary>
        public async override Task<bool> PopulateDataAsync(CellValueChangeViewModel viewModel)
        {
	        return true;
        }

        #endregion
    }
}
