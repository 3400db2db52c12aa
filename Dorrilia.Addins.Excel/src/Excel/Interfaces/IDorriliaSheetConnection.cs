using System;
using System.Collections.Generic;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Interfaces
{
    /// <summary>
    /// Contract for a connection between a sheet and a module.
    /// </summary>
    public interface IDorriliaSheetConnection
    {
        /// <summary>
        /// Gets the name of the Connection.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the workspace id.
        /// </summary>
        Guid? WorkspaceId { get; }

        /// <summary>
        /// Gets the model id.
        /// </summary>
        Guid? ModelId { get; }

        /// <summary>
        /// Gets the module id.
        /// </summary>
        long? ModuleId { get; }

        /// <summary>
        /// Gets the starting cell.
        /// </summary>
        List<string> StartingCell { get; }

        /// <summary>
        /// Gets the Row Dimensions
        /// </summary>
        List<Dimension> RowDimensions { get; }

        /// <summary>
        /// Gets the Column Dimensions
        /// </summary>
        List<Dimension> ColumnDimensions { get; }

        /// <summary>
        /// Gets the Page Dimensions
        /// </summary>
        List<Dimension> PageDimensions { get; }

        /// <summary>
        /// Gets the External Dimensions.
        /// </summary>
        List<Dimension> ExternalDimensions { get; }

        /// <summary>
        /// Gets the External Dimension Members by dimension id.
        /// </summary>
        IDictionary<long, List<DimensionMember>> ExternalMembersByDimensionId { get; }

        /// <summary>
        /// Gets all the dimension members by dimension id.
        /// </summary>
        IDictionary<long, List<DimensionMember>> MembersByDimensionId { get; }

        /// <summary>
        /// Gets the selected dimension members by dimension id.
        /// </summary>
        IDictionary<long, List<DimensionMember>> SelectedMembersByDimensionId { get; }

        /// <summary>
        /// Gets if the sheet connection should be spread across several tabs
        /// </summary>
        bool? UseMultiSheet { get; }

        /// <summary>
        /// Gets if the sheet connection should format cells
        /// </summary>
        bool? Format { get; }

        /// <summary>
        /// Gets if the sheet connection should insert formula to retrieve data from Dorrilia.
        /// </summary>
        bool? Formula { get; }

        /// <summary>
        /// Gets what sheets the connection is across (if any)
        /// </summary>
        List<string> Sheets { get; }

        /// <summary>
        /// Gets the Server URL
        /// </summary>
        string ServerUrl { get; }
    }
}
