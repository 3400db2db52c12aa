namespace Dorrilia.Plugins.Business.Messages
{
    /// <summary>
    /// Asks the authentication refresher to renew the token now, when it is inside its refresh window.
    /// </summary>
    public struct RefreshTokenMessage
    {
    }
}
