/*
 * Turns a set of command options into a CommandViewModel. The view model's ReactiveCommand runs
 * the options' action and is enabled only while the options allow it and no run is in progress.
 * Its text and visibility follow the options' streams on the injected scheduler.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dorrilia.Integrations.Common.UI.Extensions;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Factories
{
    public class CommandViewModelFactory : ICommandViewModelFactory
    {
        private readonly IScheduler _scheduler;

        public CommandViewModelFactory(IScheduler scheduler)
        {
            _scheduler = scheduler;
        }

        public CommandViewModel Create(ICommandOptions commandOptions)
        {
            // Same as the two-argument overload with a null parent dialog.
            return Create(commandOptions, null);
        }

        public CommandViewModel Create(ICommandOptions commandOptions, IDialogViewModel parentDialogViewModel)
        {
            CommandViewModel vm = new CommandViewModel();

            vm.Command = ReactiveCommand.Create(() =>
            {
                // IsExecuting feeds the can-execute stream below, so the command disables itself
                // for the duration of the action.
                vm.IsExecuting = true;
                commandOptions.CommandAction.Invoke();
                vm.IsExecuting = false;
            }, commandOptions.CanExecuteCommand.ObserveOn(_scheduler).CombineLatest(vm.WhenAnyValue(o => o.IsExecuting).ObserveOn(_scheduler), (a, b) =>
            {
                // a is the options' permission and b is IsExecuting: a=true, b=false enables the
                // command, while a=true, b=true during a run disables it.
                return a && !b;
            }));

            commandOptions.CommandText.ObserveOn(_scheduler).Subscribe(t =>
            {
                vm.Text = t;
            });

            commandOptions.IsVisible.ObserveOn(_scheduler).Subscribe(v =>
            {
                vm.IsVisible = v;
            });

            // Only a SortOrder of exactly -1 marks the cancel command; any other value, including
            // 0 or other negatives, makes it the default command.
            if (commandOptions.SortOrder == -1)
                vm.IsCancel = true;
            else
                vm.IsDefault = true;

            return vm;
        }
    }
}
