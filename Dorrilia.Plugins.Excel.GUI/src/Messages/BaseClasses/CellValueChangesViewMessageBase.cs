/*
 * Shared base for the show and hide view messages. Both report one fixed Guid through Guid and Id,
 * so receivers match either to the same view.
 */
using System;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;

namespace Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses
{
  public abstract class CellValueChangesViewMessageBase : ICreateViewMessage,IHasGuid
  {

    public static Guid ControlGuid = new Guid("2b19364a-de87-42f1-b16f-9f316e48d5d8");

    public Guid Guid => ControlGuid;

    public Guid Id => ControlGuid;
  }
}
