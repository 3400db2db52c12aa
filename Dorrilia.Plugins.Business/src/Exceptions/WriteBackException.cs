/*
 * Exception holding a query result code and the cell errors it was built with; no message reaches
 * the base Exception, so these details live only in its two properties.
 */
using Dorrilia.Plugins.Data.Models;
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Business.Exceptions
{
    public class WriteBackException : Exception
    {
        public WriteBackException(QueryCode errorCode, IEnumerable<CellError> cellErrors)
        {
            ErrorCode = errorCode;
            CellErrors = cellErrors;
        }

        public QueryCode ErrorCode { get; }

        public virtual IEnumerable<CellError> CellErrors { get; }
    }
}
