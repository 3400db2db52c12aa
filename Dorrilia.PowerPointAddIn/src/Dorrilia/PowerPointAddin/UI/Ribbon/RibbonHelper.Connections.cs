using System.Linq;
using Dorrilia.PowerPointAddIn.BL.Helpers;

namespace Dorrilia.PowerPointAddIn.UI.Ribbon
{
    public partial class RibbonHelper
    {
        /// <summary>The presentation's data model holds at least one connection.</summary>
        public bool ContainsConnection()
        {
            return PowerPointAddin.DocumentModel?.DataModel?.Connections?.Any() == true;
        }

        /// <summary>A connection exists and components on the slides use it.</summary>
        public bool ContainsActiveConnection()
        {
            return ContainsConnection() && PresentationHelper.HasDorriliaObjects();
        }

        public bool CanEditComponentStyle()
        {
            return IsEditableTypeSelected();
        }
    }
}
