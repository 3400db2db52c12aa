namespace Dorrilia.Office.AddIn.Classes
{
    /// <summary>
    /// String encryption of the settings file, on Dorrilia.Integrations.Common's EncryptionHelper.
    /// </summary>
    public static class EncryptionHelper
    {
        public static string Encrypt(string value) => Integrations.Common.Extensions.EncryptionHelper.Encrypt(value);

        public static string Decrypt(string value) => Integrations.Common.Extensions.EncryptionHelper.DecryptToString(value);
    }
}
