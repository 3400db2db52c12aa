/*
 * Actions of the login form: a request starting, the server accepting the sign-in with the user's
 * tokens and names, a failure, and each edit of the user name field. LoginReducer turns them into
 * the form's Request, Failed and Username values.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Authentication.Login
{
    /// <summary>
    /// Sign-in accepted by the server: the tokens and the user it names.
    /// </summary>
    public class LoginActionSuccess : IAction
    {
        /// <summary>
        /// Only stores its arguments; LoginReducer reads none of them, so the form's Username stays
        /// what the user typed.
        /// </summary>
        public LoginActionSuccess(string token, string refreshToken, string password, string username, string firstName, string lastName, string ssoId)
        {
            Token = token;
            RefreshToken = refreshToken;
            Password = password;
            Username = username;
            FirstName = firstName;
            LastName = lastName;
            SsoId = ssoId;
        }

        public string Token { get; }
        public string RefreshToken { get; }
        public string Password { get; }
        public string Username { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string SsoId { get; }
    }

    public class LoginActionFailed : ErrorLogAction
    {
    }

    public class LoginRequestAction : IAction
    {
    }

    public class UpdateUsernameAction : IAction
    {
        public UpdateUsernameAction(string username)
        {
            Username = username;
        }

        public string Username { get; }
    }
}
