/*
 * Progress display for a connection: colour, state, messages and a Maximum and Value pair, with
 * StateChanged passing only the sender. Report has the signature of
 * IProgress<RefreshProgressState>.Report, so IConnectionData fulfils both with one method.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Excel.GUI.Classes;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IConnectionDataDisplay
    {
        event StateChangedEventHandler StateChanged;
        Color ConnectionColor { get; set; }
        RefreshProgressState State { get; set; }
        ObservableCollection<string> Messages { get; set; }
        double Maximum { get; set; }
        double Value { get; set; }
        void AddMessage(string message);
        void Report(RefreshProgressState value);
        void Reset();
    }
}
