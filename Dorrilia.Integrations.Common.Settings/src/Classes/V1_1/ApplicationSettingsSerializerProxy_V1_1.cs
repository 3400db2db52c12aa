/*
 * Loads and saves V1_1 application settings as XML through one shared XmlSerializer. Six data
 * source address fields pass through the injected encryptor: they are decrypted after reading and
 * encrypted before writing. Both public methods catch every exception and report failure only as
 * false, so callers get no error detail.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_1;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_1
{
    /// <summary>
    /// Reads and writes the V1_1 settings XML (root "ApplicationSettings"), with the data source
    /// addresses encrypted on disk as in V1_0.
    /// </summary>
    internal class ApplicationSettingsSerializerProxy_V1_1 : IApplicationSettingsSerializerProxy_V1_1
    {
        private readonly IEncryptor _encryptor;

        public ApplicationSettingsSerializerProxy_V1_1(IEncryptor encryptor)
        {
            _encryptor = encryptor;
        }

        /// <summary>
        /// Built once with an explicit root name, so the root element is ApplicationSettings rather
        /// than the class name. Serializers made with this constructor overload are not cached by
        /// the framework, so the instance is kept static.
        /// </summary>
        private static readonly XmlSerializer Serializer =
            new XmlSerializer(typeof(ApplicationSettings_V1_1), new XmlAttributeOverrides(), Array.Empty<Type>(), new XmlRootAttribute("ApplicationSettings"), null);

        public bool TryDeserialize(string settingsFullFilename, out ApplicationSettings_V1_1 applicationSettings)
        {
            applicationSettings = null;
            try
            {
                string text;
                // The whole file is read into a string first, so the boolean casing can be
                // rewritten before parsing.
                using (var reader = new StreamReader(settingsFullFilename))
                {
                    text = reader.ReadToEnd();
                }

                // As in V1_0: XmlSerializer only reads lowercase booleans.
                using (var reader = new StringReader(text.Replace("=\"True\"", "=\"true\"").Replace("=\"False\"", "=\"false\"")))
                {
                    applicationSettings = Serializer.Deserialize(reader) as ApplicationSettings_V1_1;
                }

                // Any exception from decryption also ends in the catch, so the whole read fails.
                ApplyEncryption(applicationSettings, _encryptor.DecryptToString);
                return applicationSettings != null;
            }
            catch
            {
                applicationSettings = null;
                return false;
            }
        }

        /// <summary>
        /// As in V1_0, the addresses are encrypted in place on the given object.
        /// </summary>
        public bool Serialize(ApplicationSettings_V1_1 settings, string settingsFullFilename)
        {
            try
            {
                // This runs before the file is opened, so the object's addresses are encrypted
                // even when the write then fails.
                ApplyEncryption(settings, _encryptor.Encrypt);
                using (var writer = new StreamWriter(settingsFullFilename))
                {
                    Serializer.Serialize(writer, settings);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private static void ApplyEncryption(ApplicationSettings_V1_1 settings, Func<string, string> transform)
        {
            // A null settings object or a null source list is a no-op. This lets a null
            // deserialize result reach the false return instead of throwing.
            if (settings?.DataSources == null)
            {
                return;
            }

            foreach (var dataSource in settings.DataSources)
            {
                dataSource.AuthServer = transform(dataSource.AuthServer);
                dataSource.AuthSsoServer = transform(dataSource.AuthSsoServer);
                dataSource.QuatavioServer = transform(dataSource.QuatavioServer);
                dataSource.Endpoint = transform(dataSource.Endpoint);
                dataSource.PasswordResetUrl = transform(dataSource.PasswordResetUrl);
                dataSource.FeaturesUrl = transform(dataSource.FeaturesUrl);
            }
        }
    }
}
