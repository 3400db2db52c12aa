using System;
using System.Windows;

namespace Dorrilia.Core.WPF.UI.Interfaces
{
    /// <summary>
    /// A request to open a window around the control that ControlFactory builds.
    /// </summary>
    public interface ICreateDialogWindowMessage
    {
        Func<UIElement> ControlFactory { get; }

        Action<Window> WindowOverrides { get; }

        Guid Guid { get; }

        bool BringExcelToFrontOnClose { get; }

        bool IsDialog { get; }
    }
}
