/*
 * Reads a legacy connected worksheet from three named properties of one sheet: connection data,
 * sheet metadata and last-retrieved values. TryDeserializeAsync calls the three Get methods in
 * turn. Each one reads one property through the worksheet property repository, turns the stored
 * object into a string and passes it to its own deserializer delegate. A missing property or any
 * read or parse failure becomes null rather than an exception. Only a null connection data turns
 * the whole result into an error.
 */
using System;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Interfaces.Legacy;
using Dorrilia.Integrations.Connection.Models.Legacy;
using Dorrilia.Spreadsheet.Repository;
using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Classes.Legacy
{
    internal class ConnectedWorksheetDeserializer_Legacy : IConnectedWorksheetDeserializer_Legacy
    {
        /// <summary>
        /// These are the property keys under which the three parts of a legacy worksheet are
        /// stored, and each Get method reads exactly one of them.
        /// </summary>
        public static string DorriliaConnectionDataPropertyName_Legacy = "Dorrilia";

        public static string SheetMetadataPropertyName_Legacy = "SheetMetaData";

        public static string LardPropertyName_Legacy = "LastRetrievedData";

        private readonly IWorksheetPropertyRepository<object> _worksheetPropertyRepository;
        /// <summary>
        /// There is one delegate per property, so the internal constructor can replace any parsing
        /// step without changing the repository reads.
        /// </summary>
        private readonly Func<string, DorriliaConnectionData_Legacy> _dorriliaConnectionDataDeserializer;
        private readonly Func<string, SheetMetadata_Legacy> _metadataDeserializer;
        private readonly Func<string, LardValues_Legacy> _lardDeserializer;

        /// <summary>
        /// Connection data is parsed with JsonSettings_Legacy, metadata with Json.NET default
        /// settings, and last-retrieved values by the injected legacy deserializer.
        /// </summary>
        public ConnectedWorksheetDeserializer_Legacy(IWorksheetPropertyRepository<object> worksheetPropertyRepository,
            ILardValuesDeserializer_Legacy lardValuesDeserializerLegacy)
            : this(worksheetPropertyRepository,
                s => JsonConvert.DeserializeObject<DorriliaConnectionData_Legacy>(s,
                    new JsonSettings_Legacy()),
                JsonConvert.DeserializeObject<SheetMetadata_Legacy>, lardValuesDeserializerLegacy.Deserialize)
        {
        }

        internal ConnectedWorksheetDeserializer_Legacy(
            IWorksheetPropertyRepository<object> worksheetPropertyRepository,
            Func<string, DorriliaConnectionData_Legacy> dorriliaConnectionDataDeserializer,
            Func<string, SheetMetadata_Legacy> metadataDeserializer,
            Func<string, LardValues_Legacy> lardDeserializer)
        {
            _worksheetPropertyRepository = worksheetPropertyRepository;
            _dorriliaConnectionDataDeserializer = dorriliaConnectionDataDeserializer;
            _metadataDeserializer = metadataDeserializer;
            _lardDeserializer = lardDeserializer;
        }

        /// <summary>
        /// The three reads run one after another, not concurrently. Success needs only connection
        /// data: a sheet that has connection data but no metadata or values still gives a success
        /// result whose Metadata or LardValues is null.
        /// </summary>
        public async Task<ResultWrapper<ConnectedWorksheet_Legacy>> TryDeserializeAsync(long sheetId)
        {
            var dorriliaConnectionData = await GetDorriliaConnectionDataAsync(sheetId);
            var metadata = await GetMetadataAsync(sheetId);
            var lardValues = await GetLardValuesAsync(sheetId);

            var worksheet = new ConnectedWorksheet_Legacy
            {
                DorriliaConnectionData = dorriliaConnectionData,
                Metadata = metadata,
                LardValues = lardValues
            };

            // When connection data is null, the worksheet built above is dropped and
            // ResultWrapper.Error is returned.
            return dorriliaConnectionData == null
                ? ResultWrapper<ConnectedWorksheet_Legacy>.Error
                : new ResultWrapper<ConnectedWorksheet_Legacy>(true, worksheet);
        }

        /// <summary>
        /// Returns null when the property is absent or when reading or parsing throws. The bare
        /// catch swallows every exception, so callers cannot tell these cases apart.
        /// </summary>
        internal virtual async Task<LardValues_Legacy> GetLardValuesAsync(long sheetId)
        {
            try
            {
                var @object = await _worksheetPropertyRepository.TryReadPropertyAsync(sheetId, LardPropertyName_Legacy);

                if (@object.TryGetValue(out var value))
                {
                    return _lardDeserializer(value.ToString());
                }
            }
            catch
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Follows the same pattern as GetLardValuesAsync; its null result is the one case
        /// TryDeserializeAsync treats as failure.
        /// </summary>
        internal virtual async Task<DorriliaConnectionData_Legacy> GetDorriliaConnectionDataAsync(long sheetId)
        {
            try
            {
                var @object = await _worksheetPropertyRepository.TryReadPropertyAsync(sheetId, DorriliaConnectionDataPropertyName_Legacy);

                if (@object.TryGetValue(out var value))
                {
                    return _dorriliaConnectionDataDeserializer(value.ToString());
                }
            }
            catch
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Follows the same pattern again; a null here never makes TryDeserializeAsync fail.
        /// </summary>
        internal virtual async Task<SheetMetadata_Legacy> GetMetadataAsync(long sheetId)
        {
            try
            {
                var @object = await _worksheetPropertyRepository.TryReadPropertyAsync(sheetId, SheetMetadataPropertyName_Legacy);

                if (@object.TryGetValue(out var value))
                {
                    return _metadataDeserializer(value.ToString());
                }
            }
            catch
            {
                // ignored
            }

            return null;
        }
    }
}
