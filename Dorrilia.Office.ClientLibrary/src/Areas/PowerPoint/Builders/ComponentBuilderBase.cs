using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Interfaces;
using Microsoft.Office.Interop.PowerPoint;

namespace Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders {
    /// <summary>
    /// Builder base with common functionality between builders belonging to the same area.
    /// </summary>
    public abstract class ComponentBuilderBase : IComponentBuilder {

        /// <summary>
        /// The type of component that this builder class constructs.
        /// </summary>
        public ComponentType ComponentType { get; set; }
        /// <summary>
        /// The current shape active that this builder will act up.
        /// </summary>
        public Shape CurrentShape { get; set; }
        /// <summary>
        /// The slide to construct shapes onto.
        /// </summary>
        public Slide CurrentSlide { get; set; }


        /// <summary>
        /// Override this function to construct the internal shape based on the type passed through.
        /// </summary>
        /// <param name="constructRequest">The object data needed to construct the UI object.</param>
        /// <param name="selectedObject">The selected object to construct.</param>
        /// <param name="progressDialog">the progress dialog associate with this operation.</param>
        /// <returns>The constructed shape.</returns>
        protected abstract Shape ConstructInternal(BuilderConstructRequest constructRequest, DorriliaObject selectedObject, IProgressDialog progressDialog);

        /// <summary>
        /// Override when defining a refresh mechanism.
        /// </summary>
        /// <param name="constructRequest">The object data needed to construct the UI object.</param>
        public abstract void Refresh(BuilderConstructRequest constructRequest);

        /// <summary>
        /// Constructs the Dorrilia Shape Tag that will be associated with the new shape being constructed.
        /// </summary>
        /// <param name="constructRequest">the construct request object that contains relevant Dorrilia Data.</param>
        /// <param name="shape">The shape that was constructed.</param>
        /// <returns>The shape tag represent the data that is specific to the created shape representing the Dorrilia object.</returns>
        protected virtual DorriliaShapeTag ConstructShapeTag(BuilderConstructRequest constructRequest, Shape shape) {
            if (constructRequest == null) { throw new ArgumentNullException(nameof(constructRequest)); }
            if (shape == null) { throw new ArgumentNullException(nameof(shape)); }

            var shapeTag = new DorriliaShapeTag {
                Tag = {
                    DorriliaSourceId = constructRequest.ViewDataTable.ConnectionId,
                    ShapeId = $"{CurrentSlide.SlideID}-{shape.Id}"
                }
            };

            // One page entry per selected dimension records its list, chosen item and lock state
            // so a refresh can restore the same selection.
            foreach (SyncDimensionViewModel selectedDimension in constructRequest.SelectedDimensions) {
                shapeTag.ShapePages.Add(new DorriliaShapePage {
                    ListID = selectedDimension.Id,
                    CurrentPageID = selectedDimension.SelectedItemId,
                    IsLocked = selectedDimension.IsLocked
                });
            }

            // Always assigned a collection, left empty when the table reports no hidden
            // dimensions.
            shapeTag.HiddenDimensions = new Collection<DimensionIdentifier>();
            constructRequest.ViewDataTable.HiddenDimensions?.ToList().ForEach(x=>shapeTag.HiddenDimensions.Add(new DimensionIdentifier {Ids = x }));

            shapeTag.AutoTitle = ChartHelper.IsAutoTitle(constructRequest);
            // The title at build time is kept so it can be compared against later.
            shapeTag.OriginalTitle = ChartHelper.GetChartTitle(constructRequest.SelectedDimensions);

            return shapeTag;
        }

        /// <summary>
        /// Constructs the requested component with its appropriate shape tag.
        /// </summary>
        /// <param name="constructRequest">the construct request containing data relevant to the creation of the shape.</param>
        /// <param name="selectedObject">The object type, name of the object to construct.</param>
        /// <param name="progressDialog">The diaglog to associate with the construction.</param>
        public void Construct(BuilderConstructRequest constructRequest, DorriliaObject selectedObject, IProgressDialog progressDialog) {
            if (constructRequest == null) { throw new ArgumentNullException(nameof(constructRequest)); }
            // ConstructShapeTag reads ViewDataTable and SelectedDimensions without its own checks,
            // so both are required here.
            if (constructRequest.ViewDataTable == null) { throw new ArgumentNullException(nameof(constructRequest), "ViewDataTables is null"); }
            if (constructRequest.SelectedDimensions == null) { throw new ArgumentNullException(nameof(constructRequest), "Selected Dimensions is null"); }

            if (progressDialog != null) { progressDialog.IncrementProgress(); }

            // The progress dialog is optional; when null, construction proceeds without progress
            // updates.
            Shape shape = ConstructInternal(constructRequest, selectedObject, progressDialog);

            if (progressDialog != null) { progressDialog.CompleteProgress(); }
            // The tag is built after ConstructInternal because ShapeId needs the new shape's Id; a
            // null shape from an override makes ConstructShapeTag throw.
            var dorriliaShapeTag = ConstructShapeTag(constructRequest, shape);

            // The serialised tag is stored under this fixed name, so refresh logic must read the
            // same key to find the linked source.
            shape.Tags.Add("Dorrilia_Linked_Chart", SerialisationHelper.SerialiseToXml(dorriliaShapeTag));
        }

        /// <summary>
        /// Sync an array with its associated data table.
        /// </summary>
        /// <typeparam name="T">The type of array to sync.</typeparam>
        /// <param name="dt">The data table used to inform of eventual potential changes.</param>
        /// <param name="input">The input array that acts as a data source.</param>
        /// <param name="originalColumnCount">The original column count of the input array.</param>
        /// <returns>A newly synced array.</returns>
        protected T[,] SyncArrayWithDataTable<T>(DataTable dt, T[,] input, int originalColumnCount) {
            // Rows are read by index from input, so input must have at least as many rows as dt
            // and originalColumnCount columns; if dt has more columns than originalColumnCount,
            // startColIndex goes negative and writes run past the output width.
            int rows = dt.Rows.Count;
            int cols = dt.Columns.Count;

            // Keeps only the rightmost cols columns of each row, dropping leading ones. Example:
            // originalColumnCount 5 and a table of 3 columns gives startColIndex 2, so input
            // columns 2, 3 and 4 are copied to output columns 0, 1 and 2.
            int startColIndex = originalColumnCount - cols;

            var returnItem = new T[rows, cols];

            for (int row = 0; row < rows; row++) {
                int currentColumn = 0;
                for (int col = 0; col < originalColumnCount; col++) {
                    if (col >= startColIndex) {
                        returnItem[row, currentColumn] = input[row, col];
                        currentColumn++;
                    }
                }
            }

            return returnItem;
        }

        /// <summary>
        /// Remove Id columns before formatting final values.
        /// </summary>
        /// <param name="vdt">The view data table used to access the internally datatable that contains the data to be formated.</param>
        protected void FormatDataView(ViewDataTable vdt) {
            var dataView = vdt.DataTable.DefaultView;

            // Columns are listed into a separate list before removal because removing from the
            // Columns collection while enumerating it would invalidate the enumeration. The match
            // is by prefix, so every column whose name starts with RowLongEntityIds is dropped
            // from the underlying table, not only from the view.
            var toDelete = dataView.Table.Columns.Cast<DataColumn>().Where(q => q.ColumnName.StartsWith("RowLongEntityIds")).ToList();
            toDelete.ForEach(c => dataView.Table.Columns.Remove(c));
        }
    }
}
