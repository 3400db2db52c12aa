/*
 * LoginReducer keeps the login form's state, building a new LoginState for each handled action and
 * carrying SessionId through every case unchanged.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Authentication.Login
{
    public static class LoginReducers
    {
        public static LoginState InitialLoginState = new LoginState();

        /// <summary>
        /// A request clears the failure; success or failure ends the request.
        /// </summary>
        public static Reducer<LoginState> LoginReducer = (previousState, action) =>
        {
            // A null previous state starts from InitialLoginState, so the first dispatch works
            // before any login state exists.
            var state = previousState ?? InitialLoginState;
            switch (action)
            {
                case UpdateUsernameAction update:
                    return new LoginState(update.Username, state.SessionId, state.Request, state.Failed);
                case LoginRequestAction _:
                    return new LoginState(state.Username, state.SessionId, true, false);
                case LoginActionSuccess _:
                    return new LoginState(state.Username, state.SessionId, false, false);
                case LoginActionFailed _:
                    return new LoginState(state.Username, state.SessionId, false, true);
            }
            // Any other action returns the same instance, so the state is left untouched.
            return state;
        };
    }
}
