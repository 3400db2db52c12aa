/*
 * Each time the authentication repository publishes a token, its value and the server URL are
 * written to the log4net global properties "LogKey" and "LogBaseUrl". A later token overwrites the
 * earlier one.
 */
namespace Dorrilia.Logging.AddinLogger {
    using log4net;
    using Dorrilia.Plugins.Data.Repositories;
    using Dorrilia.Plugins.Data.Models;
    using System;
    using System.Reactive.Linq;

    public class QuatavioLoggingSetter {
        public QuatavioLoggingSetter(IAuthenticationRepository authenticationRepo, string quatavioServerUrl) {
            if (authenticationRepo == null) {
                throw new ArgumentNullException(nameof(authenticationRepo));
            }
            // A whitespace-only URL is rejected as well, and it still throws
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(quatavioServerUrl)) {
                throw new ArgumentNullException(nameof(quatavioServerUrl));
            }

            authenticationRepo.TokenStream.Subscribe((AuthenticationToken token) => {
                GlobalContext.Properties["LogKey"] = token.Value;
                GlobalContext.Properties["LogBaseUrl"] = quatavioServerUrl;
            });
        }
    }
}
