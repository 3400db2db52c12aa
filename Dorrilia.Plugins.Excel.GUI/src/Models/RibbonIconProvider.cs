/*
 * Exposes ribbon images as read-only Bitmap properties, each backed by an entry in the RibbonIcons
 * resource set. Every getter calls GetIcon with no argument, so the language supplies the calling
 * property's own name as the resource key. Property names and resource names therefore have to
 * match exactly. Nothing is cached or kept in fields: each read goes back to the resource manager,
 * and no member shares state with another. A name with no matching Bitmap entry yields null rather
 * than an exception.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    /// <summary>
    /// Implements IRibbonIconProvider purely through naming: the class holds no fields, and each
    /// property's result depends only on the resource whose name equals that property's name.
    /// </summary>
    public class RibbonIconProvider : IRibbonIconProvider
	{
		#region IRibbonIconProvider Members

		/// <summary>
		/// The numeric suffix is part of the key, so Login_32 and Login_48 fetch two separate
		/// resources. The number is never parsed or used to scale an image, so adding a size means
		/// adding both a property and a resource with the same name.
		/// </summary>
		public Bitmap Login_32 { get { return GetIcon(); } }
		public Bitmap Login_48 { get { return GetIcon(); } }
		public Bitmap Login_64 { get { return GetIcon(); } }
		public Bitmap Login_128 { get { return GetIcon(); } }

		/// <summary>
		/// Reading LoggedIn_64, for example, passes "LoggedIn_64" into GetIcon, which asks the
		/// resource manager for that exact name and hands back whatever Bitmap it finds.
		/// </summary>
		public Bitmap LoggedIn_32 { get { return GetIcon(); } }
		public Bitmap LoggedIn_48 { get { return GetIcon(); } }
		public Bitmap LoggedIn_64 { get { return GetIcon(); } }
		public Bitmap LoggedIn_128 { get { return GetIcon(); } }

		/// <summary>
		/// These groups differ only in name. No getter chooses between connection kinds or states,
		/// so deciding which group to show is up to the caller.
		/// </summary>
		public Bitmap GenericConnection_32 { get { return GetIcon(); } }
		public Bitmap GenericConnection_48 { get { return GetIcon(); } }
		public Bitmap GenericConnection_64 { get { return GetIcon(); } }
		public Bitmap GenericConnection_128 { get { return GetIcon(); } }

		public Bitmap ReadOnlyConnection_32 { get { return GetIcon(); } }
		public Bitmap ReadOnlyConnection_48 { get { return GetIcon(); } }
		public Bitmap ReadOnlyConnection_64 { get { return GetIcon(); } }
		public Bitmap ReadOnlyConnection_128 { get { return GetIcon(); } }

		public Bitmap ReadWriteConnection_32 { get { return GetIcon(); } }
		public Bitmap ReadWriteConnection_48 { get { return GetIcon(); } }
		public Bitmap ReadWriteConnection_64 { get { return GetIcon(); } }
		public Bitmap ReadWriteConnection_128 { get { return GetIcon(); } }

		/// <summary>
		/// As with every group, the four sizes are independent entries; a missing 128 image affects
		/// only Clone_128, and the other three still load.
		/// </summary>
		public Bitmap Clone_32 { get { return GetIcon(); } }
		public Bitmap Clone_48 { get { return GetIcon(); } }
		public Bitmap Clone_64 { get { return GetIcon(); } }
		public Bitmap Clone_128 { get { return GetIcon(); } }

		public Bitmap Help_32 { get { return GetIcon(); } }
		public Bitmap Help_48 { get { return GetIcon(); } }
		public Bitmap Help_64 { get { return GetIcon(); } }
		public Bitmap Help_128 { get { return GetIcon(); } }

		/// <summary>
		/// This group has a _16 size that most neighbouring groups lack. A caller that wants a size
		/// not declared here has no property to read at all, rather than getting null at run time.
		/// </summary>
		public Bitmap About_16 { get { return GetIcon(); } }
		public Bitmap About_32 { get { return GetIcon(); } }
		public Bitmap About_48 { get { return GetIcon(); } }
		public Bitmap About_64 { get { return GetIcon(); } }
		public Bitmap About_128 { get { return GetIcon(); } }

		public Bitmap Settings_32 { get { return GetIcon(); } }
		public Bitmap Settings_48 { get { return GetIcon(); } }
		public Bitmap Settings_64 { get { return GetIcon(); } }
		public Bitmap Settings_128 { get { return GetIcon(); } }
		
		/// <summary>
		/// Refresh, RefreshWorksheet and RefreshWorkbook are unrelated keys. Sharing a prefix
		/// creates no fallback from one to another.
		/// </summary>
		public Bitmap Refresh_32 { get { return GetIcon(); } }
		public Bitmap Refresh_48 { get { return GetIcon(); } }
		public Bitmap Refresh_64 { get { return GetIcon(); } }
		public Bitmap Refresh_128 { get { return GetIcon(); } }

		public Bitmap RefreshWorksheet_32 { get { return GetIcon(); } }
		public Bitmap RefreshWorksheet_48 { get { return GetIcon(); } }
		public Bitmap RefreshWorksheet_64 { get { return GetIcon(); } }
		public Bitmap RefreshWorksheet_128 { get { return GetIcon(); } }

		public Bitmap RefreshWorkbook_32 { get { return GetIcon(); } }
		public Bitmap RefreshWorkbook_48 { get { return GetIcon(); } }
		public Bitmap RefreshWorkbook_64 { get { return GetIcon(); } }
		public Bitmap RefreshWorkbook_128 { get { return GetIcon(); } }

		/// <summary>
		/// Declaration order within a group does not matter, as here where _64 comes before _48.
		/// Lookup is by name only, so reordering these lines changes nothing.
		/// </summary>
		public Bitmap Email_Support_32 { get { return GetIcon(); } }
		public Bitmap Email_Support_64 { get { return GetIcon(); } }
		public Bitmap Email_Support_48 { get { return GetIcon(); } }
		public Bitmap Email_Support_128 { get { return GetIcon(); } }

		public Bitmap OnlineUserGuide_16 { get { return GetIcon(); } }
		public Bitmap OnlineUserGuide_32 { get { return GetIcon(); } }
		public Bitmap OnlineUserGuide_48 { get { return GetIcon(); } }
		public Bitmap OnlineUserGuide_64 { get { return GetIcon(); } }
		public Bitmap OnlineUserGuide_128 { get { return GetIcon(); } }

		public Bitmap Pivot_32 { get { return GetIcon(); } }
		public Bitmap Pivot_64 { get { return GetIcon(); } }
		public Bitmap Pivot_48 { get { return GetIcon(); } }
		public Bitmap Pivot_128 { get { return GetIcon(); } }

		/// <summary>
		/// The 16 to 128 sizes follow the same rule, including the swapped _64 and _48 order on the
		/// following lines.
		/// </summary>
		public Bitmap CheckForUpdate_16 { get { return GetIcon(); } }
		public Bitmap CheckForUpdate_32 { get { return GetIcon(); } }
		public Bitmap CheckForUpdate_64 { get { return GetIcon(); } }
        public Bitmap CheckForUpdate_48 { get { return GetIcon(); } }
        public Bitmap CheckForUpdate_128 { get { return GetIcon(); } }

        /// <summary>
        /// Notification variants are separate resources, not overlays drawn on the plain icon.
        /// Choosing between CheckForUpdate and CheckForUpdateNotification happens outside this
        /// class.
        /// </summary>
        public Bitmap CheckForUpdateNotification_16 { get { return GetIcon(); } }
        public Bitmap CheckForUpdateNotification_32 { get { return GetIcon(); } }
        public Bitmap CheckForUpdateNotification_64 { get { return GetIcon(); } }
        public Bitmap CheckForUpdateNotification_48 { get { return GetIcon(); } }
        public Bitmap CheckForUpdateNotification_128 { get { return GetIcon(); } }

        /// <summary>
        /// Show and Hide pairs are likewise two distinct images, and nothing here tracks which one
        /// is currently shown.
        /// </summary>
        public Bitmap ShowActivity_32 { get { return GetIcon(); } }
        public Bitmap ShowActivity_64 { get { return GetIcon(); } }
        public Bitmap ShowActivity_48 { get { return GetIcon(); } }
        public Bitmap ShowActivity_128 { get { return GetIcon(); } }
        
        public Bitmap HideActivity_32 { get { return GetIcon(); } }
        public Bitmap HideActivity_64 { get { return GetIcon(); } }
        public Bitmap HideActivity_48 { get { return GetIcon(); } }
        public Bitmap HideActivity_128 { get { return GetIcon(); } }

        public Bitmap SendAndRefresh_32 { get { return GetIcon(); } }
        public Bitmap SendAndRefresh_64 { get { return GetIcon(); } }
        public Bitmap SendAndRefresh_48 { get { return GetIcon(); } }
        public Bitmap SendAndRefresh_128 { get { return GetIcon(); } }
        
        public Bitmap ShowToolbar_32 { get { return GetIcon(); } }
        public Bitmap ShowToolbar_64 { get { return GetIcon(); } }
        public Bitmap ShowToolbar_48 { get { return GetIcon(); } }
        public Bitmap ShowToolbar_128 { get { return GetIcon(); } }

        public Bitmap HideToolbar_32 { get { return GetIcon(); } }
        public Bitmap HideToolbar_64 { get { return GetIcon(); } }
        public Bitmap HideToolbar_48 { get { return GetIcon(); } }
        public Bitmap HideToolbar_128 { get { return GetIcon(); } }

        /// <summary>
        /// Renaming any property here, even to change only case or spelling, silently changes the
        /// key. By default the resource manager matches names case-sensitively, so a renamed getter
        /// returns null unless a resource carries the new name.
        /// </summary>
        public Bitmap Synchronize_32 { get { return GetIcon(); } }
        public Bitmap Synchronize_48 { get { return GetIcon(); } }
        public Bitmap Synchronize_64 { get { return GetIcon(); } }
        public Bitmap Synchronize_128 { get { return GetIcon(); } }

        public Bitmap RemapConnection_32 { get { return GetIcon(); } }
        public Bitmap RemapConnection_48 { get { return GetIcon(); } }
        public Bitmap RemapConnection_64 { get { return GetIcon(); } }
        public Bitmap RemapConnection_128 { get { return GetIcon(); } }

		/// <summary>
		/// The four WhatsNew groups are separate keys, each with five sizes from 16 to 128.
		/// </summary>
		public Bitmap WhatsNew_16 { get { return GetIcon(); } }
		public Bitmap WhatsNew_32 { get { return GetIcon(); } }
		public Bitmap WhatsNew_48 { get { return GetIcon(); } }
		public Bitmap WhatsNew_64 { get { return GetIcon(); } }
		public Bitmap WhatsNew_128 { get { return GetIcon(); } }

		public Bitmap WhatsNewNotification_16 { get { return GetIcon(); } }
		public Bitmap WhatsNewNotification_32 { get { return GetIcon(); } }
		public Bitmap WhatsNewNotification_48 { get { return GetIcon(); } }
		public Bitmap WhatsNewNotification_64 { get { return GetIcon(); } }
		public Bitmap WhatsNewNotification_128 { get { return GetIcon(); } }

		public Bitmap WhatsNewMenu_16 { get { return GetIcon(); } }
		public Bitmap WhatsNewMenu_32 { get { return GetIcon(); } }
		public Bitmap WhatsNewMenu_48 { get { return GetIcon(); } }
		public Bitmap WhatsNewMenu_64 { get { return GetIcon(); } }
		public Bitmap WhatsNewMenu_128 { get { return GetIcon(); } }

		public Bitmap WhatsNewMenuNotification_16 { get { return GetIcon(); } }
		public Bitmap WhatsNewMenuNotification_32 { get { return GetIcon(); } }
		public Bitmap WhatsNewMenuNotification_48 { get { return GetIcon(); } }
		public Bitmap WhatsNewMenuNotification_64 { get { return GetIcon(); } }
		public Bitmap WhatsNewMenuNotification_128 { get { return GetIcon(); } }

		/// <summary>
		/// From here on, some groups also carry a _24 size. Like every other suffix it only forms
		/// part of the key, for example "DataSources_24".
		/// </summary>
		public Bitmap DataSources_16 { get { return GetIcon(); } }
	    public Bitmap DataSources_24 { get { return GetIcon(); } }
        public Bitmap DataSources_32 { get { return GetIcon(); } }
		public Bitmap DataSources_48 { get { return GetIcon(); } }
		public Bitmap DataSources_64 { get { return GetIcon(); } }
		public Bitmap DataSources_128 { get { return GetIcon(); } }

		public Bitmap WorkbookUpdate_16 { get { return GetIcon(); } }
	    public Bitmap WorkbookUpdate_24 { get { return GetIcon(); } }
        public Bitmap WorkbookUpdate_32 { get { return GetIcon(); } }
		public Bitmap WorkbookUpdate_48 { get { return GetIcon(); } }
		public Bitmap WorkbookUpdate_64 { get { return GetIcon(); } }
		public Bitmap WorkbookUpdate_128 { get { return GetIcon(); } }

		public Bitmap WorkbookUpdateNotification_16 { get { return GetIcon(); } }
	    public Bitmap WorkbookUpdateNotification_24 { get { return GetIcon(); } }
        public Bitmap WorkbookUpdateNotification_32 { get { return GetIcon(); } }
		public Bitmap WorkbookUpdateNotification_48 { get { return GetIcon(); } }
		public Bitmap WorkbookUpdateNotification_64 { get { return GetIcon(); } }
		public Bitmap WorkbookUpdateNotification_128 { get { return GetIcon(); } }

		/// <summary>
		/// Each of these groups declares six sizes, and each size is one resource lookup by name.
		/// </summary>
		public Bitmap ProvideFeedback_16 { get { return GetIcon(); } }
		public Bitmap ProvideFeedback_24 { get { return GetIcon(); } }
		public Bitmap ProvideFeedback_32 { get { return GetIcon(); } }
		public Bitmap ProvideFeedback_48 { get { return GetIcon(); } }
		public Bitmap ProvideFeedback_64 { get { return GetIcon(); } }
		public Bitmap ProvideFeedback_128 { get { return GetIcon(); } }

		public Bitmap SuggestAndVoteForIdeas_16 { get { return GetIcon(); } }
		public Bitmap SuggestAndVoteForIdeas_24 { get { return GetIcon(); } }
		public Bitmap SuggestAndVoteForIdeas_32 { get { return GetIcon(); } }
		public Bitmap SuggestAndVoteForIdeas_48 { get { return GetIcon(); } }
		public Bitmap SuggestAndVoteForIdeas_64 { get { return GetIcon(); } }
		public Bitmap SuggestAndVoteForIdeas_128 { get { return GetIcon(); } }

		public Bitmap UserResearch_16 { get { return GetIcon(); } }
		public Bitmap UserResearch_24 { get { return GetIcon(); } }
		public Bitmap UserResearch_32 { get { return GetIcon(); } }
		public Bitmap UserResearch_48 { get { return GetIcon(); } }
		public Bitmap UserResearch_64 { get { return GetIcon(); } }
		public Bitmap UserResearch_128 { get { return GetIcon(); } }

		/// <summary>
		/// Same pattern again: five sizes, one lookup each.
		/// </summary>
		public Bitmap DorriliaExtensionsInformation_16 { get { return GetIcon(); } }
		public Bitmap DorriliaExtensionsInformation_32 { get { return GetIcon(); } }
		public Bitmap DorriliaExtensionsInformation_48 { get { return GetIcon(); } }
		public Bitmap DorriliaExtensionsInformation_64 { get { return GetIcon(); } }
		public Bitmap DorriliaExtensionsInformation_128 { get { return GetIcon(); } }

		public Bitmap ExtensionsTraining_16 { get { return GetIcon(); } }
		public Bitmap ExtensionsTraining_32 { get { return GetIcon(); } }
		public Bitmap ExtensionsTraining_48 { get { return GetIcon(); } }
		public Bitmap ExtensionsTraining_64 { get { return GetIcon(); } }
		public Bitmap ExtensionsTraining_128 { get { return GetIcon(); } }

		public Bitmap AsktheCommunity_16 { get { return GetIcon(); } }
		public Bitmap AsktheCommunity_32 { get { return GetIcon(); } }
		public Bitmap AsktheCommunity_48 { get { return GetIcon(); } }
		public Bitmap AsktheCommunity_64 { get { return GetIcon(); } }
		public Bitmap AsktheCommunity_128 { get { return GetIcon(); } }

		/// <summary>
		/// The lower-case test_ names are used unchanged as keys, so the resources must be named in
		/// lower case too.
		/// </summary>
		public Bitmap test_16 { get { return GetIcon(); } }
		public Bitmap test_24 { get { return GetIcon(); } }
		public Bitmap test_32 { get { return GetIcon(); } }
		public Bitmap test_48 { get { return GetIcon(); } }
		public Bitmap test_64 { get { return GetIcon(); } }
		public Bitmap test_128 { get { return GetIcon(); } }

		/// <summary>
		/// The last group, six sizes from 16 to 128, resolved the same way as all the others.
		/// </summary>
		public Bitmap Jira_16 { get { return GetIcon(); } }
		public Bitmap Jira_24 { get { return GetIcon(); } }
		public Bitmap Jira_32 { get { return GetIcon(); } }
		public Bitmap Jira_48 { get { return GetIcon(); } }
		public Bitmap Jira_64 { get { return GetIcon(); } }
		public Bitmap Jira_128 { get { return GetIcon(); } }
		#endregion

		/// <summary>
		/// CallerMemberName makes the language pass the calling member's name whenever name is
		/// omitted; from a property getter this is the property name, such as "Help_32". Because
		/// the method is protected, a derived class can pass an explicit name to fetch any key. An
		/// explicit null reaches GetObject, which rejects a null name with an
		/// ArgumentNullException.
		/// </summary>
		protected Bitmap GetIcon([CallerMemberName] string name = null)
		{
			// ResourceManager.GetObject searches for the name under the current UI culture, falls
			// back toward the neutral resources, and returns null if no entry has that name. The
			// as cast also turns an entry of another type into null instead of throwing, so
			// callers must be prepared for null from any property.
			return (RibbonIcons.ResourceManager.GetObject(name) as Bitmap);
		}
	}
}
