namespace Dorrilia.Authentication.Views
{
    /// <summary>
    /// The sign-in window (SSO or basic) bound for the PowerPoint add-in.
    /// </summary>
    public interface IAuthenticationView
    {
    }
}
