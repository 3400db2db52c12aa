/*
 * Data source record in the older settings format; unlike the V1_0 form, it has FriendlyName but
 * no AuthSsoServer, IsReadOnly or FeaturesUrl.
 */
using System;

namespace Dorrilia.Integrations.Common.Settings.Models.Legacy
{
    [Serializable]
    public class DataSourceSettings_Legacy
    {
        public string Name { get; set; }

        public bool IsSso { get; set; }

        public string QuatavioServer { get; set; }

        public string AuthServer { get; set; }

        public string FriendlyName { get; set; }

        public string PasswordResetUrl { get; set; }
        public string Endpoint { get; set; }
    }
}
