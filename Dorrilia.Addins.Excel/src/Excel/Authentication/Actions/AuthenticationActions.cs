using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Authentication.Actions
{
    public class ShowAuthenticateAction : IAction
    {
    }

    public class HideAuthenticateAction : IAction
    {
    }

    /// <summary>
    /// The user closed the login form without signing in.
    /// </summary>
    public class AuthenticateCancelAction : IAction
    {
    }

    /// <summary>
    /// The user signed out: the user fields and the loaded server data are dropped.
    /// </summary>
    public class AuthenticateDisconnectAction : IAction
    {
    }

    public static class AuthenticationActions
    {
        public static ShowAuthenticateAction ShowAuthenticate() => new ShowAuthenticateAction();

        public static HideAuthenticateAction HideAuthenticate() => new HideAuthenticateAction();

        public static AuthenticateCancelAction Cancel() => new AuthenticateCancelAction();

        public static AuthenticateDisconnectAction Disconnect() => new AuthenticateDisconnectAction();
    }
}
