/*
 * Builds the ribbon button that sends a support email. Create fills a new RibbonButtonViewModel
 * through PopulateDataAsync and then passes it to the base class's Initialise. The button starts
 * hidden and disabled, and nothing here changes that, because InitialiseSubscriptions yields only
 * an empty disposable. Clicking runs a command that gathers the address, subject, body and
 * attachments from the provider factories and publishes them as one EmailSupportMessage on the
 * message queue.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class EmailSupportButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        /// <summary>
        /// The three providers are held as factories, so each is resolved when the command runs
        /// rather than when the button is built; the address and body factories are each invoked
        /// twice per click.
        /// </summary>
        private readonly Func<IEmailSupportAddressProvider> _emailSupportAddressProvider;
        private readonly Func<IEmailSupportBodyProvider> _emailSupportBodyProvider;
        private readonly Func<ISupportEmailAttachmentProvider> _supportEmailAttachmentProvider;

        public EmailSupportButtonViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            IReactiveMessageQueue messageQueue,
            Func<IEmailSupportAddressProvider> emailSupportAddressProvider,
            Func<IEmailSupportBodyProvider> emailSupportBodyProvider,
            Func<ISupportEmailAttachmentProvider> supportEmailAttachmentProvider,
            IScheduler scheduler)
            : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _messageQueue = messageQueue;
            _emailSupportAddressProvider = emailSupportAddressProvider;
            _emailSupportBodyProvider = emailSupportBodyProvider;
            _supportEmailAttachmentProvider = supportEmailAttachmentProvider;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // No stream drives this button's state, so the iterator yields a single empty
            // disposable and subscribes to nothing.
            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            // Hidden and disabled from the start, with no subscription to turn it on later.
            viewModel.IsVisible = false;
            viewModel.IsEnabled = false;
            viewModel.Icon32 = _iconProvider.Email_Support_32;
            viewModel.Icon48 = _iconProvider.Email_Support_48;
            viewModel.Icon64 = _iconProvider.Email_Support_64;
            viewModel.Icon128 = _iconProvider.Email_Support_128;
            // Every message field is read at click time, so address, body or attachment changes
            // made after the ribbon loads are picked up. Arguments go in this order: email
            // address, mailto address, subject, body, attachment files.
            viewModel.Command = ReactiveUI.ReactiveCommand.Create(() => _messageQueue.Publish(new EmailSupportMessage(_emailSupportAddressProvider().EmailAddress, 
                _emailSupportAddressProvider().MailtoAddress,
                _emailSupportBodyProvider().GenerateEmailSubject(),
                _emailSupportBodyProvider().GenerateEmailBody(),
                _supportEmailAttachmentProvider().GetAttachmentFiles())));
            viewModel.Label = _stringProvider.Ribbon_EmailSupport;
            viewModel.ScreenTip = _stringProvider.Ribbon_EmailSupport;
            viewModel.SuperTip = _stringProvider.Ribbon_EmailSupport_ToolTip;
            return Task.FromResult(true);
        }


        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            // PopulateDataAsync completes synchronously and returns an already finished task, so
            // the view model is fully set before Initialise runs even though the task is not
            // awaited.
            PopulateDataAsync(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
