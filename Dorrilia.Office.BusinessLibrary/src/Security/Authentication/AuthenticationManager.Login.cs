using System;
using System.Security;
using System.Threading;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary.Data.Enums;
using Dorrilia.Office.BusinessLibrary.Data.Security;
using Dorrilia.Office.Interfaces.Views;

namespace Dorrilia.Office.BusinessLibrary.Security.Authentication
{
    public partial class AuthenticationManager
    {
        public AuthenticationManager(ILoginDialog loginDialog)
        {
            _loginDialog = loginDialog;
        }

        /// <summary>
        /// Opens a session on the service address with the credentials or ticket; the add-in sets it, as the
        /// <see cref="IService"/> implementation lives above this library.
        /// </summary>
        public static Func<Uri, Credentials, CasTicket, IService> ServiceConnector { get; set; }

        /// <summary>
        /// Signs in to <see cref="LoginState.ServiceLocation"/> and, on success, makes the session the current one.
        /// </summary>
        public static LoginResponse ProcessLogin(string username, SecureString password, CancellationToken cancellationToken, CasTicket ssoToken = null)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                var credentials = ssoToken == null ? new Credentials(username, password) : null;
                var service = ServiceConnector(LoginState.ServiceLocation, credentials, ssoToken);
                cancellationToken.ThrowIfCancellationRequested();

                LoginState.SetService(service);
                LoginState.User = credentials;
                LoginState.Ticket = ssoToken;
                LoginState.LoggedIn = true;
                return new LoginResponse(LoginResultEnum.Success);
            }
            catch (OperationCanceledException)
            {
                return new LoginResponse(LoginResultEnum.UserCancelled);
            }
            catch (Exception e)
            {
                return new LoginResponse(HandleLoginError(e));
            }
        }
    }
}
