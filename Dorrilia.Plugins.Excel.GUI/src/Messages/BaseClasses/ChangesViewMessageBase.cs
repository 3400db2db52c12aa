/*
 * Base for the changes-view messages. It stores the window id as the ICreateViewMessage Id, so
 * each message names its window.
 */
using System;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;

namespace Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses
{
    public abstract class ChangesViewMessageBase : ICreateViewMessage
    {
        public Guid Id { get; }

        protected ChangesViewMessageBase(Guid windowId) => Id = windowId;
    }
}
