/*
 * Keeps a thread-safe map from ribbon control ids to control view models and answers the ribbon's
 * per-id queries for labels, tips, images, enabled, visible, pressed and actions. Each query casts
 * the stored model to the interface that carries the property it reads. Registering a control
 * subscribes to its property changes, and each change publishes a RefreshRibbonMessage on the
 * message queue through the task factory. Re-registering an id disposes the old subscription
 * before the new one is stored. Lookups return false when the id is unknown or the model lacks the
 * needed interface.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using Dorrilia.Plugins.Excel.GUI.Messages;
using DynamicData.Binding;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    /// <summary>
    /// This Adapter is required to bridge the output of the IRibbonControl Command/Commands from
    /// the more dynamic IRibbonControl to the limitations of ExcelDna.Integration.IRibbonControl which
    /// doesn't have the ability to Register a lambda expression for observing changes to the provider the same way IRibbonControl does.
    /// </summary>
    public class RibbonAdapter : IRibbonAdapter
    {
        /// <summary>
        /// Each entry pairs the model with its property-change subscription, so replacing or
        /// removing the entry can dispose that subscription.
        /// </summary>
        private readonly ConcurrentDictionary<string, (IRibbonControl controlViewModel, IDisposable disposable)>
            _dictionary = new ConcurrentDictionary<string, (IRibbonControl controlViewModel, IDisposable disposable)>();

        private readonly IReactiveMessageQueue _messageQueue;
        /// <summary>
        /// Runs each refresh publish. The public constructor passes Task.Run, so publishing happens
        /// off the thread that raised the change, while the internal constructor accepts any
        /// runner, for example a synchronous one.
        /// </summary>
        private readonly Action<Action> _taskFactory;

        public RibbonAdapter(IReactiveMessageQueue messageQueue) : this(messageQueue, action => Task.Run(action))
        {
        }

        internal RibbonAdapter(IReactiveMessageQueue messageQueue, Action<Action> taskFactory)
        {
            _messageQueue = messageQueue;
            _taskFactory = taskFactory;
        }

        public bool TryGetLabel(string controlId, out string? label)
        {
            // Reads through IHasLabel rather than the button interface, so any control
            // implementing IHasLabel yields a label.
            return TryGet<IHasLabel, string?>(controlId, c => c.Label, out label);
        }

        public bool TryGetSuperTip(string controlId, out string? superTip)
        {
            // The cast fixes the lambda's parameter type, so the lookup succeeds only when the
            // stored model is an IRibbonButtonViewModel.
            return TryGet(controlId, (Func<IRibbonButtonViewModel, string?>)(c => c.SuperTip), out superTip);
        }

        public bool TryGetScreenTip(string controlId, out string? screenTip)
        {
            return TryGet(controlId, (Func<IRibbonButtonViewModel, string?>)(c => c.ScreenTip), out screenTip);
        }

        public bool TryGetImage16(string controlId, out Bitmap? image16)
        {
            return TryGet(controlId, (Func<IRibbonButtonViewModel , Bitmap? >)( c => c.Icon16), out image16);
        }

        public bool TryGetImage32(string controlId, out Bitmap? image32)
        {
            return TryGet(controlId, (Func<IRibbonButtonViewModel, Bitmap?>)(c => c.Icon32), out image32);
        }

        public bool TryGetImage48(string controlId, out Bitmap? image48)
        {
            return TryGet(controlId, (Func<IRibbonButtonViewModel, Bitmap?>)( c => c.Icon48), out image48);
        }

        public bool TryGetImage64(string controlId, out Bitmap? image64)
        {
            return TryGet(controlId, (Func<IRibbonButtonViewModel, Bitmap?>)(c => c.Icon64), out image64);
        }

        public bool TryGetImage128(string controlId, out Bitmap? image128)
        {
            return TryGet(controlId, (Func<IRibbonButtonViewModel, Bitmap?>)(c => c.Icon128), out image128);
        }

        public bool TryGetEnabled(string controlId, out bool isEnabled)
        {
            return TryGet(controlId, (Func<IRibbonButtonViewModel,bool>) (c => c.IsEnabled) , out isEnabled);
        }

        public bool TryGetVisibility(string controlId, out bool isVisible)
        {
            // Visibility is read from any IHasIsVisible control, not only from buttons.
            return TryGet(controlId, (Func<IHasIsVisible, bool>)( c =>  c.IsVisible), out isVisible);
        }

        public bool TryGetPressed(string controlId, out bool isChecked)
        {
            // Only toggle buttons report a pressed state; any other control returns false, with
            // isChecked left false.
            return TryGet(controlId, (Func<IRibbonToggleButtonViewModel, bool>)(c => c.IsChecked), out isChecked);
        }

        public bool TryOnAction(string controlId)
        {
            if (!TryGet(controlId, (Func<IRibbonButtonViewModel, ICommand?>)(c => c.Command), out var command))
                return false;

            // Executes with a null parameter on the caller's thread, unlike refresh publishing,
            // which goes through the task factory.
            command!.Execute(null);
            return true;
        }

        public void RegisterControl(string controlId, IRibbonControl commandViewModel)
        {
            // For a new id the add delegate subscribes. For an existing id the update delegate
            // first disposes the previous subscription, so the replaced model no longer triggers
            // refreshes.
            _dictionary.AddOrUpdate(controlId, _ => BuildControlTuple(commandViewModel),
                (_, ct) =>
                {
                    ct.disposable.Dispose();
                    return BuildControlTuple(commandViewModel);
                });
        }

        internal virtual (IRibbonControl controlViewModel, IDisposable disposable) BuildControlTuple(
            IRibbonControl controlViewModel)
        {
            // Each property change on the model schedules its own publish, so three quick changes
            // produce three refresh messages.
            var bindingDisposable = controlViewModel
                .WhenAnyPropertyChanged()
                .Subscribe(_ => _taskFactory(() => _messageQueue.Publish(new RefreshRibbonMessage())));

            return (controlViewModel, bindingDisposable);
        }

        public IReadOnlyDictionary<string, IRibbonControl> GetControls()
        {
            // Copies the current entries into a snapshot, so controls registered later do not
            // appear in the returned dictionary.
            var controls = _dictionary.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.controlViewModel);

            return new ReadOnlyDictionary<string, IRibbonControl>(controls);
        }
        
        protected virtual bool TryGet<TItem, TReturn>(string controlId, Func<TItem, TReturn> getterFunc, out TReturn returnValue)
        {
            // Every false path leaves the default value: false for bools, null for strings,
            // bitmaps and commands.
            returnValue = default;
            // The empty property pattern also rejects an entry whose stored model is null.
            if (!(_dictionary.TryGetValue(controlId, out var tuple) && tuple.controlViewModel is { } item))
                return false;

            // Uses a type test rather than a cast, so a model of the wrong kind yields false
            // instead of throwing.
            if (!(item is TItem target))
            {
                return false;
            }
            returnValue = getterFunc(target);
            return true;
        }

        protected virtual bool TryGet<TReturn>(string controlId, Func<IRibbonControl, TReturn> getterFunc, out TReturn returnValue)
        {
            // Lets a getter written against the base IRibbonControl apply to every registered
            // control.
            return TryGet<IRibbonControl, TReturn>(controlId, getterFunc, out returnValue);
        }

        protected virtual bool TryGet<TReturn>(string controlId, Func<IRibbonButtonViewModel, TReturn> getterFunc, out TReturn returnValue)
        {
            return TryGet<IRibbonButtonViewModel, TReturn>(controlId, getterFunc, out returnValue);
        }
    }
}
