/*
 * Stores, reads and deletes named values in an Excel workbook's custom document properties,
 * splitting any value whose text is longer than 255 characters into numbered parts. Callers name a
 * workbook, the provider resolves it, and the Workbook-level helpers then do the COM work through
 * dynamic dispatch. A long value named X is kept as X.0, X.1 and so on, plus X.Count holding the
 * number of parts; a read takes a plain X first and otherwise reassembles the parts in index
 * order. The async methods run the same synchronous calls through the injected scheduler. COM
 * failures are logged and reported as false, while null names or values throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Spreadsheet.Excel.Classes
{
    internal class WorkbookPropertyRepository : IWorkbookPropertyRepository<object>
    {
        private readonly IWorkbookProvider _workbookProvider;
        private readonly ITaskScheduler    _scheduler;
        private readonly ILoggingProxy     _log;

        public WorkbookPropertyRepository(IWorkbookProvider workbookProvider,
                                          ILoggingFactory<WorkbookPropertyRepository> loggingFactory,
                                          ITaskScheduler scheduler)
        {
            _workbookProvider = workbookProvider;
            _scheduler        = scheduler;

            _log = loggingFactory.Create();
        }

        /// <summary>
        /// Gives false with a null value when the workbook can't be resolved; otherwise the outcome
        /// of the property lookup.
        /// </summary>
        internal virtual bool TryReadProperty(string workbookName, string propertyName, out object value)
        {
            if (_workbookProvider.TryGetWorkbook(workbookName, out Workbook workbook))
            {
                return TryGetWorkbookPropertyValue(workbook, propertyName, out value);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so no write happens when the workbook is missing; false
        /// covers both a missing workbook and a failed write, though null arguments still throw
        /// from the setter.
        /// </summary>
        internal virtual bool CreateOrUpdateProperty(string workbookName, string propertyName, object propertyValue)
        {
            return _workbookProvider.TryGetWorkbook(workbookName, out Workbook workbook)
                   && SetWorkbookProperty(workbook, propertyName, propertyValue);
        }

        internal virtual bool TryDeleteProperty(string workbookName, string propertyName)
        {
            return _workbookProvider.TryGetWorkbook(workbookName, out Workbook workbook)
                   && TryDeleteWorkbookProperty(workbook, propertyName);
        }

        /// <summary>
        /// A split value comes back as a SortedList and is joined in key order with no separator,
        /// e.g. parts "ab" and "cd" give "abcd"; any other match is a COM property whose Value is
        /// returned as is.
        /// </summary>
        protected virtual bool TryGetWorkbookPropertyValue(Workbook workbook, string propertyName, out object propertyValue)
        {
            if (TryGetWorkbookProperty(workbook, propertyName, out dynamic property))
            {
                switch (property)
                {
                    case SortedList<int, object> _:
                        propertyValue = string.Join("", ((SortedList<int, object>)property).Select(p => p.Value));
                        break;
                    default:
                        propertyValue = property.Value;
                        break;
                }

                return true;
            }

            propertyValue = null;
            return false;
        }

        /// <summary>
        /// One pass over the collection: an exact name match returns at once, even when a .Count
        /// property came earlier, so plain properties take precedence over parts. A .Count value of
        /// 0 or less yields an empty list and true. A missing part makes the indexer throw, which
        /// lands in the catch and gives false.
        /// </summary>
        protected virtual bool TryGetWorkbookProperty(Workbook workbook, string propertyName, out object property)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));

            property = null;

            try
            {
                dynamic properties = workbook.CustomDocumentProperties;
                // Starts as an empty string so the parse below fails, and the method returns
                // false, when no .Count property is seen.
                dynamic propertyPartsCount = string.Empty;

                foreach (var p in properties)
                {
                    if (p.Name == propertyName)
                    {
                        property = p;
                        return true;
                    }

                    if (p.Name == propertyName + ".Count")
                    {
                        propertyPartsCount = p.Value;
                    }
                }

                // For example, X.Count holding 3 makes this read X.0, X.1 and X.2 by name.
                if (int.TryParse(propertyPartsCount.ToString(), out int count))
                {
                    var propertyParts = new SortedList<int, object>();
                    for (var i = 0; i < count; ++i)
                    {
                        propertyParts.Add(i, properties[propertyName + "." + i].Value);
                    }
                    property = propertyParts;
                    return true;
                }

                return false;
            }
            catch
            {
                _log.Error("WorkbookPropertyRepository TryGetWorkbookProperty: failed to get workbook property with name " + propertyName);
            }

            return false;
        }

        public virtual bool SetWorkbookProperty(Workbook workbook, string propertyName, object propertyValue)
        {
            if (propertyName == null)  throw new ArgumentNullException(nameof(propertyName));
            if (propertyValue == null) throw new ArgumentNullException(nameof(propertyValue));

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("propertyName cannot be an empty string");
            }

            try
            {
                // Removes the parts and count of an earlier split value, so a shorter new value
                // leaves no stale parts behind. When a plain property exists under the name, the
                // lookup returns it instead and nothing is cleared here.
                if (TryGetWorkbookProperty(workbook, propertyName, out dynamic property) && property is SortedList<int, object> parts)
                {
                    foreach (var key in parts.Keys)
                    {
                        TryDeleteWorkbookProperty(workbook, $"{propertyName}.{key}");
                    }

                    TryDeleteWorkbookProperty(workbook, propertyName + ".Count");
                }

                var stringValue = propertyValue.ToString();
                // Ceiling division by the 255-character part size: 600 characters give 2 + 1 = 3
                // parts, 510 give exactly 2, and an empty string gives 0, which takes the
                // single-property branch.
                var partsCount  = stringValue.Length / 255 + (stringValue.Length % 255 == 0 ? 0 : 1);

                dynamic properties = workbook.CustomDocumentProperties;

                if (partsCount > 1)
                {
                    // A plain property with the same name would be found before the parts on read.
                    TryDeleteWorkbookProperty(workbook, propertyName);

                    for (var i = 0; i < partsCount; ++i)
                    {
                        // The last part takes only the remainder: for 600 characters, i = 2 starts
                        // at 510 and takes Math.Min(255, 90) = 90 characters.
                        var valuePart = stringValue.Substring(i * 255, Math.Min(255, stringValue.Length - i * 255));
                        properties.Add($"{propertyName}.{i}", false, MsoDocProperties.msoPropertyTypeString, valuePart);
                    }

                    // Stored as a number; the read path parses its ToString form back into the
                    // part count.
                    properties.Add(propertyName + ".Count", false, MsoDocProperties.msoPropertyTypeNumber, partsCount);
                    return true;
                }
                else
                {
                    // Updates an existing plain property in place; both this and the Add below
                    // store propertyValue itself, not its string form.
                    foreach (var p in properties)
                    {
                        if (p.Name == propertyName)
                        {
                            p.Value = propertyValue;
                            return true;
                        }
                    }

                    properties.Add(propertyName, false, MsoDocProperties.msoPropertyTypeString, propertyValue);
                    return true;
                }
            }
            catch
            {
                _log.Error("WorkbookPropertyRepository SetWorkbookProperty: failed to set workbook property with name " + propertyName);
            }

            return false;
        }

        /// <summary>
        /// Deletes only the first property with the exact name and returns false when none matches;
        /// callers delete parts and the .Count property one name at a time.
        /// </summary>
        public virtual bool TryDeleteWorkbookProperty(Workbook workbook, string propertyName)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));

            try
            {
                foreach (var p in workbook.CustomDocumentProperties)
                {
                    if (p.Name == propertyName)
                    {
                        p.Delete();
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                _log.Error("WorkbookPropertyRepository TryDeleteWorkbookProperty: failed to delete workbook property with name " + propertyName);
            }

            return false;
        }


        /*-***************************************** ASYNC SECTION ******************************************-*/

        public async Task<ResultWrapper<object>> TryReadPropertyAsync(string workbookName, string propertyName)
        {
            // A failed read becomes ResultWrapper<object>.Error; a successful one wraps the value
            // with a true flag.
            return await _scheduler.InvokeAsync(() => !TryReadProperty(workbookName, propertyName, out var value)
                                                      ? ResultWrapper<object>.Error
                                                      : new ResultWrapper<object>(true, value));
        }

        public async Task<bool> CreateOrUpdatePropertyAsync(string workbookName, string propertyName, object propertyValue)
        {
            return await _scheduler.InvokeAsync(() => CreateOrUpdateProperty(workbookName, propertyName, propertyValue));
        }

        public async Task<bool> TryDeletePropertyAsync(string workbookName, string propertyName)
        {
            return await _scheduler.InvokeAsync(() => TryDeleteProperty(workbookName, propertyName));
        }

        /// <summary>
        /// Numeric property-type codes passed to the Add calls above.
        /// </summary>
        private enum MsoDocProperties
        {
            msoPropertyTypeNumber = 1,
            msoPropertyTypeString = 4
        }
    }
}
