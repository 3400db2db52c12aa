/*
 * Grades connection support: Unknown, two legacy levels, or Supported.
 */
namespace Dorrilia.Integrations.Connection.Enumerations
{
    public enum ConnectionSupportLevel
    {
        Unknown,
        Legacy26Connection,
        Legacy30Connection,
        Supported
    }
}
