/*
 * Adapts a synchronous Excel connection to the asynchronous sheet property interface, addressing
 * each property by the sheet's Name plus the property name. Each method checks its arguments,
 * makes one connection call and wraps the result in an already completed task through
 * Task.FromResult. None of the methods is async, so argument exceptions are thrown directly to the
 * caller rather than carried in the returned task.
 */
namespace Dorrilia.Spreadsheet.Excel.Repository
{
    using System;
    using System.Threading.Tasks;
    using Dorrilia.Spreadsheet.Excel.Connection;
    using Dorrilia.Spreadsheet.Repository;
    using Dorrilia.Spreadsheet.Sheet;

    public class SheetPropertyRepository : ISheetPropertyRepository<object>
    {
        IExcelConnection connection;

        public SheetPropertyRepository(IExcelConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            this.connection = connection;
        }

        public Task<Tuple<bool, object>> TryReadAsync(ISheet sheet, string propertyName)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // Null was already rejected above, so this check only catches the empty string.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string");
            }

            bool returnStatus;
            dynamic returnValue;

            // The connection fills returnValue through the out parameter, and that value is
            // returned alongside the status even when the status is false.
            returnStatus = this.connection.TryGetSheetProperty(sheet.Name, propertyName, out returnValue);

            return Task.FromResult(new Tuple<bool, object>(returnStatus, returnValue));
        }

        public Task<bool> CreateOrUpdateAsync(ISheet sheet, string propertyName, dynamic propertyValue)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            if (propertyValue == null)
            {
                throw new ArgumentNullException(nameof(propertyValue));
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string");
            }

            // Because propertyValue is dynamic, this call to SetSheetProperty is bound at runtime
            // rather than at compile time.
            return Task.FromResult(this.connection.SetSheetProperty(sheet.Name, propertyName, propertyValue));
        }

        public Task<bool> TryDeleteAsync(ISheet sheet, string propertyName)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }
            // Unlike the other methods, a null propertyName here raises ArgumentException rather
            // than ArgumentNullException, since IsNullOrEmpty covers both null and empty.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string");
            }

            return Task.FromResult(this.connection.TryDeleteSheetProperty(sheet.Name, propertyName));
        }
    }
}
