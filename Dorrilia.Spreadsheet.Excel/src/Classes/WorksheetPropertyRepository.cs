/*
 * Reads, writes and deletes named custom properties on worksheets found by numeric sheet id. Each
 * public async method runs its synchronous internal counterpart through the scheduler's
 * InvokeAsync. That counterpart validates arguments, resolves the sheet through the worksheet
 * provider and then works on the sheet's CustomProperties collection by name. A failed read
 * becomes ResultWrapper Error, while writes and deletes report success as a bool. The internal
 * members are virtual, so each step can be overridden separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Spreadsheet.Excel.Classes
{
    internal class WorksheetPropertyRepository : IWorksheetPropertyRepository<object>
    {
        private readonly IWorksheetProvider _worksheetProvider;
        private readonly ITaskScheduler _scheduler;

        public WorksheetPropertyRepository(IWorksheetProvider worksheetProvider, ITaskScheduler scheduler)
        {
            _worksheetProvider = worksheetProvider;
            _scheduler = scheduler;
        }

        /// <summary>
        /// Null is checked first so that it raises ArgumentNullException, and an empty name raises
        /// ArgumentException. An unknown sheet and a missing property both give false with a null
        /// value.
        /// </summary>
        internal virtual bool TryReadProperty(long sheetId, string propertyName, out object value)
        {
            if (propertyName is null)
                throw new ArgumentNullException(nameof(propertyName));

            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("propertyName cannot be an empty string");

            if (_worksheetProvider.TryGetWorksheet(sheetId, out var worksheet))
            {
                return TryGetSheetProperty(worksheet, propertyName, out value);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Only a null list is rejected. Null or empty names inside it are allowed and simply match
        /// nothing.
        /// </summary>
        internal virtual bool TryReadProperties(long sheetId, IEnumerable<string> propertyNames, out Dictionary<string, object> value)
        {
            if (propertyNames is null)
                throw new ArgumentNullException(nameof(propertyNames));

            if (_worksheetProvider.TryGetWorksheet(sheetId, out var worksheet))
            {
                return TryGetSheetProperties(worksheet, propertyNames, out value);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// A null value is rejected before the sheet lookup. Once the sheet is found, the result is
        /// true, because TrySetProperty either adds or overwrites the property.
        /// </summary>
        internal virtual bool TryCreateOrUpdateProperty(long sheetId, string propertyName, object propertyValue)
        {
            if (propertyName is null)
                throw new ArgumentNullException(nameof(propertyName));

            if (propertyValue is null)
                throw new ArgumentNullException(nameof(propertyValue));

            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("propertyName cannot be an empty string");

            if (_worksheetProvider.TryGetWorksheet(sheetId, out var worksheet))
            {
                return TrySetProperty(worksheet, propertyName, propertyValue);
            }

            return false;
        }

        internal virtual bool TryDeleteProperty(long sheetId, string propertyName)
        {            
            // IsNullOrEmpty makes a null name raise ArgumentException here, not the
            // ArgumentNullException the other methods use.
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("propertyName cannot be an empty string");
            
            if (_worksheetProvider.TryGetWorksheet(sheetId, out var worksheet))
                return TryDeleteProperty(worksheet, propertyName);

            return false;
        }

        /// <summary>
        /// Presence decides the result, not the value: a property that exists with a null Value
        /// still returns true.
        /// </summary>
        internal virtual bool TryGetSheetProperty(Worksheet worksheet, string propertyName, out object propertyValue)
        {
            var userDefinedProperty = GetCustomProperty(worksheet, propertyName);
            if (userDefinedProperty is null)
            {
                propertyValue = null;
                return false;
            }

            propertyValue = userDefinedProperty.Value;
            return true;
        }

        /// <summary>
        /// The result is false only when none of the names match. Partial matches succeed: asking
        /// for "A" and "B" on a sheet holding only "A" gives a one-entry dictionary and true.
        /// </summary>
        internal virtual bool TryGetSheetProperties(Worksheet worksheet, IEnumerable<string> propertyNames, out Dictionary<string, object> propertyValues)
        {
            var sheetPropertiesDictionary = GetCustomProperties(worksheet, propertyNames);
            if (!sheetPropertiesDictionary.Any())
            {                
                propertyValues = null;
                return false;
            }

            propertyValues = sheetPropertiesDictionary.ToDictionary(cp => cp.Key, cp => (object)cp.Value.Value);
            return propertyValues.Any();
        }

        internal virtual bool TrySetProperty(Worksheet worksheet, string propertyName, object propertyValue)
        {
            // Adds the property when the name is absent and otherwise overwrites its Value, so a
            // repeated call never creates a second property with the same name.
            var userDefinedProperty = GetCustomProperty(worksheet, propertyName);
            if (userDefinedProperty is null)
            {
                worksheet.CustomProperties.Add(propertyName, propertyValue);
            }
            else
            {
                userDefinedProperty.Value = propertyValue;
            }

            return true;
        }

        internal virtual CustomProperty GetCustomProperty(Worksheet worksheet, string propertyName)
        {
            // Linear scan with string ==, which is an ordinal, case-sensitive match. The first
            // property with that name wins.
            return worksheet.CustomProperties.Cast<CustomProperty>().FirstOrDefault(prop => prop.Name == propertyName);
        }

        internal virtual Dictionary<string, CustomProperty> GetCustomProperties(Worksheet worksheet, IEnumerable<string> propertyName)
        {
            // propertyName.Contains runs once per custom property, so a lazily built sequence is
            // enumerated repeatedly. ToDictionary throws if two matching properties share a name.
            return worksheet.CustomProperties.Cast<CustomProperty>().Where(prop => propertyName.Contains(prop.Name)).ToDictionary(cp => cp.Name, cp => cp);
        }

        /// <summary>
        /// The result is false when no property has the name. Otherwise the first match is deleted.
        /// </summary>
        internal virtual bool TryDeleteProperty(Worksheet worksheet, string propertyName)
        {
            var userDefinedProperty = GetCustomProperty(worksheet, propertyName);

            if (userDefinedProperty is null)            
                return false;
            
            userDefinedProperty.Delete();
            return true;
        }

        public async Task<ResultWrapper<object>> TryReadPropertyAsync(long sheetId, string propertyName)
        {
            // The read runs on the scheduler. A false result maps to the shared Error wrapper, and
            // a true result wraps the value with a success flag.
            return await _scheduler.InvokeAsync(() => !TryReadProperty(sheetId, propertyName, out var value) ? ResultWrapper<object>.Error : new ResultWrapper<object>(true, value));
        }

        public async Task<ResultWrapper<Dictionary<string, object>>> TryReadPropertiesAsync(long sheetId, IEnumerable<string> propertyNames)
        {
            return await _scheduler.InvokeAsync(() => !TryReadProperties(sheetId, propertyNames, out  var value) ? ResultWrapper<Dictionary<string, object>>.Error : new ResultWrapper<Dictionary<string, object>>(true, value));
        }

        public async Task<bool> TryCreateOrUpdatePropertyAsync(long sheetId, string propertyName, object propertyValue)
        {
            return await _scheduler.InvokeAsync(() => TryCreateOrUpdateProperty(sheetId, propertyName, propertyValue));
        }

        public async Task<bool> TryDeletePropertyAsync(long sheetId, string propertyName)
        {
            return await _scheduler.InvokeAsync(() => TryDeleteProperty(sheetId, propertyName));
        }
    }
}
