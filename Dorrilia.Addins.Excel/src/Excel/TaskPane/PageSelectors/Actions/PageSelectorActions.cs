using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.TaskPane.PageSelectors.Actions
{
    /// <summary>
    /// The member picked in the page selector of a page dimension of the selected connection.
    /// </summary>
    public class SelectPageAction : IAction
    {
        public SelectPageAction(long dimensionId, long memberId)
        {
            DimensionId = dimensionId;
            MemberId = memberId;
        }

        public long DimensionId { get; }
        public long MemberId { get; }
    }

    public static class PageSelectorActions
    {
        public static SelectPageAction SelectPage(long dimensionId, long memberId) => new SelectPageAction(dimensionId, memberId);
    }
}
