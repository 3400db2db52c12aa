/*
 * Base class for wizard steps. It holds the step's name, number and navigation flags, and raises
 * change notifications for them. Setting IsActive to true calls the virtual StepActivated hook.
 * Setting IsLoading asks WPF to re-query command state, and when loading ends it raises Loaded
 * through OnLoaded. The constructor copies its values from a WizardStepViewModelRequest, and only
 * step 1 starts active.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ReactiveUI;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public class WizardStepViewModel : ViewModelBase
    {
        private bool _isActive;
        private bool _isLoading;
        private bool _isNextDisabled;
        private bool _isPrevSelected;
        private int _stepNumber;

        #region Properties

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // StepActivated is called on every assignment of true, even if the step was
                // already active, and it runs before the IsActive change is announced.
                _isActive = value;
                if (_isActive)
                {
                    StepActivated();
                }
                OnPropertyChanged("IsActive");
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
                OnPropertyChanged("IsLoaded");
                // Command re-query is requested once through a synchronous dispatcher call at
                // Normal priority and once directly, so CanExecute is re-evaluated when loading
                // flips.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new DispatcherOperationCallback(delegate
                    {
                        CommandManager.InvalidateRequerySuggested();
                        return null;
                    }), null);
                CommandManager.InvalidateRequerySuggested();
                // Only the change to false raises Loaded, and it does so on every such assignment.
                if (!_isLoading)
                {
                    OnLoaded();
                }
            }
        }

        /// <summary>
        /// Derived from IsLoading, whose setter also raises the change notification for this
        /// property.
        /// </summary>
        public bool IsLoaded => !IsLoading;

        public bool IsPrevSelected
        {
            get => _isPrevSelected;
            set
            {
                _isPrevSelected = value;
                OnPropertyChanged("IsPrevSelected");
            }
        }

        public bool IsNextDisabled
        {
            get => _isNextDisabled;
            set
            {
                _isNextDisabled = value;
                OnPropertyChanged("IsNextDisabled");
            }
        }

        public bool IsLastStep { get; set; }
        
        public string StepName { get; set; }

        public int StepNumber
        {
            get => _stepNumber;
            set
            {
                _stepNumber = value;
                OnPropertyChanged("StepNumber");
            }
        }
        #endregion

        /// <summary>
        /// Steps may leave by default; derived steps override this with their own conditions.
        /// </summary>
        public virtual bool CanLeaveStep => true;

        #region Events
        public event EventHandler Loaded;
        #endregion

        public WizardStepViewModel(WizardStepViewModelRequest request)
        {
            StepName = request.StepName;
            StepNumber = request.StepNumber;
            // For step 1 this calls StepActivated, which dispatches to a derived override before
            // the derived constructor body has run, so such overrides must cope with fields that
            // are not yet set.
            IsActive = request.StepNumber == 1;
            IsPrevSelected = request.IsPreviousSelected;
            IsNextDisabled = request.IsNextDisabled;
        }

        #region OnEvents

        protected virtual void StepActivated()
        {
        }

        protected virtual void OnLoaded()
        {
            Loaded?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }


    /// <summary>
    /// Bundles a step's constructor arguments; the private setters leave the values fixed after
    /// construction.
    /// </summary>
    public class WizardStepViewModelRequest
    {
        public WizardStepViewModelRequest(string stepName, int stepNumber, bool isPreviousSelected,
            bool isNextDisabled)
        {
            StepName = stepName;
            StepNumber = stepNumber;
            IsPreviousSelected = isPreviousSelected;
            IsNextDisabled = isNextDisabled;
        }

        public string StepName { get; private set; }

        public int StepNumber { get; private set; }

        public bool IsPreviousSelected { get; private set; }

        public bool IsNextDisabled { get; private set; }
    }
}
