/*
 * Holds a fixed snapshot of what a progress display shows: a title, status text, instructional
 * text, a value against a maximum, and whether cancelling is enabled or has already happened.
 * Every property is set once in the constructor, so changing the display means building a new
 * instance, and Equals compares two snapshots field by field.
 */
namespace Dorrilia.Addins.Excel.Import.ProgressBar
{
    public class ProgressBarViewModel
    {
        /// <summary>
        /// Every argument is optional, so with none given the strings are empty, both progress
        /// numbers are zero and both flags are false. Nothing ties the value to the maximum, so a
        /// value above the maximum is stored as given.
        /// </summary>
        public ProgressBarViewModel(
            string title = "", 
            string status = "",
            string instructional = "",
            int progressMaximum = 0,
            int progressValue = 0,
            bool cancelEnabled = false,
            bool cancelled = false
        ) {
            this.Title = title;
            this.Status = status;
            this.Instructional = instructional;
            this.ProgressValue = progressValue;
            this.ProgressMaximum = progressMaximum;
            this.CancelEnabled = cancelEnabled;
            this.Cancelled = cancelled;
        }        

        public string Title { get; }
        public string Status { get; }

        public int ProgressValue { get; }
        public int ProgressMaximum { get; }
        public string Instructional { get; }

        public bool CancelEnabled { get; }

        public bool Cancelled { get; }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ProgressBarViewModel);
        }

        public bool Equals(ProgressBarViewModel other)
        {
            if (other == null)
                return false;
            // Each string counts as equal when both are null or hold the same characters, while
            // one null and one non-null string compare unequal.
            if ((this.Title == other.Title || (this.Title != null && this.Title.Equals(other.Title)))
                && (this.Status == other.Status || (this.Status != null && this.Status.Equals(other.Status)))
                && this.ProgressValue == other.ProgressValue && this.ProgressMaximum == other.ProgressMaximum
                && this.CancelEnabled == other.CancelEnabled
                && this.Cancelled == other.Cancelled
                && (this.Instructional == other.Instructional || (this.Instructional != null && this.Instructional.Equals(other.Instructional))))
                return true;
            return false;
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
