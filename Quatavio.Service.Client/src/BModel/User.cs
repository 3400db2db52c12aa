/*
 * Plain data holder for a user's string id, Guid, first name and last name.
 */
using System;
namespace Quatavio.Service.Client.BModel
{
    public class User
    {
        public string UserId { get; set; }

        public Guid UserGuid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
