/*
 * Images the ribbon can show. No values are given, so Default is 0 and each later member is one
 * higher.
 */
namespace Dorrilia.PowerPointAddIn.Ribbon
{
    public enum RibbonImage
    {
        Default,
        About,
        AddChart,
        AddTable,
        AddText,
        Obsaza,
        EditComponent,
        Feedback,
        Help,
        Login,
        LoggedIn,
        ManageSources,
        Refresh,
        ReMapSources,
        Settings,
        Support,
        Update,
        ServerConnection
    }
}
