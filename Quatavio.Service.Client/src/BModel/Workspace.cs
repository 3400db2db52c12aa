/*
 * Plain data holder for a workspace with its customer, data center info and auth server id.
 * ToString returns Name.
 */
using System;
using Quatavio.Service.Client.ClientModel;

namespace Quatavio.Service.Client.BModel
{
    public class Workspace
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Customer Customer { get; set; }

        public DataCenterInfo DataCenterInfo { get; set; }

        public string AuthServerId { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
