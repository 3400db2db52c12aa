using System;
using System.Linq;
using System.Threading.Tasks;

using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Enumerations;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Repository;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorrilia.Integrations.Connection.Interfaces
{
    internal class WorkbookVersionDetector : IWorkbookVersionDetector
    {
        private const string WorkbookVersionProperty = "WorkbookVersion";

        private readonly IWorkbookPropertyRepository<object> _workbookPropertyRepository;

        private readonly Func<string, Version> _workbookVersionDeserializer;

        private readonly IConnectionSupportLevelProvider _connectionSupportLevelProvider;
        
        public WorkbookVersionDetector(IWorkbookPropertyRepository<object> workbookPropertyRepository, IConnectionSupportLevelProvider connectionSupportLevelProvider)
            : this(
                workbookPropertyRepository,
                connectionSupportLevelProvider,
                s => JsonConvert.DeserializeObject<Version>(s, new VersionConverter()))
        {
        }

        internal WorkbookVersionDetector(
            IWorkbookPropertyRepository<object> workbookPropertyRepository,
            IConnectionSupportLevelProvider connectionSupportLevelProvider,
            Func<string, Version> workbookVersionDeserializer)
        {
            _workbookPropertyRepository = workbookPropertyRepository;
            _connectionSupportLevelProvider = connectionSupportLevelProvider;
            _workbookVersionDeserializer = workbookVersionDeserializer;
        }

        public async Task<ResultWrapper<Version>> TryGetVersionAsync(IWorkbookProxy workbookProxy)
        {
            // ToList materializes the provider's result once, so the All check below enumerates a
            // list rather than re-running the query.
            var connections = (await _connectionSupportLevelProvider.GetConnectionSupportLevelsAsync(workbookProxy)).ToList();

            // All returns true on an empty sequence, so a workbook with no entries at all also
            // yields Error.
            if (connections.All(s => s.supportLevel == ConnectionSupportLevel.SheetNotSupported))
                return ResultWrapper<Version>.Error;

            var versionResultWrapper =
                await _workbookPropertyRepository.TryReadPropertyAsync(workbookProxy.Name, WorkbookVersionProperty);

            // With the default deserializer, malformed text throws instead of producing an error
            // result. A JSON null yields a null Version, which is still wrapped as success.
            if (versionResultWrapper.TryGetValue(out var value))
            {
                var versionString = _workbookVersionDeserializer(value.ToString());
                return new ResultWrapper<Version>(true, versionString);
            }

            var version = new Version(0, 0, 0, 0);

            return new ResultWrapper<Version>(true, version);
        }
    }
}
