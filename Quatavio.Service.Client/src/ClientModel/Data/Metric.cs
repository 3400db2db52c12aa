/*
 * Plain data holder for per-query metrics: workspace, model, user and module ids, counts of cells,
 * line items, dimensions and members, a status code, timings, and the Request and Transaction
 * breakdowns.
 */
using System;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.ClientModel.Data
{
    public class Metric
    {
        public Guid Qid { get; set; }
        public Guid WorkspaceId { get; set; }
        public Guid ModelId { get; set; }
        public Guid UserId { get; set; }
        public long ModuleId { get; set; }
        public int CellCount { get; set; }
        public int CellValueCount { get; set; }
        public int LineItemCount { get; set; }
        public int DimensionCount { get; set; }
        public int MemberCount { get; set; }
        public int StatusCode { get; set; }

        /// <summary>
        /// Timestamps are plain 64-bit integers, with no unit or epoch given here.
        /// </summary>
        public Int64 ReceivedTimestamp { get; set; }
        public long ReturnedTimestamp { get; set; }
        public long Deserialized { get; set; }
        public int Serialized { get; set; }
        public int CoreElapsedTime { get; set; }
        public Request Request { get; set; }
        public Transaction Transaction { get; set; }
    }
}
