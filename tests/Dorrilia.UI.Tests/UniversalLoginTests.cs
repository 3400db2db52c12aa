using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Authentication.UI.Classes;
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.UI.Models;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.PPTX.Modules;
using Ninject;
using Xunit;

namespace Dorrilia.UI.Tests
{
    public class UniversalLoginTests
    {
        [Fact]
        public void LoginPageCarriesTheChallengeOfTheKeptVerifierAndTheRedirect()
        {
            var strings = new SharedStringProvider();
            var factory = new UniversalLoginDialogViewModelFactory(() => null, strings,
                new StandardKernel(new CoreLibModule()).Get<IReactiveMessageQueue>(), ImmediateScheduler.Instance,
                new LoggingFactory<UniversalLoginDialogViewModelFactory>(), null, new Subject<User>(), () => null, () => null, strings);
            var environment = new EnvironmentSettings { BaseUrl = "https://auth.test", AuthClientId = "excel", UniversalLoginBaseUrl = "https://login.test/" };
            var message = new TryUniversalLoginMessage(null, environment);

            var viewModel = factory.Create(message);

            var query = HttpUtility.ParseQueryString(viewModel.Uri.Query);
            string challenge;
            using (var sha256 = SHA256.Create())
                challenge = Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(viewModel.CodeVerifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            Assert.Equal(message.Id, viewModel.Id);
            Assert.Equal("https://auth.test/auth/authorize", viewModel.Uri.GetLeftPart(UriPartial.Path));
            Assert.Equal(43, viewModel.CodeVerifier.Length);
            Assert.Equal(challenge, query["code_challenge"]);
            Assert.Equal("S256", query["code_challenge_method"]);
            Assert.Equal("excel", query["client_id"]);
            Assert.Equal("https://login.test/login-end.html", viewModel.RedirectUri);
            Assert.Equal(viewModel.RedirectUri, query["redirect_uri"]);
        }
    }
}
