namespace Dorrilia.Integrations.Common.Interfaces
{
    /// <summary>
    /// Class interface for receiving and upgraded instance of a previously loaded instance.
    /// </summary>
    /// <typeparam name="TCurrent">Upgraded object</typeparam>
    /// <typeparam name="TPrevious">Previously loaded object</typeparam>
    public interface IUpgrader<in TPrevious, TCurrent>
    {
        /// <summary>
        /// Try to retrieve upgraded object.
        /// </summary>
        /// <param name="previous">Previous object state</param>
        /// <param name="tCurrent">Upgraded version of previously loaded object</param>
        /// <returns>Success or failure to retrieve an upgraded version</returns>
        bool TryUpgrade(TPrevious previous, out TCurrent tCurrent);
    }
}
