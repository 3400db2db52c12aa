using System.Windows;
using System.Windows.Controls;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;

namespace Dorrilia.Office.AddIn.Views.Dialogs
{
    /// <summary>
    /// The text step's rich text box: handed to its step view model when it loads (fields are inserted at its caret), and
    /// its text and selection changes run the step's commands (a text change with the preview grid, whose cells a removed
    /// field is deselected in).
    /// </summary>
    public partial class WizardSteps
    {
        public WizardSteps()
        {
            InitializeComponent();
        }

        /// <summary>Null while the box is not (or no longer) in the step's template.</summary>
        private static StepSetTextTemplateViewModel Step(object sender) => ((FrameworkElement)sender).DataContext as StepSetTextTemplateViewModel;

        private void TextPreview_Loaded(object sender, RoutedEventArgs e)
        {
            var step = Step(sender);
            if (step != null) step.RichTextBoxInstance = (RichTextBox)sender;
        }

        private void TextPreview_TextChanged(object sender, TextChangedEventArgs e)
        {
            var step = Step(sender);
            step?.TextPreviewTextChangedCommand.Execute(step.PreviewViewModel?.DataGridInstance);
        }

        private void TextPreview_SelectionChanged(object sender, RoutedEventArgs e)
        {
            Step(sender)?.TextPreviewSelectionChangedCommand.Execute(sender);
        }
    }
}
