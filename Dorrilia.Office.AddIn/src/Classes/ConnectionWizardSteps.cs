/*
 * Numbers the connection wizard steps from 1 to 4, each carrying its display caption in a
 * Description attribute.
 */
using System.ComponentModel;

namespace Dorrilia.Office.AddIn.Classes
{
    public enum ConnectionWizardSteps
    {
        [Description("Connection Name")]
        Name = 1,

        [Description("Connection")]
        Connection = 2,

        [Description("Pivot & Filter")]
        Pivot= 3,

        [Description("View")]        
        ViewPreview = 4
    }
}
