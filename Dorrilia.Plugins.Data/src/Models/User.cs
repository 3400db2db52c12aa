/*
 * Holds a user's identity: a Guid ID plus forename, surname and email strings.
 */
using System;

namespace Dorrilia.Plugins.Data.Models
{
    public class User
    {
        /// <summary> User ID </summary>
        public virtual Guid ID { get; set; }
        public virtual string Forename { get; set; }
        public virtual string Surname { get; set; }
        public virtual string Email { get; set; }
    }
}
