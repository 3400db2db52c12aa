using System;
using System.Windows.Input;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.ViewModels;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Dialog telling the user whether an update is available or the version is deprecated; the
    /// hyperlink (prefix, link, suffix) opens the latest version's information page.
    /// </summary>
    public class UpdateAvailablePromptViewModel : DialogViewModel
    {
        private string _hyperLinkPrefix;
        private string _hyperLinkText;
        private string _hyperLinkSuffix;
        private ICommand _hyperLinkCommand;
        private string _seeAdvantagesDescription;
        private string _daysUntilDeprecatedDescription;
        private string _dateWhenDeprecatedDescrption;
        private string _updateOnCloseDescription;

        public UpdateAvailablePromptViewModel() : base(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Takes the id of the message that asked for the prompt, so closing by that id closes it.
        /// </summary>
        public void SetId(Guid id) => SetGuid(id);

        public UpdatePromptType PromptType { get; set; }

        public DateTime? DeprecationDate { get; set; }

        public bool CanPerformUpdates { get; set; }

        public string HyperLinkPrefix { get => _hyperLinkPrefix; set => this.RaiseAndSetIfChanged(ref _hyperLinkPrefix, value); }

        public string HyperLinkText { get => _hyperLinkText; set => this.RaiseAndSetIfChanged(ref _hyperLinkText, value); }

        public string HyperLinkSuffix { get => _hyperLinkSuffix; set => this.RaiseAndSetIfChanged(ref _hyperLinkSuffix, value); }

        public ICommand HyperLinkCommand { get => _hyperLinkCommand; set => this.RaiseAndSetIfChanged(ref _hyperLinkCommand, value); }

        public string SeeAdvantagesDescription { get => _seeAdvantagesDescription; set => this.RaiseAndSetIfChanged(ref _seeAdvantagesDescription, value); }

        public string DaysUntilDeprecatedDescription { get => _daysUntilDeprecatedDescription; set => this.RaiseAndSetIfChanged(ref _daysUntilDeprecatedDescription, value); }

        public string DateWhenDeprecatedDescrption { get => _dateWhenDeprecatedDescrption; set => this.RaiseAndSetIfChanged(ref _dateWhenDeprecatedDescrption, value); }

        public string UpdateOnCloseDescription { get => _updateOnCloseDescription; set => this.RaiseAndSetIfChanged(ref _updateOnCloseDescription, value); }
    }
}
