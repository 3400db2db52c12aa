namespace Dorrilia.Office.BusinessLibrary.Data.Models
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Version of the data connection that is stored in the document itself.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://dorrilia.com/Connections.xsd", ElementName = "DocumentDataSet")]
    public class DocumentCache
    {
        /// <summary>
        /// Collection of the actual connections within the document
        /// </summary>
        [XmlElement("Connections", typeof(DocumentConnection))]
        public Collection<DocumentConnection> Connections { get; set; }

        /// <summary>
        /// Becomes deprecated when the cache server became responsible for all cache references
        /// </summary>
        [XmlIgnore]
        public bool IsModified { get; set; }

        /// <summary>
        /// A flag to indicate whether a view check is required once a data connection is established (denotes that the document was opened rather than created in session)
        /// </summary>
        [XmlIgnore]
        public bool NeedsViewCheck { get; set; }

        /// <summary>
        /// The serialisable version of the LastRefreshedDate object
        /// </summary>
        [XmlElement("LastRefreshedDate")]
        public string LastRefreshedDateForXml
        {
            //the timestamp is converted between string and date offset
            get { return LastRefreshedDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture); }
            // The getter writes the round-trip pattern with the offset, for example
            // "2020-01-02T03:04:05.0000000+01:00", and Parse reads that pattern back. Parse uses
            // the invariant culture and throws on null or on malformed text.
            set { LastRefreshedDate = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Used to store the last date & time that this document was refreshed
        /// </summary>
        [XmlIgnore]
        public DateTimeOffset LastRefreshedDate;

        /// <summary>
        /// A new instance of this document cache object represents a set of document data connections
        /// found within the document
        /// </summary>
        public DocumentCache()
        {
            // Connections starts empty, so a document with no Connections elements yields an empty
            // collection rather than null. Because the collection is not a fixed array,
            // XmlSerializer adds to it instead of replacing it.
            Connections = new Collection<DocumentConnection>();
        }
    }

    /// <summary>
    /// Represents a document data connection
    /// </summary>
    [Serializable]
    public class DocumentConnection
    {
        /// <summary>
        /// Only public members are written by XmlSerializer, and each of these private fields
        /// reaches the XML through the matching public property below.
        /// </summary>
        private int _idField;

        private string _connectionNameField;

        private string _workspaceField;

        private string _customerField;

        private string _modelField;

        private string _moduleField;

        private string _viewField;

        private string _columnsField;

        private string _rowsField;

        private string _pagesField;

        private string _tempSourceFileField;

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id
        {
            get
            {
                return this._idField;
            }
            set
            {
                this._idField = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the connection.
        /// </summary>
        /// <value>The name of the connection.</value>
        public string Connection
        {
            get
            {
                return this._connectionNameField;
            }
            set
            {
                this._connectionNameField = value;
            }
        }

        /// <summary>
        /// Gets or sets the API URL.
        /// </summary>
        /// <value>The API URL.</value>
        public string ApiUrl { get; set; }

        /// <summary>
        /// Gets or sets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public string Workspace
        {
            get
            {
                return this._workspaceField;
            }
            set
            {
                this._workspaceField = value;
            }
        }

        /// <summary>
        /// Gets or sets the customer.
        /// </summary>
        /// <value>The customer.</value>
        public string Customer
        {
            get
            {
                return this._customerField;
            }
            set
            {
                this._customerField = value;
            }
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public string Model
        {
            get
            {
                return this._modelField;
            }
            set
            {
                this._modelField = value;
            }
        }

        /// <summary>
        /// Gets or sets the module.
        /// </summary>
        /// <value>The module.</value>
        public string Module
        {
            get
            {
                return this._moduleField;
            }
            set
            {
                this._moduleField = value;
            }
        }

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value>The view.</value>
        public string View
        {
            get
            {
                return this._viewField;
            }
            set
            {
                this._viewField = value;
            }
        }

        /// <summary>
        /// Gets or sets the customer identifier.
        /// </summary>
        /// <value>The customer identifier.</value>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the workspace identifier.
        /// </summary>
        /// <value>The workspace identifier.</value>
        public string WorkspaceId { get; set; }

        /// <summary>
        /// Gets or sets the model identifier.
        /// </summary>
        /// <value>The model identifier.</value>
        public string ModelId { get; set; }

        /// <summary>
        /// Gets or sets the module identifier.
        /// </summary>
        /// <value>The module identifier.</value>
        public string ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the view identifier.
        /// </summary>
        /// <value>The view identifier.</value>
        public string ViewId { get; set; }

        /// <summary>
        /// Gets or sets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public string Columns
        {
            get
            {
                return this._columnsField;
            }
            set
            {
                this._columnsField = value;
            }
        }

        /// <summary>
        /// Gets or sets the rows.
        /// </summary>
        /// <value>The rows.</value>
        public string Rows
        {
            get
            {
                return this._rowsField;
            }
            set
            {
                this._rowsField = value;
            }
        }

        /// <summary>
        /// Gets or sets the pages.
        /// </summary>
        /// <value>The pages.</value>
        public string Pages
        {
            get
            {
                return this._pagesField;
            }
            set
            {
                this._pagesField = value;
            }
        }

        /// <summary>
        /// Gets or sets the temporary source file.
        /// </summary>
        /// <value>The temporary source file.</value>
        public string TempSourceFile
        {
            get
            {
                return this._tempSourceFileField;
            }
            set
            {
                this._tempSourceFileField = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is accessible.
        /// </summary>
        /// <value><c>true</c> if this instance is accessible; otherwise, <c>false</c>.</value>
        public bool IsAccessible { get; set; }

        /// <summary>
        /// Gets or sets the page axis specification.
        /// </summary>
        /// <value>The page axis specification.</value>
        public System.Collections.Generic.List<string> PageAxisSpecifications { get; set; }

        /// <summary>
        /// Gets or sets the column axis specification.
        /// </summary>
        /// <value>The column axis specification.</value>
        public string ColumnAxisSpecification { get; set; }

        /// <summary>
        /// Gets or sets the row axis specification.
        /// </summary>
        /// <value>The row axis specification.</value>
        public string RowAxisSpecification { get; set; }
    }
}
