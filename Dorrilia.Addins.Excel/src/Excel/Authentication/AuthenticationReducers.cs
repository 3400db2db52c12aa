/*
 * Reduces authentication state for a Redux-style store. Every action first goes through the login
 * reducer; a successful login then replaces the user fields, and a disconnect or cancel resets
 * everything to the initial state. The login sub-state computed at the start is written over the
 * result last.
 */
using Dorrilia.Addins.Excel.Authentication.Actions;
using Dorrilia.Addins.Excel.Authentication.Login;
using FenmeLia;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Authentication
{
    public static class AuthenticationReducers
    {
        public static AuthenticationState InitialAuthenticationState =
            new AuthenticationState(
                LoginReducers.InitialLoginState,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                null);

        public static Reducer<AuthenticationState> AuthenticationReducer =
            new Reducer<AuthenticationState>((previousState, action) =>
            {
                // A null previous state is treated as the initial state, so the first dispatch
                // starts from empty strings and the initial login state.
                AuthenticationState state = previousState ?? InitialAuthenticationState;

                // This is computed from the login sub-state before either branch runs. The final
                // return writes it over whatever login value the branches set, including the one
                // from a reset.
                LoginState loginState = LoginReducers.LoginReducer.Invoke(state.Login, action);

                if (action is LoginActionSuccess successAction)
                {
                    state = new AuthenticationState(previousState, successAction.Username, "token", successAction.RefreshToken, successAction.FirstName, successAction.LastName, LoginReducers.InitialLoginState, successAction.SsoId);
                }

                if (action is AuthenticateDisconnectAction || action is AuthenticateCancelAction)
                {
                    state = InitialAuthenticationState;
                }

                return new AuthenticationState(state,
                    login: loginState);
            });
    }
}
