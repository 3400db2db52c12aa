/*
 * Plain data holder carrying three settable string identifiers, with no validation or logic.
 */
namespace Dorrilia.Plugins.Data.Models
{
    public class UserInfo
    {
        public string UserGuid { get; set; }
        public string UserId { get; set; }
        public string CustomerGuid { get; set; }
    }
}
