/*
 * Each token that the authentication repository publishes overwrites the log4net global properties
 * LogKey and LogBaseUrl. Log events written afterwards therefore carry the latest token value and
 * the server URL given to the constructor.
 */
using System;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using log4net;
using log4net.Util;

namespace Dorrilia.Plugins.Business
{
    public class QuatavioLoggingSetter
    {
        public QuatavioLoggingSetter(IAuthenticationRepository authenticationRepo, string quatavioServerUrl)
        {
            if (authenticationRepo == null) throw new ArgumentNullException(nameof(authenticationRepo));

            // A null, empty or whitespace URL is rejected here, so the properties are never set
            // with a blank base URL.
            if (string.IsNullOrWhiteSpace(quatavioServerUrl))
                throw new ArgumentNullException(nameof(quatavioServerUrl));

            authenticationRepo.TokenStream.Subscribe(authenticationToken =>
            {
                GlobalContext.Properties["LogKey"] = authenticationToken.Value;
                GlobalContext.Properties["LogBaseUrl"] = quatavioServerUrl;
            });
        }
    }
}
