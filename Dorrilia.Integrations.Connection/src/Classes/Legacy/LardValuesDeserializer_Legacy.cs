/*
 * Recovers a legacy LardValues model from a stored value: the value's text is decrypted, the
 * result is decompressed to bytes, those bytes are read as UTF-8, and the text is parsed as JSON.
 */
using System;
using System.Text;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.Legacy;
using Dorrilia.Integrations.Connection.Models.Legacy;
using Dorrilia.Spreadsheet.Interfaces;
using Newtonsoft.Json;
using IEncryptor = Dorrilia.Integrations.Common.Interfaces.IEncryptor;

namespace Dorrilia.Integrations.Connection.Classes.Legacy
{
    public class LardValuesDeserializer_Legacy : ILardValuesDeserializer_Legacy
    {
        private readonly IEncryptor _encryptor;
        private readonly ICompressor _compressor;
        private readonly Func<string, LardValues_Legacy> _deserializerFunc;

        public LardValuesDeserializer_Legacy(IEncryptor encryptor, ICompressor compressor)
            : this(encryptor, compressor, JsonConvert.DeserializeObject<LardValues_Legacy>)
        {
        }

        internal LardValuesDeserializer_Legacy(IEncryptor encryptor, ICompressor compressor,
            Func<string, LardValues_Legacy> deserializerFunc)
        {
            // All three dependencies are checked here, so a missing one fails at construction
            // instead of on the first Deserialize.
            _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
            _compressor = compressor ?? throw new ArgumentNullException(nameof(compressor));
            _deserializerFunc = deserializerFunc ?? throw new ArgumentNullException(nameof(deserializerFunc));
        }

        /// <summary>
        /// A null value throws from ToString, and failures from decryption, decompression or
        /// parsing pass to the caller uncaught.
        /// </summary>
        public LardValues_Legacy Deserialize(object value) =>
            _deserializerFunc.Invoke(Encoding.UTF8.GetString(_compressor.Decompress(
                _encryptor.Decrypt(value.ToString()))));
    }
}
