/*
 * Reads the older XML settings file into an ApplicationSettings_Legacy object. TryDeserialize
 * loads the document and reads the root's Encrypted flag. It then fills proxy, timeout, default
 * workbook, data source, feature and update-delay settings in turn, using private read helpers
 * that fall back to a default instead of throwing. Proxy settings come from a second load of the
 * same file in LoadProxySettingsFromFile, which needs the serializer property that TryDeserialize
 * assigns first. Any exception outside the helpers is logged and turns the whole call into false.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Serializers;
using Dorrilia.Extensions.ProxyResolver.Settings;
using Dorrilia.Integrations.Common.Extensions;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.Legacy;
using Dorrilia.Integrations.Common.Settings.Models.Legacy;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Classes.Legacy
{
    internal class ApplicationSettingsDeserializer_Legacy : IApplicationSettingsDeserializer_Legacy, IDeserializerProxy<ApplicationSettings_Legacy>
    {
        /// <summary>
        /// Gates whether TryDeserialize reads the timeout elements from the root node.
        /// </summary>
        private readonly bool _isOverrideFile;
        /// <summary>
        /// Name of the root element. The XPath strings in TryDeserialize and
        /// LoadProxySettingsFromFile repeat it as a literal prefix, so renaming it means changing
        /// them too.
        /// </summary>
        private const string DorriliaSettingsXmlKey = "DorriliaExcelAddInSettings";
        private readonly ILoggingProxy _log;
        /// <summary>
        /// Assigned at the start of each TryDeserialize; LoadProxySettingsFromFile returns null
        /// while it is unset.
        /// </summary>
        private IProxyResolverSettingsSerializer ProxyResolverSettingsSerializer { get; set; }

        public ApplicationSettingsDeserializer_Legacy(ILoggingFactory<ApplicationSettingsDeserializer_Legacy> loggingFactory)
        {
            _log = loggingFactory.Create();
        }

        /// <summary>
        /// Returns false with a fresh, empty settings object when the path is empty or the file is
        /// missing. Once parsing starts, the out object is filled in place, so after a caught
        /// exception the caller gets false together with whatever sections were read before the
        /// failure.
        /// </summary>
        public bool TryDeserialize(string fileName, out ApplicationSettings_Legacy applicationSettings)
        {
            applicationSettings = new ApplicationSettings_Legacy();
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return false;
            }

            try
            {
                // Must be assigned before LoadProxySettingsFromFile below, which returns null
                // without a serializer.
                ProxyResolverSettingsSerializer = new XmlSerializer();
                var settingsFile = new XmlDocument();
                settingsFile.Load(fileName);
                // Null if the document root has another name; the read helpers then return their
                // fallbacks for every read from it.
                var mainNode = settingsFile.SelectSingleNode(DorriliaSettingsXmlKey);

                // A root element without the attribute counts as encrypted, so QUATAVIO, Auth,
                // Reset, FriendlyName and Endpoint values are then decrypted. A missing root gives
                // false instead, because ReadXMLBooleanAttribute returns false, not the default,
                // when the node or its attributes are null.
                var encryptFlag = ReadXMLBooleanAttribute(mainNode, "Encrypted", true, false);

                // Reads the file a second time for the ProxySupport element. A null result stays
                // null through the cast, but a result of another implementing type throws and
                // lands in the catch.
                applicationSettings.ProxySettings = (ProxyResolverSettings)LoadProxySettingsFromFile(fileName);

                // In case not read from default file, try to read from override file
                // ==================================================================
                if (_isOverrideFile)
                {
                    applicationSettings.QuatavioTimeoutSettings = new QuatavioTimeoutSettings_Legacy()
                    {
                        QuatavioTimeoutMinutes = ToDouble(ReadXMLStringElement(mainNode, "QuatavioTimeoutMinutes", "30.0", false)),
                        RefreshWindowMinutes = ToDouble(ReadXMLStringElement(mainNode, "RefreshWindowMinutes", "20.0", false))
                    };
                }

                var defaultWBNode = settingsFile.SelectSingleNode("DorriliaExcelAddInSettings/DefaultWorkbookSettings") as XmlElement;
                // Each missing attribute keeps the value already held by WorkbookSettings, because
                // the current property is passed as the default before the new object replaces it.
                // An attribute present with a non-boolean value gives false.
                if (defaultWBNode != null)
                {
                    // read default workbook settings from default settings file
                    applicationSettings.WorkbookSettings = new WorkbookSettings_Legacy()
                    {
                        PreserveExcelFormatting = ReadXMLBooleanAttribute(defaultWBNode, "PreserveExcelFormatting",
                            applicationSettings.WorkbookSettings.PreserveExcelFormatting, false),
                        PreserveExcelFormulas = ReadXMLBooleanAttribute(defaultWBNode, "PreserveExcelFormulas",
                            applicationSettings.WorkbookSettings.PreserveExcelFormulas, false),
                        ApplyDorriliaStyling = ReadXMLBooleanAttribute(defaultWBNode, "ApplyDorriliaStyling",
                            applicationSettings.WorkbookSettings.ApplyDorriliaStyling, false),
                        InsertNewMembersOnRefresh = ReadXMLBooleanAttribute(defaultWBNode, "InsertNewMembersOnRefresh",
                            applicationSettings.WorkbookSettings.InsertNewMembersOnRefresh, false),
                        DisplayConnectionDetails = ReadXMLBooleanAttribute(defaultWBNode, "DisplayConnectionDetails",
                            applicationSettings.WorkbookSettings.DisplayConnectionDetails, false)
                    };
                }

                var dataSources = settingsFile.SelectSingleNode("DorriliaExcelAddInSettings/DataSources") as XmlElement;
                // With no data sources an empty section is read, so Features and UpdateDelay below
                // are still read.
                if (dataSources == null || dataSources.ChildNodes.Count == 0)
                {
                    // The created element is not attached to the document and has no attributes.
                    // The loop below therefore runs zero times, and the Selected lookup gets an
                    // empty string.
                    dataSources = settingsFile.CreateElement("DataSources");
                }

                // DataSources is replaced with a new list only when there is at least one child;
                // otherwise it keeps whatever the new ApplicationSettings_Legacy held.
                if (dataSources.ChildNodes.Count > 0)
                {
                    applicationSettings.DataSources = new System.Collections.Generic.List<DataSourceSettings_Legacy>();
                }

                // Every child node becomes an entry. A non-element child such as a comment has
                // null Attributes, so its strings come back empty and its IsSso false. An element
                // merely lacking IsSSO defaults to SSO.
                foreach (XmlNode ds in dataSources.ChildNodes)
                {
                    var name = ReadXMLStringAttribute(ds, "Name", string.Empty, false);
                    var quatavioServer = ReadXMLStringAttribute(ds, "QUATAVIO", string.Empty, encryptFlag);
                    if (quatavioServer.EndsWith("/"))
                    {
                        quatavioServer = quatavioServer.TrimEnd('/');
                    }
                    var isSso = ReadXMLBooleanAttribute(ds, "IsSSO", true, false);
                    var authServer = ReadXMLStringAttribute(ds, "Auth", string.Empty, encryptFlag);
                    if (authServer.EndsWith("/"))
                    {
                        authServer = authServer.TrimEnd('/');
                    }

                    // Only non-SSO sources keep a password reset URL and only SSO sources keep a
                    // friendly name; the other field is always empty, whatever the file holds.
                    var passwordResetServer = isSso
                        ? string.Empty
                        : ReadXMLStringAttribute(ds, "Reset", string.Empty, encryptFlag);

                    var friendlyName = isSso
                        ? ReadXMLStringAttribute(ds, "FriendlyName", string.Empty, encryptFlag)
                        : string.Empty;

                    // The default applies only when the attribute is absent; with encryption on, a
                    // present value is decrypted like the others.
                    var endpoint = ReadXMLStringAttribute(ds, "Endpoint", "/extensions/0/3/", encryptFlag);
                    applicationSettings.DataSources.Add(new DataSourceSettings_Legacy()
                    {
                        Name = name,
                        QuatavioServer = quatavioServer,
                        IsSso = isSso,
                        AuthServer = authServer,
                        PasswordResetUrl = passwordResetServer,
                        FriendlyName = friendlyName,
                        Endpoint = endpoint
                    });
                }

                // The Selected attribute sits on the DataSources element itself and is never
                // decrypted. It is kept only if it equals a read source name exactly, since == is
                // ordinal and case-sensitive: Selected="Prod" with sources "Test" and "prod" gives
                // null.
                var selectedDataSourceName = ReadXMLStringAttribute(dataSources, "Selected", string.Empty, false);
                applicationSettings.SelectedDataSourceName = applicationSettings.DataSources.FirstOrDefault(i => i.Name == selectedDataSourceName)?.Name;

                var features = settingsFile.SelectSingleNode("DorriliaExcelAddInSettings/Features") as XmlElement;
                // Features from the file are merged into the existing list by exact name: a match
                // has its IsEnabled overwritten, and an unknown name is appended. With two entries
                // of the same name, the first is added and the second overwrites its flag, so the
                // last one wins. A missing or unparseable Enabled gives false.
                if (features != null && features.HasChildNodes)
                {
                    foreach (XmlNode f in features.ChildNodes)
                    {
                        var name = ReadXMLStringAttribute(f, "Name", string.Empty, false);
                        var enabled = ReadXMLBooleanAttribute(f, "Enabled", false, false);
                        var feature = applicationSettings.Features.FirstOrDefault(i => i.Name == name);

                        if (feature == null)
                        {
                            applicationSettings.Features.Add(new FeatureSettings_Legacy()
                            {
                                Name = name,
                                IsEnabled = enabled
                            });
                        }
                        else if (feature.IsEnabled != enabled)
                        {
                            feature.IsEnabled = enabled;
                        }
                    }
                }

                // Date is parsed with the invariant culture and falls back to DateTime.Now when
                // absent or unparseable. Duration has no fallback: an absent or malformed value
                // makes TimeSpan.Parse throw. That reaches the catch and turns the whole call into
                // false after everything above has already been filled in.
                var dateDelayNode = settingsFile.SelectSingleNode("DorriliaExcelAddInSettings/UpdateDelay") as XmlElement;
                if (dateDelayNode != null)
                {
                    UpdateDelaySettings_Legacy updateDelaySettings;
                    updateDelaySettings = new UpdateDelaySettings_Legacy
                    {
                        UpdateDelayDate = DateTime.TryParse(ReadXMLStringAttribute(dateDelayNode, "Date", "", false), CultureInfo.InvariantCulture, DateTimeStyles.None, out var updateDelayDate) ? updateDelayDate : DateTime.Now,
                        UpdateDelayDuration = TimeSpan.Parse(ReadXMLStringAttribute(dateDelayNode, "Duration", "", false))
                    };
                    
                    applicationSettings.UpdateDelay = updateDelaySettings;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Only the message and inner exception are logged, not the stack trace.
                _log.Error($"TryDeserialize failed. Exception caught:{ex.Message}, {ex.InnerException}");
                return false;
            }
        }

        /// <summary>
        /// Reads the inner text of the first child matching the XPath name, decrypted unless
        /// decrypt is false. A null parent or a missing child gives defaultValue. So does any
        /// exception, such as a failed decryption, which is logged first.
        /// </summary>
        private string ReadXMLStringElement(XmlNode parentNode, string name, string defaultValue, bool decrypt = true)
        {
            try
            {
                var element = parentNode?.SelectSingleNode(name);
                if (element == null)
                {
                    return defaultValue;
                }

                return decrypt ? EncryptionHelper.DecryptToString(element.InnerText) : element.InnerText;
            }
            catch (Exception ex)
            {
                _log.Error($"ReadXMLStringElement failed. Exception caught:{ex.Message}, {ex.InnerException}");
                return defaultValue;
            }
        }

        /// <summary>
        /// Same fallback rules as ReadXMLStringElement, but for an attribute: a null node, a node
        /// with no attribute collection, a missing attribute or an exception all give defaultValue.
        /// </summary>
        private string ReadXMLStringAttribute(XmlNode parentNode, string attribute, string defaultValue, bool decrypt = true)
        {
            try
            {
                if (parentNode?.Attributes != null)
                {
                    var element = parentNode.Attributes[attribute];
                    if (element == null)
                    {
                        return defaultValue;
                    }

                    return decrypt ? EncryptionHelper.DecryptToString(element.Value) : element.Value;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"ReadXmlStringAttribute failed. Exception caught:{ex.Message}, {ex.InnerException}");
            }

            return defaultValue;
        }

        /// <summary>
        /// Unlike the string readers, a null node, a node with null Attributes, or a value that
        /// does not parse as a boolean returns false rather than defaultValue. Only a missing
        /// attribute or an exception, for example during decryption, returns defaultValue. So
        /// Encrypted="yes" gives false even though that read's default is true.
        /// </summary>
        private bool ReadXMLBooleanAttribute(XmlNode node, string attribute, bool defaultValue, bool decrypt = true)
        {
            try
            {
                if (node?.Attributes != null)
                {
                    var element = node.Attributes[attribute];
                    if (element == null)
                    {
                        return defaultValue;
                    }

                    if (bool.TryParse(decrypt ? EncryptionHelper.DecryptToString(element.Value) : element.Value, out var result))
                    {
                        return result;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                _log.Error($"ReadXMLBooleanAttribute failed. Exception caught:{ex.Message}, {ex.InnerException}");
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns null when the serializer is unset, the file is missing or there is no
        /// ProxySupport element under the root. It also returns null when loading or deserializing
        /// throws, after logging the error. The whole ProxySupport element, tag included, is handed
        /// to the serializer as its OuterXml.
        /// </summary>
        private IProxyResolverSettings LoadProxySettingsFromFile(string filename)
        {
            if (ProxyResolverSettingsSerializer == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return null;
            }

            try
            {
                var settingsFile = new XmlDocument();
                settingsFile.Load(filename);

                var proxySettingsNode = settingsFile.SelectSingleNode("DorriliaExcelAddInSettings/ProxySupport") as XmlElement;
                return proxySettingsNode != null ? ProxyResolverSettingsSerializer.DeserializeFromXml(proxySettingsNode.OuterXml) : null;
            }
            catch (Exception ex)
            {
                _log.Error($"LoadProxySettingsFrpmFile failed. Exception caught:{ex.Message}, {ex.InnerException}");
                return null;
            }
        }

        internal double ToDouble(string myString, double? defaultValue = 0)
        {
            if (double.TryParse(myString, out var d))
            {
                return d;
            }
            return defaultValue.GetValueOrDefault();
        }
    }
}
