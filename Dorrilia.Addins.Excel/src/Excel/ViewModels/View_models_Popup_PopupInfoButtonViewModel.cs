namespace Dorrilia.Addins.Excel.ViewModels
{
    /// <summary>
    /// Event when a refresh is requested
    /// </summary>
    /// <param name="sender"></param>
    public delegate void UserRequestedRefreshEvent(object sender);
}
