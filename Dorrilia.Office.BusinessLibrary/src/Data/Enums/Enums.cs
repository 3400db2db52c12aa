namespace Dorrilia.Office.BusinessLibrary.Data.Enums
{
    using System;

    /// <summary>
    /// The Enum for all the login errors.
    /// <para>The OLAP Cube results are handled at the plugin level as it's not strictly a connection in the same way as the API server</para> 
    /// </summary>
    public enum LoginResultEnum
    {
        /// <summary>
        /// There was a successful login
        /// </summary>
        Success,

        /// <summary>
        /// The network is unavailable.
        /// </summary>
        NoNetwork,

        /// <summary>
        /// There was a timeout.
        /// </summary>
        Timeout,

        /// <summary>
        /// The reply from the server was a Bad Request.
        /// <para>This is actually an unknown exception</para>
        /// </summary>
        BadRequest,

        /// <summary>
        /// The server was unable to reply in readable format
        /// <para>This is an general unable to create exception</para>
        /// </summary>
        BadResult,

        /// <summary>
        /// The credentials were rejected as they were invalid.
        /// </summary>
        InvalidCredentials,

        /// <summary>
        /// The user cancelled the login process.
        /// </summary>
        UserCancelled
    }

    /// <summary>    
    /// The version of the office application the add-in is being hosted in.
    /// <para>This is used only in limited capacity in the renderer.</para>
    /// </summary>
    public enum OfficeVersion
    {
        /// <summary>
        /// No version of office was found.
        /// </summary>
        None,

        /// <summary>
        /// Office version 2007
        /// </summary>
        Office2007,

        /// <summary>
        /// Office version 2010
        /// </summary>
        Office2010,

        /// <summary>
        /// Office version 2013
        /// </summary>
        Office2013,

        /// <summary>
        /// Office version 2016
        /// </summary>
        Office2016,

        PowerPoint2013 = Office2013,

        PowerPoint2016 = Office2016
    }

    /// <summary>
    /// Enum for setting the value of ActiveCell setting in the add-in
    /// </summary>
    public enum PreserveFormulaInDataCells
    {
        /// <summary>
        /// No formula in data cell preserved.
        /// </summary>
        NONE,

        /// <summary>
        /// All formulas in data cell are preserved.
        /// </summary>
        ALL,

        /// <summary>
        /// Detail (only) in data cells is preserved.
        /// </summary>
        DETAIL,

        /// <summary>
        /// Formula text in the data cell is preserved.
        /// </summary>
        FORMULA
    }

    /// <summary>
    /// Enumeration for the products types
    /// <para>Primarily the add-ins download the core data services simply through their compatible versions</para>
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// There is no enumeration (it's a .net web application for example)
        /// </summary>
        None,

        /// <summary>
        /// The Excel Add-in
        /// </summary>
        ExcelAddIn,

        /// <summary>
        /// The PowerPoint add-in
        /// </summary>
        PowerPointAddIn,

        PowerPoint = PowerPointAddIn
    }
}
