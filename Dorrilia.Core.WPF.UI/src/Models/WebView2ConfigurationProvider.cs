/*
 * Hands out one WebView2 environment for the whole process, on a user data folder under the local
 * application data folder. The environment is kept as a static task that every instance shares,
 * and the single sign-on option is read from the toggle only when the first call creates it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dorrilia.Core.WPF.UI.Interfaces;
using Microsoft.Web.WebView2.Core;

namespace Dorrilia.Core.WPF.UI.Models
{
    public class WebView2ConfigurationProvider : IWebView2ConfigurationProvider
    {
        private readonly AllowSingleSignOnUsingOsPrimaryAccountToggle _allowSingleSignOnToggle;
        private static Task<CoreWebView2Environment> _environment;

        public WebView2ConfigurationProvider(AllowSingleSignOnUsingOsPrimaryAccountToggle allowSingleSignOnToggle)
        {
            _allowSingleSignOnToggle = allowSingleSignOnToggle;
        }

        public static string UserDataFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dorrilia", "WebView2");

        /// <summary>
        /// Made once: WebView2 refuses a second environment with other options on the same user data folder.
        /// </summary>
        public Task<CoreWebView2Environment> GetCoreWebView2EnvironmentAsync()
        {
            // Later changes to the toggle are not applied, because the stored task is returned as
            // it is.
            return _environment ??= CoreWebView2Environment.CreateAsync(null, UserDataFolder,
                new CoreWebView2EnvironmentOptions { AllowSingleSignOnUsingOSPrimaryAccount = _allowSingleSignOnToggle.FeatureValue });
        }
    }
}
