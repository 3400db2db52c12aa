/*
 * Reads and writes version 1.0 application settings as XML files, encrypting six address fields of
 * every data source on the way out and decrypting them on the way in. TryDeserialize reads the
 * whole file into memory, lowercases capitalised boolean attribute values, deserializes with the
 * shared serializer and then runs ApplyDecryption. Serialize runs ApplyEncryption before writing.
 * Both catch any exception and report failure by returning false. The serializer and the reader
 * and writer are obtained through delegates: the public constructor supplies real file streams,
 * and the internal one accepts substitutes.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Ninject;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0
{
    internal class ApplicationSettingsSerializerProxy_V1_0 : IApplicationSettingsSerializerProxy_V1_0
    {
        /// <summary>
        /// Supplies Encrypt and DecryptToString, and must be able to reverse what it encrypted, or
        /// files written by Serialize will not read back.
        /// </summary>
        private readonly IEncryptor _encryptor;

        private readonly Func<XmlSerializer> _serializeConstructor;

        private readonly Func<string, TextReader> _streamReaderConstructor;

        private readonly Func<string, TextWriter> _streamWriterConstructor;

        /// <summary>
        /// Shared by every instance because XmlSerializer constructors that take an
        /// XmlRootAttribute do not reuse their generated serialization assemblies. The root
        /// override makes the document element ApplicationSettings instead of the class name.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ApplicationSettings_V1_0), new XmlAttributeOverrides(),
            Array.Empty<Type>(), new XmlRootAttribute("ApplicationSettings"), null);

        public ApplicationSettingsSerializerProxy_V1_0(IEncryptor encryptor)
            : this(encryptor,
                () => Serializer, s => new StreamReader(s), s => new StreamWriter(s))
        {
        }

        /// <summary>
        /// Takes the serializer, reader and writer as factories so that reading and writing can
        /// target something other than the file system. The reader and writer factories each
        /// receive the full file name.
        /// </summary>
        internal ApplicationSettingsSerializerProxy_V1_0(IEncryptor encryptor, Func<XmlSerializer> serializeConstructor, Func<string, TextReader> streamReaderConstructor, Func<string, TextWriter> streamWriterConstructor)
        {
            _encryptor = encryptor;
            _serializeConstructor = serializeConstructor;
            _streamReaderConstructor = streamReaderConstructor;
            _streamWriterConstructor = streamWriterConstructor;
        }

        /// <summary>
        /// Deserializes application settings.
        /// </summary>
        /// <param name="settingsFullFilename">The full path of the serialized settings file.</param>
        /// <param name="applicationSettings">The deserialized settings.</param>
        /// <returns>True if deserialization succeeds, false otherwise.</returns>
        public bool TryDeserialize(string settingsFullFilename, out ApplicationSettings_V1_0 applicationSettings)
        {
            // Assigned first so the out parameter has a value even when an exception sends control
            // to the catch block.
            applicationSettings = null;
            try
            {
                var mySerializer = _serializeConstructor();
                using (var myFileStream = _streamReaderConstructor(settingsFullFilename))
                {
                    // XmlSerializer accepts only lowercase xsd:boolean text, so True and False
                    // written elsewhere would fail to parse. Every attribute value exactly equal
                    // to True or False is lowered, for example IsSso="True" becomes IsSso="true".
                    // Element text is not changed.
                    using (TextReader reader = new StringReader(myFileStream.ReadToEnd().Replace("=\"True\"", "=\"true\"").Replace("=\"False\"", "=\"false\"")))
                    {
                        // The as cast gives null when the root does not deserialize to this type.
                        // ApplyDecryption then returns early, and the method still reports true.
                        applicationSettings = mySerializer.Deserialize(reader) as ApplicationSettings_V1_0;
                    }
                    myFileStream.Close();
                }

                // Runs after the reader is disposed and inside the try, so a decryption failure
                // also turns into a false result.
                ApplyDecryption(applicationSettings);
                return true;
            }
            catch
            {
                // Every failure, whether a missing file, malformed XML or an encryptor error, ends
                // here with no exception details for the caller.
                return false;
            }
        }

        public bool Serialize(ApplicationSettings_V1_0 settings, string settingsFullFilename)
        {
            try
            {
                var mySerializer = _serializeConstructor();
                // Encrypts the caller's object in place before writing. After this call the passed
                // settings hold encrypted values, and they stay encrypted even if writing then
                // fails.
                ApplyEncryption(settings);
                using (var myWriter = _streamWriterConstructor(settingsFullFilename))
                {
                    mySerializer.Serialize(myWriter, settings);
                    myWriter.Close();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        
        public void ApplyEncryption(ApplicationSettings_V1_0 settings)
        {
            foreach (var dataSource in settings.DataSources)
            {
                // Only these six properties go through the encryptor; others such as Name, IsSso
                // and IsReadOnly are written as they are.
                dataSource.AuthServer = _encryptor.Encrypt(dataSource.AuthServer);
                dataSource.AuthSsoServer = _encryptor.Encrypt(dataSource.AuthSsoServer);
                dataSource.QuatavioServer = _encryptor.Encrypt(dataSource.QuatavioServer);
                dataSource.Endpoint = _encryptor.Encrypt(dataSource.Endpoint);
                dataSource.PasswordResetUrl = _encryptor.Encrypt(dataSource.PasswordResetUrl);
                dataSource.FeaturesUrl = _encryptor.Encrypt(dataSource.FeaturesUrl);
            }
        }

        public void ApplyDecryption(ApplicationSettings_V1_0 settings)
        {
            // Covers a null result from the cast in TryDeserialize and settings whose DataSources
            // list is null.
            if (settings?.DataSources == null)
            {
                return;
            }
            foreach (var dataSource in settings.DataSources)
            {
                dataSource.AuthServer = _encryptor.DecryptToString(dataSource.AuthServer);
                dataSource.AuthSsoServer = _encryptor.DecryptToString(dataSource.AuthSsoServer);
                dataSource.QuatavioServer = _encryptor.DecryptToString(dataSource.QuatavioServer);
                dataSource.Endpoint = _encryptor.DecryptToString(dataSource.Endpoint);
                dataSource.PasswordResetUrl = _encryptor.DecryptToString(dataSource.PasswordResetUrl);
                dataSource.FeaturesUrl = _encryptor.DecryptToString(dataSource.FeaturesUrl);

                // Backwards compatibility
                if (string.IsNullOrEmpty(dataSource.FeaturesUrl))
                {
                    // Any source whose FeaturesUrl decrypts to null or empty gets the same
                    // feature-service address the factory gives the Default source, whatever that
                    // source's own server is.
                    dataSource.FeaturesUrl = "https://app.vendor.example/a/feature-access-control-service";
                }
            }
        }
    }
}
