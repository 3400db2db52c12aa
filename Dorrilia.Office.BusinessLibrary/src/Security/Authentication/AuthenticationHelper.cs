using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary.Data.Enums;
using Dorrilia.Office.BusinessLibrary.Data.Security;
using Dorrilia.Office.BusinessLibrary.Events;
using Dorrilia.Office.BusinessLibrary.Properties;
using Dorrilia.Office.Interfaces.Views;
using Dorrilia.Office.Utilities;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Office.BusinessLibrary.Security.Authentication
{
    /// <summary>
    /// Exception for ticket timeout.
    /// </summary>
    public class TicketTimeoutException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TicketTimeoutException" /> class.
        /// </summary>
        public TicketTimeoutException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TicketTimeoutException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public TicketTimeoutException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TicketTimeoutException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public TicketTimeoutException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Helper class for authentication functions.
    /// </summary>
    public static class AuthenticationHelper
    {
        /// <summary>
        /// Logger for the <see cref="AuthenticationHelper"/> class.
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<Dorrilia.Plugins.Logging.LoggingProxy.LoggingProxy>().Create();

        /// <summary>Rebuilds a persisted view's customer/workspace/model/module chain over the logged-in user's service.</summary>
        public static void SetViewToUseLoggedInUser(ref View view)
        {
            var service = LoginState.Service;
            var workspace = view?.Model?.Workspace;
            if (service == null || workspace == null || view.Module == null)
            {
                return;
            }
            var customer = workspace.Customer == null ? null : new Customer(service, workspace.Customer.Id, workspace.Customer.Name);
            var model = new Model(new Workspace(service, workspace.Id, workspace.Name) { Customer = customer }, view.Model.Id, view.Model.Name);
            view = new View(model, new Module(model, view.Module.Id, view.Module.Name), view.Id, view.Name);
        }

        /// <summary>
        /// Processes the failed login response.
        /// </summary>
        /// <param name="error">The error.</param>
        public static void ProcessFailedResponse(Exception error)
        {
            // Only a ticket timeout is rethrown to the caller; any other failure while inspecting
            // the error is logged and swallowed.
            try
            {
                HandleLoginError(error);
            }
            catch (TicketTimeoutException te)
            {
                _log.Error("Ticket timed out. ", te);
                throw te;
            }
            catch (Exception e)
            {
                _log.Error($"Error checking login error: {e.Message}", e);
            }
        }

        /// <summary>
        /// Handle the login error.
        /// </summary>
        /// <param name="exception">Exception thrown from Api</param>
        private static void HandleLoginError(Exception exception)
        {
            // Classification uses the innermost exception in the chain, since the transport error
            // is usually wrapped.
            Exception actualException = exception;

            if (exception.InnerException != null)
            {
                Exception caughtException = exception.InnerException;
                while (caughtException.InnerException != null)
                {
                    caughtException = caughtException.InnerException;
                }

                actualException = caughtException;
            }

            // Exact type comparison, so subclasses of WebException are not treated as timeouts.
            if (actualException.GetType() ==  typeof(WebException))
            {
                var webExcpetion = (WebException)actualException;
                if(webExcpetion.Response != null)
                {
                    var message = webExcpetion.Message;
                    var messageCompare = "401";
                    // A 401 is detected by text in the exception message, not by the response
                    // status code.
                    if(message.Contains(messageCompare))
                    {
                        _log.Error($"Ticket timed out.{webExcpetion.Message}");
                        throw new TicketTimeoutException("ticket has timed out", webExcpetion);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Add-in background worker that can be aborted
    /// </summary>
    public class AbortableBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// The logger proxy
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<AbortableBackgroundWorker>().Create();

        public string ThreadName { get; set; }

        /// <summary>
        /// Private field to hold worker thread
        /// </summary>
        private Thread _workerThread;

        /// <summary>
        /// Raises the <see cref="E:System.ComponentModel.BackgroundWorker.DoWork" /> event.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // The thread is captured so Abort can target it; IsThreadAlive reports only whether
            // this reference is still set.
            _workerThread = Thread.CurrentThread;
            try
            {
                if (_workerThread.Name != ThreadName)
                {
                    _workerThread.Name = ThreadName;
                }
                
                Trace.WriteLine($"Doing work for for {ThreadName} - on thread {Thread.CurrentThread.ManagedThreadId}, thread state is {_workerThread.ThreadState}");
                base.OnDoWork(e);
            }
            catch (ThreadAbortException tae)
            {
                _log.Error($"Aborting a background worker thread via thread abort exception, {ThreadName}", tae);

                // Marks the run as cancelled so completion handlers can tell an abort from a
                // normal finish.
                e.Cancel = true; //We must set Cancel property to true!
                // Without ResetAbort the abort exception would be rethrown at the end of this
                // catch and escape the worker.
                Thread.ResetAbort(); //Prevents ThreadAbortException propagation
            }
        }


        /// <summary>
        /// To determine if the thread is alive.
        /// </summary>
        /// <returns><c>true</c> if the thread is alive; otherwise, <c>false</c>.</returns>
        public bool IsThreadAlive()
        {
            // False once Abort has run, even if the thread has not yet stopped; the completion
            // handler relies on this to ignore aborted logins.
            return _workerThread != null;
        }

        /// <summary>
        /// Aborts the login thread.
        /// </summary>
        public void Abort()
        {
            Trace.WriteLine(
                $"Aborting for {ThreadName} - on thread {Thread.CurrentThread.ManagedThreadId}");
            
            if (_workerThread != null)
            {
                // Clearing the field after aborting makes the completion handler skip processing
                // this login's result.
                _workerThread.Abort();
                _workerThread = null;
                // Static flag, so it is shared by all manager instances.
                AuthenticationManager.IsThreadAbortable = false;
            }
        }
    }

    /// <summary>
    /// Class for managing authentication of the user, processing the various inputs to allow playbooks to connect to Dorrilia Services
    /// </summary>
    public partial class AuthenticationManager
    {
        /// <summary>
        /// The logger proxy
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<AuthenticationManager>().Create();

        /// <summary>
        /// Regular expression for email.
        /// </summary>
        private static Regex EmailRegex = new Regex(EMAIL_REGEX_PATTERN);

        /// <summary>
        /// Regular expression pattern used for matching an email address such as username@domain.com
        /// </summary>
        private const string EMAIL_REGEX_PATTERN = @"^\S+@\S+\.\S+$";

        /// <summary>
        /// Number of milliseconds to wait before performing handling the next action of authentication
        /// </summary>
        private const int SUCCESS_IDLE_TIME = 2000;

        /// <summary>
        /// Reference to the <see cref="ILoginDialog"/> interface
        /// </summary>
        private ILoginDialog _loginDialog;

        /// <summary>
        /// The backgrounder
        /// </summary>
        public AbortableBackgroundWorker BackgroundWorker;

        /// <summary>
        /// The login thread
        /// </summary>
        public Thread LoginThread;

        /// <summary>
        /// Indicates if the login thread can be aborted
        /// </summary>
        public static bool IsThreadAbortable = false;

        /// <summary>
        /// Event for when the user is authenticated
        /// </summary>
        public event UserAuthenticatedEventHandler UserAuthenticated;

        /// <summary>
        /// Events for when the sso token has finished being validated.
        /// </summary>
        public event EventHandler SsoTokenValidated;

        /// <summary>
        /// Handle the continuation to the Client validation. Used in the scenario where the addin loads the login xml ui
        /// </summary>
        /// <param name="username">Username to login with</param>
        /// <param name="password">Password to login with</param>
        /// <param name="token">Sso Token to login with</param>
        private void ContinueToClientValidation(string username, SecureString password, Api.Common.CasTicket token)
        {
            var go = true;
            // Without a ticket, username and password must both pass client checks; with a ticket,
            // only its expiry is checked.
            if(token == null)
            {
                var emailGood = ValidateUsername(username);
                var passwordGood = ValidatePassword(password);
                go = emailGood && passwordGood;

                if (!go)
                {
                    HandleClientValidationFailure(emailGood, passwordGood);
                }
            }
            else
            {
                go = HandleTokenValidation(token);
            }
            
            if (go)
            {
                // Raised before the server login starts, so listeners see it even if the server
                // later rejects the credentials.
                OnSsoTokenValidated();
                ContinueToServerValidation(username, password, token);
            }
        }

        /// <summary>
        /// Handle the continuation to the Server validation. ther us after receiving a successful result from client validation
        /// </summary>
        /// <param name="username">Username to login with</param>
        /// <param name="password">Password to login with</param>
        /// <param name="token">Sso Token to login with</param>
        private void ContinueToServerValidation(string username, SecureString password, Api.Common.CasTicket token)
        {
            StartLoginThread(username, password, token);
        }

        /// <summary>
        /// Perform the initial client validation
        /// </summary>
        /// <param name="username">Username to login with</param>
        /// <param name="password">Password to login with</param>
        private ResponseObject<bool> ClientValidation(string username, SecureString password)
        {
            var response = new ResponseObject<bool>();
            var emailGood = ValidateUsername(username);
            var passwordGood = ValidatePassword(password);
            var go = emailGood && passwordGood;

            if (!go)
            {
                response.SetFail("Credential details not valid.");
                return response;
            }

            response.SetSuccess("Credentials are valid");
            return response;
        }

        /// <summary>
        /// Handle the call to the servers. Used in the scenario where the username and password are being provided from 
        /// the playbook call and the client validation portion is already completed before calling the Login(username, password, cancellationToken) method
        /// </summary>
        /// <param name="username">Username to login with</param>
        /// <param name="password">Password to login with</param>
        private void ServerValidation(string username, SecureString password, Api.Common.CasTicket token)
        {
            StartLoginThread(username, password, token);
        }

        /// <summary>
        /// Start a background worker to perform the login to the Dorrilia Api
        /// </summary>
        /// <param name="username">Username to login with</param>
        /// <param name="password">Password to login with</param>
        /// <param name="ssoToken">Sso Token to login with</param>
        private void StartLoginThread(string username, SecureString password, Api.Common.CasTicket ssoToken)
        {
            // A fresh worker per attempt; the previous one is replaced, not reused.
            BackgroundWorker = new AbortableBackgroundWorker();
            BackgroundWorker.ThreadName = "Login";
            BackgroundWorker.WorkerSupportsCancellation = true;
            IsThreadAbortable = true;
            BackgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorkerDoWork);
            BackgroundWorker.RunWorkerCompleted += BackgroundWorkerCompleted;

            // The tuple item order must match the cast in BackgroundWorkerDoWork.
            var vars = Tuple.Create<string, SecureString, Api.Common.CasTicket>(username, password, ssoToken);
            BackgroundWorker.RunWorkerAsync(vars);
        }

        /// <summary>
        /// Handle the Completion of the login attempt of the Dorrilia Api
        /// </summary>
        /// <param name="sender">Event sender - <see cref="BackgroundWorker"/></param>
        /// <param name="e">Event arguments</param>
        private void BackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {                      
            Trace.WriteLine(
                $"Completed for {BackgroundWorker.ThreadName} - on thread {Thread.CurrentThread.ManagedThreadId}");

            // An aborted worker has dropped its thread reference, so its result, if any, is
            // ignored.
            if ((sender as AbortableBackgroundWorker).IsThreadAlive())
            {
                // Tuple shape must match what BackgroundWorkerDoWork stores in e.Result.
                var vars = (Tuple<string, LoginResponse>)e.Result;
                var loginResult = vars.Item2.Result;
                if (loginResult == LoginResultEnum.Success)
                {
                    var userInfo = LoginState.UserInfo;
                    string email = null;
                    if (userInfo != null)
                    {
                        email = userInfo.Email;
                    }
                    FinishSuccessfulLogin(email);
                }
                else
                {
                    HandleServerValidationFailure(vars.Item2.Result);
                }
            }
        }

        /// <summary>
        /// Perform the Login to the Dorrilia Api on a background thread
        /// </summary>
        /// <param name="sender">Event sender - <see cref="BackgroundWorker"/></param>
        /// <param name="e">Event arguments</param>
        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var vars = (Tuple<string, SecureString, Api.Common.CasTicket>)e.Argument;
            // The worker path passes no cancellation token; stopping it relies on Abort instead.
            var loginResult = ProcessLogin(vars.Item1, vars.Item2, CancellationToken.None, vars.Item3);
            var retVar = Tuple.Create<string, LoginResponse>(vars.Item1, loginResult);
            e.Result = retVar;
        }

        /// <summary>
        /// Finish up the Login processing by perform the UserAuthenticated event handling
        /// </summary>
        /// <param name="username">Username to login with</param>
        private void FinishSuccessfulLogin(string username)
        {
            // Apply the successful login.
            string serviceLocation = LoginState.ServiceLocation.ToString();
            OnUserAuthenticated(true);
        }

        /// <summary>
        /// Gets the <see cref="LoginValidationResponse"/> to aid with diplaying succss and error messages to the Login UI. Thisdecouples user experience and changes to language from the authentication management.
        /// </summary>
        /// <param name="loginResult">The Login result achieved from the authentication management.</param>
        /// <returns>An instance of the <see cref="LoginValidationResponse"/> for the specified login result.</returns>
        /// <exception cref="InvalidOperationException">When an unidentified login result has been provided.</exception>
        public static LoginValidationResponse GetLoginValidationResponse(LoginResultEnum loginResult)
        {
            string loginValidationMessage;
            string loginValidationTitle;
            // Only these five results have messages; Success, UserCancelled or any other value
            // throws.
            switch (loginResult)
            {
                case LoginResultEnum.BadRequest:
                    loginValidationMessage = Resources.LoginValidationBadRequest;
                    loginValidationTitle = Resources.LoginValidationBadRequestTitle;
                    break;
                case LoginResultEnum.BadResult:
                    loginValidationMessage = Resources.LoginValidationBadResult;
                    loginValidationTitle = Resources.LoginValidationBadResultTitle;
                    break;
                case LoginResultEnum.InvalidCredentials:
                    loginValidationMessage = Resources.LoginValidationIncorrectCredentials;
                    loginValidationTitle = Resources.LoginValidationIncorrectCredentialsTitle;
                    break;
                case LoginResultEnum.NoNetwork:
                    loginValidationMessage = Resources.LoginValidationNoNetwork;
                    loginValidationTitle = Resources.LoginValidationNoNetworkTitle;
                    break;
                case LoginResultEnum.Timeout:
                    loginValidationMessage = Resources.LoginValidationTimeout;
                    loginValidationTitle = Resources.LoginValidationTimeoutTitle;
                    break;
                default:
                    throw new InvalidOperationException(Resources.AuthenticationServerFailure + loginResult);
            }

            return new LoginValidationResponse(loginValidationTitle, loginValidationMessage);
        }

        /// <summary>
        /// Handles the token validation. Checks the ticket for alternative use cases such as auto renewal if no username/password provided
        /// </summary>
        /// <param name="token">CasTicket provided from validation</param>
        /// <returns>Bool value for if the ticket validation fails</returns>
        private bool HandleTokenValidation(Api.Common.CasTicket token)
        {
            var tokenState = token.StatusEnum;
            // Only an expired ticket is rejected here; any other status is allowed through to the
            // server.
            if (tokenState == Api.Common.TicketStatus.Expired)
            {
                _loginDialog.SetValidationMessage(Resources.LoginValidationBadRequestTitle, Resources.LoginValidationBadRequest);
                _loginDialog.ShowValidation();
                _loginDialog.Redraw();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handle the server validation failures, displays appropriate messaging on UI
        /// </summary>
        /// <param name="loginResult">The result of the authentication server login process,</param>
        private void HandleServerValidationFailure(LoginResultEnum loginResult)
        {
            var loginErrorResponse = GetLoginValidationResponse(loginResult);

            _log.Info($"Login result: {loginResult}", false);
            OnUserAuthenticated(false, loginErrorResponse.ValidationTitle, loginErrorResponse.ValidationMessage);
        }

        /// <summary>
        /// Handle the login error.
        /// </summary>
        /// <param name="loginError">Exception thrown from Api</param>
        /// <returns>Login Result Enum value, indicating the type of error encountered</returns>
        private static LoginResultEnum HandleLoginError(Exception loginError)
        {
            // Defaults to BadResult; only an innermost socket or web exception refines it, and an
            // exception with no inner exception is never inspected further.
            _log.Error(loginError.Message, loginError);
            var result = LoginResultEnum.BadResult;
            Exception actualException = loginError;

            if( loginError.InnerException != null)
            {
                Exception caughtException = loginError.InnerException;
                while (caughtException.InnerException != null)
                {
                    caughtException = caughtException.InnerException;
                }
                actualException = caughtException;

                if (actualException.GetType() == typeof(System.Net.Sockets.SocketException))
                {
                    result = LoginResultEnum.Timeout;
                }
                else if (actualException.GetType() == typeof(WebException))
                {
                    result = HandleWebErrorCodes((WebException)actualException);
                }
            }

            _log.Error($"HandleLoginError: {result}");

            return result;
        }

        /// <summary>
        /// Handle Web Errors 512 and 514. Success criteria defined as 200. Everything else is a bad result, or a known http response status code.
        /// </summary>
        /// <param name="webException">Web Exception thrown from Api</param>
        /// <returns>Login Result Enum conversion of <see cref="TryGetResponseStatus"/></returns>
        private static LoginResultEnum HandleWebErrorCodes(WebException webException)
        {
            _log.Error($"HandleWebErrorCodes: {webException.Message}");

            if (webException.Response == null)
            {
                return LoginResultEnum.BadResult;
            }

            // The custom "http.status" header is checked before the real status code, so values
            // 512 to 514 in it override the HTTP status.
            var headerField = webException.Response.Headers["http.status"];

            switch(headerField) {
                case "512":
                case "513":
                case "514":
                    return LoginResultEnum.BadResult;                    
            }

            // If the response is not an HttpWebResponse this passes null, and reading StatusCode
            // will throw.
            return TryGetResponseStatus(webException.Response as HttpWebResponse);
        }

        /// <summary>
        /// Translate HttpWebResponse status codes into a result that maps to login messaging
        /// </summary>
        /// <param name="response">Web Exception thrown from Api</param>
        /// <returns>Login Result Enum appropriate to status code provided</returns>
        private static LoginResultEnum TryGetResponseStatus(HttpWebResponse response)
        {
            switch (response.StatusCode) {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    return LoginResultEnum.InvalidCredentials;
                case HttpStatusCode.BadRequest:
                    return LoginResultEnum.BadRequest;
                default:
                    return LoginResultEnum.BadResult;
            }
        }

        /// <summary>
        /// Handle the client validation failures, displays appropriate messaging on UI
        /// </summary>
        /// <param name="isUsernameValid">Login Result Enum value, indicating the type of error encountered</param>
        /// <param name="isPasswordValid">Login Result Enum value, indicating the type of error encountered</param>
        private void HandleClientValidationFailure(bool isUsernameValid, bool isPasswordValid)
        {
            // Shown before the message is set; Redraw at the end refreshes the dialog with the
            // final text.
            _loginDialog.ShowValidation();
            string errorMessage = null;
            string validationTitle = null;
            if (!isUsernameValid && !isPasswordValid)
            {
                errorMessage = Resources.LoginValidationInvalidUserNamePassword;
                validationTitle = Resources.LoginValidationInvalidUserNamePasswordTitle;

                _loginDialog.UserNameErrorStateLogin(false);
                _loginDialog.PasswordErrorStateLogin(false);                
            }
            else if (!isUsernameValid)
            {
                _loginDialog.UserNameErrorStateLogin(false);

                errorMessage = Resources.LoginValidationInvalidUserName;
                validationTitle = Resources.LoginValidationInvalidUserNameTitle;
            }
            else if (!isPasswordValid)
            {
                _loginDialog.PasswordErrorStateLogin(false);

                errorMessage = Resources.LoginValidationInvalidUserPassword;
                validationTitle = Resources.LoginValidationInvalidUserPasswordTitle;
            }
            else
            {
                // Reaching here means both inputs were valid, which callers must not pass to a
                // failure handler.
                throw new InvalidOperationException(Resources.AuthenticationCredentialsError);
            }

            _loginDialog.SetValidationMessage(validationTitle, errorMessage);
            _loginDialog.Redraw();
        }
        /// <summary>
        /// Clears login dialog textbox validation errors.
        /// </summary>
        private void ClearLoginDialogTextboxValidationErrors()
        {
            _loginDialog.PasswordErrorStateLogin(true);
            _loginDialog.UserNameErrorStateLogin(true);
            _loginDialog.Redraw();
        }

        /// <summary>
        /// Validates the supplied username check if the provided username is valid
        /// </summary>
        /// <param name="username">The username to validate</param>
        /// <returns>True if the username is valid, False if not</returns>
        private bool ValidateUsername(string username)
        {
            if (username == null)
            {
                username = string.Empty;
            }

            if (username.Length == 0)
            {
                return false;
            }

            return EmailRegex.Match(username).Success;
        }

        /// <summary>
        /// Validates the supplied user password check if the provided password is valid
        /// </summary>
        /// <param name="password">The password to validate</param>
        /// <returns>True if the password is valid, False if not</returns>
        private bool ValidatePassword(SecureString password)
        {
            if (password == null)
            {
                password = new SecureString();
            }

            // Only emptiness is checked; any non-empty password is accepted locally.
            return password.Length > 0;
        }

        /// <summary>
        /// Check if current user email matches the provided service user's email
        /// </summary>
        /// <param name="service">Service object to check</param>
        /// <returns>True if the emails match, False if not</returns>
        /// <exception cref="DorriliaAPIException">Dorrilia API Exception</exception>
        /// <exception cref="DorriliaAPIResponseException">Dorrilia API Response Exception</exception>
        /// <exception cref="DorriliaAPIServerException">Dorrilia API Server Exception</exception>
        /// <exception cref="DorriliaAPIClientException">Dorrilia API Client Exception</exception>
        public static bool IsValidUser(IService service)
        {
            try
            {
                // Only transport errors map to false; other API exceptions, or a null user on
                // either side, escape to the caller.
                return service.GetUser().Email == LoginState.UserInfo.Email;
            }
            catch (Dorrilia.Office.Api.Common.Exceptions.DorriliaAPITransportException)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts string to CAS Ticket.
        /// </summary>
        /// <param name="potentialTicket">String value representing a possible ticket</param>
        /// <returns>CAS Ticket</returns>
        public CasTicket GetCasTicket(string potentialTicket)
        {
            try
            {
                // Any deserialization failure is swallowed, so malformed JSON and empty input both
                // give null.
                if (potentialTicket != null && potentialTicket.Length > 0)
                {
                    var potentialSsoToken = Utility.Serialization.DeserializeFromJson<CasTicket>(Utility.Utility.ToArray(potentialTicket));
                    
                    return potentialSsoToken;
                }
            }
            catch (Exception) {}

            return null;
        }
        /// <summary>
        /// handles logging in through the addin.
        /// </summary>
        /// <param name="token">CAS Ticket to use for login</param>
        public void Login(CasTicket token)
        {
            ContinueToClientValidation(null, null, token);
        }

        /// <summary>
        /// Login to the Dorrilia Api with the provided username and password
        /// </summary>
        /// <param name="username">Username to login with</param>
        /// <param name="password">Password to login with</param>
        public async Task<ResponseObject<bool>> Login(string username, SecureString password, CancellationToken cancellationToken)
        {
            var response = new ResponseObject<bool>();
            try
            {
                var clientResponse = ClientValidation(username, password);
                if(!clientResponse.Successful)
                {
                    response.SetFail(clientResponse.Message);
                    return response;
                }

                LoginResponse loginResult;
                try
                {
                    // Cancellation before or during the run surfaces as TaskCanceledException and
                    // is reported as UserCancelled rather than thrown.
                    loginResult = await Task.Run(() => ProcessLogin(username, password, cancellationToken), cancellationToken);
                }
                catch (TaskCanceledException tce)
                {
                    _log.Warn($"Login cancelled: {tce.Message}");
                    loginResult = new LoginResponse(LoginResultEnum.UserCancelled);
                }

                if (loginResult.Result != LoginResultEnum.Success)
                {
                    response.SetFail(loginResult.Result.ToString());
                    return response;
                }

                response.SetSuccess("User authenticated");
                var userInfo = LoginState.UserInfo;
                if(userInfo != null)
                {
                    string email = userInfo.Email;
                }
            }
            catch (Exception e)
            {
                // Exceptions are captured in the response instead of propagating, so callers must
                // check the response state.
                response.SetException($"User failed authenticated: {e.Message}", e);
            }

            return response;
        }

        /// <summary>
        /// On the user authenticated.
        /// </summary>
        /// <param name="result">Result enum</param>
        /// <param name="title">Title of login attempt</param>
        /// <param name="message">Message result of login attempt</param>
        protected virtual void OnUserAuthenticated(bool result, string title = "", string message = "")
        {
            UserAuthenticated?.Invoke(this, new UserAuthenticatedEventArgs(result, title, message) );
        }

        /// <summary>
        /// On the sso token validated handing.
        /// </summary>
        protected virtual void OnSsoTokenValidated()
        {
            SsoTokenValidated?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
