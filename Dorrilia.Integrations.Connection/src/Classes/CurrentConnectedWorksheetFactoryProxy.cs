/*
 * Builds connected worksheets from data stored per worksheet id in the 1.0 format. The 1.0
 * serializer reads the stored data and the 1.0 factory attaches the given id and name. A
 * placeholder worksheet can also be made that carries only an id.
 */
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models;

namespace Dorrilia.Integrations.Connection.Classes
{
    internal class CurrentConnectedWorksheetFactoryProxy : ICurrentConnectedWorksheetFactoryProxy
    {
        private readonly IConnectedWorksheetSerializer_V1_0 _currentConnectedWorksheetSerializer;
        private readonly IConnectedWorksheetFactory_V1_0 _currentConnectedWorksheetFactory;

        public CurrentConnectedWorksheetFactoryProxy(
            IConnectedWorksheetSerializer_V1_0 currentConnectedWorksheetSerializer,
            IConnectedWorksheetFactory_V1_0 currentConnectedWorksheetFactory)
        {
            _currentConnectedWorksheetSerializer = currentConnectedWorksheetSerializer;
            _currentConnectedWorksheetFactory = currentConnectedWorksheetFactory;
        }

        /// <summary>
        /// The deserialized data is passed through the factory so that the result carries the
        /// caller's id and name. If no data is stored for the id, the error result is returned and
        /// the factory is never called.
        /// </summary>
        public async Task<ResultWrapper<IConnectedWorksheet>> TryCreateAsync(
            long worksheetProxyId,
            string worksheetProxyName)
        {
            var connectedWorksheetResult = await _currentConnectedWorksheetSerializer
                .TryDeserializeAsync(worksheetProxyId);

            if (connectedWorksheetResult.TryGetValue(out var connectedWorksheet))
            {
                var newModel =
                    _currentConnectedWorksheetFactory.Create(connectedWorksheet, worksheetProxyId,
                        worksheetProxyName);
                return new ResultWrapper<IConnectedWorksheet>(true, newModel);
            }

            return ResultWrapper<IConnectedWorksheet>.Error;
        }

        /// <summary>
        /// This reads nothing from storage. The result is a bare ConnectedWorksheet with only Id
        /// set, and every other property keeps the model's defaults.
        /// </summary>
        public IConnectedWorksheet CreateDummy(long worksheetProxyId)
        {
            return new ConnectedWorksheet
            {
                Id = worksheetProxyId
            };
        }
    }
}
