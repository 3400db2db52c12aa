namespace Dorrilia.Office.AddIn.Data
{
    //this is used to correctly parse dorrilia string column values
    public enum BorderThickness
    {
        /// <summary>
        /// NONE is 0, the value an unset field holds.
        /// </summary>
        NONE = 0,
        None = NONE,
        Single = 1,
        Double = 2
    }

    //The caller requests a dropdown by name 
    public enum DropdownType
    {
        /// <summary>
        /// NONE (0) means no dropdown was named.
        /// </summary>
        NONE = 0,
        None = NONE,
        Customer = 1,
        Model = 2,
        Module = 3,
        View = 4
    }

    //The caller requests a message/form to be shown by name
    public enum FormMessageType
    {
        /// <summary>
        /// NONE is 0, so an unassigned value reads as no message.
        /// </summary>
        NONE = 0,
        None = NONE,
        ViewTooLarge = 1,
        PageSelectionPrompt = 2,
        FilterInPlace = 3,
        OperationException = 4,
        SheetException = 5,
        TimeoutException = 6,
        ProtectedException = 7,
        ServerException = 8,
        DimensionException = 9,
        ViewAccessException = 10,
        ConflictException = 11,
        DataTypeError = 12,
        DataConflict = 13,
        UnknownException = 14,
        Exception = 15,
        CopiedToClipboard = 16,
        MixedDimensionalityException = 17
    }

    //The caller requests a test of viewSize before continuing with an operation
    public enum ViewSizeCheckResult
    {
        /// <summary>
        /// NONE is 0, the value an unset result holds.
        /// </summary>
        NONE = 0,
        None = NONE,
        // This check may result in an exception from the server if the view/worksheet is large.
        CouldFail = 1,
        // This is an anticipated failure due to the view/worksheet size.
        ExpectedFail = 2,
        // test has shown the grid has more than one page of data
        Pages = 3
    }
}
