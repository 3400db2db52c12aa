/*
 * Immutable message describing a window to open: an id, a factory that builds the content only
 * when it is called, an optional callback to adjust the Window, and the flags IsDialog and
 * BringExcelToFrontOnClose.
 */
using System;
using System.Windows;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Core.WPF.UI.Models;

namespace Dorrilia.Core.WPF.UI.Messages
{
    public class CreateDialogWindowMessage : ICreateDialogWindowMessage
    {
        public CreateDialogWindowMessage(Guid guid,
                                         Func<UIElement> controlFactory,
                                         Action<Window> windowOverrides = null,
                                         bool isDialog = false,
                                         bool bringExcelToFrontOnClose = false)
        {
            ControlFactory = controlFactory;
            IsDialog = isDialog;
            BringExcelToFrontOnClose = bringExcelToFrontOnClose;
            Guid = guid;
            WindowOverrides = windowOverrides;
        }

        public Func<UIElement> ControlFactory { get; }

        public Action<Window> WindowOverrides { get; }

        public Guid Guid { get; }

        public bool BringExcelToFrontOnClose { get; }

        public bool IsDialog { get; }
    }
}
