/*
 * Hosts a ViewSelectionViewModel as its own DataContext and exposes that view model's selection
 * state to callers. The constructor creates the view model, relays its ItemsLoaded event and
 * watches PropertyChanged, then starts loading customers. Whenever a selection property or the
 * connection name changes, the control raises ViewSelectionChanged and recomputes IsValid from the
 * view model on the UI thread. The Set methods select entries by name, and each one clears the
 * current selection first.
 */
using Dorrilia.Office.AddIn.Data;
using Dorrilia.Office.AddIn.UI.WPF.Events;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Dorrilia.Office.BusinessLibrary.Security;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ViewSelectionControl.xaml
    /// </summary>
    public partial class ViewSelectionControl : UserControl
    {
        #region Properties
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(name: "ViewModel",
                                        propertyType: typeof(ViewSelectionViewModel),
                                        ownerType: typeof(ViewSelectionControl),
                                        typeMetadata: new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register(name: "IsValid",
                                        propertyType: typeof(Boolean),
                                        ownerType: typeof(ViewSelectionControl),
                                        typeMetadata: new PropertyMetadata(false));
        #endregion Properties

        public event ItemsLoadedEventHandler ItemsLoaded;
        public event EventHandler ViewSelectionChanged;

        public ViewSelectionControl()
        {
            // The view model is set as DataContext before InitializeComponent, so bindings
            // declared in the XAML find it when the layout loads.
            this.ViewModel = new ViewSelectionViewModel(false);
            this.DataContext = ViewModel;

            InitializeComponent();

            ViewModel.ItemsLoaded += delegate (object sender, ItemsLoadedEventArgs args)
            {
                OnItemsLoaded(args);
            };

            ViewModel.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
            {
                // Only these five property names count as a selection change; the handler ignores
                // every other property change.
                if (args.PropertyName.Equals("SelectedCustomer") ||
                    args.PropertyName.Equals("SelectedModel") ||
                    args.PropertyName.Equals("SelectedModule") ||
                    args.PropertyName.Equals("SelectedView") ||
                    args.PropertyName.Equals("ConnectionName")
                    )
                {
                    OnViewSelectionChanged();

                    // IsValid is a dependency property and may be set only on the dispatcher's
                    // thread. A change raised from another thread, such as during an asynchronous
                    // load, is handed over with a blocking Invoke.
                    if (this.Dispatcher.CheckAccess())
                    {
                        this.IsValid = this.Validate();
                    }
                    else
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            this.IsValid = this.Validate();
                        }));
                    }
                }
            };

            try
            {
                lblTargetCell.Visibility
                    = lblTargetCellMain.Visibility =
                    Visibility.Collapsed;

                // In test mode customers load synchronously, so the list is filled before the
                // constructor returns.
                if (LoginState.TestMode)
                    ViewModel.LoadCustomersSync();
                else
                    ViewModel.LoadCustomersAsync();
            }
            catch (Exception ex)
            {
                // Load errors go to ViewManager only at run time; in the designer they are
                // swallowed so the control still renders.
                if (!DesignerProperties.GetIsInDesignMode(this)) { ViewManager.HandleException(ex, null); }
            }
        }

        public bool IsValid
        {
            get { return (Boolean)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public ViewSelectionViewModel ViewModel
        {
            get { return (ViewSelectionViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public IEnumerable<DropdownItem> Models
        {
            get
            {
                return this.ViewModel.Models;
            }
        }

        public DropdownItem SelectedModel
        {
            get { return this.ViewModel.SelectedModel; }
        }

        public DropdownItem SelectedModule
        {
            get { return this.ViewModel.SelectedModule; }
        }

        private Boolean Validate()
        {
            return this.ViewModel.Validate();
        }

        protected virtual void OnItemsLoaded(ItemsLoadedEventArgs e)
        {
            if (ItemsLoaded != null) ItemsLoaded(this, e);
        }

        /// <summary>
        /// Passing null to SetCustomer matches no customer, so the selection ends up null.
        /// </summary>
        public void ClearFields()
        {
            SetCustomer(null);
            ViewModel.ConnectionName = String.Empty;
        }

        public void SetCustomer(string customer)
        {
            // The selection is cleared first, so a name with no match leaves nothing selected. The
            // comparison is ordinal and case-sensitive. If several customers share a name, the
            // last one wins because the loop never stops early.
            ViewModel.SelectedCustomer = null;

            foreach (Api.Common.Customer item in ViewModel.Customers)
            {
                if (item.Name.Equals(customer)) { ViewModel.SelectedCustomer = item; }
            }
        }

        public void SetModel(string model)
        {
            ViewModel.SelectedModel = null;

            // Because thisItem is dynamic, GetName is bound at run time, and an item without that
            // method throws at that point. Matching otherwise works as in SetCustomer.
            foreach (DropdownItem item in ViewModel.Models)
                if (((dynamic)item.thisItem).GetName().Equals(model))
                    ViewModel.SelectedModel = item;
        }

        public void SetModule(string module)
        {
            ViewModel.SelectedModule = null;

            foreach (DropdownItem item in ViewModel.Modules)
                if (((dynamic)item.thisItem).GetName().Equals(module))
                    ViewModel.SelectedModule = item;
        }

        public void SetView(string view)
        {
            ViewModel.SelectedView = null;

            foreach (DropdownItem item in ViewModel.Views)
                if (((dynamic)item.thisItem).GetName().Equals(view))
                    ViewModel.SelectedView = item;
        }

        public void PopulateModules(IList<DropdownItem> modules)
        {
            PopulateControl(modules, DropdownType.Module);
        }

        public void PopulateViews(IList<DropdownItem> views)
        {
            PopulateControl(views, DropdownType.View);
        }

        private void PopulateControl(IList<DropdownItem> items, DropdownType dropdownType)
        {
        }

        /// <summary>
        /// Raised with EventArgs.Empty, so listeners must read the Selected properties or the view
        /// model to learn what changed.
        /// </summary>
        protected virtual void OnViewSelectionChanged()
        {
            if (ViewSelectionChanged != null) ViewSelectionChanged(this, EventArgs.Empty);
        }
    }
}
