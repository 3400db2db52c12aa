/*
 * Window utilities: bring the current process to front, show a window modally or not, and merge
 * the library's theme dictionary into a window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Dorrilia.Core.WPF.UI.Extensions;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Core.WPF.UI.Models
{
    public class WindowHelper : IWindowHelper
    {
        private ResourceDictionary _resourceDictionary;

        public void BringWindowToFront()
        {
            Process.GetCurrentProcess().BringProcessToFront();
        }

        public void ShowWindow(Window window, bool isDialog = false)
        {
            // ShowDialog blocks until the window closes; Show returns at once.
            if (isDialog)
                window.ShowDialog();
            else
                window.Show();
        }

        public void AddResourceDictionary(Window window)
        {
            // The dictionary is loaded once and the same instance is merged into every window
            // passed in; calling this twice for one window adds it twice.
            _resourceDictionary = _resourceDictionary ?? new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Dorrilia.Core.WPF.UI;component/Themes/generic.xaml",
                                 UriKind.RelativeOrAbsolute)
            };

            window.Resources.MergedDictionaries.Add(_resourceDictionary);
        }
    }
}
