/*
 * Opens and closes dialog windows on messages from the reactive queue, which the constructor
 * subscribes to. Each window is kept under its message's Guid until it closes. Its Closed handler
 * removes the entry, disposes disposable content and calls BringWindowToFront when the message
 * asks, for windows closed by the user or by CloseDialogWindow alike.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;

namespace Dorrilia.Core.WPF.UI.Models
{
    /// <summary>
    /// Makes the windows of ViewFactoryBase's CreateDialogWindowMessages, keyed by their Guid, and closes them on
    /// CloseDialogWindowMessage.
    /// </summary>
    public class DialogWindowFactory : IDialogWindowFactory
    {
        private readonly ConcurrentDictionary<Guid, Window> _windows = new ConcurrentDictionary<Guid, Window>();
        private readonly IWindowHelper _windowHelper;

        public DialogWindowFactory(IReactiveMessageQueue messageQueue, IWindowHelper windowHelper, IScheduler scheduler)
        {
            _windowHelper = windowHelper;

            // Both subscriptions run their handlers on the given scheduler, not on the thread that
            // published the message.
            messageQueue.MessageStream<ICreateDialogWindowMessage>()
                        .ObserveOn(scheduler)
                        .Subscribe(CreateDialogWindow);

            messageQueue.StatefulMessageStream<CloseDialogWindowMessage>()
                        .ObserveOn(scheduler)
                        .Subscribe(m => CloseDialogWindow(m.Guid));
        }

        public void CreateDialogWindow(ICreateDialogWindowMessage message)
        {
            var content = message.ControlFactory();
            var window = new Window
            {
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Title = "Dorrilia"
            };

            // WindowOverrides runs after the defaults above and the resource dictionary, so an
            // override such as another Title or ResizeMode takes effect.
            _windowHelper.AddResourceDictionary(window);
            message.WindowOverrides?.Invoke(window);

            window.Closed += (sender, args) =>
            {
                _windows.TryRemove(message.Guid, out _);
                (content as IDisposable)?.Dispose();

                if (message.BringExcelToFrontOnClose)
                    _windowHelper.BringWindowToFront();
            };

            // The window is registered before ShowWindow, so a close request for its Guid can find
            // it once it is shown.
            _windows[message.Guid] = window;
            _windowHelper.ShowWindow(window, message.IsDialog);
        }

        public void CloseDialogWindow(Guid guid)
        {
            // An unknown or already closed Guid does nothing; after this TryRemove, the Closed
            // handler's own TryRemove finds no entry.
            if (_windows.TryRemove(guid, out var window))
                window.Close();
        }
    }
}
