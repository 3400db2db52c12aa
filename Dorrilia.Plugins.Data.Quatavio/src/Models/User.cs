/*
 * Maps user JSON onto the shared user model, forwarding each property to base so only the JSON key
 * names are added.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    [ExcludeFromCodeCoverage]
    public class User : Data.Models.User
    {
        [JsonProperty("userGuid")]
        public override Guid ID
        {
            get => base.ID;
            set => base.ID = value;
        }

        [JsonProperty("firstName")]
        public override string Forename
        {
            get => base.Forename;
            set => base.Forename = value;
        }

        [JsonProperty("lastName")]
        public override string Surname
        {
            get => base.Surname;
            set => base.Surname = value;
        }

        /// <summary>
        /// The JSON userId string fills Email, while the user's GUID comes from userGuid into ID;
        /// swapping these keys would put a GUID string into Email and fail to parse ID.
        /// </summary>
        [JsonProperty("userId")]
        public override string Email
        {
            get => base.Email;
            set => base.Email = value;
        }
    }
}
