namespace Dorrilia.Office.Interfaces.Views
{
    /// <summary>
    /// The login window as the authentication manager drives it.
    /// </summary>
    public interface ILoginDialog
    {
        void SetValidationMessage(string title, string message);

        void ShowValidation();

        void Redraw();

        void UserNameErrorStateLogin(bool isValid);

        void PasswordErrorStateLogin(bool isValid);
    }
}
