/*
 * Holds sign-in results: LoginResponse carries the outcome code, and LoginValidationResponse
 * carries a title and message for showing a failed validation to the user.
 */
using Dorrilia.Office.BusinessLibrary.Data.Enums;

namespace Dorrilia.Office.BusinessLibrary.Data.Security
{
    public class LoginResponse
    {
        public LoginResponse(LoginResultEnum result)
        {
            Result = result;
        }

        public LoginResultEnum Result { get; }
    }

    public class LoginValidationResponse
    {
        public LoginValidationResponse(string validationTitle, string validationMessage)
        {
            ValidationTitle = validationTitle;
            ValidationMessage = validationMessage;
        }

        public string ValidationTitle { get; }

        public string ValidationMessage { get; }
    }
}
