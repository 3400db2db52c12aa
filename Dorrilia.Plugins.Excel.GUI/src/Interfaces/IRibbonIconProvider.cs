/*
 * Supplies every ribbon icon as a get-only Bitmap, one member per icon and pixel size. The size is
 * the last part of the name after an underscore, so Help_48 is the 48-pixel Help icon. Icons come
 * in families that share a stem, and the families differ in which sizes they carry: most have 32,
 * 48, 64 and 128, some add 16, and some add 24 as well. Asking for a size a family lacks is a
 * compile error rather than a null at run time. IHasIcons and IRibbonAdapter have slots for 16,
 * 32, 48, 64 and 128 only.
 */
using System.Drawing;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    /// <summary>
    /// Nothing here can be set, so a different look comes from reading a different member, such as
    /// a Notification variant instead of the plain one.
    /// </summary>
    public interface IRibbonIconProvider
    {
        #region Login icons
        /// <summary>
        /// Login carries 32, 48, 64 and 128, with no 16 or 24.
        /// </summary>
        Bitmap Login_32 { get; }
        Bitmap Login_48 { get; }
        Bitmap Login_64 { get; }
        Bitmap Login_128 { get; }
        #endregion
        #region LoggedIn icons
        /// <summary>
        /// Same four sizes as Login, so code switching between the two families can keep the
        /// requested size.
        /// </summary>
        Bitmap LoggedIn_32 { get; }
        Bitmap LoggedIn_48 { get; }
        Bitmap LoggedIn_64 { get; }
        Bitmap LoggedIn_128 { get; }
        #endregion
        #region Help icons
        /// <summary>
        /// Declared in the order 32, 64, 48, 128; the order is irrelevant because members are
        /// reached by name.
        /// </summary>
        Bitmap Help_32 { get; }
        Bitmap Help_64 { get; }
        Bitmap Help_48 { get; }
        Bitmap Help_128 { get; }
        #endregion
        #region About icons
        /// <summary>
        /// About adds a 16-pixel member, giving five sizes.
        /// </summary>
        Bitmap About_16 { get; }
        Bitmap About_32 { get; }
        Bitmap About_64 { get; }
        Bitmap About_48 { get; }
        Bitmap About_128 { get; }
        #endregion
        #region Setting icons
        /// <summary>
        /// Settings has the four sizes 32 to 128.
        /// </summary>
        Bitmap Settings_32 { get; }
        Bitmap Settings_64 { get; }
        Bitmap Settings_48 { get; }
        Bitmap Settings_128 { get; }
        #endregion
        #region EmailSupport icons
        /// <summary>
        /// The stem itself contains an underscore, so the size is what follows the last one:
        /// Email_Support_64 is 64 pixels.
        /// </summary>
        Bitmap Email_Support_32 { get; }
        Bitmap Email_Support_64 { get; }
        Bitmap Email_Support_48 { get; }
        Bitmap Email_Support_128 { get; }
        #endregion
        #region Pivot icons
        /// <summary>
        /// Pivot has the four sizes 32 to 128.
        /// </summary>
        Bitmap Pivot_32 { get; }
        Bitmap Pivot_64 { get; }
        Bitmap Pivot_48 { get; }
        Bitmap Pivot_128 { get; }
        #endregion

        #region Connection
        /// <summary>
        /// Three connection families, generic, read-only and read-write, each with 32, 48, 64 and
        /// 128.
        /// </summary>
        Bitmap GenericConnection_32 { get; }
        Bitmap GenericConnection_48 { get; }
        Bitmap GenericConnection_64 { get; }
        Bitmap GenericConnection_128 { get; }

        Bitmap ReadOnlyConnection_32 { get; }
        Bitmap ReadOnlyConnection_48 { get; }
        Bitmap ReadOnlyConnection_64 { get; }
        Bitmap ReadOnlyConnection_128 { get; }

        Bitmap ReadWriteConnection_32 { get; }
        Bitmap ReadWriteConnection_48 { get; }
        Bitmap ReadWriteConnection_64 { get; }
        Bitmap ReadWriteConnection_128 { get; }
        #endregion

        #region Clone
        Bitmap Clone_32 { get; }
        Bitmap Clone_48 { get; }
        Bitmap Clone_64 { get; }
        Bitmap Clone_128 { get; }
        #endregion

        #region Obsaza icons
        /// <summary>
        /// Declared under the Obsaza region; the stem is OnlineUserGuide, in five sizes from 16.
        /// </summary>
        Bitmap OnlineUserGuide_16 { get; }
        Bitmap OnlineUserGuide_32 { get; }
        Bitmap OnlineUserGuide_48 { get; }
        Bitmap OnlineUserGuide_64 { get; }
        Bitmap OnlineUserGuide_128 { get; }
        #endregion
        #region Refresh icons
        /// <summary>
        /// Refresh, RefreshWorksheet and RefreshWorkbook are distinct families, each with 32 to 128
        /// and no 16.
        /// </summary>
        Bitmap Refresh_32 { get; }
        Bitmap Refresh_48 { get; }
        Bitmap Refresh_64 { get; }
        Bitmap Refresh_128 { get; }

        Bitmap RefreshWorksheet_32 { get; }
        Bitmap RefreshWorksheet_48 { get; }
        Bitmap RefreshWorksheet_64 { get; }
        Bitmap RefreshWorksheet_128 { get; }

        Bitmap RefreshWorkbook_32 { get; }
        Bitmap RefreshWorkbook_48 { get; }
        Bitmap RefreshWorkbook_64 { get; }
        Bitmap RefreshWorkbook_128 { get; }
        #endregion

        #region Updates icons
        /// <summary>
        /// CheckForUpdate and CheckForUpdateNotification have identical size sets, 16 to 128, so
        /// either can replace the other at any size.
        /// </summary>
        Bitmap CheckForUpdate_16 { get; }
        Bitmap CheckForUpdate_32 { get; }
        Bitmap CheckForUpdate_64 { get; }
        Bitmap CheckForUpdate_48 { get; }
        Bitmap CheckForUpdate_128 { get; }

        Bitmap CheckForUpdateNotification_16 { get; }
        Bitmap CheckForUpdateNotification_32 { get; }
        Bitmap CheckForUpdateNotification_64 { get; }
        Bitmap CheckForUpdateNotification_48 { get; }
        Bitmap CheckForUpdateNotification_128 { get; }
        #endregion
        #region Pending Changes icons
        /// <summary>
        /// Under Pending Changes, ShowActivity and HideActivity share the sizes 32 to 128, as do
        /// ShowToolbar and HideToolbar below.
        /// </summary>
        Bitmap ShowActivity_32 { get; }
        Bitmap ShowActivity_48 { get; }
        Bitmap ShowActivity_64 { get; }
        Bitmap ShowActivity_128 { get; }
        Bitmap HideActivity_32 { get; }
        Bitmap HideActivity_48 { get; }
        Bitmap HideActivity_64 { get; }
        Bitmap HideActivity_128 { get; }

        /// <summary>
        /// SendAndRefresh and Synchronize each carry 32, 48, 64 and 128.
        /// </summary>
        Bitmap SendAndRefresh_32 { get; }
        Bitmap SendAndRefresh_48 { get; }
        Bitmap SendAndRefresh_64 { get; }
        Bitmap SendAndRefresh_128 { get; }

        Bitmap Synchronize_32 { get; }
        Bitmap Synchronize_48 { get; }
        Bitmap Synchronize_64 { get; }
        Bitmap Synchronize_128 { get; }

        Bitmap ShowToolbar_32 { get; }
        Bitmap ShowToolbar_48 { get; }
        Bitmap ShowToolbar_64 { get; }
        Bitmap ShowToolbar_128 { get; }

        Bitmap HideToolbar_32 { get; }
        Bitmap HideToolbar_48 { get; }
        Bitmap HideToolbar_64 { get; }
        Bitmap HideToolbar_128 { get; }
        #endregion

        /// <summary>
        /// RemapConnection sits outside any region; regions affect only editor folding.
        /// </summary>
        Bitmap RemapConnection_32 { get; }
        Bitmap RemapConnection_48 { get; }
        Bitmap RemapConnection_64 { get; }
        Bitmap RemapConnection_128 { get; }

        #region What's New icons
        /// <summary>
        /// Four What's New families, plain, Notification, Menu and MenuNotification, all with 16,
        /// 32, 48, 64 and 128.
        /// </summary>
        Bitmap WhatsNew_16 { get; }
        Bitmap WhatsNew_32 { get; }
        Bitmap WhatsNew_48 { get; }
        Bitmap WhatsNew_64 { get; }
        Bitmap WhatsNew_128 { get; }

        Bitmap WhatsNewNotification_16 { get; }
        Bitmap WhatsNewNotification_32 { get; }
        Bitmap WhatsNewNotification_48 { get; }
        Bitmap WhatsNewNotification_64 { get; }
        Bitmap WhatsNewNotification_128 { get; }

        Bitmap WhatsNewMenu_16 { get; }
        Bitmap WhatsNewMenu_32 { get; }
        Bitmap WhatsNewMenu_48 { get; }
        Bitmap WhatsNewMenu_64 { get; }
        Bitmap WhatsNewMenu_128 { get; }

        Bitmap WhatsNewMenuNotification_16 { get; }
        Bitmap WhatsNewMenuNotification_32 { get; }
        Bitmap WhatsNewMenuNotification_48 { get; }
        Bitmap WhatsNewMenuNotification_64 { get; }
        Bitmap WhatsNewMenuNotification_128 { get; }
        #endregion
        #region Data Sources icons
        /// <summary>
        /// DataSources has six sizes including 24, which neither IHasIcons nor IRibbonAdapter can
        /// pass on.
        /// </summary>
        Bitmap DataSources_16 { get; }
        Bitmap DataSources_24 { get; }
        Bitmap DataSources_32 { get; }
        Bitmap DataSources_48 { get; }
        Bitmap DataSources_64 { get; }
        Bitmap DataSources_128 { get; }
        #endregion

        #region Workbook Update icons
        /// <summary>
        /// WorkbookUpdate and its Notification variant carry the same six sizes, 16 to 128 plus 24.
        /// </summary>
        Bitmap WorkbookUpdate_16 { get; }
        Bitmap WorkbookUpdate_24 { get; }
        Bitmap WorkbookUpdate_32 { get; }
        Bitmap WorkbookUpdate_48 { get; }
        Bitmap WorkbookUpdate_64 { get; }
        Bitmap WorkbookUpdate_128 { get; }

        Bitmap WorkbookUpdateNotification_16 { get; }
        Bitmap WorkbookUpdateNotification_24 { get; }
        Bitmap WorkbookUpdateNotification_32 { get; }
        Bitmap WorkbookUpdateNotification_48 { get; }
        Bitmap WorkbookUpdateNotification_64 { get; }
        Bitmap WorkbookUpdateNotification_128 { get; }
        #endregion

        /// <summary>
        /// ProvideFeedback, SuggestAndVoteForIdeas and UserResearch each carry six sizes including
        /// 24.
        /// </summary>
        Bitmap ProvideFeedback_16 { get; }
        Bitmap ProvideFeedback_24 { get; }
        Bitmap ProvideFeedback_32 { get; }
        Bitmap ProvideFeedback_48 { get; }
        Bitmap ProvideFeedback_64 { get; }
        Bitmap ProvideFeedback_128 { get; }

        Bitmap SuggestAndVoteForIdeas_16 { get; }
        Bitmap SuggestAndVoteForIdeas_24 { get; }
        Bitmap SuggestAndVoteForIdeas_32 { get; }
        Bitmap SuggestAndVoteForIdeas_48 { get; }
        Bitmap SuggestAndVoteForIdeas_64 { get; }
        Bitmap SuggestAndVoteForIdeas_128 { get; }

        Bitmap UserResearch_16 { get; }
        Bitmap UserResearch_24 { get; }
        Bitmap UserResearch_32 { get; }
        Bitmap UserResearch_48 { get; }
        Bitmap UserResearch_64 { get; }
        Bitmap UserResearch_128 { get; }

        /// <summary>
        /// Five sizes, 16 to 128 without 24, as for the two families after it.
        /// </summary>
        Bitmap DorriliaExtensionsInformation_16 { get; }
        Bitmap DorriliaExtensionsInformation_32 { get; }
        Bitmap DorriliaExtensionsInformation_48 { get; }
        Bitmap DorriliaExtensionsInformation_64 { get; }
        Bitmap DorriliaExtensionsInformation_128 { get; }

        Bitmap ExtensionsTraining_16 { get; }
        Bitmap ExtensionsTraining_32 { get; }
        Bitmap ExtensionsTraining_48 { get; }
        Bitmap ExtensionsTraining_64 { get; }
        Bitmap ExtensionsTraining_128 { get; }

        /// <summary>
        /// The stem is spelled AsktheCommunity with a lower-case t; C# names are case-sensitive, so
        /// references must match it exactly.
        /// </summary>
        Bitmap AsktheCommunity_16 { get; }
        Bitmap AsktheCommunity_32 { get; }
        Bitmap AsktheCommunity_48 { get; }
        Bitmap AsktheCommunity_64 { get; }
        Bitmap AsktheCommunity_128 { get; }

        /// <summary>
        /// The test family carries six sizes, 16 to 128 plus 24.
        /// </summary>
        Bitmap test_16 { get; }
        Bitmap test_24 { get; }
        Bitmap test_32 { get; }
        Bitmap test_48 { get; }
        Bitmap test_64 { get; }
        Bitmap test_128 { get; }

        /// <summary>
        /// Six sizes, 16 to 128 plus 24; this is the last family declared.
        /// </summary>
        Bitmap Jira_16 { get; }
        Bitmap Jira_24 { get; }
        Bitmap Jira_32 { get; }
        Bitmap Jira_48 { get; }
        Bitmap Jira_64 { get; }
        Bitmap Jira_128 { get; }
    }
}
