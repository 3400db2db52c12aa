namespace Dorrilia.Office.AddIn.UI.WPF.Dialogs
{
    /// <summary>
    /// Represents the contract for an <see cref="DorriliaWindow"/>.
    /// </summary>
    public interface IDorriliaView
    {
        object DataContext { get; set; }

        /// <summary>
        /// bool? matches the WPF Window.ShowDialog signature, so a WPF window meets this member as
        /// it is.
        /// </summary>
        bool? ShowDialog();
    }
}
