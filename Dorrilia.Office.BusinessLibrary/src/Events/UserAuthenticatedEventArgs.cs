namespace Dorrilia.Office.BusinessLibrary.Events
{
    /// <summary>
    /// Event handler for the UserAuthenticated
    /// </summary>
    /// <param name="sender">The Origin of thIS event</param>
    /// <param name="e">Arguments holding the login</param>
    public delegate void UserAuthenticatedEventHandler(object sender, UserAuthenticatedEventArgs e);
}
