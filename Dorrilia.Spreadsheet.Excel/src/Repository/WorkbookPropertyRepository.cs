using System;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Dorrilia.CoreLib.Threading.Tasks;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Extensions;
using Dorrilia.Spreadsheet.Repository;

namespace Dorrilia.Spreadsheet.Excel.Repository
{
    /// <summary>
    /// Provides a set of methods to work with workbook properties within Excel Spreadsheet.
    /// </summary>
    public class WorkbookPropertyRepository : IWorkbookPropertyRepository<object>
    {
        #region Private fields

        /// <summary>
        /// Excel connection for library internal use
        /// </summary>
        private IExcelConnection connection;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of <see cref="WorkbookPropertyRepository"/> type.
        /// </summary>
        /// <param name="connection"></param>
        public WorkbookPropertyRepository(IExcelConnection connection)
        {
            // Every repository call uses this connection, so a null one is rejected now rather
            // than failing later inside a deferred delegate.
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }
            this.connection = connection;
        }

        /// <summary>
        /// Read workbook property or a set of properties from an Excel Application of the current Workbook instance.
        /// </summary>
        /// <param name="workbookName">Current workbook name</param>
        /// <param name="propertyName">Property of set of properties separated by special separator.</param>
        /// <returns>Returns a boolean result for a read action with property or a set of properties.</returns>
        public async Task<Tuple<bool, object>> TryRead(string workbookName, string propertyName)
        {
            // This is an async method, so these argument exceptions do not reach the caller at the
            // call site. They are stored in the returned task and surface only when that task is
            // awaited.
            if (workbookName == null)
            {
                throw new ArgumentNullException(nameof(workbookName));
            }
            // Null has already been rejected above, so this check only catches "". A
            // whitespace-only name such as " " still passes.
            if (string.IsNullOrEmpty(workbookName))
            {
                throw new ArgumentException($"{nameof(workbookName)} cannot be an empty string");
            }
            // The null and empty checks are kept apart so that a null name raises
            // ArgumentNullException and an empty one raises ArgumentException.
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string");
            }

            // A Func delegate has no GetAwaiter of its own, so this await compiles only through an
            // extension GetAwaiter brought in by the using directives. Removing those directives
            // breaks every await of this shape in the class.
            return await new Func<Tuple<bool, object>>(
                () => 
                {
                    // The out value is typed dynamic, and the compiler requires the connection to
                    // assign it on every path. It is therefore always defined here, even when the
                    // flag is false.
                    var result = this.connection.TryGetWorkbookProperty(workbookName, propertyName, out dynamic properties);
                    // Item1 carries the connection's success flag and Item2 the value it produced.
                    // Callers should check Item1 before using Item2.
                    return new Tuple<bool, object>(result, properties);
                }
            );
        }

        /// <summary>
        /// Create or update workbook property or a set of properties in an Excel Application of the current Workbook instance.
        /// </summary>
        /// <param name="workbookName">Current workbook name</param>
        /// <param name="propertyName">Property of a set of properties.</param>
        /// <param name="propertyValue">Value of workbook property or a set of workbook properties.</param>
        /// <returns>Returns a boolean result for a create or update action with property or a set of properties.</returns>
        public async Task<bool> CreateOrUpdate(string workbookName, string propertyName, object propertyValue)
        {
            // The same checks as in TryRead apply here. Only the two names are checked:
            // propertyValue is passed on as given, including null.
            if (workbookName == null)
            {
                throw new ArgumentNullException(nameof(workbookName));
            }
            if (string.IsNullOrEmpty(workbookName))
            {
                throw new ArgumentException($"{nameof(workbookName)} cannot be an empty string");
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string");
            }

            // The connection's boolean is returned unchanged, so false comes from the connection
            // itself, not from this class.
            return await new Func<bool>(() => this.connection.SetWorkbookProperty(workbookName, propertyName, propertyValue));
        }

        /// <summary>
        /// Delete workbook property or a set of properties in an Excel Application of the current Workbook instance.
        /// </summary>
        /// <param name="workbookName">Current workbook name</param>
        /// <param name="propertyName">Property of a set of properties separated by special separator.</param>
        /// <returns>Returns a boolean result for a delete action with property or a set of properties.</returns>
        public async Task<bool> TryDelete(string workbookName, string propertyName)
        {
            // The same argument rules as in TryRead apply. Any failure is reported through the
            // returned task.
            if (workbookName == null)
            {
                throw new ArgumentNullException(nameof(workbookName));
            }
            if (string.IsNullOrEmpty(workbookName))
            {
                throw new ArgumentException($"{nameof(workbookName)} cannot be an empty string");
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string");
            }

            // Whether deleting a missing property yields false or true is decided by the
            // connection, not here.
            return await new Func<bool>(() => this.connection.TryDeleteWorkbookProperty(workbookName, propertyName));
        }

        /// <summary>
        /// Read workbook property or a set of properties from an Excel Application of the current Workbook instance.
        /// </summary>
        /// <param name="workbookName">Current workbook name</param>
        /// <param name="propertyName">Property of set of properties separated by special separator.</param>
        /// <returns>Returns a boolean result for a read action with property or a set of properties.</returns>
        public async Task<Tuple<bool, object>> TryReadBatch(string workbookName, string propertyName)
        {
            // The batch variant keeps the same argument order and rules as the single-property
            // read. Only the connection member called differs.
            if (workbookName == null)
            {
                throw new ArgumentNullException(nameof(workbookName));
            }
            if (string.IsNullOrEmpty(workbookName))
            {
                throw new ArgumentException($"{nameof(workbookName)} cannot be an empty string");
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string");
            }

            return await new Func<Tuple<bool, object>>(
                () =>
                {
                    // This works like the single read, but goes through
                    // TryGetBatchWorkbookProperty. The dynamic result is again wrapped as an
                    // object in Item2.
                    var result = this.connection.TryGetBatchWorkbookProperty(workbookName, propertyName, out dynamic properties);
                    return new Tuple<bool, object>(result, properties);
                }
            );
        }

        /// <summary>
        /// Create or update workbook property or a set of properties in an Excel Application of the current Workbook instance.
        /// </summary>
        /// <param name="workbookName">Current workbook name</param>
        /// <param name="propertyName">Property of a set of properties.</param>
        /// <param name="propertyValue">Value of workbook property or a set of workbook properties.</param>
        /// <returns>Returns a boolean result for a create or update action with property or a set of properties.</returns>
        public async Task<bool> CreateOrUpdateBatch(string workbookName, string propertyName, object propertyValue)
        {
            // The same argument checks as CreateOrUpdate apply. propertyValue is not inspected.
            if (workbookName == null)
            {
                throw new ArgumentNullException(nameof(workbookName));
            }
            if (string.IsNullOrEmpty(workbookName))
            {
                throw new ArgumentException($"{nameof(workbookName)} cannot be an empty string");
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string");
            }

            // How propertyValue is split or stored for a batch is left entirely to
            // SetBatchWorkbookProperty.
            return await new Func<bool>(() => this.connection.SetBatchWorkbookProperty(workbookName, propertyName, propertyValue));
        }
        #endregion
    }
}
