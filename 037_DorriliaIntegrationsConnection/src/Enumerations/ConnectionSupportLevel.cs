namespace Dorrilia.Integrations.Connection.Enumerations
{
    public enum ConnectionSupportLevel
    {
        /// <summary>
        /// Zero value, so an unset or default field reads as Unknown.
        /// </summary>
        Unknown = default,
        Legacy26Connection = 1,
        Legacy30Connection,
        Supported
    }
}
