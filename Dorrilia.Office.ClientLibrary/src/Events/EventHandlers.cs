namespace Dorrilia.Office.ClientLibrary.Events
{
    /// <summary>
    /// Handler for changes to the checked items during moniking
    /// </summary>
    public delegate void CheckItemsChangedEventHander(object sender, CheckItemsChangedEventArgs e);

    /// <summary>
    /// Handler for events raised by a custom text field
    /// </summary>
    public delegate void CustomTextFieldEventHandler(object sender, CustomTextFieldEventArgs e);
}
