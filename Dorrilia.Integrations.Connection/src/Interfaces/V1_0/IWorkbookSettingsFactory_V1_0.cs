/*
 * Maps workbook settings between the common settings interface and the V1_0 model, with one
 * overload for each direction.
 */
#region Using Directives

using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    public interface IWorkbookSettingsFactory_V1_0
    {
        IWorkbookSettings Create(WorkbookSettings_V1_0 workbookSettings);

        WorkbookSettings_V1_0 Create(IWorkbookSettings workbookSettings);
    }
}
