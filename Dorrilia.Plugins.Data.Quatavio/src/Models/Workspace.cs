/*
 * Maps workspace JSON onto the shared workspace model. Every override forwards to base, so values
 * live there and this class only supplies key names and converter targets for the customer and
 * data centre objects.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <summary>
    /// Maps workspace JSON; nested customer and data centre objects become Quatavio subtypes via
    /// ChangeTypeConverter.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Workspace : Data.Models.Workspace
    {
        /// <summary>
        /// The workspace ID is a Guid, unlike the long IDs of modules and views, so the JSON id
        /// must parse as a GUID. ClientFactory takes an ID of this type.
        /// </summary>
        [JsonProperty("id")]
        public override Guid ID
        {
            get => base.ID;
            set => base.ID = value;
        }

        [JsonProperty("name")]
        public override string Name
        {
            get => base.Name;
            set => base.Name = value;
        }

        [JsonProperty("customer")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(Customer))]
        public override Data.Models.Customer Customer
        {
            get => base.Customer;
            set => base.Customer = value;
        }

        [JsonProperty("dataCenterInfo")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(DataCenter))]
        public override Data.Models.DataCenter DataCenter
        {
            get => base.DataCenter;
            set => base.DataCenter = value;
        }
    }
}
