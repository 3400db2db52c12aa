using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Authentication
{
    /// <summary>
    /// The signed-in user and tokens; empty strings when nobody is signed in.
    /// </summary>
    public class AuthenticationState
    {
        public AuthenticationState(LoginState login, string user, string token, string refreshToken, string firstName, string lastName, string ssoId)
        {
            Login = login;
            User = user;
            Token = token;
            RefreshToken = refreshToken;
            FirstName = firstName;
            LastName = lastName;
            SsoId = ssoId;
        }

        /// <summary>
        /// Arguments left null keep the previous value (a null previous state gives null).
        /// </summary>
        public AuthenticationState(AuthenticationState previous, string user = null, string token = null, string refreshToken = null,
            string firstName = null, string lastName = null, LoginState login = null, string ssoId = null)
            : this(login ?? previous?.Login, user ?? previous?.User, token ?? previous?.Token, refreshToken ?? previous?.RefreshToken,
                firstName ?? previous?.FirstName, lastName ?? previous?.LastName, ssoId ?? previous?.SsoId)
        {
        }

        public LoginState Login { get; }
        public string User { get; }
        public string Token { get; }
        public string RefreshToken { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string SsoId { get; }
    }

    /// <summary>
    /// The login form: the user name typed, a request under way or failed, and the server session once connected.
    /// </summary>
    public class LoginState
    {
        public LoginState(string username = "", string sessionId = "", bool request = false, bool failed = false)
        {
            Username = username;
            SessionId = sessionId;
            Request = request;
            Failed = failed;
        }

        public bool Request { get; }
        public bool Failed { get; }

        public string Username { get; }
        public string SessionId { get; set; }
    }
}
