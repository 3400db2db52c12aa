/*
 * Kinds of custom text field; text templates name each kind by the GUID in its Description.
 */
using System.ComponentModel;

namespace Dorrilia.Office.ClientLibrary.Enums
{
    public enum CustomFieldTypes
    {
        [Description("3B456674-D304-40E8-828E-FD2ADACD7FEA")]
        LastRefreshDate
    }
}
