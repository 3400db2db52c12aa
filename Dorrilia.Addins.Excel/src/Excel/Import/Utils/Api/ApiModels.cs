using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.ClientModel.Data;
using log4net;

namespace Dorrilia.Addins.Excel.Import.Utils.Api
{
    /// <summary>
    /// The line-item style of a cell
    /// </summary>
    public enum LineItemStyle
    {
        /// <summary>
        /// No style
        /// </summary>
        None,

        /// <summary>
        /// Normal styling
        /// </summary>
        Normal,

        /// <summary>
        /// Dark blue background
        /// </summary>
        Heading1,

        /// <summary>
        /// Medium blue background
        /// </summary>
        Heading2,

        /// <summary>
        /// Light blue background
        /// </summary>
        Heading3,

        /// <summary>
        /// Green background
        /// </summary>
        Summary1,

        /// <summary>
        /// Different green background
        /// </summary>
        Summary2,

        /// <summary>
        /// Yet another green background
        /// </summary>
        Summary3,

        /// <summary>
        /// Writeable cell styling
        /// </summary>
        Writeable,

        /// <summary>
        /// Header styling switched off (no formatting)
        /// </summary>
        Unchecked,

        /// <summary>
        /// Banded rows (left unstyled)
        /// </summary>
        Banded
    }


    /// <summary>
    ///     Builds the cell properties of a range from the result returned by the server
    /// </summary>
    internal delegate CellProperty[,] RangePropertyHandler(List<Dimension> rowDimensions,
        IList<MemberHashedValuesEnumerable> selectedRowCombinations, List<Dimension> colDimensions,
        IList<MemberHashedValuesEnumerable> selectedColCombinations, List<Dimension> pagesDim,
        IDictionary<long, DimensionMember> selectedPagesMember, List<LineItem> lineItems, QueryResult queryResult);
}
