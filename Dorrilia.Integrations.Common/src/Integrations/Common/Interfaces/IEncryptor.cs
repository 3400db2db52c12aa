/*
 * Encryption contract that takes bytes or text and returns a string, with matching byte and string
 * decryptions.
 */
using System.Security;

namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface IEncryptor
    {
        string Encrypt(byte[] value);

        string Encrypt(string plainText);

        byte[] Decrypt(string encryptedString);

        string DecryptToString(string encryptedString);
    }
}
