namespace Dorrilia.Plugins.Excel.GUI
{
    /// <summary>
    /// Defines a delegate for an event raised when the user has changed state
    /// exposed for internal use and should be implememnted using the pattern that Microsoft
    /// use for the SelectionChanged method
    /// </summary>
    /// <param name="sender">The source of the event</param>
    public delegate void StateChangedEventHandler(object sender);
}
