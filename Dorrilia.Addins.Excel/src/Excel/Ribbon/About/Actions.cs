/*
 * Creators and empty marker actions for the About view. The navigation reducer sets ShowAbout on
 * them, and the UI reducer sets the overlay.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Ribbon.About
{
    public static class AboutActions
    {
        public static HideAboutAction hideAbout()
        {
            return new HideAboutAction();
        }

        public static ShowAboutAction ShowAbout()
        {
            return new ShowAboutAction();
        }
    }

    public class ShowAboutAction : IAction
    {
    }

    public class HideAboutAction : IAction
    {
    }
}
