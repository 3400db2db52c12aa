/*
 * Drives the connection manager dialog by keeping two views of a document's connections in step:
 * the DocumentCache's Connections collection and the ConnectionsList of ConnectionViewModel rows
 * bound to the UI. Commands created once in the constructor open modal create or edit dialogs,
 * delete the selected rows and close the dialog window. Each add, edit or delete writes to both
 * collections, matching entries by their integer Id. New Ids are one above the highest Id found in
 * either collection. Row selection reaches the view model only through SelectedItemsCommand, which
 * copies the grid's selected items into SelectedConnections.
 */
using Dorrilia.Logging.AddinLogger;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs;
using Dorrilia.Office.AddIn.ViewModels;
using Dorrilia.Office.AddIn.Views.Dialogs;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Office.Api.Common;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.WPF.UI;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    using DorriliaMessageBox = Dorrilia.Office.AddIn.Classes.DorriliaMessageBox;
    public partial class ConnectionListViewModel : BasicConnectionListViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// _dorriliaObjects is assigned before ParseDocumentCache runs because every
        /// ConnectionViewModel built there receives it. The commands are created last, after the
        /// list they act on exists.
        /// </summary>
        public ConnectionListViewModel(IDorriliaDataSource datasource, DocumentCache documentCache, IService serviceDecorator, ICollection<DorriliaObject> dorriliaObjects) : base(documentCache)
        {
            eventArgsCache = new Dictionary<string, PropertyChangedEventArgs>();
            _apiService = serviceDecorator;
            _dorriliaObjects = dorriliaObjects;
            _datasource = datasource;
            ParseDocumentCache(_documentCache);
            SetUpCommands();
        }

        /// <summary>
        /// ConnectionsList is replaced only when the cache and its Connections collection are both
        /// non-null; otherwise the method returns early and ConnectionsList is left unchanged.
        /// </summary>
        private void ParseDocumentCache(DocumentCache documentCache)
        {
            _documentCache = documentCache;

            // Add connections
            if (documentCache is not { Connections: not null })
            {
                return;
            }

            ConnectionsList = new ObservableCollection<ConnectionViewModel>();

            // Each row view model is given the shared ConnectionsList as well as its own
            // DocumentConnection.
            documentCache.Connections.ToList().ForEach(d =>
                ConnectionsList.Add(new ConnectionViewModel(d,
                    ConnectionsList, _dorriliaObjects)));
        }

        /// <summary>
        /// Editing needs exactly one selected row because ShowEditConnectionDialog takes it with
        /// Single().
        /// </summary>
        public bool CanShowEditConnection => SelectedConnections != null && SelectedConnections.Count == 1;

        private void SetUpCommands()
        {
            AddConnectionCommand = new RelayCommand(ShowAddConnectionDialog, () => true);
            EditConnectionCommand = new RelayCommand(ShowEditConnectionDialog, () => CanShowEditConnection);
            // Delete is enabled only for a non-empty selection. Add, cancel, confirm and selection
            // tracking are always enabled.
            DeleteConnectionCommand = new RelayCommand(DeleteSelectedConnection, () => SelectedConnections is { Count: > 0 });
            CancelDialogCommand = new RelayCommand<Window>(CancelDialog, _ => true);
            ConfirmChangesCommand = new RelayCommand<Window>(ConfirmChanges, _ => true);
            SelectedItemsCommand = new RelayCommand<DataGrid>(ItemsSelected, _ => true);
        }

        /// <summary>
        /// The owner window is hidden by setting its opacity to zero while the modal dialog is
        /// open. The finally block restores it on every path, including cancel, the duplicate
        /// checks and exceptions.
        /// </summary>
        private void ShowAddConnectionDialog()
        {
            if (Parent != null)
            {
                Parent.Opacity = 0;
            }

            try
            {
                // Show modal
                var vm = new CreateConnectionViewModel(_datasource, new ApplicationSettings());
                var d = new CreateConnectionView
                {
                    DataContext = vm
                };

                ViewManager.SetWindowOwner(d);
                var result = d.ShowDialog();

                // ShowDialog returns a nullable bool, and only an explicit true (set by
                // ConfirmChanges) continues to the add.
                if (result != true)
                {
                    return;
                }

                // Add new connection to documentCache and to the UI
                if (_documentCache.Connections == null)
                {
                    _documentCache.Connections = new Collection<DocumentConnection>();
                }

                string newConnectionName = vm.ConnectionName;
                long newConnectionViewId = vm.Connection.ViewId;

                // Names are compared with ==, which is an ordinal, case-sensitive comparison, so
                // "Sales" and "sales" count as different connections.
                if (_documentCache.Connections.FirstOrDefault(x => x.Connection == newConnectionName) != null)
                {
                    DorriliaMessageBox.Show((Window)null, LocalisedResource.ConnectionsNonUniqueConnection,
                        LocalisedResource.ConnectionsNonUniqueNameText);
                    return;
                }

                // A connection is also rejected when it points at the same customer, workspace,
                // model, module and view as an existing one. Because the cache stores these Ids as
                // strings, the GUIDs are parsed and the numbers are stringified before comparing;
                // for example, view 42 matches a stored ViewId of "42". A stored Id that is not a
                // valid GUID makes Guid.Parse throw, and the catch below then ends the add.
                if (_documentCache.Connections.FirstOrDefault(x =>
                        x.CustomerId == vm.Connection.CustomerId &&
                        Guid.Parse(x.WorkspaceId).Equals(vm.Connection.WorkspaceId) &&
                        Guid.Parse(x.ModelId).Equals(vm.Connection.ModelId) &&
                        x.ModuleId == vm.Connection.ModuleId.ToString() &&
                        x.ViewId == newConnectionViewId.ToString()) != null)
                {
                    DorriliaMessageBox.Show((Window)null, LocalisedResource.ConnectionsNonUniqueView,
                        LocalisedResource.ConnectionsNonUniqueViewText);
                    return;
                }

                AddConnection(vm.Connection);
            }
            catch (Exception e)
            {
                // Exceptions are only logged here and the user gets no message. The finally block
                // still restores the owner window.
                _log.Error($"ShowAddConnection: {e.Message}");
            }
            finally
            {
                if (Parent != null)
                {
                    Parent.Opacity = 1;
                }
            }
        }

        /// <summary>
        /// Same modal pattern as adding. Single() throws when the selection does not hold exactly
        /// one row, and that exception lands in the catch.
        /// </summary>
        private void ShowEditConnectionDialog()
        {
            if (Parent != null)
            {
                Parent.Opacity = 0;
            }

            try
            {
                var selConnection = SelectedConnections.Single();

                // Show modal
                var vm = new EditConnectionViewModel(_datasource, selConnection, new ApplicationSettings());
                var d = new CreateConnectionView
                {
                    DataContext = vm
                };

                ViewManager.SetWindowOwner(d);
                var result = d.ShowDialog();

                if (result != true)
                {
                    return;
                }

                // The connection returned by the edit dialog is matched to the cache through its
                // Id.
                UpdateConnection(selConnection, vm.Connection);
            }
            catch (Exception e)
            {
                _log.Error($"ShowEditConnectionDialog: {e.Message}");
            }
            finally
            {
                if (Parent != null)
                {
                    Parent.Opacity = 1;
                }
            }

            // Focus moves to the close button after every edit attempt, whether it was confirmed,
            // cancelled or failed.
            if (Parent is ConnectionManagerDialog parent)
            {
                parent.btnClose.Focus();
            }
        }

        /// <summary>
        /// Both collections are checked because either one may hold the highest Id. For example,
        /// cache Ids {1, 3} and row Ids {1, 3, 5} give 6, and two empty collections give 1. The
        /// method returns 0 when the list, the cache or its Connections collection is null.
        /// </summary>
        private int GetConnectionId()
        {
            if (ConnectionsList == null || _documentCache == null || _documentCache.Connections == null)
            {
                return 0;
            }

            var fromCache = _documentCache.Connections.Count > 0
                ? _documentCache.Connections.Max(a => a.Id)
                : 0;

            var inUi = ConnectionsList.Count > 0
                ? ConnectionsList.Max(a => a.Id)
                : 0;

            return Math.Max(fromCache, inUi) + 1;
        }

        /// <summary>
        /// ShowAddConnectionDialog creates the Connections collection before calling here. The
        /// cache entry and the row view model share the same DocumentConnection.
        /// </summary>
        private void AddConnection(AddIn.Classes.Connections.DorriliaConnection connection)
        {
            // Add to DocumentCache
            var doc = CreateDocumentConnection(connection, GetConnectionId());
            _documentCache.Connections.Add(doc);

            // Add to UI
            ConnectionsList.Add(new ConnectionViewModel(doc, ConnectionsList, _dorriliaObjects));
        }

        /// <summary>
        /// The edited connection keeps its Id, so the cache entry with that Id is swapped for a
        /// freshly built DocumentConnection. If no entry matches, neither collection changes.
        /// </summary>
        private void UpdateConnection(ConnectionViewModel selConnection, AddIn.Classes.Connections.DorriliaConnection connection)
        {
            if (_documentCache == null)
            {
                return;
            }


            // Update matching connection in cache
            var doc = CreateDocumentConnection(connection, connection.Id);

            if (doc == null)
            {
                return;
            }

            for (var i = 0; i < _documentCache.Connections.Count; i++)
            {
                if (_documentCache.Connections[i].Id != connection.Id)
                {
                    continue;
                }

                _documentCache.Connections[i] = doc;

                // The index is read before the old row is removed, so the new view model takes the
                // same position in the list.
                var index = _connectionsList.IndexOf(selConnection);
                _connectionsList.Remove(selConnection);
                _connectionsList.Insert(index, new ConnectionViewModel(doc, ConnectionsList, _dorriliaObjects));

                return;
            }
        }

        private DocumentConnection CreateDocumentConnection(
            AddIn.Classes.Connections.DorriliaConnection connection,
            int connectionId)
        {
            // Numeric and GUID Ids are stored as their ToString() text. ApiUrl and the axis
            // specifications start empty, and the connection is marked accessible.
            return new DocumentConnection
            {
                Connection = connection.Name,
                Id = connectionId,
                ApiUrl = string.Empty,
                Customer = connection.CustomerName,
                Workspace = connection.WorkspaceName,
                Model = connection.ModelName,
                Module = connection.ModuleName,
                View = connection.ViewName,
                CustomerId = connection.CustomerId.ToString(),
                WorkspaceId = connection.WorkspaceId.ToString(),
                ModelId = connection.ModelId.ToString(),
                ModuleId = connection.ModuleId.ToString(),
                ViewId = connection.ViewId.ToString(),
                IsAccessible = true,
                PageAxisSpecifications = new List<string>(),
                ColumnAxisSpecification = string.Empty,
                RowAxisSpecification = string.Empty
            };
        }

        /// <summary>
        /// When the row's Id already exists in the cache, both the row and the DocumentConnection
        /// are moved to one above the highest Id in either collection. For example, with cache Ids
        /// {2, 4} and row Ids {2, 7}, the clashing Id 2 becomes 8.
        /// </summary>
        private void CheckForDuplicates(ConnectionViewModel added, DocumentConnection documentConnection)
        {
            if (_documentCache.Connections.Any(q => q.Id == added.Id))
            {
                _log.Info(
                    $"Duplicate connection detected when attempting to add a connection, " +
                    $"document connection is {_documentCache.Connections.FirstOrDefault(q => q.Id == added.Id)}, Added Connection is {added}", false);

                var maxConnectionId = Math.Max(
                    _documentCache.Connections.Max(a => a.Id),
                    ConnectionsList.Max(a => a.Id)) + 1;

                _log.Info($"Reassigning a connection id from {documentConnection.Id} to {maxConnectionId}",
                    false);

                documentConnection.Id = maxConnectionId;
                added.Id = maxConnectionId;
            }
        }

        /// <summary>
        /// If any selected connection is used by components, nothing is deleted and only a warning
        /// is shown. Otherwise deletion needs a Yes answer, and No or Cancel leave everything
        /// unchanged.
        /// </summary>
        private void DeleteSelectedConnection()
        {
            try
            {
                var connectionsInUse = SelectedConnections.Where(a => a.IsUsedByComponents)
                    .Select(a => a.ConnectionName).ToList();
                if (connectionsInUse.Count > 0)
                {
                    var strConnectionsCannotBeDeleted = SelectedConnections.Count == 1
                        ? LocalisedResource.ConnectionsSingleCannotDelete
                        : LocalisedResource.ConnectionsMultiCannotDelete;
                    // Only the multi-row text is formatted, receiving the in-use names joined by
                    // ", ", for example "Sales, Costs". The single-row text is shown as it is.
                    strConnectionsCannotBeDeleted = SelectedConnections.Count == 1
                        ? strConnectionsCannotBeDeleted
                        : string.Format(strConnectionsCannotBeDeleted, string.Join(", ", connectionsInUse.ToArray()));

                    DorriliaMessageBox.Show(
                        LocalisedResource.MessageboxDialogTitleDeleteConnectionWarning,
                        strConnectionsCannotBeDeleted,
                        DorriliaButton.OK);
                }
                else
                {
                    var strWarning = SelectedConnections.Count == 1
                        ? LocalisedResource.ConnectionsDeleteText
                        : LocalisedResource.ConnectionsMultiDeleteText;
                    var res = DorriliaMessageBox.Show(
                        LocalisedResource.MessageboxDialogTitleDeleteConnectionWarning,
                        strWarning, DorriliaButton.YesNoCancel);

                    if (res == DorriliaDlgResult.Yes)
                    {
                        // remove from UI
                        foreach (var selected in SelectedConnections)
                        {
                            ConnectionsList.Remove(selected);

                            var cacheConnection = _documentCache.Connections.Single(c => c.Id == selected.Id);
                            _documentCache.Connections.Remove(cacheConnection);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error($"DeleteSelectedConnection: {e.Message}");
                ViewManager.HandleException(e, null, null);
            }
        }

        private void CancelDialog(Window window)
        {
            // DialogResult is left unset, so the ShowDialog call that opened this window returns
            // false.
            window.Close();
        }

        private void ConfirmChanges(Window window)
        {
            // Setting DialogResult to true is what makes the opener's ShowDialog return true.
            window.DialogResult = true;
            window.Close();
        }

        private void ItemsSelected(DataGrid grid)
        {
            // The selection is copied into a new list, so later changes to the grid's selection do
            // not reach SelectedConnections until this command runs again.
            SelectedConnections = grid.SelectedItems.Cast<ConnectionViewModel>().ToList();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One PropertyChangedEventArgs instance is cached per property name and reused on later
        /// raises of that name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (!eventArgsCache.TryGetValue(propertyName, out var args))
            {
                args = new PropertyChangedEventArgs(propertyName);
                eventArgsCache.Add(propertyName, args);
            }
            OnPropertyChanged(args);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Unlike OnPropertyChanged, this allocates new event args on every call. CallerMemberName
        /// supplies the name of the calling property when no name is passed.
        /// </summary>
        protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        static ConnectionListViewModel()
        {
            // The static constructor creates one logger for the class, named after
            // ConnectionListViewModel, before any instance can log.
            _log = new AddinLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }
    }
}
