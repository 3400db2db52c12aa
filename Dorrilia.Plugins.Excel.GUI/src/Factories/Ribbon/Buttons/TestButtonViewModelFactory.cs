/*
 * Builds a test ribbon button. It uses the test_128 icon for every size, takes its label and tips
 * from the string provider, and has a command that shows a fixed message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    [ExcludeFromCodeCoverage]
    public class TestButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _ribbonIconProvider;
        private readonly IRibbonStringProvider _ribbonStringProvider;
        private readonly IScheduler _scheduler;
        private readonly IReactiveMessageQueue _messageQueue;

        public TestButtonViewModelFactory(IRibbonIconProvider ribbonIconProvider, IRibbonStringProvider ribbonStringProvider, IScheduler scheduler, IReactiveMessageQueue messageQueue) : base(messageQueue, scheduler)
        {
            _ribbonIconProvider = ribbonIconProvider;
            _ribbonStringProvider = ribbonStringProvider;
            _scheduler = scheduler;
            _messageQueue = messageQueue;
        }

        /// <summary>
        /// Whatever IsAddinEnabled changes to, the subscription sets IsEnabled to true, so the
        /// button stays enabled even when the add-in is disabled.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            yield return viewModel
                .WhenAnyValue(i => i.IsAddinEnabled)
                .ObserveOn(_scheduler)
                .Subscribe(AddinEnabled =>
                    viewModel.IsEnabled = true
                );
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsEnabled = true;
            // The same 128-pixel icon is assigned to all five size slots.
            viewModel.Icon16 = _ribbonIconProvider.test_128;
            viewModel.Icon32 = _ribbonIconProvider.test_128;
            viewModel.Icon48 = _ribbonIconProvider.test_128;
            viewModel.Icon64 = _ribbonIconProvider.test_128;
            viewModel.Icon128 = _ribbonIconProvider.test_128;
            viewModel.Label = _ribbonStringProvider.Ribbon_Test;
            viewModel.ScreenTip = _ribbonStringProvider.Ribbon_Test;
            viewModel.SuperTip = _ribbonStringProvider.Ribbon_Test_ToolTip;
            // The command runs TestSomething directly, using a method group.
            viewModel.Command = ReactiveCommand.Create(TestSomething);

            return Task.FromResult(true);
        }

        /// <summary>
        /// Shows a placeholder message with a null owner and no other effect.
        /// </summary>
        private void TestSomething()
        {
            DorriliaMessageBox.Show(null, "Put your code here", false);
        }
    }
}
