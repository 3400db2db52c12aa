/*
 * Five long timing values for the stages of a transaction, with no unit stated here.
 */
namespace Quatavio.Service.Client.ClientModel.Data
{
    public class Transaction
    {
        public long Created { get; set; }
        public long Queued { get; set; }
        public long Commenced { get; set; }
        public long Prepared { get; set; }
        public long Completed { get; set; }
    }
}
