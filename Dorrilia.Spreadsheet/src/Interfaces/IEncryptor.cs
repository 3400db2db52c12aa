namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// Interface for encrypting strings
    /// </summary>
    public interface IEncryptor
    {
        /// <summary>
        /// Encrypts a given byte[] to a string
        /// </summary>
        /// <param name="value">The bytes to encrypt into a string</param>
        /// <returns>An encrypted string</returns>
        string Encrypt(byte[] value);

        /// <summary>
        /// Decrypts a given encoded string to a byte[]
        /// </summary>
        /// <param name="encryptedString">An encrypted string</param>
        /// <returns>An array of bytes</returns>
        byte[] Decrypt(string encryptedString);
    }
}
