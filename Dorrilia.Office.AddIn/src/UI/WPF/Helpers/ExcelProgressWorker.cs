/*
 * Adds Excel-specific steps around the progress worker's job. Before the work, it marks the add-in
 * as busy and turns off Excel screen updating. After the work, it restores the saved
 * screen-updating setting and clears the busy flag. Both hooks run from the base constructor,
 * before this class's constructor body.
 */
using System;
using Dorrilia.Office.AddIn.Views;

namespace Dorrilia.Office.AddIn.UI.WPF.Helpers
{
    public class ExcelProgressWorker : ProgressWorker
    {
        /// <summary>
        /// Null when the original ScreenUpdating value could not be read. In that case the setting
        /// is neither switched off nor restored, so Excel keeps whatever it had.
        /// </summary>
        private bool? _screenUpdating;

        /// <summary>
        /// workCompleted is passed by name because the base constructor has a threadPriority
        /// parameter between showCancel and workCompleted. That parameter keeps its default of
        /// Normal.
        /// </summary>
        public ExcelProgressWorker(Action<ProgressDialog> doWorkMethod, string progressBarTitle, string progressBarMessage, bool showCancel = false, Action workCompleted = null) : base(doWorkMethod, progressBarTitle, progressBarMessage, showCancel, workCompleted: workCompleted)
        {
        }

        protected override void PreWorkMethod()
        {
            base.PreWorkMethod();

            ExcelAddin.IsPerformingAction = true;

            try
            {
                _screenUpdating = ExcelAddin.ExcelApp.ScreenUpdating;
            }
            catch (Exception e)
            {
                _log.Warn($"Failed to obtain initial value for ScreenUpdating. Screen updating will not be reset. Message was {e.Message}", e);
            }

            if (_screenUpdating != null)
            {
                ExcelAddin.ExcelApp.ScreenUpdating = false;
            }
        }

        protected override void PostWorkMethod()
        {
            base.PostWorkMethod();

            if (_screenUpdating != null)
            {
                ExcelAddin.ExcelApp.ScreenUpdating = _screenUpdating.Value;
            }

            ExcelAddin.IsPerformingAction = false;
        }
    }
}
