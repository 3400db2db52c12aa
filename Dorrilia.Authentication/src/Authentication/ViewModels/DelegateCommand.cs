/*
 * Declares a callback type that takes only the sender and is raised when a user value is set.
 */
namespace Dorrilia.Authentication.ViewModels
{
    public delegate void UserValueSetEvent(object sender);
}
