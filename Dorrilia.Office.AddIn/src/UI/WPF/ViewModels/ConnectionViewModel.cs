using System.Collections.Generic;
using System.Linq;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using ReactiveUI;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    /// <summary>
    /// One stored document connection as shown in the connection lists and wizards. The values
    /// are read from the DocumentConnection; the list is the one the entry belongs to.
    /// </summary>
    public class ConnectionViewModel : ReactiveObject
    {
        private readonly ICollection<DorriliaObject> _components;
        private bool _isEdited;

        public ConnectionViewModel(DocumentConnection connection, ICollection<ConnectionViewModel> connectionsList)
            : this(connection, connectionsList, null)
        {
        }

        public ConnectionViewModel(DocumentConnection connection, ICollection<ConnectionViewModel> connectionsList,
            ICollection<DorriliaObject> components)
        {
            DocumentConnection = connection;
            ConnectionsList = connectionsList;
            _components = components;
            Id = connection.Id;
        }

        public DocumentConnection DocumentConnection { get; }

        public ICollection<ConnectionViewModel> ConnectionsList { get; }

        public int Id { get; set; }

        public string ConnectionName => DocumentConnection.Connection;
        public string CustomerName => DocumentConnection.Customer;
        public string WorkspaceName => DocumentConnection.Workspace;
        public string ModelName => DocumentConnection.Model;
        public string ModuleName => DocumentConnection.Module;
        public string ViewName => DocumentConnection.View;
        public string CustomerId => DocumentConnection.CustomerId;
        public string WorkspaceId => DocumentConnection.WorkspaceId;
        public string ModelId => DocumentConnection.ModelId;
        public string ModuleId => DocumentConnection.ModuleId;
        public string ViewId => DocumentConnection.ViewId;
        public string ApiUrl => DocumentConnection.ApiUrl;
        public List<string> PageAxisSpecifications => DocumentConnection.PageAxisSpecifications;
        public string ColumnAxisSpecification => DocumentConnection.ColumnAxisSpecification;
        public string RowAxisSpecification => DocumentConnection.RowAxisSpecification;
        public bool IsAccessible => DocumentConnection.IsAccessible;

        /// <summary>
        /// True when a component of the presentation was built from this connection; such a
        /// connection cannot be deleted.
        /// </summary>
        public bool IsUsedByComponents => _components != null && _components.Any(c => c.ConnectionId == Id);

        /// <summary>
        /// Set when the connection was changed, so the next wizard step reloads its data.
        /// </summary>
        public bool IsEdited
        {
            get => _isEdited;
            set => this.RaiseAndSetIfChanged(ref _isEdited, value);
        }

        public override string ToString()
        {
            return $"Connection Name: {ConnectionName}, Connection Id: {Id}, View: {ViewName}";
        }
    }
}
