namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public partial class AddTextWizardViewModel
    {
        private readonly bool _isEdit;
        private bool _isLoadingPreviewText;

        /// <summary>Step 3: the text template built from preview cells and dimensions.</summary>
        public StepSetTextTemplateViewModel SetTextTemplateWizardStep { get; }
    }
}
