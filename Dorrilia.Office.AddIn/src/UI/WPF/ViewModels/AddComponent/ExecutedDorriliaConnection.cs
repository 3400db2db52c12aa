/*
 * Bundles one executed query: the connection, every dimension keyed by id with its metadata list,
 * the view definition, and the result cells keyed by arrays of selected page ids.
 */
using Dorrilia.Office.AddIn.Classes.Connections;
using Dorrilia.Plugins.Data.Models;
using System.Collections.Generic;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public class ExecutedDorriliaConnection
    {
        public ExecutedDorriliaConnection(DorriliaConnection connection, Dictionary<long, (Dimension, List<IDimensionMetaData>)> allDimensions, ViewDefinition viewDefinition)
        {
            this.Connection = connection;
            this.AllDimensions = allDimensions;
            this.ViewDefinition = viewDefinition;
        }
        /// <summary>
        /// Seeds Results with one entry. The chained constructor runs first and Results is already
        /// set by its initializer, so the Add goes into a new, empty dictionary and cannot hit an
        /// existing key.
        /// </summary>
        public ExecutedDorriliaConnection(DorriliaConnection connection, Dictionary<long, (Dimension, List<IDimensionMetaData>)> allDimensions, ViewDefinition viewDefinition, KeyValuePair<long[], IList<CellData>> results)
            :this(connection, allDimensions, viewDefinition)
        {
            this.Results.Add(results);
        }
        public IDictionary<long[], IList<CellData>> Results { get; set; } = new Dictionary<long[], IList<CellData>>(new TimeSensitiveSelectedPagesEqualityComparer());
        public Dictionary<long, (Dimension, List<IDimensionMetaData>)> AllDimensions { get; set; }
        public DorriliaConnection Connection { get; set; }
        public ViewDefinition ViewDefinition { get; set; }
    }
}
