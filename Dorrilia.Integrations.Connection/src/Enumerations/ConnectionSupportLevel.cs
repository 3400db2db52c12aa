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
        Supported,
        // Names of the generation the provider and detector use: the newest identifiers found on a
        // sheet, and Error (= SheetNotSupported) for a sheet with none of them or a failed read.
        Dorrilia26 = Legacy26Connection,
        Dorrilia30 = Legacy30Connection,
        Dorrilia31 = Supported,
        Error,
        SheetNotSupported = Error,
        // Names the workbook upgrade (Dorrilia.Plugins.Excel.GUI) uses: a 2.6 sheet cannot be upgraded (Warning), a 3.0 sheet
        // needs the conversion (Unsupported).
        Warning = Legacy26Connection,
        Unsupported = Legacy30Connection
    }
}
