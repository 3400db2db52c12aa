namespace Quatavio.Service.Client.ClientModel
{
    /// <summary>
    /// Returned as part of a Workspace to tell the client which data centre serves it.
    /// </summary>
    public class DataCenterInfo
    {
        /// <summary>
        /// This is the name of the cloud native data center where the client data will be stored
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This is the base URL where all subsequent calls should be made.
        /// </summary>
        public string ServiceBaseUrl { get; set; }
    }
}
