/*
 * Turns writable cell values into an encrypted string and back: Serialize runs JSON, UTF-8 bytes,
 * compression, then encryption, and Deserialize undoes those steps in reverse order. Both
 * directions must use the same encryptor and compressor, or the round trip fails.
 */
using System;
using System.Text;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Excel.Cell;
using Dorrilia.Spreadsheet.Interfaces;
using IEncryptor = Dorrilia.Integrations.Common.Interfaces.IEncryptor;
using Newtonsoft.Json;

namespace Dorrilia.Spreadsheet.Excel.Repository
{
    public class WritableValuesSerializer : ISerializer<IWritableValues<(byte, object)>>
    {
        private readonly IEncryptor _encryptor;
        private readonly ICompressor _compressor;
        private readonly Func<object, string> _serializerFunc;
        private readonly Func<string, IWritableValues<(byte, object)>> _deserializerFunc;

        /// <summary>
        /// Json.NET cannot create an interface, so the default deserializer targets the concrete
        /// WritableValues type.
        /// </summary>
        public WritableValuesSerializer(IEncryptor encryptor, ICompressor compressor)
            : this(encryptor, compressor, JsonConvert.SerializeObject, JsonConvert.DeserializeObject<WritableValues<(byte, object)>>)
        {
        }

        /// <summary>
        /// Lets code in the same assembly substitute the JSON functions; every dependency is
        /// null-checked here, so the methods never meet a null field.
        /// </summary>
        internal WritableValuesSerializer(
            IEncryptor encryptor,
            ICompressor compressor,
            Func<object, string> serializerFunc,
            Func<string, IWritableValues<(byte, object)>> deserializerFunc)
        {
            _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
            _compressor = compressor ?? throw new ArgumentNullException(nameof(compressor));
            _serializerFunc = serializerFunc ?? throw new ArgumentNullException(nameof(serializerFunc));
            _deserializerFunc = deserializerFunc ?? throw new ArgumentNullException(nameof(deserializerFunc));
        }

        public string Serialize(IWritableValues<(byte, object)> value)
        {
            var rawData = _serializerFunc.Invoke(value);
            var compressedData = _compressor.Compress(Encoding.UTF8.GetBytes(rawData));
            return _encryptor.Encrypt(compressedData);
        }

        public IWritableValues<(byte, object)> Deserialize(object value)
        {
            // Encryption yields a string, so the stored object is read back through ToString; a
            // null value throws before decryption starts.
            var encryptedData = _encryptor.Decrypt(value.ToString());
            var decompressedData = _compressor.Decompress(encryptedData);
            return _deserializerFunc.Invoke(Encoding.UTF8.GetString(decompressedData));
        }
    }
}
