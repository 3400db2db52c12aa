/*
 * Stores IWritableValues<(byte, object)> as named sheet properties by serializing them to a string
 * before passing them to the injected sheet property repository, and deserializing what that
 * repository returns on read. Writes run serializer then store, reads run store then serializer,
 * and deletes pass straight through. Both collaborators are checked for null once in the
 * constructor and kept for the object's lifetime.
 */
#nullable enable
namespace Dorrilia.Spreadsheet.Excel.Repository
{
    using System;
    using System.Threading.Tasks;
    using Dorrilia.Spreadsheet.Cell;
    using Dorrilia.Spreadsheet.Interfaces;
    using Dorrilia.Spreadsheet.Repository;
    using Dorrilia.Spreadsheet.Sheet;

    public class LardRepository : ILardRepository
    {
        readonly ISheetPropertyRepository<object> _sheetPropertyRepository;
        readonly ISerializer<IWritableValues<(byte, object)>> _serializer;

        public LardRepository(
            ISheetPropertyRepository<object> sheetPropertyRepository,
            ISerializer<IWritableValues<(byte, object)>> serializer)
        {
            _sheetPropertyRepository = sheetPropertyRepository ?? throw new ArgumentNullException(nameof(sheetPropertyRepository));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        /// <summary>
        /// Returns (false, null) both when the property is absent and when its stored value fails
        /// to deserialize, so callers cannot tell the two cases apart.
        /// </summary>
        public async Task<Tuple<bool, IWritableValues<(byte, object)>?>> TryReadAsync(ISheet sheet, string propertyName)
        {
            var (exists, jsonString) = await _sheetPropertyRepository.TryReadAsync(sheet, propertyName);

            if (exists)
            {
                // Any exception from Deserialize is swallowed here, and the stored property is
                // left unchanged.
                try
                {
                    var lardData = _serializer.Deserialize(jsonString);
                    return new Tuple<bool, IWritableValues<(byte, object)>?>(true, lardData);
                }
                catch
                {
                    return new Tuple<bool, IWritableValues<(byte, object)>?>(false, null);
                }
            }

            return new Tuple<bool, IWritableValues<(byte, object)>?>(false, null);
        }

        public async Task<bool> CreateOrUpdateAsync(ISheet sheet, string propertyName, IWritableValues<(byte, object)> propertyValue)
        {
            var jsonString = _serializer.Serialize(propertyValue);
            return await _sheetPropertyRepository.CreateOrUpdateAsync(sheet, propertyName, jsonString);
        }

        public async Task<bool> TryDeleteAsync(ISheet sheet, string propertyName)
        {
            return await _sheetPropertyRepository.TryDeleteAsync(sheet, propertyName);
        }
    }
}
#nullable disable
