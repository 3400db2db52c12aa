/*
 * Three read-only URIs, for sharing feedback, suggesting ideas and user research; the regions only
 * group them.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IFeedbackUriProvider
    {
        #region Sharing Feedback

        string ShareFeedbackUri { get; }

        #endregion

        #region Suggesting Ideas

        string SuggestIdeasUri { get; }

        #endregion

        #region Participating in User Research

        string UserResearchUri { get; }

        #endregion
    }
}
