/*
 * Maps sheet metadata to its V1_0 model and back; rebuilding takes the sheet id and name
 * separately.
 */
#region Using Directives

using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface ISheetMetadataFactory_V1_0
    {
        ISheetMetadata Create(SheetMetadata_V1_0 sheetMetadata, long sheetId, string sheetName);

        SheetMetadata_V1_0 Create(ISheetMetadata sheetMetadata);
    }
}
