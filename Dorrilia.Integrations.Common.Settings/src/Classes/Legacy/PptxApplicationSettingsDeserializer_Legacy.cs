/*
 * Reads a PowerPoint add-in settings XML file into an ApplicationSettings_Legacy object.
 * TryDeserialize loads the document, reads the root element's Encrypted flag, and fills proxy
 * settings, data sources, the selected source name, feature flags and update delay settings in
 * that order. The private Read helpers turn missing nodes or attributes into the defaults the
 * caller passes, decrypt values on request, and log and swallow their own exceptions. Other
 * failures reach TryDeserialize's catch, which logs them and returns false.
 * ProxyResolverSettingsSerializer is assigned inside TryDeserialize and must be set before
 * LoadProxySettingsFromFile runs, or that method returns default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Serializers;
using Dorrilia.Integrations.Common.Extensions;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.Legacy;
using Dorrilia.Integrations.Common.Settings.Models.Legacy;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Classes.Legacy
{
    /// <inheritdoc cref="IPptxApplicationSettingsDeserializer_Legacy"/>
    internal class PptxApplicationSettingsDeserializer_Legacy : IPptxApplicationSettingsDeserializer_Legacy
    {
        private readonly bool _isOverrideFile;
        /// <summary>
        /// Root element name. Every XPath below starts with it, so each section is found only when
        /// this element is the document element.
        /// </summary>
        private const string DorriliaSettingsXmlKey = "DorriliaPowerPointAddIn";
        private readonly ILoggingProxy _log;
        /// <summary>
        /// Assigned on every TryDeserialize call before proxy loading, and
        /// LoadProxySettingsFromFile returns default while it is null.
        /// </summary>
        private IProxyResolverSettingsSerializer ProxyResolverSettingsSerializer { get; set; }
 
        /// <summary>
        /// Initializes new Application Settings Deserializer to work with power point
        /// </summary>
        /// <param name="loggingFactory"></param>
        public PptxApplicationSettingsDeserializer_Legacy(ILoggingFactory<PptxApplicationSettingsDeserializer_Legacy> loggingFactory)
        {
            _log = loggingFactory.Create();
        }

        /// <summary>
        /// Try extract <see cref="ApplicationSettings_Legacy" /> from specific xml file
        /// </summary>
        public bool TryDeserialize(string fileName, out ApplicationSettings_Legacy applicationSettings)
        {
            // The out parameter gets a fresh object before any check, so it holds a value on every
            // return path. After a caught exception the partly filled object comes back with
            // false.
            applicationSettings = new ApplicationSettings_Legacy();

            // A null, empty or missing path returns false without logging anything.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return false;
            }

            try
            {
                ProxyResolverSettingsSerializer = new XmlSerializer();
                var applicationSettingsFile = new XmlDocument();
                // A malformed or unreadable file throws here, and the catch at the end logs it and
                // returns false.
                applicationSettingsFile.Load(fileName);

                //get settings parent node.
                var applicationSettingsXmlNode = applicationSettingsFile.SelectSingleNode(DorriliaSettingsXmlKey);

                //determine if settings should be encrypted
                var isEncrypted = ReadXMLBooleanAttribute(applicationSettingsXmlNode, "Encrypted", true, false);

                // The file is loaded a second time inside LoadProxySettingsFromFile. A missing
                // ProxySupport element yields null, which the cast passes through. A result of
                // another IProxyResolverSettings type throws InvalidCastException, which is caught
                // below.
                applicationSettings.ProxySettings = (Dorrilia.Extensions.ProxyResolver.Settings.ProxyResolverSettings)LoadProxySettingsFromFile(fileName);

                if (_isOverrideFile)
                {
                    applicationSettings.QuatavioTimeoutSettings = new QuatavioTimeoutSettings_Legacy
                    {
                        QuatavioTimeoutMinutes = ToDouble(ReadXMLStringElement(applicationSettingsXmlNode, "QuatavioTimeoutMinutes",
                            "30.0", false)),
                        RefreshWindowMinutes = ToDouble(ReadXMLStringElement(applicationSettingsXmlNode,
                            "RefreshWindowMinutes", "20.0", false))
                    };
                }

                //Get list of data sources
                var dataSourceXmlNode =
                    applicationSettingsFile.SelectSingleNode($"{DorriliaSettingsXmlKey}/ServerSettings") as XmlElement;

                //guard statement - no data sources defined, an empty section is read.
                if (dataSourceXmlNode == null || dataSourceXmlNode.ChildNodes.Count == 0)
                {
                    // DataSources and the selected name are then left at their initial values;
                    // features and the update delay are still read.
                    dataSourceXmlNode = applicationSettingsFile.CreateElement("ServerSettings");
                }

                //Data sources found
                if (dataSourceXmlNode.ChildNodes.Count > 0)
                {
                    // Add in the loop below needs a list, and the loop only runs when this branch
                    // has created one.
                    applicationSettings.DataSources = new List<DataSourceSettings_Legacy>();
                }

                //read each data source item
                foreach (XmlNode node in dataSourceXmlNode.ChildNodes)
                {
                    // Every child node produces one entry whatever its element name, and
                    // attributes it lacks fall back to the defaults given here.
                    var name = ReadXMLStringAttribute(node, "Name", string.Empty, false);
                    // isEncrypted is true only when the root element exists and its Encrypted
                    // attribute is missing or parses as true. A missing root element or a value
                    // such as "yes" gives false, so the values are then read as plain text.
                    var quatavioServer = ReadXMLStringAttribute(node, "QUATAVIO", string.Empty, isEncrypted);
                    if (quatavioServer.EndsWith("/"))
                    {
                        // TrimEnd removes every trailing slash, not just one; for example "abc//"
                        // becomes "abc".
                        quatavioServer = quatavioServer.TrimEnd('/');
                    }

                    // IsSSO defaults to true when absent, which selects the FriendlyName branch
                    // below and leaves PasswordResetUrl empty.
                    var isSso = ReadXMLBooleanAttribute(node, "IsSSO", true, false);
                    var authServer = ReadXMLStringAttribute(node, "Auth", string.Empty, isEncrypted);
                    if (authServer.EndsWith("/"))
                    {
                        authServer = authServer.TrimEnd('/');
                    }

                    var passwordResetUrl = isSso ? string.Empty : ReadXMLStringAttribute(node, "Reset", string.Empty, isEncrypted);
                    var friendlyName = isSso ? ReadXMLStringAttribute(node, "FriendlyName", string.Empty, isEncrypted) : string.Empty;
                    // When the attribute is missing, the default endpoint is returned as is and is
                    // never passed through decryption, even when isEncrypted is true.
                    var endpoint = ReadXMLStringAttribute(node, "Endpoint", "/extensions/0/3/", isEncrypted);

                    applicationSettings.DataSources.Add(new DataSourceSettings_Legacy
                    {
                        Name = name,
                        QuatavioServer = quatavioServer,
                        IsSso = isSso,
                        AuthServer = authServer,
                        PasswordResetUrl = passwordResetUrl,
                        FriendlyName = friendlyName,
                        Endpoint = endpoint
                    });
                }

                // Selected is read from the ServerSettings element itself. If no data source has
                // that name the result is null, and an empty Selected matches an entry whose Name
                // is also empty.
                var selectedDataSourceName = ReadXMLStringAttribute(dataSourceXmlNode, "Selected", string.Empty, false);
                applicationSettings.SelectedDataSourceName = applicationSettings.DataSources
                    .FirstOrDefault(i => i.Name == selectedDataSourceName)?.Name;

                // Get feature settings from config onboarding entries. 
                var featuresXmlNode =
                    applicationSettingsFile.SelectSingleNode($"{DorriliaSettingsXmlKey}/Features") as XmlElement;

                // If exists read each feature setting.
                if (featuresXmlNode != null && featuresXmlNode.HasChildNodes)
                {
                    foreach (XmlNode node in featuresXmlNode.ChildNodes)
                    {
                        var name = ReadXMLStringAttribute(node, "Name", string.Empty, false);
                        // A missing Enabled gives false, and so does one that does not parse as a
                        // boolean.
                        var enabled = ReadXMLBooleanAttribute(node, "Enabled", false, false);

                        // Entries already in Features are matched by name. If the file lists a
                        // name twice, the later entry's value wins.
                        var setting = applicationSettings.Features.FirstOrDefault(i => i.Name == name);
                        if (setting == null)
                        {
                            applicationSettings.Features.Add(new FeatureSettings_Legacy { Name = name, IsEnabled = enabled});
                        }
                        else if (setting.IsEnabled != enabled)
                        {
                            // Only override the built in setting if it's value differs to the value in a config file.
                            setting.IsEnabled = enabled;
                        }
                    }
                }

                // Get update delay settings from config onboarding entries. 
                var updatesDelayXmlNode =
                    applicationSettingsFile.SelectSingleNode($"{DorriliaSettingsXmlKey}/UpdateDelay") as XmlElement;

                // If exists read update delay settings.
                if (updatesDelayXmlNode != null)
                {
                    // Date is parsed with the invariant culture, and on failure the current local
                    // time is used. Duration goes through TimeSpan.Parse, for example "1.02:00:00"
                    // gives 1 day 2 hours. A missing or invalid Duration throws, and the whole
                    // read then returns false.
                    UpdateDelaySettings_Legacy setting = new UpdateDelaySettings_Legacy() {
                        UpdateDelayDate = DateTime.TryParse(
                            ReadXMLStringAttribute(updatesDelayXmlNode, "Date", "", false), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime deferUntil)
                                ? deferUntil
                                : DateTime.Now,
                        UpdateDelayDuration = TimeSpan.Parse(ReadXMLStringAttribute(updatesDelayXmlNode, "Duration", "", false))
                    };
                    applicationSettings.UpdateDelay = setting;
                }

                return true;
            }
            catch (Exception e)
            {
                // Only the message and the inner exception are logged, not the stack trace.
                _log.Error(
                    $"TryDeserialize failed. Exception caught:{e.Message}, {e.InnerException}");

                return false;
            }
        }

        /// <summary>
        /// Read Value From Node with decryption if needed.
        /// </summary>
        /// <param name="parentNode">Parent Node</param>
        /// <param name="name">Child Node name</param>
        /// <param name="defaultValue">Default Value if value not found</param>
        /// <param name="decrypt">True if value should be decrypted</param>
        /// <returns></returns>
        private string ReadXMLStringElement(XmlNode parentNode, string name, string defaultValue, bool decrypt = true)
        {
            try
            {
                // name is evaluated as a relative XPath, so the first matching child element is
                // used. A null parent also returns the default.
                var node = parentNode?.SelectSingleNode(name);
                if (node == null)
                {
                    return defaultValue;
                }

                // A decryption failure in DecryptToString is caught below and turned into the
                // default.
                return decrypt ? node.InnerText.DecryptToString() : node.InnerText;
            }
            catch (Exception e)
            {
                _log.Error(
                    $"ReadXMLStringElement failed. Exception caught:{e.Message}, {e.InnerException}"
                );
                return defaultValue;
            }
        }

        /// <summary>
        /// Read Value From Attributes with decryption if needed.
        /// </summary>
        /// <param name="parentNode">Parent Node</param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Default Value if value not found</param>
        /// <param name="decrypt">True if value should be decrypted</param>
        /// <returns></returns>
        private string ReadXMLStringAttribute(XmlNode parentNode, string attribute, string defaultValue, bool decrypt = true)
        {
            try
            {
                // A null node, or a node without an attribute collection such as a text or comment
                // node, falls through to the default at the end.
                if (parentNode?.Attributes != null)
                {
                    var xmlAttribute = parentNode.Attributes[attribute];
                    if (xmlAttribute == null)
                    {
                        return defaultValue;
                    }

                    // A decryption failure is logged and the default is returned instead.
                    return decrypt ? xmlAttribute.Value.DecryptToString() : xmlAttribute.Value;
                }
            }
            catch (Exception e)
            {
                _log.Error(
                    $"ReadXmlStringAttribute failed. Exception caught:{e.Message}, {e.InnerException}"
                );
            }

            return defaultValue;
        }

        /// <summary>
        /// Read Value From Attributes with decryption if needed.
        /// </summary>
        /// <param name="node">Node</param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Default Value if value not found</param>
        /// <param name="decrypt">True if value should be decrypted</param>
        /// <returns></returns>
        private bool ReadXMLBooleanAttribute(XmlNode node, string attribute, bool defaultValue, bool decrypt = true)
        {
            try
            {
                // A null node, or one without attributes, reaches the return false below rather
                // than the default.
                if (node?.Attributes != null)
                {
                    var xmlAttribute = node.Attributes[attribute];
                    if (xmlAttribute == null)
                    {
                        return defaultValue;
                    }

                    var value = decrypt ? xmlAttribute.Value.DecryptToString() : xmlAttribute.Value;
                    // bool.TryParse accepts "true" or "false" in any letter case. Any other
                    // present value, for example "1", falls through to false.
                    if (bool.TryParse(value, out var boolean))
                    {
                        return boolean;
                    }
                }

                // The default is used only for a missing attribute or a caught exception. A null
                // node and an unparsable value both return false.
                return false;
            }
            catch (Exception e)
            {
                _log.Error(
                    $"ReadXMLBooleanAttribute failed. Exception caught:{e.Message}, {e.InnerException}"
                );
            }

            // Reached only after an exception, for example from decryption.
            return defaultValue;
        }

        /// <summary>
        /// Load Proxy Settings from file.
        /// </summary>
        /// <param name="filename">Settings file name</param>
        /// <returns></returns>
        private IProxyResolverSettings LoadProxySettingsFromFile(string filename)
        {
            // The serializer is checked first, so calls made before TryDeserialize assigns it
            // return default.
            if (ProxyResolverSettingsSerializer == null)
            {
                return default;
            }

            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return default;
            }

            try
            {
                var doc = new XmlDocument();
                // The document is loaded again here rather than reused from TryDeserialize, and
                // load errors are logged and give default.
                doc.Load(filename);

                //read proxy settings from file
                var node =
                    doc.SelectSingleNode($"{DorriliaSettingsXmlKey}/ProxySupport") as XmlElement;

                // The serializer receives the whole ProxySupport element as XML text, including
                // the element's own tag.
                return node != null ? ProxyResolverSettingsSerializer.DeserializeFromXml(node.OuterXml) : default;
            }
            catch (Exception e)
            {
                _log.Error(
                    $"LoadProxySettingsFrpmFile failed. Exception caught:{e.Message}, {e.InnerException}"
                );
                return default;
            }
        }

        /// <summary>
        /// Parses with the current culture. Text that fails to parse returns defaultValue, and a
        /// null defaultValue gives 0. For example, "abc" gives 0, and "20.0" gives 20 under a
        /// culture whose decimal separator is a point.
        /// </summary>
        internal double ToDouble(string myString, double? defaultValue = 0)
        {
            if (Double.TryParse(myString, out double result))
            {
                return result;
            }
            else
            {
                return defaultValue ?? 0;
            }
        }
    }
}
