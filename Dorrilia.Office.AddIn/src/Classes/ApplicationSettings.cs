using Dorrilia.Authentication;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Settings;
using Dorrilia.Logging.AddinLogger;
using Dorrilia.Office.Addin.Classes.Settings.Features;
using Dorrilia.Office.AddIn.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Dorrilia.Office.AddIn.Classes
{
    /// <summary>
    /// Class for providing the Application Settings
    /// </summary>
    public class ApplicationSettings : IApplicationSettings
    {
        #region Constructors

        /// <summary>
        /// Create a new ApplicationSettings class resetting it to the default values
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ApplicationSettings()
        {
            // ProxySettings starts non-null, so HasProxySettings is true until a loader assigns
            // null to it, for example when a file has no ProxySupport element.
            ProxySettings = new ProxyResolverSettings();
            // Adding or removing a connection marks the settings dirty and raises SettingChanged
            // with the ServerSettings key. Edits made inside an existing ServerSettings do not
            // raise it, because its OnValueChanged event is not subscribed here.
            ServerConnections.CollectionChanged += DataSources_CollectionChanged;
        }
        #endregion Constructors

        #region Events
        /// <summary>
        /// A assembly settings has changed
        /// </summary>
        public event SettingChangedEventHandler SettingChanged;

        /// <summary>
        /// Event used when the calculation server has changed
        /// </summary>
        public event DataSourceChangingEventHandler ServerChanging;
        #endregion Events

        #region Constants

        /// <summary>
        /// Default settings for BaseURL
        /// </summary>
        private const string DEFSETTINGS_BaseURL = "https://help.vendor.example/";

        /// <summary>
        /// Default setting for helpURL
        /// </summary>
        private const string DEFSETTINGS_HelpURL = "https://help.vendor.example/docs/Content/Extensions_and_Addins/PowerPoint_Add-in.html";

        /// <summary>
        /// Default setting for Obsaza URL
        /// </summary>
        private const string DEFSETTINGS_ObsazaURL = "https://help.vendor.example/docs/Content/Home.htm";

        /// <summary>
        /// Default setting for support email
        /// </summary>
        private const string DEFSETTINGS_SupportMailTo = "mailto:support@vendor.example?subject=PowerPoint%20Add%20in:&amp;body={0}";

        /// <summary>
        /// Default setting for feedback email
        /// </summary>
        private const string DEFSETTINGS_FeedbackMailTo = "mailto:exceladdinfeedback@vendor.example?subject=PowerPoint%20Add%20in:&amp;body={0}";

        /// <summary>
        /// This default starts with a slash. ServerSettings uses "extensions/0/3/" without one, and
        /// APIPath joins the QUATAVIO server and the endpoint with a slash, so an endpoint loaded with
        /// this default gives a double slash, such as "host//extensions/0/3/".
        /// </summary>
        private const string DEFSETTINGS_ENDPOINT = "/extensions/0/3/";

        /// <summary>
        /// Default for the TimeoutQUATAVIO setting. It is used when the QUATAVIOTimeout element is missing or
        /// cannot be parsed. No unit is applied here.
        /// </summary>
        private const int DEFSETTINGS_Timeout_QUATAVIO = 20;

        private const int DEFSETTINGS_Timeout_Window = 30;

        #region Node Names

        private const string KEY_COMPANYNAME = "Dorrilia";

        private const string KEY_PRODUCT = "PowerPointAddIn";

        /// <summary>
        /// This value is one segment of all three settings paths. Changing it moves every settings
        /// file to a new folder, and files in the old folder are no longer found.
        /// </summary>
        private const string KEY_PRODUCTVERSION = "1.6";

        /// <summary>
        /// Written as the Version attribute on save. On load the attribute is read into a local and
        /// not copied back, so a loaded object still carries this value.
        /// </summary>
        private const string KEY_FILEVERSION = "1.0";

        private const string KEY_DORRILIA_SETTINGS = "DorriliaPowerPointAddIn";

        private const string KEY_VERSION = "Version";

        private const string KEY_ENCRYPTED = "Encrypted";
        #region ApplicationSettings

        private const string KEY_POWERPOINT = "PowerPoint";

        private const string KEY_BASE_URL = "BaseURL";

        private const string KEY_HELP_URL = "HelpURL";

        private const string KEY_OBSAZA_URL = "ObsazaURL";

        private const string KEY_SUPPORT_MAIL = "SupportMailTo";

        private const string KEY_FEEDBACK_MAIL = "FeedbackMailTo";

        private const string KEY_SERVERSETTINGS = "ServerSettings";

        private const string KEY_SERVERSETTINGS_SELECTED = "Selected";

        private const string KEY_SERVERSETTINGS_SERVER = "Server";

        private const string KEY_SERVERSETTINGS_NAME = "Name";

        private const string KEY_SERVERSETTINGS_AUTH_SERV = "Auth";

        private const string KEY_SERVERSETTINGS_QUATAVIO_SERV = "QUATAVIO";

        private const string KEY_SERVERSETTINGS_PWD_RESET_URL = "Reset";

        private const string KEY_SERVERSETTINGS_ISMOCK = "IsMock";
        private const string KEY_SERVERSETTINGS_ISSSO = "IsSSO";
        private const string KEY_SERVERSETTINGS_FRIENDLYNAME = "FriendlyName";
        private const string KEY_SERVERSETTINGS_ENDPOINT = "Endpoint";
        private const string KEY_AUTH_PATHFORMAT = "PathFormat";

        /// <summary>
        /// Not referenced in this class.
        /// </summary>
        private const string DEF_AUTHTYPE = "Default";

        private const string KEY_UPDATE_DELAY = "UpdateDelay";
        private const string KEY_UPDATE_DELAY_DATE = "Date";
        private const string KEY_UPDATE_DELAY_DURATION = "Duration";

        private const string KEY_PROXY_SUPPORT = "ProxySupport";


        private const string KEY_TIMEOUT_QUATAVIO = "QUATAVIOTimeout";

        private const string KEY_TIMEOUT_WINDOW = "WindowTimeout";

        #endregion
        #endregion Node Names

        private static readonly AddinLogger Log = new AddinLogger(typeof(ApplicationSettings));

        /// <summary>
        /// This date only matters while the duration is non-zero. Save writes the UpdateDelay
        /// element only in that case.
        /// </summary>
        private DateTime _updateDelayDate = DateTime.Now;
        private TimeSpan _updateDelayDuration = TimeSpan.Zero;

        private string _urlBase = DEFSETTINGS_BaseURL;
        private string _urlHelp = DEFSETTINGS_HelpURL;
        private string _urlObsaza = DEFSETTINGS_ObsazaURL;
        private string _mailToSupport = DEFSETTINGS_SupportMailTo;
        private string _mailToFeedback = DEFSETTINGS_FeedbackMailTo;

        private int _defaultQUATAVIOTimeout = DEFSETTINGS_Timeout_QUATAVIO;
        private int _defaultWindowTimeout = DEFSETTINGS_Timeout_Window;

        /// <summary>
        /// These paths are built on first access and then cached for the life of the process. An
        /// empty string means the path has not been built yet.
        /// </summary>
        private static string _progDataFile = string.Empty;
        private static string _defaultFilename = string.Empty;
        private static string _overrideFilename = string.Empty;
        #endregion Constants

        #region Properties

        /// <summary>
        /// Get or Set the BaseURL
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string BaseURL
        {
            get => _urlBase;
            set
            {
                _urlBase = value;        
                CallValueChanged(KEY_BASE_URL);
            }
        }

        /// <summary>
        /// Get or Set the URL pointing to the help
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string HelpURL
        {
            get => _urlHelp;
            set
            {
                _urlHelp = value;
                CallValueChanged(KEY_HELP_URL);
            }
        }

        /// <summary>
        /// Get or Set the URL pointing to Obsaza
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string ObsazaURL
        {
            get => _urlObsaza;
            set
            {
                _urlObsaza = value;
                CallValueChanged(KEY_OBSAZA_URL);
            }
        }

        /// <summary>
        /// Get or Set the string for connecting to the Dorrilia support email client
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string SupportMailTo
        {
            get => _mailToSupport;
            set
            {
                _mailToSupport = value;
                CallValueChanged(KEY_SUPPORT_MAIL);
            }
        }

        /// <summary>
        /// Get or Set the string for connecting to the Dorrilia feedback email client
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string FeedbackMailTo
        {
            get => _mailToFeedback;
            set
            {
                _mailToFeedback = value;
                CallValueChanged(KEY_FEEDBACK_MAIL);
            }
        }

        /// <summary>
        /// Start of the update delay window. It is saved in invariant round-trip form, for example
        /// "2024-01-05T09:30:00.0000000", which loads back the same way.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public DateTime UpdateDelayDate
        {
            get => _updateDelayDate;
            set
            {
                _updateDelayDate = value;
                CallValueChanged(nameof(UpdateDelayDate));
            }
        }

        /// <summary>
        /// Length of the update delay. TimeSpan.Zero means no delay is set, and nothing is saved
        /// for it in that case.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public TimeSpan UpdateDelayDuration
        {
            get => _updateDelayDuration;
            set
            {
                _updateDelayDuration = value;
                CallValueChanged(nameof(UpdateDelayDuration));
            }
        }

        /// <summary>
        /// Read from and written to the QUATAVIOTimeout element as plain text, never encrypted.
        /// CallValueChanged reports the name "TimeoutQUATAVIO" through CallerMemberName, not the XML
        /// key.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public int TimeoutQUATAVIO
        {
            get => _defaultQUATAVIOTimeout;
            set
            {
                _defaultQUATAVIOTimeout = value;
                CallValueChanged();
            }
        }

        [ExcludeFromCodeCoverage]
        public int TimeoutWindow
        {
            get => _defaultWindowTimeout;
            set
            {
                _defaultWindowTimeout = value;
                CallValueChanged();
            }
        }

        public IProxyResolverSettings ProxySettings { get; set; }

        public bool HasProxySettings => ProxySettings != null;

        /// <summary>
        /// Gets or sets the selected server settings
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IDorriliaServerSettings SelectedServerSettings
        {
            get => _selServer;
            set
            {
                // A setter that assigns the same reference returns early, so no event is raised
                // and the object is not marked dirty.
                if (_selServer == value) return;
                // ServerChanging handlers can veto the change by setting allowChange to false. The
                // old and new values are passed before the field changes, so a handler can compare
                // them.
                var allowChange = true;
                ServerChanging?.Invoke(this, _selServer, value, ref allowChange);
                if (!allowChange) return;
                _selServer = value;
                CallValueChanged();
            }
        }

        /// <summary>
        /// Version of the settings file
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string Version { get; set; } = KEY_FILEVERSION;

        /// <summary>
        /// Maximum number of cells for a dimension to grab everything
        /// </summary>
        public int DimensionMemberLimit { get; set; } = 1000000;

        /// <summary>
        /// Maximum number of column dimensions allowed
        /// </summary>
        public int MaxColumnDimensions { get; set; } = 3;

        /// <summary>
        /// Maximum number of row dimensions allowed
        /// </summary>
        public int MaxRowDimensions { get; set; } = 3;

        /// <summary>
        /// Maximum number of columns to return
        /// </summary>
        public int MaxColumnLimit{ get; set; } = 75;

        /// <summary>
        /// Maximum number of rows to return
        /// </summary>
        public int MaxRowLimit{ get; set; } = 75;

        /// <summary>
        /// Get indication that the object has changes that were not saved
        /// </summary>
        public bool IsDirty { get; protected set; }

        /// <summary>
        /// The constructor subscribes to this instance only. Assigning a new collection through the
        /// setter leaves the new one without the change handler.
        /// </summary>
        public ServerConnectionSettings ServerConnections { get; set; } = new ServerConnectionSettings();

        /// <summary>
        /// Filename of where the settings are stored
        /// </summary>
        public string Filename { get; set; } = string.Empty;

        /// <summary>
        /// Features are neither saved nor loaded by this class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual List<Feature> Features { get; set; } = new List<Feature>();

        /// <summary>
        /// Indicates whether is using an Override File or the default file in AppData
        /// </summary>
        public bool IsUsingOverrideFile { get; private set; }

        private IDorriliaServerSettings _selServer;

        /// <summary>
        /// Returns the default filename for the settings file.
        /// </summary>
        public static string DefaultFilename
        {
            get
            {
                if (string.IsNullOrEmpty(_defaultFilename))
                {
                    // Set the default filename
                    var applicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                    _defaultFilename = $"{applicationData}{Path.DirectorySeparatorChar}" +
                                       $"{KEY_COMPANYNAME}{Path.DirectorySeparatorChar}" +       //Default company Name
                                       $"{KEY_PRODUCT}{Path.DirectorySeparatorChar}" +           //Default product Name
                                       $"{KEY_PRODUCTVERSION}{Path.DirectorySeparatorChar}" +    //Default product Version
                                       $"Settings.xml";
                }
                return _defaultFilename;
            }
        }

        /// <summary>
        /// Returns the override filename for the settings file.
        /// </summary>
        public static string OverrideFilename
        {
            get
            {
                if (string.IsNullOrEmpty(_overrideFilename))
                {
                    // Set the override filename
                    var applicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                    _overrideFilename = $"{applicationData}{Path.DirectorySeparatorChar}" +
                                        $"{KEY_COMPANYNAME}{Path.DirectorySeparatorChar}" +       //Default company Name
                                        $"{KEY_PRODUCT}{Path.DirectorySeparatorChar}" +           //Default product Name
                                        $"{KEY_PRODUCTVERSION}{Path.DirectorySeparatorChar}" +    //Default product Version
                                        $"Settings.Dorrilia";
                }
                return _overrideFilename;
            }
        }

        /// <summary>
        /// Machine-wide settings file under the common application data folder. When no per-user
        /// file exists, it seeds the per-user file: CreateUpgradeApplicationSettings saves it to
        /// DefaultFilename.
        /// </summary>
        public static string ProgramDataFile
        {
            get
            {
                if (string.IsNullOrEmpty(_progDataFile))
                {
                    // Set the program data filename
                    var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                    _progDataFile = $"{programData}{Path.DirectorySeparatorChar}" +
                                    $"{KEY_COMPANYNAME}{Path.DirectorySeparatorChar}" +       //Default company Name
                                    $"{KEY_PRODUCT}{Path.DirectorySeparatorChar}" +           //Default product Name
                                    $"{KEY_PRODUCTVERSION}{Path.DirectorySeparatorChar}" +    //Default product Version
                                    $"Settings.xml";
                }

                return _progDataFile;
            }
        }



        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Flag a change of the server connections
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void DataSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CallValueChanged(KEY_SERVERSETTINGS);
        }

        /// <summary>
        /// Flag that the data source has changed and call the changed event
        /// </summary>
        /// <param name="propertyName">The property name to notify, if empty uses <see cref="CallerMemberNameAttribute"/></param>
        [ExcludeFromCodeCoverage]
        private void CallValueChanged([CallerMemberName] string propertyName = null)
        {
            // Every change marks the object dirty. Nothing shown in this class clears the flag,
            // including Save.
            IsDirty = true;
            SettingChanged?.Invoke(this, propertyName);
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Save the ApplicationSettings to file
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Save()
        {
            Save(Filename, true);
            Log.Info($@" ApplicationSettings Save: {Filename}");
        }

        /// <summary>
        /// Save the settings to a specific file
        /// </summary>
        /// <param name="filename">The full path of the filename to save to</param>
        /// <param name="rememberFilename">Indicate whether to save the filename in place of the old one</param>
        /// <param name="encrypt">Indicate whether to encrypt the settings - default true</param>
        [ExcludeFromCodeCoverage]
        public void Save(string filename, bool rememberFilename, bool encrypt = true)
        {
            // Any exception is logged and swallowed, so callers cannot tell that a save failed. If
            // writing fails partway, the writer is not closed and the file may be left incomplete.
            try
            {
                var fi = new FileInfo(filename);
                // Creates the company/product/version folder chain. This call does nothing when
                // the folders already exist.
                fi.Directory.Create();
                var writer = new XmlTextWriter(filename, Encoding.UTF8)
                {
                    Namespaces = false,
                    Formatting = Formatting.Indented
                };
                writer.WriteStartDocument();
                writer.WriteStartElement(KEY_DORRILIA_SETTINGS);
                writer.WriteAttributeString(KEY_VERSION, Version);
                // Written as "True" or "False". The loader uses this value to decide whether
                // string values must be decrypted.
                writer.WriteAttributeString(KEY_ENCRYPTED, encrypt.ToString());

                writer.WriteElementString(KEY_BASE_URL, PrepareString(BaseURL, encrypt));
                writer.WriteElementString(KEY_HELP_URL, PrepareString(HelpURL, encrypt));
                writer.WriteElementString(KEY_OBSAZA_URL, PrepareString(ObsazaURL, encrypt));
                writer.WriteElementString(KEY_SUPPORT_MAIL, PrepareString(SupportMailTo, encrypt));
                writer.WriteElementString(KEY_FEEDBACK_MAIL, PrepareString(FeedbackMailTo, encrypt));
                // Timeouts are always written unencrypted, whatever the encrypt flag is. The
                // loader reads them with decrypt false, so the two sides must stay matched.
                writer.WriteElementString(KEY_TIMEOUT_QUATAVIO, PrepareString(TimeoutQUATAVIO.ToString(), false));
                writer.WriteElementString(KEY_TIMEOUT_WINDOW, PrepareString(TimeoutWindow.ToString(), false));

                writer.WriteStartElement(KEY_POWERPOINT);
                writer.WriteEndElement();

                writer.WriteStartElement(KEY_SERVERSETTINGS);
                // Only the name of the selected server is stored. On load it is looked up again by
                // name in ServerConnections, so connection names should be unique.
                writer.WriteAttributeString(KEY_SERVERSETTINGS_SELECTED, SelectedServerSettings?.Name);
                foreach (var dataSettings in ServerConnections)
                {
                    writer.WriteStartElement(KEY_SERVERSETTINGS_SERVER);
                    // Name and IsSSO are stored in plain text even when encrypting. The loader
                    // reads both without decrypting.
                    writer.WriteAttributeString(KEY_SERVERSETTINGS_NAME, dataSettings.Name);
                    writer.WriteAttributeString(KEY_SERVERSETTINGS_ISSSO, dataSettings.IsSSO.ToString());
                    writer.WriteAttributeString(KEY_SERVERSETTINGS_QUATAVIO_SERV, PrepareString(dataSettings.QUATAVIOServer, encrypt));
                    writer.WriteAttributeString(KEY_SERVERSETTINGS_ENDPOINT, PrepareString(dataSettings.Endpoint, encrypt));
                    writer.WriteAttributeString(KEY_SERVERSETTINGS_AUTH_SERV, PrepareString(dataSettings.AuthServer, encrypt));
                    // An SSO connection stores only FriendlyName and a basic connection stores
                    // only the reset URL. The loader reads the same attribute based on IsSSO, so
                    // this branch must match the one in the loader.
                    if (dataSettings.IsSSO)
                    {
                        writer.WriteAttributeString(KEY_SERVERSETTINGS_FRIENDLYNAME, PrepareString(dataSettings.FriendlyName, encrypt));
                    }
                    else
                    {
                        writer.WriteAttributeString(KEY_SERVERSETTINGS_PWD_RESET_URL, PrepareString(dataSettings.PasswordResetUrl, encrypt));
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                if (HasProxySettings && ProxyResolverSettingsSerialiser != null)
                {
                    var xml = ProxyResolverSettingsSerialiser.SerializeToXml(ProxySettings);
                    writer.WriteComment("Proxy Settings used in the Addin. See documentation on how to modify them");
                    // The proxy XML is inserted raw, with no escaping, as a direct child of the
                    // root. LoadProxySettingsFromFile later finds it at root/ProxySupport.
                    writer.WriteRaw($"{Environment.NewLine}{xml}{Environment.NewLine}");
                }

                // With a zero duration no UpdateDelay element is written. The next load then keeps
                // the defaults: now, and a zero duration.
                if (_updateDelayDuration != TimeSpan.Zero)
                {
                    writer.WriteStartElement(KEY_UPDATE_DELAY);
                    writer.WriteAttributeString(KEY_UPDATE_DELAY_DATE, _updateDelayDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture));
                    writer.WriteAttributeString(KEY_UPDATE_DELAY_DURATION, _updateDelayDuration.ToString("G"));
                    writer.WriteEndElement();
                }
                
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();

                // Save(filename, false) writes a copy without changing which file this object is
                // tied to. The loader relies on this when it rewrites a plain file in encrypted
                // form.
                if (rememberFilename)
                {
                    Filename = filename;
                }

            }
            catch (Exception ex)
            {
                Log.Error($@"ApplicationSettings Save: {ex.Message}");
            }
        }

        #endregion Public Methods

        #region Static Methods

        /// <summary>
        /// Get the string, with respect to the encryption value
        /// </summary>
        /// <param name="message">Message that should be encrypted</param>
        /// <param name="encrypt">indication of whether to encrypt the message. If encrypting - calls encrypt, else return the message</param>
        /// <returns>message or the encrypted message</returns>
        private static string PrepareString(string message, bool encrypt = true)
        {
            if (!encrypt) return message;
            return EncryptionHelper.Encrypt(message);
        }

        /// <summary>
        /// Read in the element, decrypting it if necessary. Return the default if empty
        /// </summary>
        /// <param name="parentNode">the ApplicationSetting XmlElement</param>
        /// <param name="name">Element name</param>
        /// <param name="defaultValue">Default value if the element is missing</param>
        /// <param name="decrypt">Decrypt if true</param>
        /// <returns></returns>
        private static string ReadXMLStringElement(XmlNode parentNode, string name, string defaultValue, bool decrypt = true)
        {
            try
            {
                var node = parentNode?.SelectSingleNode(name);
                if (node == null) return defaultValue;
                return decrypt ? EncryptionHelper.Decrypt(node.InnerText) : node.InnerText;
            }
            catch (Exception ex)
            {
                Log.Error($@"ApplicationSettings.ReadXMLStringElement({name})", ex);
                return defaultValue;
            }
        }

        /// <summary>
        /// Read in the attribute, decrypting it if necessary. Return the default if empty
        /// </summary>
        /// <param name="parentNode">the XmlElement containing the attribute</param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Default value if the attribute is missing</param>
        /// <param name="decrypt">Decrypt if true</param>
        /// <returns></returns>
        private static string ReadXMLStringAttribute(XmlNode parentNode, string attribute, string defaultValue, bool decrypt = true)
        {
            try
            {
                var node = parentNode?.Attributes[attribute];
                if (node == null) return defaultValue;
                return decrypt ? EncryptionHelper.Decrypt(node.Value) : node.Value;
            }
            catch (Exception ex)
            {
                Log.Error($@"ApplicationSettings.ReadXMLStringAttribute({attribute})", ex);
                return defaultValue;
            }
        }

        private static bool ReadXMLBooleanAttribute(XmlNode node, string attribute, bool defaultValue, bool decrypt = true)
        {
            try
            {
                var att = node?.Attributes[attribute];
                if (att == null) return defaultValue;
                var value = decrypt ? EncryptionHelper.Decrypt(att.Value) : att.Value;
                // A value that exists but cannot be parsed gives false, not defaultValue. Only a
                // missing attribute or an exception returns the default.
                return bool.TryParse(value, out var res) ? res : false;
            }
            catch (Exception ex)
            {
                Log.Error($@"ApplicationSettings.ReadXMLBooleanAttribute({attribute})", ex);
                return defaultValue;
            }
        }

        private static int ReadXMLIntegerAttribute(XmlNode node, string attribute, int defaultValue, bool decrypt = true)
        {
            try
            {
                var att = node?.Attributes[attribute];
                if (att == null) return defaultValue;
                var value = decrypt ? EncryptionHelper.Decrypt(att.Value) : att.Value;
                return int.Parse(value);
            }
            catch (Exception ex)
            {
                Log.Error($@"ApplicationSettings.ReadXMLIntegerAttribute({attribute})", ex);
                return defaultValue;
            }
        }

        private static int ReadXMLIntegerElement(XmlNode parentNode, string name, int defaultValue, bool decrypt = true)
        {
            // The lookup is outside the try block, so an invalid XPath name would throw to the
            // caller instead of returning the default.
            var node = parentNode?.SelectSingleNode(name);
            if (node == null) return defaultValue;
            try
            {
                return int.Parse(decrypt ? EncryptionHelper.Decrypt(node.InnerText) : node.InnerText);
            }
            catch (Exception ex)
            {
                Log.Error($@"ApplicationSettings.ReadXMLIntegerElement({name})", ex);
                return defaultValue;
            }
        }

        private static IProxyResolverSettings LoadProxySettingsFromFile(string filename)
        {
            // Without a serialiser, proxy settings are never loaded. The serialiser is set only by
            // the CreateUpgradeApplicationSettings overload that takes one.
            if (ProxyResolverSettingsSerialiser == null) return null;
            if (string.IsNullOrEmpty(filename)) return null;
            if (!File.Exists(filename)) return null;

            try
            {
                // This instance is never used. Creating it runs the constructor but has no effect
                // on the result.
                var settings = new ApplicationSettings();

                var assemblySettings = new XmlDocument();
                assemblySettings.Load(filename);
                var node = assemblySettings.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_PROXY_SUPPORT}") as XmlElement;
                return node != null ? ProxyResolverSettingsSerialiser.DeserializeFromXml(node.OuterXml) : null;
            }
            catch (Exception ex)
            {
                Log.Error("ApplicationSettings.LoadProxySettingsFromFile()", ex);
                return null;
            }
        }

        /// <summary>
        /// Create the ApplicationSettings from file
        /// </summary>
        /// <param name="filename">Settings file containing </param>
        /// <param name="isOverrideFile">Is this file an override file</param>
        /// <returns>The populated ApplicationSettings object, or null if the file isn't found</returns>
        public static ApplicationSettings LoadFromFile(string filename, bool isOverrideFile = false)
        {
            if (string.IsNullOrEmpty(filename)) return null;
            if (!File.Exists(filename)) return null;

            try
            {
                var settings = new ApplicationSettings();

                var assemblySettings = new XmlDocument();
                assemblySettings.Load(filename);
                var settingsNode = assemblySettings.SelectSingleNode(KEY_DORRILIA_SETTINGS);
                // Defaults to "3.1" when the attribute is missing. The value is read but not used
                // afterwards.
                var version = ReadXMLStringAttribute(settingsNode, KEY_VERSION, "3.1", false);
                
                //If hasn't been explicitly stated then it's a version 3 file
                var encrypted = ReadXMLBooleanAttribute(settingsNode, KEY_ENCRYPTED, true, false);

                // A missing element gives an empty string here, not the DEFSETTINGS default. The
                // setter also marks the fresh object dirty.
                settings.BaseURL = ReadXMLStringElement(settingsNode, KEY_BASE_URL, string.Empty, encrypted);
                settings.HelpURL = ReadXMLStringElement(settingsNode, KEY_HELP_URL, string.Empty, encrypted);
                settings.ObsazaURL = ReadXMLStringElement(settingsNode, KEY_OBSAZA_URL, string.Empty, encrypted);
                settings.SupportMailTo = ReadXMLStringElement(settingsNode, KEY_SUPPORT_MAIL, string.Empty, encrypted);
                settings.FeedbackMailTo = ReadXMLStringElement(settingsNode, KEY_FEEDBACK_MAIL, string.Empty, encrypted);
                settings.TimeoutQUATAVIO = ReadXMLIntegerElement(settingsNode, KEY_TIMEOUT_QUATAVIO, DEFSETTINGS_Timeout_QUATAVIO, false);
                settings.TimeoutWindow = ReadXMLIntegerElement(settingsNode, KEY_TIMEOUT_WINDOW, DEFSETTINGS_Timeout_Window, false);

                var powerPointNode = assemblySettings.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_POWERPOINT}") as XmlElement;
                
                var serverSettings = assemblySettings.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_SERVERSETTINGS}") as XmlElement;
                // Without server settings an empty section is read, so the update delay, the
                // encryption rewrite and the file name below still apply; the selection is kept.
                if (serverSettings == null)
                {
                    serverSettings = assemblySettings.CreateElement(KEY_SERVERSETTINGS);
                }

                foreach (XmlNode node in serverSettings.ChildNodes)
                {
                    var name = ReadXMLStringAttribute(node, KEY_SERVERSETTINGS_NAME, string.Empty, false);

                    var credServer = ReadXMLStringAttribute(node, KEY_SERVERSETTINGS_QUATAVIO_SERV, string.Empty, encrypted);
                    if (credServer.EndsWith("/"))
                    {
                        credServer = credServer.TrimEnd('/');
                    }

                    // A connection with no IsSSO attribute is treated as SSO.
                    var isSSO = ReadXMLBooleanAttribute(node, KEY_SERVERSETTINGS_ISSSO, true, false);

                    var authServer = ReadXMLStringAttribute(node, KEY_SERVERSETTINGS_AUTH_SERV, string.Empty, encrypted);
                    if (authServer.EndsWith("/"))
                    {
                        authServer = authServer.TrimEnd('/');
                    }

                    var resetPasswordUrl = !isSSO ? ReadXMLStringAttribute(node, KEY_SERVERSETTINGS_PWD_RESET_URL, string.Empty, encrypted) : string.Empty;

                    var friendlyName = isSSO ? ReadXMLStringAttribute(node, KEY_SERVERSETTINGS_FRIENDLYNAME, string.Empty, encrypted) : string.Empty;

                    // Only a missing attribute takes the slash-led default. An empty attribute
                    // stays empty, and APIPath later replaces it with the ServerSettings default.
                    var endpoint = ReadXMLStringAttribute(node, KEY_SERVERSETTINGS_ENDPOINT, DEFSETTINGS_ENDPOINT, encrypted);
                    
                    settings.ServerConnections.Add(new ServerSettings(name, credServer, isSSO, authServer, resetPasswordUrl, friendlyName, endpoint));
                }

                // Settings for how long to delay an update
                var updateDelay = assemblySettings.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_UPDATE_DELAY}") as XmlElement;
                if (updateDelay != null)
                {
                    // The date is parsed with DateTimeStyles.None, so no time zone conversion is
                    // applied. If parsing fails, the start falls back to the current time.
                    if (DateTime.TryParse(ReadXMLStringAttribute(updateDelay, KEY_UPDATE_DELAY_DATE, "", false), CultureInfo.InvariantCulture, DateTimeStyles.None, out var updateDelayDate))
                    {
                        settings.UpdateDelayDate = updateDelayDate;
                    }
                    else
                    {
                        settings.UpdateDelayDate = DateTime.Now;
                    }

                    // An UpdateDelay element with no Duration attribute makes TimeSpan.Parse("")
                    // throw. The outer catch then returns a fresh default object and drops
                    // everything loaded so far.
                    settings.UpdateDelayDuration = TimeSpan.Parse(ReadXMLStringAttribute(updateDelay, KEY_UPDATE_DELAY_DURATION, "", false));

                }

                var selected = ReadXMLStringAttribute(serverSettings, KEY_SERVERSETTINGS_SELECTED, string.Empty, false);

                // Looks up the connection by the saved name. An empty or unknown name depends on
                // how ServerConnectionSettings handles the lookup.
                if (serverSettings.ChildNodes.Count > 0)
                {
                    settings.SelectedServerSettings = settings.ServerConnections[selected];
                }

                // A plain-text file is rewritten in encrypted form at the same path. Override
                // files are never rewritten.
                if (!encrypted && !isOverrideFile)
                {
                    settings.Save(filename, false);
                }

                settings.IsUsingOverrideFile = isOverrideFile;
                settings.Filename = filename;
                return settings;

            }
            catch (Exception ex)
            {
                Log.Error($@"ApplicationSettings.LoadFromFile()", ex);
                // On any error this returns default settings, not null. Null is returned only when
                // the name is empty or the file does not exist.
                return new ApplicationSettings();
            }
        }

        /// <summary>
        /// Create a new instance of the ApplicationSettings
        /// </summary>
        /// <param name="serialiser">Xml serialiser for the proxy resolver settings</param>
        /// <returns>ApplicationSettings</returns>
        public static ApplicationSettings CreateUpgradeApplicationSettings(IProxyResolverSettingsSerializer serialiser)
        {
            // Stored in a static property, so the serialiser applies to every later load and save
            // in the process.
            ProxyResolverSettingsSerialiser = serialiser;
            return CreateUpgradeApplicationSettings();
        }

        private static IProxyResolverSettingsSerializer ProxyResolverSettingsSerialiser { get; set; }

        /// <summary>
        /// Create a new instance of the ApplicationSettings
        /// </summary>
        /// <returns>ApplicationSettings</returns>
        public static ApplicationSettings CreateUpgradeApplicationSettings()
        {
            ApplicationSettings settings;
            // Lookup order is override file, then per-user file, then machine file. The first file
            // found is used, and the others are ignored.
            if (!string.IsNullOrEmpty(OverrideFilename) && File.Exists(OverrideFilename))
            {
                settings = LoadFromFile(OverrideFilename, true);
                // ProxySettings may be set to null here, which makes HasProxySettings false.
                settings.ProxySettings = LoadProxySettingsFromFile(OverrideFilename);
            }
            else if (!string.IsNullOrEmpty(DefaultFilename) && File.Exists(DefaultFilename))
            {
                settings = LoadFromFile(DefaultFilename);
                settings.ProxySettings = LoadProxySettingsFromFile(DefaultFilename);
            }

            else if (!string.IsNullOrEmpty(ProgramDataFile) && File.Exists(ProgramDataFile))
            {
                settings = LoadFromFile(ProgramDataFile);
                settings.ProxySettings = LoadProxySettingsFromFile(ProgramDataFile);
                // The machine file is copied to the per-user path and becomes this object's
                // Filename. Later calls then load the per-user copy.
                settings.Save(DefaultFilename, true);
            }
            else
                settings = new ApplicationSettings();
            return settings;
        }
        #endregion Static Methods
    }
}
