namespace Dorrilia.Addins.Excel.Import.Actions
{
    /// <summary>
    /// Update event happened.
    /// </summary>
    public delegate void OnSynchroniseCompleteEvent();
}
