using Dorrilia.Office.BusinessLibrary.Data.Enums;

namespace Dorrilia.PowerPointAddIn.Ribbon
{
    public class RibbonTab : RibbonObject
    {
        public string DebugLabel { get; private set; } = string.Empty;

        /// <summary>
        /// The parameterless constructor keeps PowerPoint2016, so the label stays mixed case.
        /// </summary>
        public OfficeVersion OfficeVersion { get; private set; } = OfficeVersion.PowerPoint2016;

        public string Label { get { return GetLabel(); } }

        /// <summary>Ribbon group tab</summary>
        public RibbonTab()
        {
        }

        /// <summary>Ribbon group tab</summary>
        public RibbonTab(string label, string debugLabel, OfficeVersion officeVersion)
            : base(label)
        {
            DebugLabel = debugLabel;
            OfficeVersion = officeVersion;
        }

        /// <summary>
        /// Ignores the label passed in and returns "Dorrilia", upper-cased for PowerPoint2013,
        /// without any beta suffix.
        /// </summary>
        protected override string GetLabel()
        {
            string tabLabel = "Dorrilia";
            if (OfficeVersion == OfficeVersion.PowerPoint2013)
                return tabLabel.ToUpper();

            return tabLabel;
        }
    }
}
