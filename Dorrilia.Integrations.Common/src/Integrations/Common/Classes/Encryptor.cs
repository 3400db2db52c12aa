/*
 * Puts EncryptionHelper's static encrypt and decrypt methods behind the IEncryptor interface. Each
 * method passes its argument straight to the matching static method and returns that method's
 * result unchanged.
 */
namespace Dorrilia.Integrations.Common.Classes
{
    using Dorrilia.Integrations.Common.Extensions;
    using Dorrilia.Integrations.Common.Interfaces;

    public class Encryptor : IEncryptor
    {
        public string Encrypt(byte[] value) => EncryptionHelper.Encrypt(value);

        public string Encrypt(string plainText) => EncryptionHelper.Encrypt(plainText);

        public byte[] Decrypt(string encryptedString) => EncryptionHelper.Decrypt(encryptedString);

        public string DecryptToString(string encryptedString) => EncryptionHelper.DecryptToString(encryptedString);
    }
}
