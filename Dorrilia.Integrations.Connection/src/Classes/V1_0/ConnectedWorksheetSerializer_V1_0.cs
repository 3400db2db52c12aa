/*
 * Stores a connected worksheet as three string properties on one sheet, through the worksheet
 * property repository: the connection data list, the sheet metadata and the LARD values. The
 * public constructor sets up the string conversions: Json.NET with JsonSettings_V1_0 for
 * connection data, default Json.NET for metadata, and the injected LARD converter. SerializeAsync
 * writes each non-null part in that order and stops at the first failed write. TryDeserializeAsync
 * reads all three parts, turning any read or parse error into null, and reports success only when
 * connection data was found. TryRemoveAllPropertiesAsync deletes the three properties in the same
 * order.
 */
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Classes.V1_0;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    internal class ConnectedWorksheetSerializer_V1_0 :
        IConnectedWorksheetSerializer_V1_0
    {
        /// <summary>
        /// Properties are addressed by sheet id plus one of the three property names below.
        /// </summary>
        private readonly IWorksheetPropertyRepository<object>
            _worksheetPropertyRepository;

        /// <summary>
        /// Each deserializer turns a stored property string into its model, and each serializer
        /// turns a model back into that string; each pair must agree on format.
        /// </summary>
        private readonly Func<string, List<DorriliaConnectionData_V1_0>>
            _dorriliaConnectionDataDeserializer;

        private readonly Func<string, SheetMetadata_V1_0>
            _metadataDeserializer;

        private readonly Func<string, Dictionary<Guid, LardValues_V1_0>>
            _lardDeserializer;

        private readonly Func<
            IEnumerable<DorriliaConnectionData_V1_0>, string>
            _dorriliaConnectionDataSerializer;

        private readonly Func<SheetMetadata_V1_0, string>
            _metadataSerializer;

        private readonly Func<Dictionary<Guid, LardValues_V1_0>, string>
            _lardSerializer;

        /// <summary>
        /// These names are the keys used to write, read and delete the parts, so if one changes,
        /// properties saved under the old name are no longer found.
        /// </summary>
        public static string DorriliaConnectionDataPropertyName_V1_0 =
            "Dorrilia";

        public static string SheetMetadataPropertyName_V1_0 =
            "SheetMetaData";

        public static string LardPropertyName_V1_0 =
            "LastRetrievedData";

        /// <summary>
        /// The connection data serializer and deserializer both use JsonSettings_V1_0, while
        /// metadata uses Json.NET defaults both ways; a change to the settings on one side needs
        /// the same change on the other, or stored strings will not read back.
        /// </summary>
        public ConnectedWorksheetSerializer_V1_0(
            IWorksheetPropertyRepository<object> worksheetPropertyRepository,
            ILardValuesSerializerDeserializer_V1_0
                lardValuesSerializerDeserializer)
            : this(worksheetPropertyRepository,
                   s => JsonConvert
                       .DeserializeObject<List<DorriliaConnectionData_V1_0>>(
                           s, new JsonSettings_V1_0()),
                   s => JsonConvert
                       .DeserializeObject<SheetMetadata_V1_0>(s),
                   lardValuesSerializerDeserializer.Deserialize,
                   s => JsonConvert
                       .SerializeObject(s, new JsonSettings_V1_0()),
                   s => JsonConvert
                       .SerializeObject(s),
                   lardValuesSerializerDeserializer.Serialize)
        { }

        /// <summary>
        /// Takes every conversion as a delegate; the public constructor routes through here.
        /// </summary>
        internal ConnectedWorksheetSerializer_V1_0(
            IWorksheetPropertyRepository<object> worksheetPropertyRepository,
            Func<string, List<DorriliaConnectionData_V1_0>>
                dorriliaConnectionDataDeserializer,
            Func<string, SheetMetadata_V1_0> metadataDeserializer,
            Func<string, Dictionary<Guid, LardValues_V1_0>>
                lardDeserializer,
            Func<IEnumerable<DorriliaConnectionData_V1_0>, string>
                dorriliaConnectionDataSerializer,
            Func<SheetMetadata_V1_0, string> metadataSerializer,
            Func<Dictionary<Guid, LardValues_V1_0>, string> lardSerializer)
        {

            _worksheetPropertyRepository = worksheetPropertyRepository;
            _dorriliaConnectionDataDeserializer =
                dorriliaConnectionDataDeserializer;
            _metadataDeserializer = metadataDeserializer;
            _lardDeserializer = lardDeserializer;
            _dorriliaConnectionDataSerializer =
                dorriliaConnectionDataSerializer;
            _metadataSerializer = metadataSerializer;
            _lardSerializer = lardSerializer;

        }

        /// <summary>
        /// A null part counts as success and leaves any stored property for it untouched. The
        /// &amp;&amp; chain short-circuits: if the connection data write returns false, the
        /// metadata and LARD writes are not attempted and false is returned. Exceptions from the
        /// repository or a serializer are not caught here.
        /// </summary>
        public async Task<bool> SerializeAsync(
            ConnectedWorksheet_V1_0 inputObject, long sheetId)
        {

            return
                (inputObject.DorriliaConnectionData == null ||
                await _worksheetPropertyRepository
                    .TryCreateOrUpdatePropertyAsync(
                        sheetId,
                        DorriliaConnectionDataPropertyName_V1_0,
                        _dorriliaConnectionDataSerializer(
                            inputObject.DorriliaConnectionData))) &&
                (inputObject.Metadata == null ||
                await _worksheetPropertyRepository
                    .TryCreateOrUpdatePropertyAsync(
                        sheetId,
                        SheetMetadataPropertyName_V1_0,
                        _metadataSerializer(
                            inputObject.Metadata))) &&
                (inputObject.LardValues == null ||
                await _worksheetPropertyRepository
                    .TryCreateOrUpdatePropertyAsync(
                        sheetId,
                        LardPropertyName_V1_0,
                        _lardSerializer(inputObject.LardValues)));
        }

        /// <summary>
        /// The three reads run one after another. Only connection data decides the success flag, so
        /// a result can report success with null Metadata or LardValues, and a failed result still
        /// carries the partly filled object.
        /// </summary>
        public async Task<ResultWrapper<ConnectedWorksheet_V1_0>>
            TryDeserializeAsync(long sheetId)
        {
            ConnectedWorksheet_V1_0 connectedWorksheet
                = new ConnectedWorksheet_V1_0();

            connectedWorksheet.DorriliaConnectionData =
                await GetDorriliaConnectionDataAsync(sheetId);

            connectedWorksheet.Metadata =
                await GetMetadataAsync(sheetId);

            connectedWorksheet.LardValues =
                await GetLardValuesAsync(sheetId);

            return new ResultWrapper<ConnectedWorksheet_V1_0>(
                connectedWorksheet.DorriliaConnectionData != null,
                connectedWorksheet);
        }

        /// <summary>
        /// The stored object is read as text through ToString. A missing property returns null, and
        /// so does any exception from the read or from parsing, so a malformed string looks the
        /// same as an absent one.
        /// </summary>
        internal virtual async Task<
            IEnumerable<DorriliaConnectionData_V1_0>>
            GetDorriliaConnectionDataAsync(long sheetId)
        {
            try
            {
                object value = null;
                if ((await _worksheetPropertyRepository
                        .TryReadPropertyAsync(
                            sheetId,
                            DorriliaConnectionDataPropertyName_V1_0))
                        .TryGetValue(out value))
                {
                    return _dorriliaConnectionDataDeserializer(
                        value.ToString());
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Same pattern as the connection data read: missing property, failed read or parse error
        /// all give null.
        /// </summary>
        internal virtual async Task<
            SheetMetadata_V1_0>
            GetMetadataAsync(long sheetId)
        {
            try
            {
                object value = null;
                if ((await _worksheetPropertyRepository
                        .TryReadPropertyAsync(
                            sheetId,
                            SheetMetadataPropertyName_V1_0))
                        .TryGetValue(out value))
                {
                    return _metadataDeserializer(
                        value.ToString());
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Same pattern again, for the LARD dictionary keyed by Guid.
        /// </summary>
        internal virtual async Task<
            Dictionary<Guid, LardValues_V1_0>>
            GetLardValuesAsync(long sheetId)
        {
            try
            {
                object value = null;
                if ((await _worksheetPropertyRepository
                        .TryReadPropertyAsync(
                            sheetId,
                            LardPropertyName_V1_0))
                        .TryGetValue(out value))
                {
                    return _lardDeserializer(
                        value.ToString());
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Deletes in the same order as SerializeAsync writes. A false from any delete stops the
        /// chain, so later properties stay on the sheet and false is returned.
        /// </summary>
        public async Task<bool> TryRemoveAllPropertiesAsync(
            Interfaces.IConnectedWorksheet connectedWorksheet)
        {
            return
                await _worksheetPropertyRepository
                .TryDeletePropertyAsync(
                    connectedWorksheet.Id,
                    DorriliaConnectionDataPropertyName_V1_0) &&
                await _worksheetPropertyRepository
                .TryDeletePropertyAsync(
                    connectedWorksheet.Id,
                    SheetMetadataPropertyName_V1_0) &&
                await _worksheetPropertyRepository
                .TryDeletePropertyAsync(
                    connectedWorksheet.Id,
                    LardPropertyName_V1_0);
        }
    }
}
