using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Dorrilia.Office.BusinessLibrary.Readers
{
    public static partial class ViewReader
    {
        /// <summary>
        /// The entity long ids found anywhere in an axis definition, in document order.
        /// </summary>
        private static List<string> ParseAxisDefinitionSpecificationsForEntityLongId(JToken axisDefinition)
        {
            return axisDefinition?.SelectTokens("$..entityLongId").Select(t => t.ToString()).ToList() ?? new List<string>();
        }
    }
}
