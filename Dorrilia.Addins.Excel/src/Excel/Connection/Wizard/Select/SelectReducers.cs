using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.Select.States;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Navigation;
using Dorrilia.Redux;
using Quatavio.Service.Client.BModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Select
{
    public static class SelectReducers
    {
        /// <summary>
        /// Returns the value of a nested property from the object.  If propertyName is null, the object is returned
        /// </summary>
        /// <param name="obj">Object from which the property value is returned.</param>
        /// <param name="name">Property name.</param>
        /// <returns>Object representing the value of the passed field/property.</returns>
        public static object GetPropValue(this object obj, string name)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // A dotted name walks nested properties, one segment per step.
            string[] parts = name.Split('.');
            foreach (string part in parts)
            {
                // A null partway along the path yields null rather than throwing.
                if (obj == null)
                {
                    return null;
                }

                Type type = obj.GetType();
                PropertyInfo info = type.GetProperty(part);
                // An unknown property name yields null, so the caller sees it the same as a null
                // value.
                if (info == null)
                {
                    return null;
                }

                obj = info.GetValue(obj, null);
            }

            return obj;
        }
        /// <summary>
        /// Returns the value of a nested property from the object.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="obj">Object from which the property value is returned.</param>
        /// <param name="name">Property name.</param>
        /// <returns>Generic object representing the value of the passed field/property.</returns>
        public static T GetPropValue<T>(this object obj, string name)
        {
            object retval = GetPropValue(obj, name);
            if (retval == null) { return default(T); }

            // throws InvalidCastException if types are incompatible
            return (T)retval;
        }

        public static SelectState InitialSelectState =
            new SelectState(
                    rowDimensions: new List<Dimension>(),
                    columnDimensions: new List<Dimension>(),
                    pageDimensions: new List<Dimension>(),
                    showFormat: true,
                    showFormula: false,
                    sheets: null);

        public static SelectUiState InitialSelectUiState = new SelectUiState(isDragged: false);

        public static Reducer<SelectState> SelectReducer = new Reducer<SelectState>((previousState, action) =>
        {
            // Handle the initial action of loading list of dimensions
            previousState = previousState ?? InitialSelectState;
            if (action is GetDimensionsSuccessAction)
            {
                List<Dimension> dimensions = ((GetDimensionsSuccessAction)action).dimensions;
                // Dimensions split three ways by Type: line items go to rows, time to columns,
                // everything else to pages; each dimension lands in exactly one list.
                List<Dimension> lineItemDims = (from i in dimensions where i.Type.Equals("LINEITEM") select i).ToList();
                List<Dimension> timeDims = (from i in dimensions where i.Type.Equals(QueryResultManager.TimeDimensionName) select i).ToList();
                List<Dimension> otherDims = (from i in dimensions where !i.Type.Equals(QueryResultManager.TimeDimensionName) && !i.Type.Equals("LINEITEM") select i).ToList();

                // Built from InitialSelectState, so format and formula flags and sheets reset to
                // their defaults on every load.
                return new SelectState(InitialSelectState, new
                {
                    rowDimensions = lineItemDims,
                    columnDimensions = timeDims,
                    pageDimensions = otherDims
                });
            }
            // Handle default connection for the Edit Wizard
            else if ((action as ShowConnectionWizardAction)?.Connection != null)
            {
                var conn = ((ShowConnectionWizardAction)action).Connection;
                // Edit wizard restores layout, display flags and sheets from the saved connection
                // instead of the defaults.
                return new SelectState(InitialSelectState, new
                {
                    pageDimensions = conn.PageDimensions,
                    columnDimensions = conn.ColumnDimensions,
                    rowDimensions = conn.RowDimensions,
                    showFormat = conn.DisplayState.Format,
                    showFormula = conn.DisplayState.Formula,
                    sheets = conn.Sheets
                });
            }
            // Handle mutating lists upon dimension drag
            else if (action is DropAction)
            {
                var dropAction = (DropAction)action;

                // First, clone the current state.
                SelectState retval = new SelectState(previousState.RowDimensions.Select(x => x).ToList(),
                                                     previousState.ColumnDimensions.Select(x => x).ToList(),
                                                     previousState.PageDimensions.Select(x => x).ToList(),
                                                     true,
                                                     false,
                                                     new List<string>());

                // Determine which lists to use
                string srcPropertyName = dropAction.Source.Replace("sList", "Dimensions");
                // Source and Dest arrive as list names, e.g. "rowsList" becomes "rowDimensions",
                // which must match a SelectState property name for reflection to find it.
                string destPropertyName = dropAction.Dest.Replace("sList", "Dimensions");
                var draggedDimId = dropAction.Dimension;
                var insertIdx = dropAction.InsertIdx;

                var srcList = retval.GetPropValue<List<Dimension>>(srcPropertyName);
                var destList = retval.GetPropValue<List<Dimension>>(destPropertyName);

                // Find the dimension reference
                var draggedDim = srcList.Find(x => x.Id.Equals(long.Parse(draggedDimId)));
                var currentIdx = srcList.FindIndex(x => x.Id.Equals(long.Parse(draggedDimId)));
                // True when dragging within one list, so removal and insertion must act on the
                // same list.
                bool add = srcPropertyName.Equals(destPropertyName);

                //The list you are moving to which can also be the source list
                List<Dimension> newDestList = new List<Dimension>(srcList);
                // For a same-list move this aliases newDestList, so the RemoveAt below shifts
                // later indices before the insert.
                List<Dimension> updatedDestList = add ? newDestList : new List<Dimension>(destList);

                // Delete item from list
                newDestList.RemoveAt(currentIdx);

                // Add new item to destList
                insertIdx = (insertIdx > updatedDestList.Count) ? updatedDestList.Count : insertIdx;
                updatedDestList.Insert(insertIdx, draggedDim);

                // Set dimension values on new state
                PropertyInfo srcProp = retval.GetType().GetProperty(srcPropertyName);
                srcProp.SetValue(retval, Convert.ChangeType(newDestList, srcProp.PropertyType));
                PropertyInfo destProp = retval.GetType().GetProperty(destPropertyName);
                destProp.SetValue(retval, Convert.ChangeType(updatedDestList, destProp.PropertyType));

                // Only the three lists come from retval; flags and sheets keep their previous
                // values, so the defaults set on retval above are discarded.
                return new SelectState(previousState, new
                {
                    rowDimensions = retval.RowDimensions,
                    columnDimensions = retval.ColumnDimensions,
                    pageDimensions = retval.PageDimensions
                });
            }
            else
            {
                // Unhandled actions return the same state instance.
                return previousState;
            }
        });

        public static Reducer<SelectUiState> SelectUiReducer = new Reducer<SelectUiState>((previousUiState, action) =>
        {
            previousUiState = previousUiState ?? InitialSelectUiState;
            if (action is StartDragAction)
            {
                // Drag state is a single flag, so a new start simply sets it again without
                // nesting.
                return new SelectUiState(isDragged: true);
            }
            else if (action is DropUiAction)
            {
                // Reset after dropped
                return new SelectUiState(isDragged: false);
            }
            else
            {
                return previousUiState;
            }
        });
    }
}
