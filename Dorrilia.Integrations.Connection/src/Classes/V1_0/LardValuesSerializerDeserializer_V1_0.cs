/*
 * Turns a dictionary of last-retrieved values keyed by Guid into a string and back again.
 * Serialize applies JSON, UTF-8 encoding, compression and encryption in that order, and
 * Deserialize undoes them in reverse order. Both sides must therefore use the same encryptor and
 * compressor for a value to round-trip.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;
using Dorrilia.Spreadsheet.Interfaces;
using Newtonsoft.Json;
using IEncryptor = Dorrilia.Integrations.Common.Interfaces.IEncryptor;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    public class LardValuesSerializerDeserializer_V1_0 : ILardValuesSerializerDeserializer_V1_0
    {
        private readonly IEncryptor _encryptor;
        private readonly ICompressor _compressor;
        private readonly Func<Dictionary<Guid, LardValues_V1_0>, string> _serializerFunc;
        private readonly Func<string, Dictionary<Guid, LardValues_V1_0>> _deserializerFunc;

        public LardValuesSerializerDeserializer_V1_0(IEncryptor encryptor, ICompressor compressor)
            : this(encryptor, compressor,
                JsonConvert.DeserializeObject<Dictionary<Guid, LardValues_V1_0>>,
                JsonConvert.SerializeObject)
        {
        }

        /// <summary>
        /// Every dependency is required, so a null one fails here with ArgumentNullException
        /// instead of at first use. The serializer parameter takes object, and contravariance lets
        /// it be stored in the dictionary-typed field.
        /// </summary>
        internal LardValuesSerializerDeserializer_V1_0(IEncryptor encryptor, ICompressor compressor,
            Func<string, Dictionary<Guid, LardValues_V1_0>> deserializerFunc,
            Func<object, string> serializerFunc)
        {
            _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
            _compressor = compressor ?? throw new ArgumentNullException(nameof(compressor));
            _deserializerFunc = deserializerFunc ?? throw new ArgumentNullException(nameof(deserializerFunc));
            _serializerFunc = serializerFunc ?? throw new ArgumentNullException(nameof(serializerFunc));
        }

        public string Serialize(Dictionary<Guid, LardValues_V1_0> value)
        {
            var serializedValue = _serializerFunc(value);

            var compressedValue = _compressor.Compress(Encoding.UTF8.GetBytes(serializedValue));

            return _encryptor.Encrypt(compressedValue);
        }

        /// <summary>
        /// value is turned into a string with ToString before decryption, so a null value throws
        /// NullReferenceException. Decryption must come before decompression because encryption was
        /// the last step of Serialize.
        /// </summary>
        public Dictionary<Guid, LardValues_V1_0> Deserialize(object value)
        {
            var decryptedValue = _encryptor.Decrypt(value.ToString());
            var decompressedValue = _compressor.Decompress(decryptedValue);
            var deserializedValue = _deserializerFunc(Encoding.UTF8.GetString(decompressedValue));
            return deserializedValue;
        }
    }
}
