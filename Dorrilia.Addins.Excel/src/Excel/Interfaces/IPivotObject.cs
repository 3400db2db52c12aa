using Dorrilia.Addins.Excel.Classes;
using Quatavio.Service.Client.BModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace Dorrilia.Addins.Excel.Interfaces
{
    /// <summary>
    /// Contract for a Pivot Object suitable for use in Pivot and Filter control.
    /// Facilitates other user-controlled lists to be rendered in Pivot.
    /// 
    /// </summary>
    public interface IPivotObject
    {
        /// <summary>
        /// DimensionId or LineItemId
        /// </summary>
        long Id { get; }
        
        /// <summary>
        /// Dimension or LineItem Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Number of children. (Could either be selected or all depending on implementer)
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Children objects.
        /// </summary>
        List<PivotObjectItem> Children { get; }

        /// <summary>
        /// SubSet of Children objects as members (probably a computed property since
        /// subclass will typically have its own member list)
        /// </summary>
        List<DimensionMember> ChildrenAsMembers { get; }

        /// <summary>
        /// SubSet of selected children members (again probably computed)
        /// </summary>
        List<DimensionMember> SelectedChildrenAsMembers { get; }


        /// <summary>
        /// Count of selected members
        /// </summary>
        int SelectedCount { get; }

        /// <summary>
        /// Provides a Dimension conversion to allow appending (converts to dimension).
        /// Used in search functions to append dimension to pivot criteria
        /// </summary>
        /// <returns>Dimension</returns>
        Dimension ToDimension();

        /// <summary>
        /// Indicates if there is any filtering going on.
        /// </summary>
        bool HasFilter { get; }


        /// <summary>
        /// Indicates if current Children are filtered.
        /// </summary>
        bool ChildrenAreFiltered { get; }


        /// <summary>
        /// Clear Filter
        /// </summary>
        void ClearFilter();

        /// <summary>
        /// Ui Command that selects all members
        /// </summary>
        ICommand SelectAllCommand { get; }
    }
}
