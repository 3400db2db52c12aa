/*
 * Converts a worksheet between its runtime form and its V1_0 stored form, handing connections,
 * sheet metadata and lard values each to its own injected factory and keeping null parts null.
 * Sheet metadata goes through a small factory whose stored form keeps only color and tab prefix.
 */
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Integrations.Connection.Models.V1_0;
using System.Linq;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    internal class ConnectedWorksheetFactory_V1_0 : IConnectedWorksheetFactory_V1_0
    {
        private readonly IDorriliaConnectionDataFactory_V1_0 _dorriliaConnectionDataFactory;
        private readonly ISheetMetadataFactory_V1_0 _sheetMetadataFactory;
        private readonly ILardValuesFactory_V1_0 _lardValuesFactory;


        public ConnectedWorksheetFactory_V1_0(
            IDorriliaConnectionDataFactory_V1_0 dorriliaConnectionDataFactory,
            ISheetMetadataFactory_V1_0 sheetMetadataFactory,
            ILardValuesFactory_V1_0 lardValuesFactory)
        {
            _dorriliaConnectionDataFactory = dorriliaConnectionDataFactory;
            _sheetMetadataFactory = sheetMetadataFactory;
            _lardValuesFactory = lardValuesFactory;
        }

        
        public ConnectedWorksheet_V1_0 Create(IConnectedWorksheet inputObject)
        {

            // Connections are mapped with a lazy Select, so the connection factory runs again on
            // each enumeration of the result; lard values are copied at once into a new dictionary
            // under the same keys, and ToDictionary throws on a repeated key.
            return new ConnectedWorksheet_V1_0
            {
                DorriliaConnectionData = inputObject.Connections?.Select(c => _dorriliaConnectionDataFactory.Create(c)),
                Metadata = inputObject.SheetMetaData != null ? _sheetMetadataFactory.Create(inputObject.SheetMetaData) : null,
                LardValues = inputObject.LardValues?.Select(kvp => (kvp.Key, _lardValuesFactory.Create(kvp.Value))).ToDictionary(kvp => kvp.Key, kvp => kvp.Item2)
            };
        }

        /// <summary>
        /// Sheet id and name are not stored in the V1_0 shape, so the caller supplies them. Null
        /// stored connections or values stay null, as they were saved.
        /// </summary>
        public IConnectedWorksheet Create(ConnectedWorksheet_V1_0 connectedWorksheet, long sheetId, string sheetName)
        {
            // ToList snapshots the stored connections once, but the Select below stays lazy, so
            // each enumeration of Connections builds new objects stamped with sheetId.
            var dorriliaConnectionDataList = connectedWorksheet.DorriliaConnectionData?.ToList();
            return new ConnectedWorksheet
            {
                Id = sheetId,
                Connections = dorriliaConnectionDataList?.Select(c => _dorriliaConnectionDataFactory.Create(c, sheetId)),
                SheetMetaData = connectedWorksheet.Metadata != null ? _sheetMetadataFactory.Create(connectedWorksheet.Metadata, sheetId, sheetName) : null,
                LardValues = connectedWorksheet.LardValues?.Select(kvp => (kvp.Key, this._lardValuesFactory.Create(kvp.Value))).ToDictionary(kvp => kvp.Key, kvp => kvp.Item2),
            };
        }
    }

    internal class SheetMetadataFactory_V1_0 : ISheetMetadataFactory_V1_0
    {
        public ISheetMetadata Create(SheetMetadata_V1_0 sheetMetadata, long sheetId, string sheetName)
        {
            // Argument order is id, tab prefix, color, name; id and name come from the caller's
            // arguments rather than the stored metadata.
            return new SheetMetadata(sheetId, sheetMetadata.SheetTabPrefix, sheetMetadata.Color, sheetName);
        }

        public SheetMetadata_V1_0 Create(ISheetMetadata sheetMetadata)
        {
            // Only color and tab prefix are kept, so id and name must be supplied again when
            // reading back.
            return new SheetMetadata_V1_0
            {
                Color = sheetMetadata.Color, 
                SheetTabPrefix = sheetMetadata.SheetTabPrefix
            };
        }
    }
}
