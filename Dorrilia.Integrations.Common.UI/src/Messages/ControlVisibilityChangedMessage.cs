/*
 * Immutable message reporting that the control with the given Id became visible or hidden.
 * TaskPaneFactoryBase publishes one for each VisibilityChanged value, including its initial
 * Guid.Empty seed.
 */
using System;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct ControlVisibilityChangedMessage : IHasIdOfGuid, IHasIsVisible
    {
        public ControlVisibilityChangedMessage(Guid guid, bool isVisible)
        {
            Id = guid;
            IsVisible = isVisible;
        }

        public Guid Id { get; }

        public bool IsVisible { get; }
    }
}
