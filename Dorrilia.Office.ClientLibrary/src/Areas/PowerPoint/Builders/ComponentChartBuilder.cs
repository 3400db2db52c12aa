using System;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Office.BusinessLibrary.Product;
using Dorrilia.Plugins.PPTX.Modules;
using Microsoft.CSharp;
using Microsoft.Office.Core;

namespace Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders
{
	using Excel = Microsoft.Office.Interop.Excel;
	using PowerPoint = Microsoft.Office.Interop.PowerPoint;

	/// <summary>
	/// Fixed COM identity for this class; changing it changes how COM sees the type.
	/// </summary>
	[Guid("9BAF3B89-DD27-4970-B0D5-A1008C9B9B3B")]
	public class ComponentChartBuilder : ComponentBuilderBase
	{
		/// User friendly name of the chart title, displayed on the slide
		public string ChartTitle { get; set; }

		/// <summary>
		///     This is the dropdown choice by the user ONLY
		/// </summary>
		private ComponentType _chartType;

		public ComponentType ChartType
		{
			get { return _chartType; }
			set { _chartType = value; }
		}

		public XlChartType OriginalChartType { get; set; }

		public ComponentChartBuilder(object slide, ComponentType chartType)
		{
			if (slide == null)
			{
				throw new ArgumentNullException(nameof(slide));
			}
			// The as cast gives null, not an exception, for a non-slide object.
			CurrentSlide = slide as PowerPoint.Slide;
			_chartType = chartType;
		}

		public ComponentChartBuilder(object shape)
		{
			if (shape == null)
			{
				throw new ArgumentNullException(nameof(shape));
			}
			// The as cast gives null for a non-shape object; Refresh then fails on
			// CurrentShape.Chart.
			CurrentShape = shape as PowerPoint.Shape;
		}

		private static ILoggingProxy _log = new LoggingFactory<ComponentChartBuilder>().Create();

		/// <summary>
		///     Creates a new graph, or modifies a selected one
		/// </summary>
		/// <param name="constructRequest">The existing dorrilia Object (or null)</param>
		/// <param name="selectedObject"></param>
		protected override PowerPoint.Shape ConstructInternal(BuilderConstructRequest constructRequest, DorriliaObject selectedObject, IProgressDialog progressDialog)
		{
			_log.Info($"{nameof(ConstructInternal)} called", false);
			if (constructRequest == null)
			{
				throw new ArgumentNullException(nameof(constructRequest));
			}

			Excel.Workbook dataWorkbook = null;
			Excel.Worksheet dataSheet = null;

			try
			{
				// Obtain an instance of an existing chart or insert a new one
				PowerPoint.Chart myChart = GetChart(selectedObject);
				_log.Info($"{nameof(ConstructInternal)} obtained chart object {myChart != null} ", false);
				if (progressDialog != null) progressDialog.SetIncrementAmount(10);

				if (progressDialog != null) progressDialog.IncrementProgress();

				// returns the chart's data, a workbook
				PowerPoint.ChartData chartData = myChart.ChartData;

				_log.Info($"{nameof(ConstructInternal)} obtained chart data {chartData != null} ", false);

				try
				{
					// An activation failure is only logged; the workbook is still read below.
					chartData?.Activate();
				}
				catch (Exception e)
				{
					_log.Info(e.Message, false);
				}


				if (progressDialog != null) progressDialog.IncrementProgress();

				// captures the chart's datasheet in excel
				dataWorkbook = (Excel.Workbook)chartData.Workbook;
				// Excel is hidden and its prompts suppressed while the sheet is edited, so that
				// closing without saving later does not raise a dialog.
				dataWorkbook.Application.Visible = false;
				dataWorkbook.Application.DisplayAlerts = false;

				_log.Info($"{nameof(ConstructInternal)} obtained dataWorkbook {dataWorkbook != null} ", false);

				// returns the first worksheet, since charts only have one worksheet.
				dataSheet = (Excel.Worksheet)dataWorkbook.Worksheets[1];

				_log.Info($"{nameof(ConstructInternal)} obtained dataSheet {dataSheet != null} ", false);

				var vdt = constructRequest.ViewDataTable;
				var orig = vdt.DataTable;

				if (progressDialog != null) progressDialog.IncrementProgress();

				// Format selector
				var originalColumnCount = vdt.DataTable.Columns.Count;
				_log.Info($"{nameof(ConstructInternal)} Column Count {vdt.DataTable.Columns.Count}", false);
				_log.Info($"{nameof(ConstructInternal)} Row Count  {vdt.DataTable.Rows.Count}", false);
				FormatDataView(vdt);
				_log.Info($"{nameof(ConstructInternal)} Formated Data view", false);
				_log.Info($"{nameof(ConstructInternal)} Column Count {vdt.DataTable.Columns.Count}", false);
				_log.Info($"{nameof(ConstructInternal)} Row Count  {vdt.DataTable.Rows.Count}", false);

				var destinationRangeSize = GetRangeSize(constructRequest.LineItemsOnColumns, vdt, orig, myChart.ChartType);
				var destinationRange = ((Excel._Worksheet)dataSheet).Range["A1", "A1"].Resize[destinationRangeSize.Item1, destinationRangeSize.Item2];
				_log.Info($"{nameof(ConstructInternal)} destination range resized to  {destinationRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);

				// Assumes the chart's sheet holds at least one list object; the first one is the
				// table the chart reads.
				var originalRange = dataSheet.ListObjects[1].Range;
				_log.Info($"{nameof(ConstructInternal)} originalRange is   {originalRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);

				if (progressDialog != null) progressDialog.IncrementProgress();

				// Removes the rows and columns of the data sheet that are no longer needed
				RemoveUnusedRowsAndColumns(destinationRange, originalRange);
				_log.Info($"{nameof(ConstructInternal)} called RemoveUnusedRowsAndColumns", false);
				_log.Info($"{nameof(ConstructInternal)} destination range is now  {destinationRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);
				_log.Info($"{nameof(ConstructInternal)} originalRange is  now {originalRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);

				// Resizing has to follow the deletions and come before the values are written, so
				// the list object covers exactly the destination range.
				ResizeListObjects(myChart, destinationRange, dataSheet);
				// Resizes the data sheet's list object to match the data frame
				_log.Info($"{nameof(ConstructInternal)} called ResizeListObjects", false);
				_log.Info($"{nameof(ConstructInternal)} destination range is now  {destinationRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);
				_log.Info($"{nameof(ConstructInternal)} originalRange is  now {originalRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);

				// Populate the data sheet's list object's new columns with the values from the Dorrilia model
				SetDataTableValues(vdt, destinationRange, originalColumnCount, constructRequest.LineItemsOnColumns, myChart.ChartType);

				// Set the chart's styling depending on dimensions, add axis

				if (progressDialog != null) progressDialog.IncrementProgress();

				// Style and axis defaults are applied only to newly inserted charts, so formatting
				// on an existing chart is left alone.
				if (selectedObject == null)
				{
					_log.Info($"{nameof(ConstructInternal)} new chart so style it - vdt.NumberOfListsOnRows {vdt.NumberOfListsOnRows}, vdt.NumberOfListsOnColumns {vdt.NumberOfListsOnColumns} ", false);
					SetChartStyle(myChart, vdt.NumberOfListsOnRows, vdt.NumberOfListsOnColumns);
					SetChartAxes(myChart);
				}

				// Set the chart's title
				SetChartTitle(myChart, constructRequest);


				// Set the data source range for the chart
				var tableRange = $@"{dataSheet.Name}!{dataSheet.ListObjects[1].Range[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}";
				myChart.SetSourceData(tableRange, myChart.PlotBy);
				_log.Info($"{nameof(ConstructInternal)} called SetSourceData with {tableRange} and {myChart.PlotBy}", false);

				// Need to set the ChartData to refresh as well, otherwise sometimes the line
				// on the chart is not displayed correctly e.g. as a step rather than a line
				if (progressDialog != null) progressDialog.IncrementProgress();

				myChart.Refresh();
				originalRange = null;
				destinationRange = null;

				if (progressDialog != null) progressDialog.IncrementProgress();
				// The chart's parent is the shape on the slide that holds it.
				return (PowerPoint.Shape)myChart.Parent;
			}
			catch (Exception ex)
			{
				_log.Info($"{nameof(ConstructInternal)} Exception {ex.Message}", false);
				// Any failure is rethrown with the full inner exception text. The finally block
				// still closes or quits Excel.
				throw new Exception("Problem Formatting Chart... " + ex.ToString());
			}
			finally
			{
				if (dataSheet != null)
				{
					dataSheet = null;
				}

				// Same rule as CleanUpChartWorkbook, with no retry: quit Excel only if this
				// chart's workbook is the only one open, otherwise close just this workbook
				// without saving. Excel is made visible first so the quit or close happens in a
				// visible application.
				if (dataWorkbook != null)
				{
					dataWorkbook.Application.Visible = true;
					if (dataWorkbook.Application.Workbooks.Count == 1)
					{
						dataWorkbook.Application.Quit();
					}
					else
					{
						dataWorkbook.Close(false);
					}

					dataWorkbook = null;
				}
			}
		}

		/// <summary>
		///     Calculates number of rows,columns and cells required on datasheet
		/// </summary>
		/// <param name="areLineItemsOnColumns">Whether the line items are on columns</param>
		/// <param name="vdt">The view data table</param>
		/// <param name="dataTable">The data table</param>
		/// <param name="chartType">The chart type</param>
		private Tuple<int, int> GetRangeSize(bool areLineItemsOnColumns, ViewDataTable vdt, DataTable dataTable, XlChartType chartType)
		{
			// Edge case - only one row of data, don't bother trying to swap data
			if (vdt.NumberOfListsOnRows == 0)
			{
				// With no lists on rows the table is written as it stands, whatever the chart
				// type. SetDataTableValues clears isDataFlipped in the same case.
				_log.Info($"{nameof(GetRangeSize)} in - if (vdt.NumberOfListsOnRows == 0)", false);
				return new Tuple<int, int>(dataTable.Rows.Count, dataTable.Columns.Count);
			}

			// Swapping transposes the sheet size. For example, a 3-row, 5-column table needs a
			// 5-row, 3-column range. Pie and doughnut charts are never swapped; XY scatter is
			// swapped only when time is on columns. This rule must match isDataFlipped in
			// SetDataTableValues.
			var swapData = (
				// For the majority of chart types, If Line Items On Columns, the value axis is vertical
				// If Line Items On Rows, the value axis is horizontal
				(areLineItemsOnColumns
					&& chartType != XlChartType.xlDoughnut
					&& chartType != XlChartType.xlPie
					&& chartType != XlChartType.xlXYScatter)

				// For an XY Scatter, invert the above logic if the time dim is on column
				|| (chartType == XlChartType.xlXYScatter && vdt.IsTimeOnColumn)
			);
			_log.Info($"{nameof(GetRangeSize)} in - else and swapData is {swapData}", false);
			if (!swapData)
				return new Tuple<int, int>(dataTable.Rows.Count, dataTable.Columns.Count);

			return new Tuple<int, int>(dataTable.Columns.Count, dataTable.Rows.Count);
		}

		/// <summary>
		///     Return the correct chart
		/// </summary>
		/// <param name="selectedObject">selected dorrilia Object</param>
		private PowerPoint.Chart GetChart(DorriliaObject selectedObject)
		{
			// Handle unsupported chart
			if (_chartType == ComponentType.UnsupportedChart && selectedObject != null)
			{
				var chart = (selectedObject.Shape as PowerPoint.Shape).Chart;
				chart.ChartType = OriginalChartType;
				return chart as PowerPoint.Chart;
			}

			// Supported charts
			XlChartType chartType = ComponentHelper.ToChartType(_chartType);

			// If we're updating a chart where the user has chosen to change its type
			if (_chartType != ComponentType.UnsupportedChart
			    && selectedObject != null)
			{
				var chart = (selectedObject.Shape as PowerPoint.Shape).Chart;

				// The type is assigned only when it differs, so an unchanged chart is not reset.
				if (chart.ChartType != chartType)
				{
					chart.ChartType = chartType;
				}

				return chart as PowerPoint.Chart;
			}

			// Create a new chart
			return CurrentSlide.Shapes.AddChart(chartType).Chart as PowerPoint.Chart;
		}

		/// <summary>
		///     Sets specific chart settings after chart is first created: legend, rows/columns, axis formatting
		/// </summary>
		/// <param name="myChart"></param>
		/// <param name="rowDimensions"></param>
		/// <param name="colDimensions"></param>
		private void SetChartStyle(PowerPoint.Chart myChart, int rowDimensions, int colDimensions)
		{
			// Legend positioning and styling
			myChart.Legend.Position = PowerPoint.XlLegendPosition.xlLegendPositionBottom;
			myChart.Legend.Font.Size = 12;


			// If dorrilia only has one set of dimensions, have to plot excel by column
			// Pie, xy scatter, and doughnut charts must be flipped
			bool shouldInvert = myChart.ChartType == XlChartType.xlPie
			                    || myChart.ChartType == XlChartType.xlXYScatter
			                    || myChart.ChartType == XlChartType.xlDoughnut;
			// Pie, XY scatter and doughnut charts use the opposite PlotBy to the other types. With
			// no row lists the usual choice is by columns, otherwise by rows.
			if (rowDimensions == 0)
			{
				myChart.PlotBy = shouldInvert ? PowerPoint.XlRowCol.xlRows : PowerPoint.XlRowCol.xlColumns;
			}
			else
			{
				myChart.PlotBy = shouldInvert ? PowerPoint.XlRowCol.xlColumns : PowerPoint.XlRowCol.xlRows;
			}

			// default chart styling
			myChart.ClearToMatchStyle();
			// The style number depends on the detected Office version.
			if (ProductHelper.ProductDetails.OfficeVersion == BusinessLibrary.Data.Enums.OfficeVersion.Office2013 || ProductHelper.ProductDetails.OfficeVersion == BusinessLibrary.Data.Enums.OfficeVersion.Office2010)
			{
				myChart.ChartStyle = 2;
			}
			else
			{
				myChart.ChartStyle = 332;
			}

			// Some of the more advanced chart styling gets messed up if we start fresh and have to recreate the
			// attached workbook - need to reverse the plot order and use maximum crosses explicitly
			if (myChart.ChartType == XlChartType.xlBarClustered
			    && rowDimensions != 0
			    && colDimensions != 0)
			{
				// for some reason, when the chart is plotted Bar Clustered the Axes don't appear as normal.
				// the solution that works here is to
				// use 'reverse plot order' and 'maximum axis value'. 
				myChart.Axes(PowerPoint.XlAxisType.xlCategory, PowerPoint.XlAxisGroup.xlPrimary).ReversePlotOrder = true;
				myChart.Axes(PowerPoint.XlAxisType.xlCategory, PowerPoint.XlAxisGroup.xlPrimary).Crosses = PowerPoint.XlAxisCrosses.xlAxisCrossesMaximum;
			}
		}

		/// <summary>
		///     Resizes the data sheet's list object to match the data frame
		/// </summary>
		/// <param name="myChart"></param>
		/// <param name="destinationRange">The resized range object from the data sheet</param>
		/// <param name="dataSheet">The data sheet</param>
		private void ResizeListObjects(PowerPoint.Chart myChart, Excel.Range destinationRange, Excel.Worksheet dataSheet)
		{
			var sCurrentUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();

			// Add the new data back to the data sheet's ListObject
			dataSheet.ListObjects[1].Resize(destinationRange);
		}

		/// <summary>
		///     Sets the chart title based on GUI options & selected dorrilia location
		/// </summary>
		/// <param name="myChart"></param>
		/// <param name="constructRequest"></param>
		private void SetChartTitle(PowerPoint.Chart myChart, BuilderConstructRequest constructRequest)
		{
			// When you change the PlotBy property of the chart, it resets all the font/fill formatting to defaults
			// To combat this, store off formatting settings first in a class
			ChartTitleSettings settings = null;
			if (myChart.HasTitle)
				settings = new ChartTitleSettings(myChart.ChartTitle);

			// If the chart doesn't have a title, need to set this to true before we can retrieve the chart title
			myChart.HasTitle = false;
			myChart.HasTitle = true;

			// Apply the stored formatting to the chart title
			if (settings != null)
				ApplyChartTitleFormat(settings, myChart.ChartTitle);
			else
			{
				// If there was no existing chart title, just use these styles
				myChart.ChartTitle.Font.Bold = true;
				myChart.ChartTitle.Font.Size = 16;
			}

			// If the user has entered a title for the chart, use that
			if (!string.IsNullOrWhiteSpace(ChartTitle))
			{
				myChart.ChartTitle.Text = ChartTitle;
			}
			else
			{
				// If there's a selected member for the dorrilia dimensions
				if (constructRequest.SelectedDimensions.Count > 0)
				{
					myChart.ChartTitle.Text = ChartHelper.GetChartTitle(constructRequest.SelectedDimensions);
				}
				else
				{
					// There's either no connection to the dorrilia model or no selected cell, so just use a blank chart title
					myChart.ChartTitle.Text = string.Empty;
				}
			}
		}

		/// <summary>
		///     Applies stored settings from the ChartTitleSettings class to the chart title
		/// </summary>
		/// <param name="settings">Stored settings from ChartTitleSettings class</param>
		/// <param name="chartTitle">The chart title whose settings need to be formatted</param>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		private void ApplyChartTitleFormat(ChartTitleSettings settings, PowerPoint.ChartTitle chartTitle)
		{
			// Backgrounds
			chartTitle.Format.Fill.BackColor.RGB = settings.TitleFillBackgroundColour;
			chartTitle.Format.Fill.ForeColor.RGB = settings.TitleFillForegroundColour;

			// Font
			chartTitle.Format.TextFrame2.TextRange.Font.Name = settings.TitleTextFont;
			chartTitle.Format.TextFrame2.TextRange.Font.Bold = settings.TitleTextBold;
			chartTitle.Format.TextFrame2.TextRange.Font.Italic = settings.TitleTextItalic;
			chartTitle.Format.TextFrame2.TextRange.Font.Fill.ForeColor.RGB = settings.TitleTextFontColour;
			chartTitle.Format.TextFrame2.TextRange.Font.Fill.BackColor.RGB = settings.TitleTextBackgroundColour;
			chartTitle.Format.TextFrame2.TextRange.Font.UnderlineStyle = settings.TitleTextUnderlineStyle;
			chartTitle.Format.TextFrame2.TextRange.Font.UnderlineColor.RGB = settings.TitleTextUnderlineColour;
			chartTitle.Format.TextFrame2.TextRange.Font.Spacing = settings.TitleTextSpacing;
			chartTitle.Format.TextFrame2.TextRange.Font.Size = settings.TitleTextFontSize;

			// Shadow
			chartTitle.Format.TextFrame2.TextRange.Font.Shadow.Visible = settings.ShadowVisible;

			// Shadow geometry is copied only when the stored shadow was visible.
			if (settings.ShadowVisible == MsoTriState.msoTrue)
			{
				chartTitle.Format.TextFrame2.TextRange.Font.Shadow.Size = settings.ShadowSize;
				chartTitle.Format.TextFrame2.TextRange.Font.Shadow.Transparency = settings.ShadowTransparency;
				chartTitle.Format.TextFrame2.TextRange.Font.Shadow.OffsetX = settings.ShadowOffsetX;
				chartTitle.Format.TextFrame2.TextRange.Font.Shadow.OffsetY = settings.ShadowOffsetY;
			}

			// Border
			chartTitle.Border.Weight = settings.TitleBorderWeight;
			chartTitle.Border.LineStyle = settings.TitleBorderLineStyle;
			chartTitle.Border.Color = settings.TitleBorderColour;

			// Interior
			switch (settings.InteriorFillType)
			{
				// Solid and mixed fills restore colour; patterned fills restore the pattern.
				// Gradient, textured, background and picture fills leave the interior as it is.
				case MsoFillType.msoFillMixed:
				case MsoFillType.msoFillSolid:
					chartTitle.Interior.ColorIndex = settings.InteriorColourIndex;
					chartTitle.Interior.Color = settings.InteriorColour;
					break;
				case MsoFillType.msoFillPatterned:
					chartTitle.Interior.PatternColorIndex = settings.InteriorPatternColourIndex;
					chartTitle.Interior.PatternColor = settings.InteriorPatternColour;
					chartTitle.Interior.Pattern = settings.InteriorPattern;
					break;
				case MsoFillType.msoFillGradient:
					break;
				case MsoFillType.msoFillTextured:
					break;
				case MsoFillType.msoFillBackground:
					break;
				case MsoFillType.msoFillPicture:
					break;
				default:
					chartTitle.Interior.Color = settings.InteriorColour;
					break;
			}

			// Strikethrough
			chartTitle.Format.TextFrame2.TextRange.Font.DoubleStrikeThrough = settings.TitleTextDoubleStrikethrough;
			chartTitle.Format.TextFrame2.TextRange.Font.StrikeThrough = settings.TitleTextStrikethrough;
			// Double strikethrough takes precedence over single when both are stored.
			if (settings.TitleTextDoubleStrikethrough == MsoTriState.msoTrue)
				chartTitle.Format.TextFrame2.TextRange.Font.DoubleStrikeThrough = settings.TitleTextDoubleStrikethrough;
			else if (settings.TitleTextStrikethrough == MsoTriState.msoTrue)
				chartTitle.Format.TextFrame2.TextRange.Font.StrikeThrough = settings.TitleTextStrikethrough;

			// Superscript/Subscript
			chartTitle.Format.TextFrame2.TextRange.Font.Superscript = MsoTriState.msoFalse;
			chartTitle.Format.TextFrame2.TextRange.Font.Subscript = MsoTriState.msoFalse;
			// Superscript and subscript are both cleared first, and superscript wins if both were
			// stored, so the two are never set together.
			if (settings.TitleTextSuperscript == MsoTriState.msoTrue)
				chartTitle.Format.TextFrame2.TextRange.Font.Superscript = settings.TitleTextSuperscript;
			else if (settings.TitleTextSubscript == MsoTriState.msoTrue)
				chartTitle.Format.TextFrame2.TextRange.Font.Subscript = settings.TitleTextSubscript;

			// SmallCaps/AllCaps
			chartTitle.Format.TextFrame2.TextRange.Font.Smallcaps = MsoTriState.msoFalse;
			chartTitle.Format.TextFrame2.TextRange.Font.Allcaps = MsoTriState.msoFalse;
			// Small caps takes precedence over all caps when both are stored.
			if (settings.FontSmallCaps == MsoTriState.msoTrue)
				chartTitle.Format.TextFrame2.TextRange.Font.Smallcaps = settings.FontSmallCaps;
			else if (settings.FontAllCaps == MsoTriState.msoTrue)
				chartTitle.Format.TextFrame2.TextRange.Font.Allcaps = settings.FontAllCaps;

			// Misc
			chartTitle.Format.TextFrame2.TextRange.Font.Equalize = settings.FontEqualizeCharacterHeight;
			chartTitle.Format.TextFrame2.TextRange.Font.BaselineOffset = settings.FontBaselineOffset;
		}

		/// <summary>
		///     Populates the data sheet's list object's new columns with the values from the Dorrilia model
		/// </summary>
		/// <param name="vdt">The view data table</param>
		/// <param name="destinationRange">The resized range object from the data sheet</param>
		/// <param name="originalColumnCount">The number of columns before the new ones were inserted</param>
		/// <param name="lineItemsOnColumns">Whether to put the line items on the columns axis</param>
		private void SetDataTableValues(ViewDataTable vdt, Excel.Range destinationRange, int originalColumnCount, bool lineItemsOnColumns, XlChartType chartType, bool isRefresh = false)
		{
			_log.Info($"{nameof(SetDataTableValues)} called destination range is {destinationRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);
			_log.Info($"{nameof(SetDataTableValues)} called originalColumnCount is {originalColumnCount}", false);
			_log.Info($"{nameof(SetDataTableValues)} called lineItemsOnColumns is {lineItemsOnColumns}", false);
			_log.Info($"{nameof(SetDataTableValues)} called chartType is {chartType}", false);
			_log.Info($"{nameof(SetDataTableValues)} called isRefresh is {isRefresh}", false);
			DataView dv = vdt.DataTable.DefaultView;

			// Both arrays are aligned to the reformatted table, using the column count captured
			// before FormatDataView ran, so that [r, c] indexes match the DataTable.
			var finalFormatStrings = SyncArrayWithDataTable(vdt.DataTable, vdt.ViewFormatStrings, originalColumnCount);
			var finalDataValues = SyncArrayWithDataTable(vdt.DataTable, vdt.ViewDataValues, originalColumnCount);

			var isSingleDimension = vdt.NumberOfListsOnRows == 0;
			_log.Info($"{nameof(SetDataTableValues)} called isSingleDimension is {isSingleDimension}", false);

			var isBarChart = chartType == XlChartType.xlBarClustered;

			// The same transposition rule as GetRangeSize. If one is changed without the other,
			// cells are written outside the resized range.
			var isDataFlipped = (lineItemsOnColumns
			                     && chartType != XlChartType.xlPie
			                     && chartType != XlChartType.xlDoughnut
			                     && chartType != XlChartType.xlXYScatter)
			                    || (chartType == XlChartType.xlXYScatter && vdt.IsTimeOnColumn);

			isDataFlipped &= !isSingleDimension;
			_log.Info($"{nameof(SetDataTableValues)} called isDataFlipped is {isDataFlipped}", false);
			for (var r = 0; r < vdt.DataTable.Rows.Count; r++)
			{
				for (var c = 0; c < vdt.DataTable.Columns.Count; c++)
				{

					// A flipped table maps data-table row r, column c to sheet cell (c+1, r+1).
					// Excel cells are 1-based.
					Excel.Range current = isDataFlipped ? destinationRange.Cells[c + 1, r + 1] : destinationRange.Cells[r + 1, c + 1];

					var formatString = finalFormatStrings[r, c];
					var data = finalDataValues[r, c];
					// Check if the data in the cell is a date and the culture is using a short date string for column and row headers
					// Bar charts will output the dates as numbers rather than a date, so
					// for those the value is written as a short date string instead
					if (r == 0 || (c == 0 && !isSingleDimension))
					{
						if (!string.IsNullOrWhiteSpace(formatString)
						    && formatString == System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
						    && data != null)
						{
							// Bar charts would show a date header as its serial number, so it is
							// stored as short-date text in a text-formatted cell.
							if (isBarChart)
							{
								current.NumberFormat = "@";
								// data holds an OLE Automation date serial, so FromOADate turns it
								// back into a DateTime.
								var date = DateTime.FromOADate(data.Value);
								current.Value2 = date.ToShortDateString();
							}
							else
							{
								current.NumberFormat = formatString;
								current.Value2 = DateTime.FromOADate(data.Value);
							}
						}
						else
						{
							var value = dv[r][c].ToString();
							// Empty header values are skipped, so the cell keeps whatever the
							// sheet already held.
							if (!string.IsNullOrEmpty(value))
							{
								current.NumberFormat = "@";
								current.Value = value;
							}
						}
					}
					else if (data != null)
					{
						current.NumberFormat = formatString;
						current.Value = data;
					}
				}
			}
		}

		/// <summary>
		///     Removes the unused rows on the data sheet if the data frame is shorter than what the sheet already has
		/// </summary>
		/// <param name="destinationRange">The resized range object from the data sheet</param>
		/// <param name="originalRange">The original range object from the data sheet</param>
		private void RemoveUnusedRowsAndColumns(Excel.Range destinationRange, Excel.Range originalRange)
		{
			// If the data range is smaller than the original one, delete the rows off the excel sheet that are no longer used
			if (destinationRange.Rows.Count < originalRange.Rows.Count && originalRange.Rows.Count > 2)
			{
				// Always deletes the current last row of the list object, once for each surplus
				// row. For example, 6 rows down to 4 deletes rows 6 and then 5. Lists of two rows
				// or fewer are never shrunk here.
				for (int i = originalRange.Rows.Count - destinationRange.Rows.Count; i > 0; i--)
				{
					originalRange.Rows[originalRange.Rows.Count].Delete();
				}
			}

			// If user has selected fewer dimensions option to go on columns than before, delete excess columns
			if (destinationRange.Columns.Count < originalRange.Columns.Count)
			{
				// Trailing columns are removed the same way, with no minimum size.
				for (int i = originalRange.Columns.Count - destinationRange.Columns.Count; i > 0; i--)
				{
					originalRange.Columns[originalRange.Columns.Count].Delete();
				}
			}
		}

		/// <summary>
		///     Sets the axes attributes for a newly created chart.
		/// </summary>
		private void SetChartAxes(PowerPoint.Chart myChart)
		{
			// Pie and doughnut charts have no axes; instead their first series gets a white
			// 1.5-point border.
			if (myChart.ChartType != XlChartType.xlPie && myChart.ChartType != XlChartType.xlDoughnut)
			{
				FormatAxes(myChart, PowerPoint.XlAxisType.xlValue);

				if (myChart.ChartType != XlChartType.xlRadarMarkers)
					FormatAxes(myChart, PowerPoint.XlAxisType.xlCategory);

				// Bubble charts scale bubbles from the first series using BubbleSizes = 4.
				if (myChart.ChartType == XlChartType.xlBubble)
					myChart.SeriesCollection(1).BubbleSizes = 4;

				if (myChart.ChartType == XlChartType.xlSurface)
					FormatAxes(myChart, PowerPoint.XlAxisType.xlSeriesAxis);
			}
			else
			{
				// Format pie chart series border color/weight
				dynamic firstSeries = myChart.SeriesCollection(1);
				firstSeries.Border.Color = Color.White;
				firstSeries.Border.Weight = 1.5;
			}
		}

		/// <summary>
		///     Formats the axes to be the correct size
		/// </summary>
		private void FormatAxes(PowerPoint.Chart chartToCreate, PowerPoint.XlAxisType axesToFormat)
		{
			// Sometimes, the axes don't exist, which causes errors that need to be caught
			try
			{
				// Make the text not bold & increase size from the default 10 to 12
				chartToCreate.Axes(axesToFormat, PowerPoint.XlAxisGroup.xlPrimary).TickLabels.Font.Bold = false;
				chartToCreate.Axes(axesToFormat, PowerPoint.XlAxisGroup.xlPrimary).TickLabels.Font.Size = 12;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		///     Refresh route for the chart: Recover information from the chart data and call the main chart refresh methods.
		/// </summary>
		/// <param name="constructRequest">Metadata about what's being refreshed</param>
		public override void Refresh(BuilderConstructRequest constructRequest)
		{
			if (constructRequest == null)
			{
				throw new ArgumentNullException(nameof(constructRequest));
			}
			_log.Info($"{ nameof(Refresh) } called", false);
			var myChart = CurrentShape.Chart;
			_log.Info($"{ nameof(Refresh) } obtained chart object {myChart != null} ", false);

			// returns the chart's data, a workbook
			PowerPoint.ChartData chartData = myChart.ChartData;

			_log.Info($"{nameof(Refresh)} obtained chart data {chartData != null} ", false);

			Excel.Workbook dataWorkbook = null;

			// Attempt to activate it so the excel sheets/workbooks are populated
			chartData.Activate();

			// captures the chart's datasheet in excel
			dataWorkbook = (Excel.Workbook)chartData.Workbook;

			_log.Info($"{nameof(Refresh)} obtained dataWorkbook {dataWorkbook != null} ", false);

			try
			{
				dataWorkbook.Application.Visible = false;
				dataWorkbook.Application.DisplayAlerts = false;


				// returns the first worksheet, since charts only have one worksheet.
				var dataSheet = (Excel.Worksheet)dataWorkbook.Worksheets[1];
				_log.Info($"{nameof(Refresh)} obtained dataSheet {dataSheet != null} ", false);

				var vdt = constructRequest.ViewDataTable;
				var orig = vdt.DataTable;

				// Format selector
				var originalColumnCount = vdt.DataTable.Columns.Count;
				FormatDataView(vdt);

				var destinationSize = GetRangeSize(constructRequest.LineItemsOnColumns, vdt, orig, myChart.ChartType);
				var destinationRange = ((Excel._Worksheet)dataSheet).Range["A1", "A1"].Resize[destinationSize.Item1, destinationSize.Item2];

				// Removes the rows and columns of the data sheet that are no longer needed
				var originalRange = dataSheet.ListObjects[1].Range;
				_log.Info($"{nameof(Refresh)} destination range is now  {destinationRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);
				_log.Info($"{nameof(Refresh)} originalRange is  now {originalRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);
				RemoveUnusedRowsAndColumns(destinationRange, originalRange);
				_log.Info($"{nameof(Refresh)} called RemoveUnusedRowsAndColumns", false);

				// Resizes the data sheet's list object to match the data frame
				ResizeListObjects(myChart, destinationRange, dataSheet);

				_log.Info($"{nameof(Refresh)} destination range is now  {destinationRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);
				_log.Info($"{nameof(Refresh)} originalRange is  now {originalRange.AddressLocal[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}", false);

				// Populate the data sheet's list object's new columns with the values from the Dorrilia model
				SetDataTableValues(vdt, destinationRange, originalColumnCount, constructRequest.LineItemsOnColumns, myChart.ChartType, true);

				// Set the data source range for the chart
				var tableRange = $@"{dataSheet.Name}!{dataSheet.ListObjects[1].Range[Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]}";
				myChart.SetSourceData(tableRange, myChart.PlotBy);
				_log.Info($"{nameof(Refresh)} called SetSourceData with {tableRange} and {myChart.PlotBy}",false);
				// Need to set the ChartData to refresh as well, otherwise sometimes the line
				// on the chart is not displayed correctly e.g. as a step rather than a line
				if (myChart.HasTitle)
				{
					// The title is regenerated only when auto-titling is on or the caption still
					// equals the stored original. In either case the shape tag's OriginalTitle is
					// rewritten, so the next refresh compares against the new text.
					if (constructRequest.IsAutoTitle || myChart.ChartTitle.Caption == constructRequest.OriginalTitle)
					{
						myChart.ChartTitle.Text = ChartHelper.GetChartTitle(constructRequest.SelectedDimensions);

						// Update the original Dorrilia title with the new title saved in the XML
						DorriliaShapeTag tag = SerialisationHelper.DeserialiseFromString<DorriliaShapeTag>(CurrentShape.Tags.Value(1));
						tag.OriginalTitle = myChart.ChartTitle.Text;

						// Remove the outdated tag
						CurrentShape.Tags.Delete("Dorrilia_Linked_Chart");

						// Add the updated tag to the redefined Dorrilia title
						CurrentShape.Tags.Add("Dorrilia_Linked_Chart", SerialisationHelper.SerialiseToXml(tag));
					}
				}

				myChart.Refresh();
				// A short pause after the refresh, before the workbook is closed.
				System.Threading.Thread.Sleep(100);
			}
			finally
			{
				// Runs even when the refresh throws, so Excel is always closed or quit; a
				// multiple-chart refresh closes only this workbook.
				CleanUpChartWorkbook(dataWorkbook, constructRequest.IsMultipleChartRefresh, 1);
			}
		}

		/// <summary>
		/// Closes the chart's workbook without saving, or quits Excel when no other workbook is
		/// open, retrying until it succeeds or the retry limit is hit. A null workbook is a no-op.
		/// </summary>
		private static void CleanUpChartWorkbook(Excel.Workbook dataWorkbook, bool justClose = false,
			int tryCount = 1)
		{
			if (dataWorkbook == null)
			{
				return;
			}

			// Limits the recursion below. Callers pass 1; the guard throws before any work once
			// the count reaches 10.
			if (tryCount >= 10)
			{
				throw new Exception("Exceeded retry count when cleaning up after chart refresh");
			}

			// Stays -1 in the log when justClose is set or the count was never read.
			var originalCount = -1;

			try
			{
				_log.Info($"{nameof(CleanUpChartWorkbook)} Attempting cleanup try count is {tryCount}",false);
				dataWorkbook.Application.Visible = false;
				dataWorkbook.Application.Visible = false;

				// For a multiple-chart refresh only this workbook is closed and the application is
				// left running, whatever the workbook count.
				if (justClose)
				{
					//we have been asked to close a specific workbook.
					_log.Info($"{nameof(CleanUpChartWorkbook)} just close is set to true",false);
					dataWorkbook.Close(false);
				}
				else
				{
					originalCount = dataWorkbook.Application.Workbooks.Count;

					//if there are one, or fewer workbooks quit the application to clean up.
					if (originalCount <= 1)
					{
						_log.Info($"{nameof(CleanUpChartWorkbook)} count is 1 or less so will quit application",false);
						dataWorkbook.Application.Quit();
					}
					else
					{
						//there are multiple workbooks open we don't want to close them, just the one.
						_log.Info($"{nameof(CleanUpChartWorkbook)} count is greater than 1 so will just close workbook",false);
						dataWorkbook.Close(false);
					}
				}
				_log.Info($"{nameof(CleanUpChartWorkbook)} successfully completed try portion trycount {tryCount}", false);
				//success exit.
				return;
			}
			catch (Exception e)
			{
				_log.Warn($"{nameof(CleanUpChartWorkbook)} Exception caught while trying to clean up {e.Message}");
				// After a failed close or quit, wait five seconds and force two
				// collect-and-finalize passes so released interop wrappers can let go of Excel
				// before the next attempt.
				System.Threading.Thread.Sleep(5000);
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				GC.WaitForPendingFinalizers();
				// The retry is recursive. tryCount starts at 1 and the guard throws at 10, so
				// there are at most nine attempts and about 45 seconds of sleeping. The exception
				// then passes up through every earlier frame's finally.
				CleanUpChartWorkbook(dataWorkbook, justClose, tryCount + 1);
			}
			finally
			{
				// Runs after every attempt, including the failed ones that have already recursed,
				// so each level of recursion drops its reference and forces collection once more
				// as the stack unwinds.
				dataWorkbook = null;
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				GC.WaitForPendingFinalizers();
				_log.Info($"{nameof(CleanUpChartWorkbook)} finally, original count is {originalCount}",false);
			}
		}
	}
}
