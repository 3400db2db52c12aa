/*
 * Status of a refresh: a query code and an untyped format list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.ClientModel.Data
{
    public class RefreshStatus
    {
        public QueryCode Code { get; set; }

        public List<object> Formats { get; set; }
    }
}
