/*
 * Picks which embedded browser window hosts single sign-on and shows it as a modal dialog.
 * GetEmbeddedBrowser reads two feature toggles in priority order. CreateConnectionView maps that
 * choice to a window bound to the SsoAuthViewModel. CreateAndShowDialog runs the window, logs the
 * host bitness and the browser used, and turns a failure or an empty dialog result into false.
 * Both the browser choice and the window creation are virtual, so a subclass can replace them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Enumerations;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Views;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Factories
{
	public class SsoViewFactory : ISsoViewFactory
	{
		private readonly ILoggingFactory<SsoLoginView> _childViewLoggingFactory;
		private readonly IWebView2ConfigurationProvider _webView2ConfigurationProvider;
		private readonly InternetExplorerFeatureToggle _internetExplorerFeatureToggle;
		private readonly EdgeLegacyFeatureToggle _edgeLegacyFeatureToggle;
		private readonly IApplicationHostInformationProvider _applicationHostInformationProvider;
		private ILoggingProxy _logger;

		public SsoViewFactory(ILoggingFactory<SsoViewFactory> loggingFactory,
							  ILoggingFactory<SsoLoginView> childViewLoggingFactory,
							  IWebView2ConfigurationProvider webView2ConfigurationProvider,
							  InternetExplorerFeatureToggle internetExplorerFeatureToggle,
							  EdgeLegacyFeatureToggle edgeLegacyFeatureToggle,
							  IApplicationHostInformationProvider applicationHostInformationProvider)
		{
			_logger = loggingFactory.Create();
			_childViewLoggingFactory = childViewLoggingFactory;
			_webView2ConfigurationProvider = webView2ConfigurationProvider;
			_internetExplorerFeatureToggle = internetExplorerFeatureToggle;
			_edgeLegacyFeatureToggle = edgeLegacyFeatureToggle;
			_applicationHostInformationProvider = applicationHostInformationProvider;
		}

		/// <summary>
		/// ShowDialog returns a nullable bool, and null becomes false. An exception from creating
		/// or showing the window is logged with the chosen browser and swallowed as false. The
		/// browser is chosen before the try block, so an exception while reading the toggles still
		/// escapes this method.
		/// </summary>
		public bool CreateAndShowDialog(SsoAuthViewModel vm)
		{
			bool? result;
			var embeddedBrowser = GetEmbeddedBrowser();
			try
			{
				result = CreateConnectionView(embeddedBrowser, vm).ShowDialog();
				// This is logged only after the modal dialog has closed.
				_logger.Info($"Method = CreateAndShowDialog; Bitness = {_applicationHostInformationProvider.GetBitness()};  Browser = {embeddedBrowser}");
			}
			catch (Exception e)
			{
				_logger.Error($"Method = CreateAndShowDialog; Bitness = {_applicationHostInformationProvider.GetBitness()}; Browser = {embeddedBrowser} Error = {e.Message}", e);
				result = false;
			}

			return result ?? false;
		}

		[ExcludeFromCodeCoverage]
		
		protected internal virtual Window CreateConnectionView(EmbeddedBrowser embeddedBrowser, SsoAuthViewModel ssoAuthViewModel)
		{
			// Only the EdgeChromium view gets the child logging factory and the WebView2
			// configuration; the other two just take the view model as DataContext. Any other enum
			// value throws, and CreateAndShowDialog catches that and returns false.
			switch (embeddedBrowser)
			{
				case EmbeddedBrowser.EdgeChromium:
					return new SsoLoginView(ssoAuthViewModel, _childViewLoggingFactory, _webView2ConfigurationProvider);
				
				case EmbeddedBrowser.EdgeLegacy:
					return new SsoLoginView_WebView { DataContext = ssoAuthViewModel };
				
				case EmbeddedBrowser.InternetExplorer:
					return new SsoLoginView_InternetExplorer { DataContext = ssoAuthViewModel };
				
				default:
					throw new ArgumentOutOfRangeException(nameof(embeddedBrowser), embeddedBrowser, null);
			}
		}

		/// <summary>
		/// The EdgeLegacy toggle is checked first, so it wins when both toggles are on. With
		/// neither toggle on, EdgeChromium is the default.
		/// </summary>
		public virtual EmbeddedBrowser GetEmbeddedBrowser()
		{
			if (_edgeLegacyFeatureToggle.FeatureValue)
			{
				return EmbeddedBrowser.EdgeLegacy;
			}
			if (_internetExplorerFeatureToggle.FeatureValue)
			{
				return EmbeddedBrowser.InternetExplorer;
			}

			return EmbeddedBrowser.EdgeChromium;
		}
	}
}
