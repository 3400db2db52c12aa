/*
 * Window helpers to bring a window to the front, show a window (optionally as a dialog) and add
 * resource dictionaries to it.
 */
using System.Windows;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface IWindowHelper
    {
        void BringWindowToFront();

        void ShowWindow(
            Window window
            , bool isDialog = false
        );

        void AddResourceDictionary(
            Window window
        );
    }
}
