/*
 * Holds one snapshot of a wizard's display state: a title, the step names, the current step
 * number, description and step content text, and enabled and visible flags for the Previous, Next,
 * Cancel and Finish buttons. Every value is set once through the constructor, and the private
 * setters keep the properties from being reassigned afterwards. Equality compares all thirteen
 * properties by value, so two snapshots built separately with the same content compare equal.
 */
namespace Dorrilia.Addins.Excel.Connection.Wizard
{
    using System.Collections.Generic;
    using System.Linq;

    public class WizardViewModel
    {
        public string Title { get; private set; }
        public List<string> Steps { get; private set; }
        public int CurrentStep { get; private set; }
        public bool PivotPanelStepOnly { get; private set; }
        public string Description { get; private set; }
        public string StepContent { get; private set; }
        public bool PreviousEnabled { get; private set; }
        public bool PreviousVisible { get; private set; }
        public bool NextEnabled { get; private set; }
        public bool NextVisible { get; private set; }
        public bool CancelEnabled { get; private set; }
        public bool FinishEnabled { get; private set; }
        public bool FinishVisible { get; private set; }

        /// <summary>
        /// Every parameter has a default, so callers name only the values they need; omitted flags
        /// come out false, omitted text comes out empty, and Steps comes out null.
        /// </summary>
        public WizardViewModel(string Title = "", 
                               List<string> Steps = null, 
                               int CurrentStep = 0, 
                               bool PivotPanelStepOnly = false,
                               string Description = "", 
                               string StepContent = "", 
                               bool PreviousEnabled = false, 
                               bool PreviousVisible = false,
                               bool NextEnabled = false,
                               bool NextVisible = false,
                               bool CancelEnabled = false,
                               bool FinishEnabled = false,
                               bool FinishVisible = false)
        {
            this.Title = Title;
            // The list is stored as passed, not copied, so later changes made through the caller's
            // reference show up here.
            this.Steps = Steps;
            this.CurrentStep = CurrentStep;
            this.PivotPanelStepOnly = PivotPanelStepOnly;
            this.Description = Description;
            this.StepContent = StepContent;
            this.PreviousEnabled = PreviousEnabled;
            this.PreviousVisible = PreviousVisible;
            this.NextEnabled = NextEnabled;
            this.NextVisible = NextVisible;
            this.CancelEnabled = CancelEnabled;
            this.FinishEnabled = FinishEnabled;
            this.FinishVisible = FinishVisible;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as WizardViewModel);
        }

        /// <summary>
        /// Returns false for null, which also covers the object overload when it is handed
        /// something that is not a WizardViewModel.
        /// </summary>
        public bool Equals(WizardViewModel other)
        {
            if (other == null)
            {
                return false;
            }

            if ((this.Title == other.Title || (this.Title != null && this.Title.Equals(other.Title))) &&
                (this.Steps == other.Steps || (this.Steps != null && other.Steps != null && this.Steps.SequenceEqual(other.Steps))) &&
                (this.CurrentStep == other.CurrentStep || this.CurrentStep.Equals(other.CurrentStep)) &&
                (this.PivotPanelStepOnly == other.PivotPanelStepOnly) &&
                (this.Description == other.Description || (this.Description != null && this.Description.Equals(other.Description))) &&
                (this.StepContent == other.StepContent || (this.StepContent != null && this.StepContent.Equals(other.StepContent))) &&
                (this.PreviousVisible == other.PreviousVisible) && (this.PreviousEnabled == other.PreviousEnabled) && (this.NextEnabled == other.NextEnabled) && (this.NextVisible == other.NextVisible) && (this.CancelEnabled == other.CancelEnabled) && (this.FinishEnabled == other.FinishEnabled) && (this.FinishVisible == other.FinishVisible))
            {
                return true;
            }

            return false;
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
