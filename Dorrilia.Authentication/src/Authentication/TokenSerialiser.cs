/*
 * Saves a ClientToken as JSON to a file and loads it back; StoreToken and ReadToken are the two
 * ends of that round trip. A blank filename or a null token throws ArgumentNullException, while
 * I/O or parse errors become false or null.
 */
namespace Dorrilia.Authentication
{
    using System;
    using System.IO;
    using Newtonsoft.Json;
    using TokenModel;

    public class TokenSerialiser
    {
        public static bool StoreToken(string filename, ClientToken token)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }

            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            try
            {
                // File.Create overwrites any existing file, so the stored token replaces the
                // previous one.
                var fileToken = File.Create(filename);

                fileToken.Position = 0;

                // Encoded with the char-truncating ToArray, so the file holds one byte per JSON
                // character.
                var data = JsonConvert.SerializeObject(token).ToArray();
                fileToken.Write(data, 0, data.Length);
                fileToken.Flush(true);
                fileToken.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static ClientToken ReadToken(string filename)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }

            try
            {
                using (var fileToken = new StreamReader(File.OpenRead(filename)))
                {
                    // A missing file or invalid JSON ends in the catch and returns null.
                    return JsonConvert.DeserializeObject<ClientToken>(fileToken.ReadToEnd());
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
