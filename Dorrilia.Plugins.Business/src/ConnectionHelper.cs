/*
 * Prepares and writes the data for a connection refresh. It reads dimensions with their members
 * and line items, restores saved selection states, streams cell data into an indexed range,
 * locates the sheet's starting cell from the named heading ranges, and writes the ranges back to
 * the workbook. FetchModuleData adds the module entry that FetchMetaData requires. FetchMetaData
 * fails unless exactly one element carries the module ID. WriteDataToExcel runs all its writes
 * with screen updates and calculations suspended and the selection captured, and it stops at the
 * first write that reports failure.
 */
namespace Dorrilia.Plugins.Business
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reactive;
	using System.Reactive.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using CoreLib;
	using CoreLib.Maths2d;
	using CoreLib.Reactive;
	using Data.Models;
	using GridShape;
	using Integrations.Common.Settings.Interfaces;
	using Integrations.Connection;
	using Messages;
	using Models;
	using System.Reactive.Threading.Tasks;
	using Repository;
	using Spreadsheet.Excel.Connection;
	using Spreadsheet.Range;
	using Spreadsheet.Repository;
	using Spreadsheet.Sheet;
	using CoreLib.Collections.Generic2d;
	using Exceptions;
	using Spreadsheet.Cell;

	public static partial class ConnectionHelper
	{
		/// <summary>
		/// Reads every bound dimension, then appends a Module entry with the connection's module
		/// ID. That entry stands for the module's line items among the dimensions.
		/// </summary>
		private static async Task<IList<IPivotable>> FetchModuleData
		(
			DorriliaConnection connection,
			BoundDimensionRepository dimRepo,
			CancellationToken ct
		)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("FetchModuleData() connection can not be null");
			}
			if (dimRepo == null)
			{
				throw new ArgumentNullException("FetchModuleData() dimRepo can not be null");
			}

			// Wrapping the read in a ToList allows us to return a single completion for both places calling FetchModuleData
			IList<IPivotable> data = await dimRepo.Read(ct).Cast<IPivotable>().ToList().ToTask();

			// FetchMetaData finds this entry by module ID and attaches the line items to it.
			data.Add(new Module {ID = connection.ModuleID, Name = "Line Items"});

			return data;
		}

		/// <summary>
		/// Builds a map from each pivotable to its members. Dimensions are read through
		/// ReadParallel in pages of 25000, using their MemberCount cast to uint. The module entry
		/// gets every line item.
		/// </summary>
		private static async Task<Dictionary<IPivotable, IList<IDimensionMetaData>>>
		FetchMetaData
		(
			BoundDimensionMemberRepository dimensionMemberRepo,
			BoundLineItemRepository lineItemRepo,
			long moduleID,
			IEnumerable<IPivotable> pivotableElements
		)
		{
			if (dimensionMemberRepo == null)
			{
				throw new ArgumentNullException(nameof(dimensionMemberRepo));
			}

			if (lineItemRepo == null)
			{
				throw new ArgumentNullException(nameof(lineItemRepo));
			}

			if (pivotableElements == null)
			{
				throw new ArgumentNullException(nameof(pivotableElements));
			}

			// SingleOrDefault returns null when no element matches, which raises
			// ModuleCountMismatchException. When more than one matches, for example IDs {3, 7, 7}
			// with moduleID 7, SingleOrDefault itself throws InvalidOperationException.
			if (pivotableElements.SingleOrDefault(x => x.ID == moduleID) == null)
			{
				throw new ModuleCountMismatchException();
			}

			// Where and Select are lazy, so ReadParallel is not called until this sequence is
			// enumerated below.
			var dimensionMemberTasks = pivotableElements.Where(dimension => dimension.ID != moduleID)
				.Select
				(
					dimension => dimensionMemberRepo.ReadParallel(dimension.ID, ((uint) dimension.MemberCount), 25000)
						.ToList()
						.Select
						(
							dimensionMembers
								=> new KeyValuePair<IPivotable, IEnumerable<IDimensionMetaData>>
								(
									dimension,
									dimensionMembers.Cast<IDimensionMetaData>()
								)
						)
				);

			// The key is the same module element taken from pivotableElements, so it matches the
			// entry that FetchModuleData appended.
			var lineItemTask = lineItemRepo.Read()
				.ToList()
				.Select
				(
					lineItems => new KeyValuePair<IPivotable, IEnumerable<IDimensionMetaData>>
					(
						pivotableElements.Single(x => x.ID == moduleID),
						lineItems.Cast<IDimensionMetaData>()
					)
				);

			// Runs the reads with at most 5 at once; a failed read's own exception reaches the
			// caller.
			return await dimensionMemberTasks.Append(lineItemTask).ToTask(5).ContinueWith
			(
				antecedant => antecedant.GetAwaiter().GetResult().ToDictionary(x => x.Key, x => (IList<IDimensionMetaData>) x.Value.ToList()),
				TaskContinuationOptions.None
			);
		}

		/// <summary>
		/// Publishes one request message for each text-typed line item found in any of the
		/// dictionary values. OfType drops dimension members, so only LineItem values are
		/// considered.
		/// </summary>
		public static void RequestLineItemDimensionMembers
		(
			Guid workspaceId,
			Guid modelId,
			long moduleId,
			Dictionary<IPivotable, IList<IDimensionMetaData>> dimensionsAndMembers
		)
		{
			var lineItems = dimensionsAndMembers.Select(i => i.Value.OfType<LineItem>().Where(a => a.Format.DataType == Data.Models.Formatting.DataType.Text));
			var listlist = lineItems.ToList();

			foreach (var item in listlist.SelectMany(i => i))
			{
				MessageQueueSingleton.Queue.Publish
					(new RequestLineItemDimensionMembersMessage(workspaceId, modelId, moduleId, item.ID, item.Format.ShowAll));
			}
		}

		/// <summary>
		/// Convert.ToUInt32 throws OverflowException when the count is negative or larger than
		/// uint.MaxValue.
		/// </summary>
		public static async Task<uint> GetMemberCount(BoundDimensionRepository dimensionRepo, long dimensionAid)
			=> Convert.ToUInt32((await dimensionRepo.GetDimensionById(dimensionAid)).MemberCount);

		/// <summary>
		/// Members with a saved entry keep their saved IsSelected, and any other member gets
		/// shouldSelectNewMembers. Example: saved {(1,false),(2,true)}, new member 3, flag true
		/// gives 1 off, 2 on, 3 on. A memberId that appears twice makes ToDictionary throw. Sort
		/// order and display order are ignored.
		/// </summary>
		private static void SetDimenensionMemberIsSelectedStates
		(
			IEnumerable<IDimensionMetaData> metaData,
			IEnumerable<(long memberId, bool isSelected, int? sortorder, long? displayOrder)> persistedMetaData,
			bool shouldSelectNewMembers)
		{
			var modalData = persistedMetaData.ToDictionary(x => x.memberId, x => x.isSelected);

			foreach (var member in metaData)
			{
				member.IsSelected = modalData.ContainsKey(member.ID) ? modalData[member.ID] : shouldSelectNewMembers;
			}
		}

		/// <summary>
		/// Sets selection states the same way as the overload above. It also swaps
		/// activePageMember, passed by ref, for the matching member in metaData, so the caller ends
		/// up holding that instance with its selection state already set.
		/// </summary>
		private static void SetDimenensionMemberIsSelectedStates
		(
			IEnumerable<IDimensionMetaData> metaData,
			IEnumerable<(long memberId, bool isSelected, int? sortorder, long? displayOrder)> persistedMetaData,
			bool shouldSelectNewMembers,
			ref IDimensionMetaData activePageMember
		)
		{
			var modalData = persistedMetaData.ToDictionary(x => x.memberId, x => x.isSelected);

			foreach (var member in metaData)
			{
				member.IsSelected = modalData.ContainsKey(member.ID) ? modalData[member.ID] : shouldSelectNewMembers;

				// need to check if activePageMember is a Module because resolveFilterFromBindingGridItem() further down
				// silently converts ID and Name from the Module object that it re-creates!
				if (activePageMember != null &&
					activePageMember.ID == member.ID &&
					!(activePageMember is DimensionMember) &&
					!(activePageMember is LineItem))
				{
					activePageMember = member;
				}
			}
		}

		/// <summary>
		/// Streams the cell data in pages of 25000 and converts each CellData into cells placed
		/// relative to cellRange.Offset. The method finishes when the observer completes and
		/// rethrows if the observer reports an error.
		/// </summary>
		private static async Task PopulateCellDataRange
		(
			IndexedRange cellRange,
			IGridShape<IDimensionMetaData> quatavioGridShape,
			ISheet sheet,
			IQSRRepository<CellData> cellDataRepo,
			CellFactory cellFactory,
			CancellationToken cancellationToken = new CancellationToken(),
			IGridShape<IDimensionDataType> excelGridShape = null,
			IProgress<RefreshProgressState> reportProgress = null,
			bool isConnectionWritable = false
		)
		{
			// Connects the observer's completion or error callbacks to the await further down.
			var tcs = new TaskCompletionSource<bool>();

			var subscription = cellDataRepo.ReadParallel(pageSize:25000, cancellationToken);
			var pageData = await subscription;

			// If cancellation is requested before streaming starts, the method returns without
			// touching the range.
			if (cancellationToken.IsCancellationRequested) return;

			var completed = 0;
			// Aims for about 25 progress reports. With 1000 cells the interval is 40, giving
			// reports at 40, 80 and so on up to 1000. With 25 or fewer cells, including zero,
			// every cell reports.
			var notificationInterval = pageData.cellTotalCount <= 25 ? 1 : pageData.cellTotalCount / 25;

			pageData.data.ParallelSubscribeSafeIndexedInsertMissing
			(
				Observer.Create<CellData>
				(
					cellData =>
					{
						foreach (var cell in cellData.ToCells(sheet, cellFactory, quatavioGridShape, cellRange.Offset, excelGridShape, isConnectionWritable))
						{
							cellRange.SetCell(cell);

							// The counter is shared by every callback, so Interlocked keeps each
							// increment atomic if callbacks run concurrently.
							if (reportProgress != null && Interlocked.Increment(ref completed) % notificationInterval == 0)
							{
								reportProgress.Report(RefreshProgressState.RequestingCellData);
								// Cancellation is checked only at report points and only when a
								// progress reporter was given. The return ends this callback
								// alone, not the stream.
								if (cancellationToken.IsCancellationRequested) return;
							}
						}
					},
					error =>
					{
						// Faulting the task makes the await below rethrow the stream's error.
						tcs.SetException(error);
						return;
					},
					() =>
					{
						tcs.SetResult(true);
						return;
					}
				),
				pageData.Item2,
				16
			);

			await tcs.Task;
			subscription.Dispose();
		}

		/// <summary>
		/// Combines the row-heading range's X with the column-heading range's Y to get the top-left
		/// data cell. Item1 of each read tells whether the named range exists.
		/// </summary>
		public static async Task<ImmutableVector> DetermineStartingCellFromHeaders
		(
			DorriliaConnection con,
			ISheet sheet,
			IExcelConnection excelConnection,
			INamedRangeRepository rangeRepo
		)
		{
			var columnRangeReadResult = await rangeRepo.Read(con.GetColumnRangeName(), sheet.FullName);
			if (!columnRangeReadResult.Item1)
				throw new NamedRangeNotFoundException(con.GetColumnRangeName());

			var rowRangeReadResult = await rangeRepo.Read(con.GetRowRangeName(), sheet.FullName);
			if (!rowRangeReadResult.Item1)
				throw new NamedRangeNotFoundException(con.GetRowRangeName());

			return new ImmutableVector(rowRangeReadResult.Item2.X, columnRangeReadResult.Item2.Y);
		}

		/// <summary>
		/// Starts like DetermineStartingCellFromHeaders. When connection details are displayed, it
		/// moves Y up to leave room for them. Example: column range Y 10, two page dimensions and
		/// description height 3 give Y 5.
		/// </summary>
		public static async Task<ImmutableVector> DetermineStartingCellOfSheet
		(
			DorriliaConnection con,
			ISheet sheet,
			IExcelConnection excelConnection,
			INamedRangeRepository rangeRepo,
			IWorkbookSettings settings
		)
		{
			var columnRangeReadResult = await rangeRepo.Read(con.GetColumnRangeName(), sheet.FullName);
			if (!columnRangeReadResult.Item1)
				throw new NamedRangeNotFoundException(con.GetColumnRangeName());

			var rowRangeReadResult = await rangeRepo.Read(con.GetRowRangeName(), sheet.FullName);
			if (!rowRangeReadResult.Item1)
				throw new NamedRangeNotFoundException(con.GetRowRangeName());

			if (settings.DisplayConnectionDetails)
			{
				var pageFilters = 0;
				// A null PageDimensions counts as zero page filters.
				if (con.PageDimensions != null)
				{
					pageFilters = con.PageDimensions.Count();
				}

				var descriptionHeight = con.MinimumDescriptionHeight;

				return new ImmutableVector(rowRangeReadResult.Item2.X, columnRangeReadResult.Item2.Y - pageFilters - descriptionHeight);
			}

			return new ImmutableVector(rowRangeReadResult.Item2.X, columnRangeReadResult.Item2.Y);
		}

		/// <summary>
		/// Writes the sheet, the named heading ranges, the description, the headings and the data,
		/// in that order. A false result throws, so later steps are skipped and earlier writes stay
		/// applied.
		/// </summary>
		private static async Task WriteDataToExcel
		(
			IExcelConnection excelConnection,
			ISheetRepository sheetRepo,
			INamedRangeRepository rangeRepo,
			ICellRepository cellRepo,
			ISheet sheet,
			bool applyDorriliaStyling,
			bool applyDorriliaFormatting,
			bool keepExcelFormulas,
			NamedMutableShapeRange rowRange,
			NamedMutableShapeRange columnRange,
			IndexedRange dataRange,
			IndexedRange descriptionRange
		)
		{
			// The scopes are disposed in reverse order: the selection is restored first, then
			// calculations, then screen updates.
			using (await excelConnection.WithoutScreenUpdates())
			{
				using (await excelConnection.WithoutCalculations())
				{
					using (await excelConnection.CaptureSelection())
					{
						if (!await sheetRepo.Update(sheet))
						{
							throw new Exception("Could not update sheet");
						}

						if (!await rangeRepo.CreateUpdate(rowRange))
						{
							throw new Exception("Could not write row headings range");
						}

						if (!await rangeRepo.CreateUpdate(columnRange))
						{
							throw new Exception("Could not write column headings range");
						}

						if (descriptionRange != null)
						{
							if (!await cellRepo.Write(descriptionRange, applyDorriliaStyling, applyDorriliaFormatting, true))
							{
								throw new Exception("Could not write description data");
							}
						}

						// Heading cells always get formatting applied, regardless of
						// applyDorriliaFormatting.
						if (!await cellRepo.Write(rowRange, applyDorriliaStyling, true, true))
						{
							throw new Exception("Could not write row heading data");
						}

						if (!await cellRepo.Write(columnRange, applyDorriliaStyling, true, true))
						{
							throw new Exception("Could not write column heading data");
						}

						// A data range with zero height or width is skipped, so no data write is
						// attempted.
						if (dataRange.Height != 0 && dataRange.Width != 0)
						{
							if (!await cellRepo.Write(dataRange, applyDorriliaStyling, applyDorriliaFormatting, keepExcelFormulas))
							{
								throw new Exception("Could not write cell data");
							}
						}
					}
				}
			}
		}
	}
}
