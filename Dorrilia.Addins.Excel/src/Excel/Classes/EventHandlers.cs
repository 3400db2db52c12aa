using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Classes
{
    /// <summary>
    /// Event handler for any stand alone select/deselect control
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="newSelectionState">The new selection state</param>
    public delegate void SelectionChangedEvent(object sender, bool newSelectionState);

    /// <summary>
    /// Event handler for when a page selector is changed
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="member">Selected Page</param>
    public delegate void PageSelectorChangedEvent(object sender, DimensionMember member);

    /// <summary>
    /// Event to handle cancelling or disabling enough.  Used to control combobox selector only 
    /// being active when other preview elements are showing
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="newState">The new state of the preview</param>
    /// <param name="canChange">If the event proceeds or is cancelled</param>
    public delegate void PreviewSelectionChangedEvent(object sender, bool newState, ref bool canChange);

    /// <summary>
    /// General-use event handler
    /// </summary>
    /// <param name="sender">Sender</param>
    public delegate void SelectionChangedEventHandler(object sender);
}
