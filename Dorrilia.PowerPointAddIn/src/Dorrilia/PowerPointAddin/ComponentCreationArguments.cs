namespace Dorrilia.PowerPointAddIn
{
    #region

    using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
    using Microsoft.Office.Core;

    #endregion

    public class ComponentCreationArguments
    {
        /// <summary>
        /// True only for UnsupportedDorriliaObject; derived from ComponentType on each read, so
        /// setting ComponentType updates it.
        /// </summary>
        public bool IsUnsupportedChart =>
            ComponentType == ComponentType.UnsupportedDorriliaObject;

        public ComponentType ComponentType { get; set; }

        public XlChartType OriginalChartType { get; set; }
    }
}
