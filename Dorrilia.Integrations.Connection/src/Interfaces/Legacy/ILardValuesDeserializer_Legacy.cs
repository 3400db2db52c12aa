/*
 * Turns an untyped stored value into the legacy LardValues model.
 */
#region Using Directives

using Dorrilia.Integrations.Connection.Models.Legacy;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.Legacy
{
    public interface ILardValuesDeserializer_Legacy
    {
        LardValues_Legacy Deserialize(object value);
    }
}
