/*
 * Writes a Guid-keyed dictionary of V1_0 LardValues to a string, and parses an untyped stored
 * value back into such a dictionary.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    public interface ILardValuesSerializerDeserializer_V1_0
    {
        Dictionary<Guid, LardValues_V1_0> Deserialize(object value);

        string Serialize(Dictionary<Guid, LardValues_V1_0> lardValues);
    }
}
