/*
 * Wraps the 1.0 worksheet serializer so that callers work with IConnectedWorksheet. Reads turn
 * stored 1.0 data into a model carrying the sheet id and name. Writes first convert the given
 * worksheet into the 1.0 model. Property removal goes straight to the serializer.
 */
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;

namespace Dorrilia.Integrations.Connection.Classes
{
    internal class CurrentConnectedWorksheetSerializerProxy : ICurrentConnectedWorksheetSerializerProxy
    {
        private readonly IConnectedWorksheetFactory_V1_0 _currentConnectedWorksheetFactory;
        private readonly IConnectedWorksheetSerializer_V1_0 _currentSerializer;

        public CurrentConnectedWorksheetSerializerProxy(
            IConnectedWorksheetFactory_V1_0 currentConnectedWorksheetFactory,
            IConnectedWorksheetSerializer_V1_0 currentSerializer)
        {
            _currentConnectedWorksheetFactory = currentConnectedWorksheetFactory;
            _currentSerializer = currentSerializer;
        }

        /// <summary>
        /// If nothing is stored for the sheet id, the error result is returned. Otherwise the
        /// factory attaches sheetId and sheetName to the deserialized data.
        /// </summary>
        public async Task<ResultWrapper<IConnectedWorksheet>> TryDeserializeAsync(
            long sheetId,
            string sheetName)
        {
            var worksheetResult = await _currentSerializer.TryDeserializeAsync(sheetId);
            if (worksheetResult.TryGetValue(out var worksheet))
            {
                var newModel = _currentConnectedWorksheetFactory.Create(worksheet, sheetId, sheetName);
                return new ResultWrapper<IConnectedWorksheet>(true, newModel);
            }

            return ResultWrapper<IConnectedWorksheet>.Error;
        }

        /// <summary>
        /// The worksheet is handed over without factory conversion, unlike in SerializeAsync.
        /// </summary>
        public async Task<bool> TryRemoveAllPropertiesAsync(IConnectedWorksheet outputObject)
        {
            return await _currentSerializer.TryRemoveAllPropertiesAsync(outputObject);
        }

        /// <summary>
        /// Any IConnectedWorksheet is first converted by the factory into the 1.0 model, and the
        /// result is then written under sheetId.
        /// </summary>
        public async Task<bool> SerializeAsync(IConnectedWorksheet inputObject, long sheetId)
        {
            var factoryModel = _currentConnectedWorksheetFactory.Create(inputObject);
            return await _currentSerializer.SerializeAsync(factoryModel, sheetId);
        }
    }
}
