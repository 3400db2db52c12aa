using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Spreadsheet.Models;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    /// <summary>
    /// Sends the changes of a SendAndRefreshMessage to each connection's module through the paged write-back, reports the
    /// outcome per connection (SendAndRefreshError/CompleteMessage) and then asks for a refresh of the worksheet.
    /// </summary>
    public class WriteBackController : IWriteBackController
    {
        private readonly IPagedWritebackRepository _writebackRepository;
        private readonly IKernelFacade _kernelFacade;
        private readonly IReactiveMessageQueue _messageQueue;

        public WriteBackController(IPagedWritebackRepository writebackRepository, IKernelFacade kernelFacade, IReactiveMessageQueue messageQueue)
        {
            _writebackRepository = writebackRepository;
            _kernelFacade = kernelFacade;
            _messageQueue = messageQueue;
            _messageQueue.MessageStream<SendAndRefreshMessage>().Subscribe(m => _ = SendAndRefreshAsync(m.ConnectionIds, m.Changes));
        }

        public async Task<bool> SendAndRefreshAsync(IEnumerable<Guid> connectionIds, IEnumerable<CellValueChange> changes)
        {
            var success = true;
            var changeList = changes?.ToList() ?? new List<CellValueChange>();
            foreach (var connectionId in connectionIds ?? Enumerable.Empty<Guid>())
            {
                // The changes panel names its connection by Guid, as the changes controller keys its caches (cleared on the Complete message).
                var connection = _kernelFacade.ConnectionGroupTracker.GetConnection(connectionId);
                var all = connection.PageDimensions.Concat(connection.RowDimensions).Concat(connection.ColumnDimensions).ToList();
                var dimensions = changeList.FirstOrDefault()?.DimensionMembersIds.Set.Select(m => all.First(d => d.Value.Any(v => v.ID == m)).Key.ID).ToList() ?? new List<long>();
                var repository = new BoundPagedWritebackRepository(_writebackRepository, connection.WorkspaceID, connection.ModelID, connection.ModuleID, dimensions, changeList);
                var ok = true;
                try
                {
                    ok = (await repository.WriteBackAsync()).Item1;
                }
                catch (WriteBackException ex)
                {
                    ok = false;
                    // The errors go out with the values the refresh below reads back, which the changes list needs to mark each cell.
                    var guid = connection.Guid;
                    _messageQueue.MessageStream<ActiveWorksheetOnRefreshedMessage>().FirstAsync(m => m.Guid == guid)
                        .Subscribe(m => _messageQueue.Publish(new SendAndRefreshErrorMessage(ex, (guid, m.NewValues), connectionId)));
                }
                _messageQueue.Publish(new SendAndRefreshCompleteMessage(new[] { connectionId }, ok));
                success &= ok;
            }
            _messageQueue.Publish(new RefreshWorksheetMessage());
            return success;
        }
    }
}
