/*
 * Implements IEncryptor as a thin wrapper: both methods pass their argument unchanged to the
 * static EncryptionHelper and return its result.
 */
using Dorrilia.Integrations.Common.Extensions;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Plugins.Business.Encryption
{
    public class Encryptor : IEncryptor
    {
        public string Encrypt(byte[] value)
        {
            return EncryptionHelper.Encrypt(value);
        }

        public byte[] Decrypt(string encryptedString)
        {
            return EncryptionHelper.Decrypt(encryptedString);
        }
    }
}
