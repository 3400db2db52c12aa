/*
 * View model for a hosted web login page. It exposes the base Id with a public setter and holds
 * the code verifier, redirect address and cancellation token for one attempt.
 */
using Dorrilia.Integrations.Common.UI.ViewModels;
using System;
using System.Threading;

namespace Dorrilia.Integrations.Authentication.UI.ViewModels
{
    public class UniversalLoginDialogViewModel : WebView2HostViewModel
    {
        public UniversalLoginDialogViewModel() : base(Guid.NewGuid())
        {
        }

        public UniversalLoginDialogViewModel(Guid guid) : base(guid)
        {
        }

        public new Guid Id { get => base.Id; set => base.Id = value; }
        public string CodeVerifier { get; set; }
        public string RedirectUri { get; set; }
        public CancellationToken CancellationToken { get; set; }
    }
}
