/*
 * Callback that receives the arguments of a displayed message.
 */
using Dorrilia.Office.AddIn.Data.Events;

namespace Dorrilia.Office.AddIn.UI
{
    public delegate void MessageBoxDisplay(MessageDisplayedEventArgs eventArgs);
}
