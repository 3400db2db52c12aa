namespace Dorrilia.Integrations.Common.Messages
{
    /// <summary>
    /// Asks for the add-in to be disabled for the named workbook (no name: nothing is looked up).
    /// </summary>
    public class DisableAddInMessage
    {
        public DisableAddInMessage(string workbookName = null)
        {
            WorkbookName = workbookName;
        }

        public string WorkbookName { get; }
    }

    /// <summary>
    /// Asks for the add-in to be enabled again for the named workbook.
    /// </summary>
    public class EnableAddInMessage
    {
        public EnableAddInMessage(string workbookName = null)
        {
            WorkbookName = workbookName;
        }

        public string WorkbookName { get; }
    }
}
