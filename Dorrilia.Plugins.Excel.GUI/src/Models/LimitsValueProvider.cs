/*
 * Supplies fixed help, community, feedback and support links, the support email values and the
 * spreadsheet size limits. Each is a literal returned by an expression-bodied getter, so nothing
 * varies at run time. Implementing eight provider interfaces lets one instance serve each of those
 * roles.
 */
using System;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public class LimitsValueProvider : IFeedbackUriProvider, IHelpUriProvider, IObsazaUriProvider,
        IEmailSupportAddressProvider, IExcelLimitsProvider, IBaseUriProvider, ILatestVersionInfoProvider, IWhatsNewUriProvider
    {
        public string BaseUri => "https://help.vendor.example/";
        /// <summary>
        /// HelpUri and ExtensionsInfoUri return the same string, so each must be edited separately
        /// if that link changes.
        /// </summary>
        public string HelpUri => "https://community.vendor.example/t5/Extensions/ct-p/Extensions";
        public string ConnectionHelpUri => "https://help.vendor.example/4528fc26-1e8b-45db-aa83-622a7aa570b4";
        public string ObsazaUri => "https://help.vendor.example/obsaza/Content/Home.htm";
        public string OnlineHelpUri => "http://help.vendor.example/obsaza/default.htm#cshid=a-4f3c3661-1e69-42f1-ad86-00c6898075c6";
        public string AskTheCommunityUri => "https://community.vendor.example/t5/Dorrilia-Platform/bd-p/forumsmisc";
        public string ExtensionsTrainingUri => "https://community.vendor.example/t5/Extensions-Knowledge-Base/Extensions-training/ta-p/74784";
        public string ExtensionsInfoUri => "https://community.vendor.example/t5/Extensions/ct-p/Extensions";
        public string LatestVersionInfoUri => "https://community.vendor.example/t5/Knowledge-Base/Version-information-for-Excel-add-in/ta-p/70082#toc-hId-1814767879";
        public string ShareFeedbackUri => "https://community.vendor.example/t5/Add-ons-for-third-party-products/cmp-p/grouphub%3AThird-party-add-ons-feedback";
        public string SuggestIdeasUri => "https://community.vendor.example/t5/Idea-Exchange/idb-p/DorriliaIdeas";
        public string UserResearchUri => "https://www.surveymonkey.co.uk/r/J2DHS2L";


        /// <summary>
        /// Builds a composite format string from EmailAddress, with {0} for the subject and {1} for
        /// the body, so the result follows whatever EmailAddress returns.
        /// </summary>
        public string MailtoAddress => "mailto:" + EmailAddress + "?subject={0}&body={1}";

        public string EmailAddress => "support@vendor.example";

        public string Recipient => "Dorrilia Support";
        public string WhatsNewUri => "https://community.vendor.example/t5/Knowledge-Base/Version-information-for-Excel-add-in/ta-p/70082";

        /// <summary>
        /// DataCellLimit, 5000000, is five times this writable limit, and
        /// OptimalPerformanceThreshold, 250000, is a quarter of it.
        /// </summary>
        public int WritableDataCellLimit => 1000000;
        public int DataCellLimit => 5000000;
        public int DimensionMemberLimit => 1000000;
        public int OptimalPerformanceThreshold => 250000;
        public int MaxRowDimensions => 3;
        public int MaxColumnDimensions => 3;
        public int MaxRowCellLimit => 1048575;
        public int MaxColumnCellLimit => 16383;

        /// <summary>
        /// Returns the same 1000000 as WritableDataCellLimit, but typed as long.
        /// </summary>
        public long _32bitCellLimit => 1000000;
    }
}
