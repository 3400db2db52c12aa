/*
 * A single class supplies fixed values through many provider interfaces: help, community, feedback
 * and support links, mail-to templates, and numeric size limits for Excel and PowerPoint content.
 * Every member is an expression-bodied property returning a constant, so the class holds no state
 * and needs no call order. Consumers of any one interface read the same values as consumers of the
 * others.
 */
using System;
using Dorrilia.Office.Addin.Interfaces.Providers;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Office.AddIn.Classes
{
    /// <summary>
    /// One object satisfies all of these interfaces, so editing a value here changes it for every
    /// consumer of the interface that declares it.
    /// </summary>
    public class LimitsValueProvider : IFeedbackUriProvider, IHelpUriProvider, IObsazaUriProvider,
        IEmailSupportAddressProvider, IExcelLimitsProvider, IPptxLimitsProvider, IBaseUriProvider,
        ILatestVersionInfoProvider, IWhatsNewUriProvider
    {
        #region BaseUri
        public string BaseUri => "https://help.vendor.example/";
        #endregion

        #region HelpUri
        public string HelpUri => "https://community.vendor.example/t5/Extensions/ct-p/Extensions";
        public string ConnectionHelpUri => "https://help.vendor.example/4528fc26-1e8b-45db-aa83-622a7aa570b4";
        #endregion

        #region ObsazaUri
        public string ObsazaUri => "https://help.vendor.example/obsaza/Content/Home.htm";
        public string OnlineHelpUri =>"http://help.vendor.example/obsaza/default.htm#cshid=a-4f3c3661-1e69-42f1-ad86-00c6898075c6";

        public string AskTheCommunityUri =>
            "https://community.vendor.example/t5/Platform/bd-p/forumsmisc";

        public string ExtensionsTrainingUri =>
            "https://community.vendor.example/t5/Extensions-Knowledge-Base/Extensions-training/ta-p/74784";

        public string ExtensionsInfoUri =>
            "https://community.vendor.example/t5/Extensions/ct-p/Extensions";

        public string LatestVersionInfoUri =>
            "https://community.vendor.example/t5/Knowledge-Base/Version-information-for-Excel-add-in/ta-p/70082#toc-hId-1814767879";
        public string ShareFeedbackUri =>
            "https://community.vendor.example/t5/Add-ons-for-third-party-products/cmp-p/grouphub%3AThird-party-add-ons-feedback";
        public string SuggestIdeasUri =>
            "https://community.vendor.example/t5/Idea-Exchange/idb-p/Ideas";
        #endregion

        #region UserResearch
        public string UserResearchUri => @"https://www.surveymonkey.co.uk/r/J2DHS2L";
        #endregion

        #region MailtoAddress
        /// <summary>
        /// The doubled braces survive interpolation as literal {0} and {1}, so the result is a
        /// two-argument format template with subject and body slots. It is built from EmailAddress,
        /// so editing that property also changes this one.
        /// </summary>
        public string MailtoAddress => $"mailto:{EmailAddress}?subject={{0}}&body={{1}}";
        #endregion

        #region EmailAddress
        public string EmailAddress => @"support@vendor.example";
        #endregion

        #region Recipient
        public string Recipient => "Vendor Support";
        #endregion

        /// <summary>
        /// This is the same page as LatestVersionInfoUri but without its in-page fragment.
        /// </summary>
        public string WhatsNewUri => @"https://community.vendor.example/t5/Knowledge-Base/Version-information-for-Excel-add-in/ta-p/70082";

        #region DataCellLimit
        public int DataCellLimit => 1_000_000;
        #endregion

        #region DimensionMemberLimit
        public int DimensionMemberLimit => 1_000_000;
        /// <summary>
        /// This holds the same 1,000,000 as DataCellLimit but is a separate property, so the two
        /// can change independently.
        /// </summary>
        public int WritableDataCellLimit => 1000000;
        /// <summary>
        /// Unlike its neighbours this returns long, though its value fits easily in an int.
        /// </summary>
        public long _32bitCellLimit => 1000000;
        #endregion

        #region OptimalPerformanceThreshold
        /// <summary>
        /// 250,000 is one quarter of the 1,000,000 DataCellLimit.
        /// </summary>
        public int OptimalPerformanceThreshold => 250_000;
        #endregion

        #region MaxRowDimensions
        public int MaxRowDimensions => 3;
        #endregion

        #region MaxColumnDimensions
        public int MaxColumnDimensions => 3;
        #endregion

        #region MaxRowCellLimit
        /// <summary>
        /// 1048575 is 2^20 − 1; MaxColumnCellLimit's 16383 is 2^14 − 1.
        /// </summary>
        public int MaxRowCellLimit => 1048575;
        #endregion

        #region MaxColumnCellLimit
        public int MaxColumnCellLimit => 16383;
        #endregion

        #region MaxRowLimit
        public int MaxRowLimit => 75;
        #endregion

        #region MaxColumnLimit
        public int MaxColumnLimit => 75;
        #endregion

        #region SupportMailTo
        /// <summary>
        /// Only {0} (the body) is a placeholder here, while the subject is fixed and already
        /// percent-encoded. The address is written out directly, so changing EmailAddress does not
        /// update this template.
        /// </summary>
        public string SupportMailTo => "mailto:support@vendor.example?subject=PowerPoint%20Add%20in:&body={0}";
        #endregion

        #region FeedbackMailTo
        /// <summary>
        /// This has the same single-placeholder shape as SupportMailTo, so callers pass just the
        /// body.
        /// </summary>
        public string FeedbackMailTo => "mailto:exceladdinfeedback@vendor.example?subject=PowerPoint%20Add%20in:&body={0}";
        #endregion
    }
}
