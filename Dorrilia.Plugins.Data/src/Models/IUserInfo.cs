namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Information about the authenticated user.
    /// </summary>
    public interface IUserInfo
    {
        /// <summary>
        /// Gets the GUID of the user.
        /// </summary>
        string UserGuid { get; }

        /// <summary>
        /// Gets the id of the user.
        /// </summary>
        string UserId { get; }

        /// <summary>
        /// Gets the GUID of the customer the user belongs to.
        /// </summary>
        string CustomerGuid { get; }
    }
}
