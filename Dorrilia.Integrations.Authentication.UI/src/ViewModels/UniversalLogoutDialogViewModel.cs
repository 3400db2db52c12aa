/*
 * View model for the hosted logout page. Id has a public setter so the factory can assign the
 * request's id, and CancellationToken holds the close token.
 */
using Dorrilia.Integrations.Common.UI.ViewModels;
using System;
using System.Threading;

namespace Dorrilia.Integrations.Authentication.UI.ViewModels
{
    public class UniversalLogoutDialogViewModel : WebView2HostViewModel
    {
        public UniversalLogoutDialogViewModel() : base(Guid.NewGuid())
        {
        }

        public UniversalLogoutDialogViewModel(Guid guid) : base(guid)
        {
        }

        public new Guid Id { get => base.Id; set => base.Id = value; }
        public CancellationToken CancellationToken { get; set; }
    }
}
