/*
 * Builds the plain-text body and subject of a support email. GenerateEmailBody gathers Windows
 * version numbers from Environment, the Excel version and add-ins from the Excel connection,
 * session ids, log header metrics and connection version history. It writes a questionnaire first
 * and the diagnostics after it. Any exception anywhere makes the whole body an empty string, so a
 * partly built body is never returned. GenerateEmailSubject combines the add-in version with
 * today's local date.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Excel.Connection;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
	public class EmailSupportBodyProvider : IEmailSupportBodyProvider
	{
		private readonly IExcelConnection _excelConnection;
		private readonly IConnectionSheetTracker _connectionSheetTracker;
		private readonly ISessionManager _sessionManager;
		private readonly IApplicationVersionController _appVersionController;
		private readonly ILoggingProxy _log;

		public EmailSupportBodyProvider(IExcelConnection excelConnection, IConnectionSheetTracker connectionSheetTracker,
			ISessionManager sessionManager, ILoggingFactory<EmailSupportBodyProvider> loggingFactory, IApplicationVersionController appVersionController)
		{
			_excelConnection = excelConnection;
			_connectionSheetTracker = connectionSheetTracker;
			_sessionManager = sessionManager;
			_log = loggingFactory.Create();
			_appVersionController = appVersionController;

		}

		public string GenerateEmailBody()
		{
			try
			{
				var osMajorVersionNumber = Environment.OSVersion.Version.Major.ToString();
				var osBuildVersionNumber = Environment.OSVersion.Version.Build.ToString();
				// Formatting with the invariant culture keeps the version text the same whatever
				// the user's regional settings.
				var excelVersion = _excelConnection?.ExcelVersion.ToString(CultureInfo.InvariantCulture);
				IEnumerable<string> sessionIds = _sessionManager.GetSessionIds();

				var addIns = _excelConnection.GetAddIns();

				StringBuilder sb = new StringBuilder();
				// AppendLine plus an embedded NewLine leaves a blank line after each question, for
				// example "1. a) What is happening?" followed by an empty line.
				sb.AppendLine("Answer the questions below so we can better understand your query. " + Environment.NewLine);
				sb.AppendLine("(We suggest you cc: your company helpdesk in this email.) " + Environment.NewLine);
				sb.AppendLine("");
				sb.AppendLine("1. a) What is happening?" + Environment.NewLine);
				sb.AppendLine("   b) Describe the steps that caused your issue?" + Environment.NewLine);
				sb.AppendLine("2. a) Does it impact only you or others?" + Environment.NewLine);
				sb.AppendLine("   b) Does the issue occur frequently?" + Environment.NewLine);
				sb.AppendLine("   c) How does this impact your daily work?" + Environment.NewLine);
				sb.AppendLine("3. If possible, attach a full screen screenshot (Alt+PrtScn or other manner) to this email. Please remove any confidential" +
				              " or sensitive information before sending." + Environment.NewLine);
				sb.AppendLine("4. If possible, attach your Excel file. Please remove any confidential or sensitive information before sending." +
				              Environment.NewLine);
				sb.AppendLine("5. If you would like a conference call, please provide availability for the next 5 working days, including time zone:" +
				              Environment.NewLine);
				sb.AppendLine(Environment.NewLine);
				sb.AppendLine("-------------------------------------------------------------------------------------------------" + Environment.NewLine);
				sb.AppendLine("The details below and the two attachments have been included to help us better understand your query, please remove it if you do not want to share this information.");
				sb.AppendLine("");
				sb.AppendLine("- Windows Version:  " + osMajorVersionNumber);
				sb.AppendLine("- Windows Build:  " + osBuildVersionNumber);
				sb.AppendLine("- Excel Version:  " + excelVersion);
				// The add-in version comes from the static AppController, while the updates flag
				// below comes from the injected controller.
				sb.AppendLine("- Add In Version:  " + AppController.VersionString);
				sb.AppendLine(string.Format("- Updates enabled:  {0}", _appVersionController.CanPerformUpdates));
				sb.AppendLine("- Session IDs: ");
				// Each session id, and below it each add-in, gets a line of its own. A null
				// sequence throws, which makes the body empty.
				sessionIds.ToList().ForEach(x => sb.AppendLine(x));
				sb.AppendLine("");
				sb.AppendLine("- Installed Addins");
				addIns.ToList().ForEach(x => sb.AppendLine(x));
				sb.AppendLine("");
				sb.AppendLine("- Header Metrics");
				// Each metric is written as "key:value" with no space in between.
				foreach (var kvp in _log.HeaderMetrics)
				{
					sb.AppendLine(kvp.Key + ":" + kvp.Value);
				}
				sb.AppendLine("");
				// When there is an active connection, its version and history are written here,
				// and the loop below skips it by Guid so it is not listed twice.
				var activeConnection = _connectionSheetTracker.ConnectionSheetTrackerViewModel.ActiveConnection;
				if (activeConnection != null)
				{
					sb.AppendLine("Current Connection Version: " + activeConnection.Version);

					// For the active connection, the "History for connection" header appears only
					// when it has history entries. For the other connections the header is always
					// written, even with no entries.
					if (activeConnection.ConnectionHistory != null && activeConnection.ConnectionHistory.Count > 0)
					{
						sb.AppendLine(string.Format("History for connection: {0}", activeConnection.ID));

						foreach (var item in activeConnection.ConnectionHistory)
						{
							sb.AppendLine(string.Format("Connection History Entry: {0} From: {1} To: {2}", item.TimeOfEntry,
								item.VersionFrom, item.VersionTo));
						}
					}

					sb.AppendLine("");
				}

				// Every tracked connection must be a DorriliaConnection; any other type makes Cast
				// throw and the body becomes empty.
				foreach (var connection in _connectionSheetTracker.Connections.Cast<Dorrilia.Integrations.Connection.DorriliaConnection>())
				{
					// A connection whose Guid matches the active one has already been written
					// above.
					if (connection.Guid != activeConnection?.Guid)
					{
						sb.AppendLine(string.Format("History for connection: {0}", connection.ID));

						if (connection.ConnectionHistory != null && connection.ConnectionHistory.Count > 0)
						{
							foreach (var item in connection.ConnectionHistory)
							{
								sb.AppendLine(string.Format("Connection History Entry: {0} From: {1} To: {2}", item.TimeOfEntry,
									item.VersionFrom, item.VersionTo));
							}
						}

						sb.AppendLine("");
					}
				}

				return sb.ToString();
			}
			catch
			{
				//We are in a hotpath the user is trying to raise a support request so we don't want to throw excpetions here.
				return string.Empty;
			}
		}

		public string GenerateEmailSubject()
		{
			// The date is written as a two-digit day, the month abbreviation and a four-digit
			// year, such as "(05-Mar-…)". "MMM" follows the current culture, so other locales give
			// localised month names.
			return string.Format("Excel Add-in {0}.{1} ({2}-{3}-{4})", AppController.Version.Major, AppController.Version.Minor, DateTime.Now.Date.ToString("dd"), DateTime.Now.Date.ToString("MMM"), DateTime.Now.Date.ToString("yyyy"));
		}
	}
}
