/*
 * Builds a chart title from the dimensions selected on a PowerPoint component, and tells whether a
 * construct request's stored title still equals that generated title.
 */
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Office.ClientLibrary.Helpers
{
  public class ChartHelper
  {
    /// <summary>
    /// Calculates Chart title using selected dimensions on PowerPoint Component
    /// </summary>
    public static String GetChartTitle(ICollection<SyncDimensionViewModel> selectedDimensions)
    {
      if (selectedDimensions == null || selectedDimensions.Count == 0)
        return String.Empty;

      // Each dimension becomes "Name: SelectedItemName", joined by comma and space in collection
      // order; for example Region/North and Product/Tea give "Region: North, Product: Tea".
      return String.Join(", ",
        selectedDimensions
          .Select(dimension => $"{dimension.Name}: {dimension.SelectedItemName}")
          .ToArray());
    }

    public static bool IsAutoTitle(BuilderConstructRequest constructRequest)
    {
      // This is an exact ordinal comparison, so with no selections only an empty OriginalTitle
      // counts as automatic, not a null one.
      return constructRequest.OriginalTitle == GetChartTitle(constructRequest.SelectedDimensions);
    }
  }
}
