using System;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Ribbon split button: a container of buttons that is always enabled; only its visibility changes.
    /// </summary>
    public class RibbonSplitButtonViewModel : RibbonButtonViewModel
    {
        public RibbonSplitButtonViewModel()
        {
            IsVisible = true;
            IsEnabled = true;
        }

        /// <summary>
        /// The split button is shown while isVisibleStream's last value is true; with no stream it stays shown.
        /// </summary>
        public static RibbonSplitButtonViewModel Create(IObservable<bool> isVisibleStream)
        {
            var viewModel = new RibbonSplitButtonViewModel();
            if (isVisibleStream != null)
            {
                viewModel.RegisterDisposable(isVisibleStream.Subscribe(isVisible => viewModel.IsVisible = isVisible));
            }

            return viewModel;
        }
    }
}
