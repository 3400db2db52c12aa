/*
 * Adds a response hook that runs an action when a client response has a given status, then returns
 * that response unchanged.
 */
using System;
using System.Net.Http;

namespace Quatavio.Service.Client
{
    internal static class Extensions
    {
        public static ClientResponse<T> OnClientStatus<T>(this ClientResponse<T> clientResponse, ClientStatus status, Action execute) where T : class
        {
            if(clientResponse.Status == status)
            {
                execute();
            }
            return clientResponse;
        }
    }
}
