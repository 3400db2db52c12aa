using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dorrilia.Plugins.Excel.GUI.UserControls;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    /// Pivot and filter dialog of <see cref="RefreshPivotProgressViewModel"/> (code-only window): the pivot surface of its
    /// <see cref="RefreshPivotProgressViewModel.Pivot"/> (axes, members, validation message), OK and Cancel.
    /// </summary>
    public class View : DorriliaWindow
    {
        public View()
        {
            Title = UIStrings.PivotFilterDlg_Title;
            SizeToContent = SizeToContent.WidthAndHeight;
            var pivot = new PivotControl();
            pivot.SetBinding(DataContextProperty, new Binding(nameof(RefreshPivotProgressViewModel.Pivot)));
            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (s, e) =>
            {
                if ((DataContext as RefreshPivotProgressViewModel)?.Confirm() == true) DialogResult = true;
            };
            Content = new StackPanel { Children = { pivot, ok, new Button { Content = "Cancel", IsCancel = true } } };
        }

        /// <summary>True only when the dialog was confirmed.</summary>
        public new bool ShowDialog() => base.ShowDialog() == true;
    }
}
