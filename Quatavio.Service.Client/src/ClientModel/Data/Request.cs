/*
 * Four long timing values for a request, with no unit stated here.
 */
namespace Quatavio.Service.Client.ClientModel.Data
{
    public class Request
    {
        public long Created { get; set; }

        public long Sent { get; set; }

        public long Returned { get; set; }

        public long Elapsed { get; set; }
    }
}
