/*
 * Base window that keeps a static registry of its live instances. The constructor records itself
 * as Instance and adds itself to Instances, and OnClosed undoes both. CloseIfOpen walks that
 * registry to dismiss visible windows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;

namespace Dorrilia.WPF.UI.Views {
    public class DorriliaWindow : Window {
        protected static ILoggingProxy _log = new LoggingFactory<DorriliaWindow>().Create();

        public static Window Instance {
            get; protected set;
        }
        public static IList<Window> Instances = new List<Window>();

        public bool AutoCloseWindow {
            get; set;
        } = true;

        public DorriliaWindow() {
            Instance = this;

            Instances.Add(this);
        }

        /// <summary>
        /// Each close is queued with BeginInvoke, so on the UI thread OnClosed cannot change the
        /// list while the loop runs. The empty catch absorbs WPF's InvalidOperationException for
        /// non-modal windows.
        /// </summary>
        public static void CloseIfOpen() {
            if(Instances == null || Instances.Count == 0) {
                return;
            }
            foreach(var instance in Instances) {
                if(instance != null && instance.IsVisible) {
                    instance.Dispatcher.BeginInvoke(new Action(() => {
                        try {
                            instance.DialogResult = false;
                        } catch {
                        }

                    }));
                }
            }
        }

        protected override void OnClosed(EventArgs e) {
            Instances.Remove(this);
            // Cleared only if it still points at this window, so closing an older window keeps the
            // newest reference.
            if(Instance == this) {

                Instance = null;
            }

            base.OnClosed(e);
        }

        protected void TopBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // DragMove throws unless the left button is down, hence the state check.
            if(e.ButtonState == MouseButtonState.Pressed) {
                DragMove();
            }
        }

        protected void CancelClick(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
