/*
 * Saves a connected workbook in the current 1.0 format. The factory first converts the given
 * workbook into the 1.0 model, then the 1.0 serializer writes that model under the workbook name.
 * The serializer's boolean result is returned unchanged.
 */
using System.Threading.Tasks;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;

namespace Dorrilia.Integrations.Connection.Classes
{
    internal class CurrentConnectedWorkbookSerializerProxy : ICurrentConnectedWorkbookSerializerProxy
    {
        private readonly IConnectedWorkbookFactory_V1_0 _currentConnectedWorkbookFactory;
        private readonly IConnectedWorkbookSerializer_V1_0 _currentSerializer;

        public CurrentConnectedWorkbookSerializerProxy(
            IConnectedWorkbookFactory_V1_0 currentConnectedWorkbookFactory,
            IConnectedWorkbookSerializer_V1_0 currentSerializer)
        {
            _currentConnectedWorkbookFactory = currentConnectedWorkbookFactory;
            _currentSerializer = currentSerializer;
        }

        public async Task<bool> SerializeAsync(IConnectedWorkbook inputObject, string workbookName)
        {
            // Converting first means callers can pass any IConnectedWorkbook, not only a 1.0
            // model.
            return await _currentSerializer.SerializeAsync(_currentConnectedWorkbookFactory.Create(inputObject), workbookName);
        }
    }
}
