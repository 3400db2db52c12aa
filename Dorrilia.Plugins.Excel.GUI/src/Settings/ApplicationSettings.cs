/*
 * Holds the add-in's settings in memory and moves them to and from an XML file. Each property
 * wraps a private field, and its setter goes through CallValueChanged, which sets IsDirty and
 * raises OnSettingChanged. DefaultWorkbookSettings and DataSources pass their own change
 * notifications through that same hook. Save writes one root element holding URL elements, grid
 * limits, workbook defaults, data sources, features, optional proxy XML and an optional update
 * delay, encrypting text fields when asked. LoadFromFile reads the same layout back, with a
 * fallback for each field. CreateUpgradeApplicationSettings picks the file to load (override, then
 * user, then machine-wide) and migrates earlier versions into the user file.
 */
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Settings;
using Dorrilia.Plugins.Business.Encryption;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Dorrilia.Plugins.Excel.GUI.Settings
{
    /// <summary>
    /// A settings holder whose setters report every change through one hook. The static members
    /// below work out where the settings files live, which of them to load, and how to carry values
    /// over from earlier versions.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "App specific settings.")]
    public class ApplicationSettings
    {
        #region Default Settings
        /// <summary>
        /// Defaults for the four text settings, used by the backing fields below. LoadFromFile does
        /// not fall back to these: when one of these elements is missing from a file, the loaded
        /// value is an empty string.
        /// </summary>
        private const String DEFSETTINGS_BaseURL = "https://help.product.example/";
        private const String DEFSETTINGS_HelpURL = "https://help.product.example/docs/default.htm#cshid=1780";
        private const String DEFSETTINGS_ObsazaURL = "https://help.product.example/docs/Content/Home.htm";
        private const String DEFSETTINGS_SupportMailTo = "mailto:support@product.example?subject=Excel%20Add%20in:&body={0}";
        /// <summary>
        /// Endpoint given to a loaded data source whose Endpoint attribute is missing. It is
        /// returned as is, without decryption.
        /// </summary>
        private const String DEFSETTINGS_ENDPOINT = "/extensions/0/3/";
        #endregion

        #region Keys
        /// <summary>
        /// These three values make up the folders that GetSettingsFile builds below a base folder.
        /// KEY_PRODUCTVERSION also seeds Version and is the starting point when searching the
        /// folders of earlier versions.
        /// </summary>
        private const String KEY_COMPANYNAME = "Dorrilia";
        private const String KEY_PRODUCT = "ExcelAddIn";
        private const String KEY_PRODUCTVERSION = "3.4";
        /// <summary>
        /// Name of the root element. Every lookup in LoadFromFile and LoadProxySettingsFromFile is
        /// a path below it, so a file with a different root loads with default values.
        /// </summary>
        private const String KEY_DORRILIA_SETTINGS = "DorriliaExcelAddInSettings";
        private const String KEY_VERSION = "Version";
        /// <summary>
        /// Holds Boolean.ToString of the encrypt flag. LoadFromFile reads it as plain text and uses
        /// it to decide whether text fields need decrypting; a missing attribute counts as
        /// encrypted.
        /// </summary>
        private const String KEY_ENCRYPTED = "Encrypted";
        private const String KEY_EXCEL = "Excel";
        private const String KEY_DEFWORKBOOKSETTINGS = "DefaultWorkbookSettings";
        private const String KEY_AUTHENTICATION = "Authentication";
        /// <summary>
        /// Attribute names on the DefaultWorkbookSettings element, all written and read as plain
        /// "True" or "False".
        /// </summary>
        private const String KEY_INSERT_NEWMEMBERS = "InsertNewMembersOnRefresh";
        private const String KEY_PRESERVEEXCELFORMULAS = "PreserveExcelFormulas";
        private const String KEY_PRESERVEEXCELFORMATTING = "PreserveExcelFormatting";
        private const String KEY_APPLYDORRILIASTYLING = "ApplyDorriliaStyling";
        private const String KEY_DISPLAYCONNECTIONDETAILS = "DisplayConnectionDetails";
        /// <summary>
        /// The Selected attribute on this element stores the selected data source's name.
        /// LoadFromFile passes that name to the DataSources indexer to restore the selection.
        /// </summary>
        private const String KEY_DATASOURCES = "DataSources";
        private const String KEY_DATASOURCES_SELECTED = "Selected";
        private const String KEY_DATASOURCESETTINGS = "DataSourceSettings";
        private const String KEY_FEATURES = "Features";
        private const String KEY_FEATURE_NAME = "Name";
        private const String KEY_FEATURE_ENABLED = "Enabled";
        private const String KEY_BASE_URL = "BaseURL";
        private const String KEY_HELP_URL = "HelpURL";
        private const String KEY_OBSAZA_URL = "ObsazaURL";
        private const String KEY_SUPPORT_MAIL = "SupportMailTo";
        private const String KEY_DATACELL_LIMIT = "DataCellLimit";
        private const String KEY_MAXROW_LIMIT = "MaxRowCellLimit";
        private const String KEY_MAXCOLUMN_LIMIT = "MaxColumnCellLimit";
        private const String KEY_DIMENSIONMEMBERLIMIT = "DimensionMemberLimit";
        private const String KEY_MAXROW_DIMENSIONS = "MaxRowDimensions";
        private const String KEY_MAXCOLUMN_DIMENSIONS = "MaxColumnDimensions";
        private const String KEY_OPTIMAL_PERFORMANCE_LIMIT = "OptimalPerformanceThreshold";
        /// <summary>
        /// Several keys share the same text, such as "Name" for data sources and features, and
        /// "FriendlyName" for both friendly-name keys. They name attributes on different elements,
        /// so they never collide.
        /// </summary>
        private const String KEY_DATASOURCE_NAME = "Name";
        private const String KEY_DATASOURCE_AUTH_SERV = "Auth";
        private const String KEY_DATASOURCE_QUATAVIO_SERV = "QUATAVIO";
        private const String KEY_DATASOURCE_PWD_RESET_URL = "Reset";
        /// <summary>
        /// LoadFromFile reads this attribute with a default of false. Save writes no attribute
        /// under this name.
        /// </summary>
        private const String KEY_DATASOURCE_ISMOCK = "IsMock";
        private const String KEY_DATASOURCE_ISSSO = "IsSSO";
        private const String KEY_DATASOURCE_FRIENDLYNAME = "FriendlyName";
        private const String KEY_AUTH_PATHFORMAT = "PathFormat";
        private const String KEY_AUTH_FRIENDLYNAME = "FriendlyName";
        private const String KEY_AUTH_APISERVER = "APIServer";
        private const String KEY_AUTH_CONFIRMATIONPATH = "ConfirmationPath";
        private const String KEY_SERVERSETTINGS_ENDPOINT = "Endpoint";
        /// <summary>
        /// The UpdateDelay element, with its Date and Duration attributes, is written only when the
        /// duration is non-zero.
        /// </summary>
        private const String KEY_UPDATE_DELAY = @"UpdateDelay";
        private const String KEY_UPDATE_DELAY_DATE = @"Date";
        private const String KEY_UPDATE_DELAY_DURATION = @"Duration";
        /// <summary>
        /// Name of the element that LoadProxySettingsFromFile looks for directly below the root.
        /// </summary>
        private const String KEY_PROXY_SUPPORT = @"ProxySupport";

        // Format will be C:\Pogramdata\Dorrilia\ExcelAddIn\3.0\Settings.xml
        #endregion

        #region Defauts and Limits
        private const Int32 CELL_LIMIT = 1000000;
        /// <summary>
        /// Defaults for MaxRowDimensions and MaxColumnDimensions. LoadFromFile uses the literal 3
        /// as their fallback, which is the same value.
        /// </summary>
        private const Int32 MAX_ROW_DIMS = 3;
        private const Int32 MAX_COL_DIMS = 3;
        /// <summary>
        /// 1048576 rows and 16384 columns match the worksheet size of current Excel versions. They
        /// are the defaults for MaxRowLimit and MaxColumnLimit, and the fallbacks when those are
        /// loaded.
        /// </summary>
        private const Int32 MAX_ROW_LIMIT = 1048576;
        private const Int32 MAX_COL_LIMIT = 16384;
        /// <summary>
        /// Default for DimensionMemberLimit. LoadFromFile uses CELL_LIMIT as its fallback instead,
        /// which has the same value of 1000000.
        /// </summary>
        private const Int32 MAX_DIMMEMBERS_LIMIT = 1000000;
        /// <summary>
        /// Default for OptimalPerformanceLimit, used both by the backing field and as
        /// LoadFromFile's fallback.
        /// </summary>
        private const Int32 OPT_REFCELLS_LIMIT = 250000;
        private const String DEF_AUTHTYPE = "Default";
        /// <summary>
        /// These two element names are read only when loading an override file. Save never writes
        /// them, so a file produced by Save never contains them.
        /// </summary>
        private const String KEY_QUATAVIO_TIMEOUT_MINUTES = @"QuatavioTimeoutMinutes";
        private const String KEY_REFRESH_WINDOW_MINUTES = @"RefreshWindowMinutes";
        #endregion Defauts and Limits
        /// <summary>
        /// Fixed at 1000 on every instance and not part of the file. It is separate from
        /// OptimalPerformanceLimit, whose default is 250000.
        /// </summary>
        public Int64 OptimalReferenceCellLimit => 1000;

        #region Backing Fields
        /// <summary>
        /// Defaults of 30 and 20 minutes. Both property setters are private, so only LoadFromFile
        /// with isOverrideFile set can change these.
        /// </summary>
        private Double _quatavioTimeoutMinutes = 30.0;
        private Double _refreshWindowMinutes = 20.0;
        private String _urlBase = DEFSETTINGS_BaseURL;
        private String _urlHelp = DEFSETTINGS_HelpURL;
        private String _urlObsaza = DEFSETTINGS_ObsazaURL;
        private String _mailToSupport = DEFSETTINGS_SupportMailTo;
        private Int32 _cellLimit = CELL_LIMIT;
        private Int32 _maxRowDims = MAX_ROW_DIMS;
        private Int32 _maxColDims = MAX_COL_DIMS;
        private Int32 _maxRowLimit = MAX_ROW_LIMIT;
        private Int32 _maxColLimit = MAX_COL_LIMIT;
        private Int32 _dimMemberLimit = MAX_DIMMEMBERS_LIMIT;
        private Int32 _optHeaderLimit = OPT_REFCELLS_LIMIT;
        /// <summary>
        /// Each new instance starts with the current local time. It is replaced only when the file
        /// has an UpdateDelay element with a Date the parser accepts.
        /// </summary>
        private DateTime _updateDelayDate = DateTime.Now;
        /// <summary>
        /// Zero means no update delay; Save then leaves out the UpdateDelay element altogether.
        /// </summary>
        private TimeSpan _updateDelayDuration = TimeSpan.Zero;
        #endregion
        /// <summary>
        /// Builds an instance holding every field default, a default WorkbookSettings, an empty
        /// data source list and an empty ProxyResolverSettings. HasProxySettings is therefore true
        /// until something assigns null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Some properties (obj), which are not flagged with the 'Required' attribute, are never verified against 'null' before being used.")]
        [ExcludeFromCodeCoverage]
        public ApplicationSettings()
        {
            // Field initialisers have already run, so this is the collection created by the
            // DataSources initialiser. A collection assigned later through the public setter gets
            // no handler from this code.
            DataSources.CollectionChanged += new NotifyCollectionChangedEventHandler(DataSources_CollectionChanged);
            // This goes through the property setter, which stores a copy, hooks the copy's change
            // event and calls CallValueChanged, so a fresh instance already reports IsDirty as
            // true.
            DefaultWorkbookSettings = new WorkbookSettings();
            ProxySettings = new ProxyResolverSettings();

            // The instance log generator is used only by Save() for its log header.
            if (_logGenerator == null)
            {
                _logGenerator = new ProcessLogGenerator();
            }
        }

        /// <summary>
        /// Raised by CallValueChanged with the sender and a property name. The names passed match
        /// the property names, such as "BaseURL" or "DefaultWorkbookSettings".
        /// </summary>
        public event SettingChangedEventHandler OnSettingChanged;

        /// <summary>
        /// Raised by the SelectedDataSource setter before the change, with the old source, the new
        /// source and a flag passed by reference. A handler that sets the flag to false cancels the
        /// change.
        /// </summary>
        public event DataSourceChangingEventHandler OnDataSourceChanging;

        #region POCO Members
        /// <summary>
        /// Save writes one element per feature, named after its runtime type, with Name and Enabled
        /// attributes. LoadFromFile appends to this list in file order. Adding to or removing from
        /// the list does not call CallValueChanged, so it leaves IsDirty unchanged.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "POCO settings object for serialisation.")]
        public virtual List<Feature> Features { get; set; } = new List<Feature>();

        /// <summary>
        /// Written only when the static serialiser is set. The loading branches of
        /// CreateUpgradeApplicationSettings replace it with the result of
        /// LoadProxySettingsFromFile, which can be null.
        /// </summary>
        public IProxyResolverSettings ProxySettings { get; set; }

        /// <summary>
        /// False only after ProxySettings has been set to null, for example by a load that found no
        /// proxy settings.
        /// </summary>
        public Boolean HasProxySettings => ProxySettings != null;

        /// <summary>
        /// None of the setters in this region compare the new value with the old one. Assigning the
        /// same value again still marks the object dirty and raises OnSettingChanged.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public String BaseURL
        {
            get => _urlBase;
            set
            {
                _urlBase = value;
                CallValueChanged(KEY_BASE_URL);
            }
        }

        [ExcludeFromCodeCoverage]
        public String HelpURL
        {
            get => _urlHelp;
            set
            {
                _urlHelp = value;
                CallValueChanged(KEY_HELP_URL);
            }
        }

        [ExcludeFromCodeCoverage]
        public String ObsazaURL
        {
            get => _urlObsaza;
            set
            {
                _urlObsaza = value;
                CallValueChanged(KEY_OBSAZA_URL);
            }
        }

        [ExcludeFromCodeCoverage]
        public String SupportMailTo
        {
            get => _mailToSupport;
            set
            {
                _mailToSupport = value;
                CallValueChanged(KEY_SUPPORT_MAIL);
            }
        }

        /// <summary>
        /// Written to and read from the Excel element as a plain integer attribute. The setter does
        /// no range check, so zero or a negative number is stored as given.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Int32 DataCellLimit
        {
            get => _cellLimit;
            set
            {
                _cellLimit = value;
                CallValueChanged(KEY_DATACELL_LIMIT);
            }
        }

        [ExcludeFromCodeCoverage]
        public Int32 MaxRowDimensions
        {
            get => _maxRowDims;
            set
            {
                _maxRowDims = value;
                CallValueChanged(KEY_MAXROW_DIMENSIONS);
            }
        }

        [ExcludeFromCodeCoverage]
        public Int32 MaxColumnDimensions
        {
            get => _maxColDims;
            set
            {
                _maxColDims = value;
                CallValueChanged(KEY_MAXCOLUMN_DIMENSIONS);
            }
        }

        /// <summary>
        /// With no name passed, CallerMemberName supplies "MaxRowLimit", the same kind of text the
        /// keyed setters pass.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Int32 MaxRowLimit
        {
            get => _maxRowLimit;
            set
            {
                _maxRowLimit = value;
                CallValueChanged();
            }
        }

        [ExcludeFromCodeCoverage]
        public Int32 MaxColumnLimit
        {
            get => _maxColLimit;
            set
            {
                _maxColLimit = value;
                CallValueChanged();
            }
        }

        [ExcludeFromCodeCoverage]
        public Int32 DimensionMemberLimit
        {
            get => _dimMemberLimit;
            set
            {
                _dimMemberLimit = value;
                CallValueChanged(KEY_DIMENSIONMEMBERLIMIT);
            }
        }

        /// <summary>
        /// Saved only together with a non-zero UpdateDelayDuration, using a fixed pattern with
        /// seven fraction digits and no time zone part.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public DateTime UpdateDelayDate
        {
            get => _updateDelayDate;
            set
            {
                _updateDelayDate = value;
                CallValueChanged();
            }
        }

        /// <summary>
        /// Saved in the "G" format, so 90 minutes becomes "0:01:30:00.0000000", and read back with
        /// TimeSpan.Parse.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public TimeSpan UpdateDelayDuration
        {
            get => _updateDelayDuration;
            set
            {
                _updateDelayDuration = value;
                CallValueChanged();
            }
        }

        /// <summary>
        /// Stored in the file under the attribute name OptimalPerformanceThreshold, not under the
        /// property name.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Int32 OptimalPerformanceLimit
        {
            get => _optHeaderLimit;
            set
            {
                _optHeaderLimit = value;
                CallValueChanged();
            }
        }

        /// <summary>
        /// The setter is private, so the value comes only from LoadFromFile reading an override
        /// file. Save does not write it.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Double QuatavioTimeoutMinutes
        {
            get => _quatavioTimeoutMinutes;
            private set
            {
                _quatavioTimeoutMinutes = value;
                CallValueChanged(KEY_QUATAVIO_TIMEOUT_MINUTES);
            }
        }

        [ExcludeFromCodeCoverage]
        public Double RefreshWindowMinutes
        {
            get => _refreshWindowMinutes;
            private set
            {
                _refreshWindowMinutes = value;
                CallValueChanged(KEY_REFRESH_WINDOW_MINUTES);
            }
        }

        /// <summary>
        /// Written as a plain root attribute. LoadFromFile sets it from the file and uses "3.2"
        /// when the attribute is missing, so it can differ from KEY_PRODUCTVERSION.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "0#", Justification = "Designed this way to allow for binding to UI")]
        [ExcludeFromCodeCoverage]
        public String Version { get; set; } = KEY_PRODUCTVERSION;
        /// <summary>
        /// Adding or removing entries on the initial collection raises
        /// CallValueChanged("DataSources") through the handler attached in the constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "POCO settings object for serialisation.")]
        public DataSources DataSources { get; set; } = new DataSources();

        /// <summary>
        /// Reads a Boolean attribute, decrypting it first when asked. A missing node or attribute
        /// gives defaultValue. Text that Boolean.TryParse rejects gives false, not defaultValue.
        /// Any exception, for example from decryption, is logged and gives defaultValue. Parsing
        /// ignores case, so the "True" and "False" that Save writes read back correctly.
        /// </summary>
        private static Boolean ReadXMLBooleanAttribute(
              XmlNode node
            , String attribute
            , Boolean defaultValue
            , Boolean decrypt = true)
        {
            try
            {
                // A node that is not an element has a null Attributes collection. Indexing it then
                // throws, and the catch returns defaultValue.
                XmlAttribute attributeValue = node?.Attributes[attribute];
                if (attributeValue == null)
                {
                    return defaultValue;
                }

                if (Boolean.TryParse(decrypt ? EncryptionHelper.DecryptString(attributeValue.Value) : attributeValue.Value, out Boolean value))
                {
                    return value;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The method is static and has no instance log generator, so a new one is created
                // just for the log header.
                IProcessLogGenerator plg = new ProcessLogGenerator();
                Log.Error($"{plg.LogHeader}::: ApplicationSettings.ReadXMLBooleanAttribute({attribute})", ex);
                return defaultValue;
            }
        }

        /// <summary>
        /// Same lookup as the Boolean reader, but Int32.Parse throws on bad text. Malformed or
        /// out-of-range numbers such as "3000000000" therefore reach the catch, are logged, and
        /// give defaultValue.
        /// </summary>
        private static Int32 ReadXMLIntegerAttribute(
              XmlNode node
            , String attribute
            , Int32 defaultValue
            , Boolean decrypt = true)
        {
            try
            {
                XmlAttribute attributeValue = node?.Attributes[attribute];
                if (attributeValue == null)
                {
                    return defaultValue;
                }

                // Parsing uses the integer number style, so text with group separators such as
                // "1,000" is rejected and the default is used.
                return Int32.Parse(decrypt ? EncryptionHelper.DecryptString(attributeValue.Value) : attributeValue.Value);
            }
            catch (Exception ex)
            {
                IProcessLogGenerator plg = new ProcessLogGenerator();
                Log.Error($"{plg.LogHeader}::: ApplicationSettings.ReadXMLIntegerAttribute({attribute})", ex);
                return defaultValue;
            }
        }

        /// <summary>
        /// Reads an integer from the inner text of a named child element. A missing parent or child
        /// returns defaultValue straight away, before the try. Only decryption and parsing failures
        /// are caught, logged and replaced by defaultValue.
        /// </summary>
        private static Int32 ReadXMLIntegerElement(
              XmlNode parentNode
            , String name
            , Int32 defaultValue
            , Boolean decrypt = true)
        {
            XmlNode node = parentNode?.SelectSingleNode(name);
            if (node == null)
            {
                return defaultValue;
            }

            try
            {
                Int32 value = Int32.Parse(decrypt ? EncryptionHelper.DecryptString(node.InnerText) : node.InnerText);
                return value;
            }
            catch (Exception ex)
            {
                IProcessLogGenerator plg = new ProcessLogGenerator();
                Log.Error($"{plg.LogHeader}::: ApplicationSettings.ReadXMLIntegerElement({name})", ex);
                return defaultValue;
            }
        }
        #endregion

        #region Properties that aren't stored in settings
        /// <summary>
        /// File the settings were loaded from or is set to be saved to when Save() is called without
        /// the filename.
        /// </summary>
        public String Filename { get; set; } = String.Empty;

        /// <summary>
        /// Set by every CallValueChanged. Nothing in this class sets it back to false, Save
        /// included, and the constructor already sets it through DefaultWorkbookSettings.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "POCO settings object for serialisation.")]
        public Boolean IsDirty { get; protected set; }

        /// <summary>
        /// True only on an instance returned by LoadFromFile with isOverrideFile set.
        /// </summary>
        public Boolean IsUsingOverrideFile { get; private set; }
        #endregion

        #region Static Definitions
        /// <summary>
        /// Shared log4net logger, used by the static readers, the loaders and Save.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(ApplicationSettings));

        /// <summary>
        /// Caches for the three static path properties. An empty string means "not yet computed";
        /// each is filled on first access and kept for the life of the process.
        /// </summary>
        private static String _progDataFile = String.Empty;
        private static String _defaultFilename = String.Empty;
        private static String _overrideFilename = String.Empty;

        /// <summary>
        /// Holds the private copy made by the DefaultWorkbookSettings setter, or null, never the
        /// object the caller passed in.
        /// </summary>
        private WorkbookSettings _defWorkbookSettings = null;

        /// <summary>
        /// Computed once and cached, for example
        /// "&lt;LocalAppData&gt;\Dorrilia\ExcelAddIn\3.4\Settings.xml".
        /// </summary>
        public static String DefaultFilename
        {
            get
            {
                if (String.IsNullOrEmpty(_defaultFilename))
                {
                    _defaultFilename = GetSettingsFile(KEY_PRODUCTVERSION, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                }
                return _defaultFilename;
            }
        }

        /// <summary>
        /// The override file sits in the same folder as the default file, with "Settings.xml"
        /// replaced by "Settings.Dorrilia".
        /// </summary>
        public static String OverrideFilename
        {
            get
            {
                if (String.IsNullOrEmpty(_overrideFilename))
                {
                    // Replace changes every occurrence of "Settings.xml" in the path.
                    // GetSettingsFile places it only as the last segment.
                    _overrideFilename = DefaultFilename.Replace("Settings.xml", "Settings.Dorrilia");
                }

                return _overrideFilename;
            }
        }

        /// <summary>
        /// Same layout as DefaultFilename, but below the machine-wide common application data
        /// folder. LoadFromFile never rewrites this file, and CreateUpgradeApplicationSettings uses
        /// it as the seed for a new user file.
        /// </summary>
        public static String ProgramDataFile
        {
            get
            {
                if (String.IsNullOrEmpty(_progDataFile))
                {
                    String programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    _progDataFile = GetSettingsFile(KEY_PRODUCTVERSION, programDataFolder);
                }

                return _progDataFile;
            }
        }
        #endregion static Definitions

        #region File IO Methods
        /// <summary>
        /// Save the settings back to disk.
        /// </summary>
        /// <exception cref="ArgumentException">Filename is empty when Save is called.</exception>
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object are disposed using a finally.")]
        [ExcludeFromCodeCoverage]
        public void Save()
        {
            // Uses the remembered Filename and always encrypts. If Filename is empty, the writer
            // constructor throws before anything is logged.
            Save(Filename, true);
            Log.Info($"{_logGenerator.LogHeader}::: ApplicaitonSettings Save: {Filename}");
        }

        /// <summary>
        /// Returns the text encrypted when encrypt is set, and unchanged otherwise. Save uses it
        /// for exactly the fields that LoadFromFile reads with isEncrypted. The two lists must stay
        /// in step, or a value gets decrypted that was never encrypted, or the reverse.
        /// </summary>
        private static String PrepareString(
              String message
            , Boolean encrypt = true)
        {
            return encrypt ? EncryptionHelper.Encrypt(message) : message;
        }

        /// <summary>
        /// Save the settings to disk at the specified location.
        /// </summary>
        /// <param name="filename">Location and name of the file to save to disk.</param>
        /// <param name="rememberFilename">Set to true to make future save use this file name, false do not remember.</param>
        /// <exception cref="ArgumentException">Filename is empty when Save is called.</exception>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The objects are being disposed in a finally")]
        [ExcludeFromCodeCoverage]
        public void Save(
              String filename
            , Boolean rememberFilename
            , Boolean encrypt = true)
        {
            // Writes the whole file in one pass. The XmlTextWriter constructor creates or
            // truncates the file, so its folder must already exist. If writing fails part way, the
            // file holds only what was written so far. Filename changes only after writing
            // completes without an exception.
            XmlTextWriter writer = new XmlTextWriter(filename, Encoding.UTF8)
            {
                Namespaces = false,
                Formatting = Formatting.Indented
            };

            try
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(KEY_DORRILIA_SETTINGS);
                writer.WriteAttributeString(KEY_VERSION, Version);
                // Every numeric and Boolean value below, and the data source and feature names,
                // are written as plain text whatever this flag says.
                writer.WriteAttributeString(KEY_ENCRYPTED, encrypt.ToString());

                // Only these four text elements, and the server, endpoint, auth, friendly-name and
                // reset-URL attributes of each data source, pass through PrepareString.
                writer.WriteElementString(KEY_BASE_URL, PrepareString(BaseURL, encrypt));
                writer.WriteElementString(KEY_HELP_URL, PrepareString(HelpURL, encrypt));
                writer.WriteElementString(KEY_OBSAZA_URL, PrepareString(ObsazaURL, encrypt));
                writer.WriteElementString(KEY_SUPPORT_MAIL, PrepareString(SupportMailTo, encrypt));

                // Each limit is written as a plain integer from Int32.ToString and read back by
                // ReadXMLIntegerAttribute with decryption off.
                writer.WriteStartElement(KEY_EXCEL);
                writer.WriteAttributeString(KEY_DATACELL_LIMIT, DataCellLimit.ToString());
                writer.WriteAttributeString(KEY_DIMENSIONMEMBERLIMIT, DimensionMemberLimit.ToString());
                writer.WriteAttributeString(KEY_OPTIMAL_PERFORMANCE_LIMIT, OptimalPerformanceLimit.ToString());
                writer.WriteAttributeString(KEY_MAXROW_DIMENSIONS, MaxRowDimensions.ToString());
                writer.WriteAttributeString(KEY_MAXCOLUMN_DIMENSIONS, MaxColumnDimensions.ToString());
                writer.WriteAttributeString(KEY_MAXROW_LIMIT, MaxRowLimit.ToString());
                writer.WriteAttributeString(KEY_MAXCOLUMN_LIMIT, MaxColumnLimit.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement(KEY_DEFWORKBOOKSETTINGS);
                writer.WriteAttributeString(KEY_INSERT_NEWMEMBERS, DefaultWorkbookSettings.InsertNewMembersOnRefresh.ToString());
                writer.WriteAttributeString(KEY_PRESERVEEXCELFORMULAS, DefaultWorkbookSettings.PreserveExcelFormulas.ToString());
                writer.WriteAttributeString(KEY_PRESERVEEXCELFORMATTING, DefaultWorkbookSettings.PreserveExcelFormatting.ToString());
                writer.WriteAttributeString(KEY_APPLYDORRILIASTYLING, DefaultWorkbookSettings.ApplyDorriliaStyling.ToString());
                writer.WriteAttributeString(KEY_DISPLAYCONNECTIONDETAILS, DefaultWorkbookSettings.DisplayConnectionDetails.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement(KEY_DATASOURCES);
                // Only the name of the selected source is stored. After a reload, LoadFromFile
                // restores the selection through the DataSources indexer using this text.
                writer.WriteAttributeString(KEY_DATASOURCES_SELECTED, SelectedDataSource?.Name);
                foreach (IDataSourceSettings ds in DataSources)
                {
                    // The element takes each source's runtime type name. LoadFromFile ignores
                    // element names and reads every child of DataSources, so each one loads back
                    // as a DataSourceSettings.
                    writer.WriteStartElement(ds.GetType().Name);
                    writer.WriteAttributeString(KEY_DATASOURCE_NAME, ds.Name);
                    writer.WriteAttributeString(KEY_DATASOURCE_ISSSO, ds.IsSSO.ToString());
                    writer.WriteAttributeString(KEY_DATASOURCE_QUATAVIO_SERV, PrepareString(ds.QUATAVIOServer, encrypt));
                    writer.WriteAttributeString(KEY_SERVERSETTINGS_ENDPOINT, PrepareString(ds.Endpoint, encrypt));
                    writer.WriteAttributeString(KEY_DATASOURCE_AUTH_SERV, PrepareString(ds.AuthServer, encrypt));

                    // SSO sources store a friendly name and other sources a password reset URL,
                    // never both. LoadFromFile reads only the one that matches IsSSO and leaves
                    // the other empty.
                    if (ds.IsSSO)
                    {
                        writer.WriteAttributeString(KEY_AUTH_FRIENDLYNAME, PrepareString(ds.FriendlyName, encrypt));
                    }
                    else
                    {
                        writer.WriteAttributeString(KEY_DATASOURCE_PWD_RESET_URL, PrepareString(ds.PasswordResetUrl, encrypt));
                    }

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement(KEY_FEATURES);
                foreach (Feature feature in Features)
                {
                    // As with data sources, the element name is the runtime type name, and
                    // LoadFromFile ignores it.
                    writer.WriteStartElement(feature.GetType().Name);
                    writer.WriteAttributeString(KEY_FEATURE_NAME, feature.Name);
                    writer.WriteAttributeString(KEY_FEATURE_ENABLED, feature.IsEnabled.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                // Needs both a ProxySettings object and the static serialiser. The serialiser's
                // output is inserted as raw text, so it must be a well-formed element.
                // LoadProxySettingsFromFile finds it on reload only if that element is named
                // ProxySupport.
                if (HasProxySettings && ProxyResolverSettingsSerialiser != null)
                {
                    String proxySettingsXML = ProxyResolverSettingsSerialiser.SerializeToXml(ProxySettings);
                    writer.WriteComment("Proxy Settings used in the Addin. See documentation on how to modify them");
                    writer.WriteRaw($"{Environment.NewLine}{proxySettingsXML}{Environment.NewLine}");
                }

                // With a zero duration neither value is written, so a reload leaves the instance
                // with DateTime.Now and TimeSpan.Zero.
                if (_updateDelayDuration != TimeSpan.Zero)
                {
                    writer.WriteStartElement(KEY_UPDATE_DELAY);
                    // The fixed pattern and invariant culture make the text the same on every
                    // machine. LoadFromFile parses it with InvariantCulture as well.
                    writer.WriteAttributeString(KEY_UPDATE_DELAY_DATE, _updateDelayDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture));
                    // "G" writes days, hours, minutes, seconds and seven fraction digits. Its
                    // decimal separator follows the current culture, as does the TimeSpan.Parse
                    // that reads it back.
                    writer.WriteAttributeString(KEY_UPDATE_DELAY_DURATION, _updateDelayDuration.ToString("G"));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            finally
            {
                // Runs even after an exception, so the file handle is released while the partly
                // written content stays on disk.
                writer.Flush();
                writer.Close();
                writer.Dispose();
            }

            // Reached only when writing succeeded. LoadFromFile passes false here when it
            // re-saves, and sets Filename itself.
            if (rememberFilename)
            {
                Filename = filename;
            }
        }
        #endregion

        /// <summary>
        /// Returns the inner text of the named child, decrypted when asked. A missing parent or
        /// child gives defaultValue, and any exception, for example from decryption, is logged and
        /// also gives defaultValue.
        /// </summary>
        private static String ReadXMLStringElement(XmlNode parentNode
            , String name
            , String defaultValue
            , Boolean decrypt = true)
        {
            try
            {
                XmlNode node = parentNode?.SelectSingleNode(name);

                if (node == null)
                {
                    return defaultValue;
                }

                return decrypt ? EncryptionHelper.DecryptString(node.InnerText) : node.InnerText;
            }
            catch (Exception ex)
            {
                IProcessLogGenerator plg = new ProcessLogGenerator();
                Log.Error($"{plg.LogHeader}::: ApplicationSettings.ReadXMLStringElement({name})", ex);
                return defaultValue;
            }
        }

        /// <summary>
        /// Attribute counterpart of ReadXMLStringElement, with the same fallbacks. A non-element
        /// node reaches the catch because its Attributes collection is null.
        /// </summary>
        private static String ReadXMLStringAttribute(
              XmlNode parentNode
            , String attribute
            , String defaultValue
            , Boolean decrypt = true)
        {
            try
            {
                XmlAttribute attributeValue = parentNode?.Attributes[attribute];

                if (attributeValue == null)
                {
                    return defaultValue;
                }

                return decrypt ? EncryptionHelper.DecryptString(attributeValue.Value) : attributeValue.Value;
            }
            catch (Exception ex)
            {
                IProcessLogGenerator plg = new ProcessLogGenerator();
                Log.Error($"{plg.LogHeader}::: ApplicationSettings.ReadXMLStringAttribute({attribute})", ex);
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns the proxy settings stored in a settings file, or null in any of these cases: no
        /// serialiser is set, the file is missing, the root has no ProxySupport child, or loading
        /// fails (which is logged). The serialiser receives the element's OuterXml, so it sees the
        /// ProxySupport element itself with all its content.
        /// </summary>
        private static IProxyResolverSettings LoadProxySettingsFromFile(
            String filename,
            ProcessLogGenerator logGenerator)
        {
            if (ProxyResolverSettingsSerialiser == null)
            {
                return null;
            }

            if (String.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return null;
            }

            try
            {
                ApplicationSettings settings = new ApplicationSettings();

                XmlDocument document = new XmlDocument();
                document.Load(filename);

                XmlElement proxySettingsXML = document.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_PROXY_SUPPORT}") as XmlElement;

                return proxySettingsXML != null ? ProxyResolverSettingsSerialiser.DeserializeFromXml(proxySettingsXML.OuterXml) : null;
            }
            catch (Exception ex)
            {
                Log.Error($"{logGenerator.LogHeader}::: ApplicationSettings.LoadProxySettingsFromFile()", ex);
                return null;
            }
        }

        /// <summary>
        /// Builds a new instance from a settings file. It returns null only for an empty name or a
        /// missing file. Once the file exists, any exception that escapes the field readers, such
        /// as malformed XML or a bad Duration, is logged and yields a default instance. Every
        /// assignment goes through a setter, so the result comes back with IsDirty set.
        /// </summary>
        [SuppressMessage("Highlander.Reliability", "HL0009"
            , Justification = "There is an empty implementation injected by Fody PropertyChanged.")]
        public static ApplicationSettings LoadFromFile(
              String filename
            , IProcessLogGenerator logGenerator
            , Boolean isOverrideFile = false)
        {
            if (String.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return null;
            }

            try
            {
                ApplicationSettings result = new ApplicationSettings();

                XmlDocument document = new XmlDocument();
                document.Load(filename);

                XmlNode root = document.SelectSingleNode(KEY_DORRILIA_SETTINGS);
                // Version and Encrypted are always read as plain text, because Save never encrypts
                // them. Every later text read depends on isEncrypted.
                String version = ReadXMLStringAttribute(root, KEY_VERSION, "3.2", decrypt: false);
                Boolean isEncrypted = ReadXMLBooleanAttribute(root, KEY_ENCRYPTED, true, decrypt: false);
                result.Version = version;

                // A missing element gives an empty string here, replacing the DEFSETTINGS defaults
                // the constructor put in the fields.
                result.BaseURL = ReadXMLStringElement(root, KEY_BASE_URL, String.Empty, isEncrypted);
                result.HelpURL = ReadXMLStringElement(root, KEY_HELP_URL, String.Empty, isEncrypted);
                result.ObsazaURL = ReadXMLStringElement(root, KEY_OBSAZA_URL, String.Empty, isEncrypted);
                result.SupportMailTo = ReadXMLStringElement(root, KEY_SUPPORT_MAIL, String.Empty, isEncrypted);
                // Only the override file can set the QUATAVIO timeout and refresh window. Otherwise the
                // backing field defaults of 30 and 20 minutes stay.
                if (isOverrideFile)
                {
                    result.QuatavioTimeoutMinutes = (ReadXMLStringElement(
                          root
                        , KEY_QUATAVIO_TIMEOUT_MINUTES
                        , "30.0"
                        , decrypt: false)).ToDouble(0);
                    result.RefreshWindowMinutes = (ReadXMLStringElement(
                          root
                        , KEY_REFRESH_WINDOW_MINUTES
                        , "20.0"
                        , decrypt: false)).ToDouble(0);
                }

                // Without an Excel element every limit keeps its constructor default. With it,
                // each missing or unreadable attribute falls back to the value passed here.
                XmlElement excelSettings = document.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_EXCEL}") as XmlElement;
                if (excelSettings != null)
                {
                    result.DataCellLimit = ReadXMLIntegerAttribute(excelSettings, KEY_DATACELL_LIMIT, CELL_LIMIT, decrypt: false);
                    result.OptimalPerformanceLimit = ReadXMLIntegerAttribute(excelSettings, KEY_OPTIMAL_PERFORMANCE_LIMIT, OPT_REFCELLS_LIMIT, decrypt: false);
                    result.DimensionMemberLimit = ReadXMLIntegerAttribute(excelSettings, KEY_DIMENSIONMEMBERLIMIT, CELL_LIMIT, decrypt: false);
                    result.MaxRowDimensions = ReadXMLIntegerAttribute(excelSettings, KEY_MAXROW_DIMENSIONS, 3, decrypt: false);
                    result.MaxColumnDimensions = ReadXMLIntegerAttribute(excelSettings, KEY_MAXCOLUMN_DIMENSIONS, 3, decrypt: false);
                    result.MaxRowLimit = ReadXMLIntegerAttribute(excelSettings, KEY_MAXROW_LIMIT, MAX_ROW_LIMIT, decrypt: false);
                    result.MaxColumnLimit = ReadXMLIntegerAttribute(excelSettings, KEY_MAXCOLUMN_LIMIT, MAX_COL_LIMIT, decrypt: false);
                }

                // Without this element the default WorkbookSettings from the constructor stays.
                // The constructor arguments follow the order formatting, formulas, styling, insert
                // new members, connection details, which differs from the attribute order Save
                // writes.
                XmlElement workbookSettings = document.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_DEFWORKBOOKSETTINGS}") as XmlElement;
                if (workbookSettings != null)
                {
                    result.DefaultWorkbookSettings = new WorkbookSettings(ReadXMLBooleanAttribute(workbookSettings, KEY_PRESERVEEXCELFORMATTING, false, decrypt: false)
                        , ReadXMLBooleanAttribute(workbookSettings, KEY_PRESERVEEXCELFORMULAS, false, decrypt: false)
                        , ReadXMLBooleanAttribute(workbookSettings, KEY_APPLYDORRILIASTYLING, true, decrypt: false)
                        , ReadXMLBooleanAttribute(workbookSettings, KEY_INSERT_NEWMEMBERS, false, decrypt: false)
                        , ReadXMLBooleanAttribute(workbookSettings, KEY_DISPLAYCONNECTIONDETAILS, true, decrypt: false)
                    );
                }

                XmlElement dataSourceElement = document.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_DATASOURCES}") as XmlElement;
                // A file with no DataSources element is read as having an empty one, so its
                // features, update delay and Filename are still read into the result.
                if (dataSourceElement == null)
                {
                    dataSourceElement = document.CreateElement(KEY_DATASOURCES);
                }

                // Each child of DataSources becomes one DataSourceSettings, whatever its element
                // name, added in file order.
                foreach (XmlNode settings in dataSourceElement.ChildNodes)
                {
                    String firstName = ReadXMLStringAttribute(settings, KEY_DATASOURCE_NAME, String.Empty, decrypt: false);
                    String quatavioUri = ReadXMLStringAttribute(settings, KEY_DATASOURCE_QUATAVIO_SERV, String.Empty, isEncrypted);
                    // TrimEnd removes every trailing slash, so a value ending in "//" loses both;
                    // the stored address never ends with a slash.
                    if (quatavioUri.EndsWith("/"))
                    {
                        quatavioUri = quatavioUri.TrimEnd('/');
                    }

                    // A missing IsSSO attribute counts as SSO, so the reset URL is then skipped
                    // and the friendly name is read instead.
                    Boolean isSSO = ReadXMLBooleanAttribute(settings, KEY_DATASOURCE_ISSSO, true, decrypt: false);
                    String authUri = ReadXMLStringAttribute(settings, KEY_DATASOURCE_AUTH_SERV, String.Empty, isEncrypted);
                    if (authUri.EndsWith("/"))
                    {
                        authUri = authUri.TrimEnd('/');
                    }

                    String pwdResetUri = isSSO ? String.Empty : ReadXMLStringAttribute(settings, KEY_DATASOURCE_PWD_RESET_URL, String.Empty, isEncrypted);
                    String friendlyName = isSSO ? ReadXMLStringAttribute(settings, KEY_AUTH_FRIENDLYNAME, String.Empty, isEncrypted) : String.Empty;
                    Boolean isMock = ReadXMLBooleanAttribute(settings, KEY_DATASOURCE_ISMOCK, false, decrypt: false);
                    // The Endpoint fallback is returned without decryption, even when the file is
                    // marked encrypted.
                    String endpoint = ReadXMLStringAttribute(settings, KEY_SERVERSETTINGS_ENDPOINT, DEFSETTINGS_ENDPOINT, isEncrypted);

                    IDataSourceSettings newDS = new DataSourceSettings(
                            firstName
                        , quatavioUri
                        , isSSO
                        , authUri
                        , pwdResetUri
                        , friendlyName
                        , isMock
                        , endpoint
                    );

                    // Adding through the collection raises CollectionChanged, and with it
                    // CallValueChanged("DataSources"), once per source.
                    result.DataSources.Add(newDS);
                }

                // Read as plain text to match Save; empty when the attribute is missing.
                String previouslySelected = ReadXMLStringAttribute(dataSourceElement, KEY_DATASOURCES_SELECTED, String.Empty, decrypt: false);

                // With no child nodes the indexer is never called, and SelectedDataSource stays
                // null.
                if (dataSourceElement.ChildNodes.Count > 0)
                {
                    result.SelectedDataSource = result.DataSources[previouslySelected];
                }

                result.IsUsingOverrideFile = isOverrideFile;

                result.Filename = filename; // set our internal filename, not going to rememeber this.

                XmlElement featuresElement = document.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_FEATURES}") as XmlElement;
                // Features are appended in file order. A missing or unreadable Enabled attribute
                // means disabled.
                if (featuresElement != null && featuresElement.HasChildNodes)
                {
                    foreach (XmlNode featureNode in featuresElement.ChildNodes)
                    {
                        String name = ReadXMLStringAttribute(featureNode, KEY_FEATURE_NAME, String.Empty, decrypt: false);
                        Boolean isEnabled = ReadXMLBooleanAttribute(featureNode, KEY_FEATURE_ENABLED, false, decrypt: false);
                        result.Features.Add(new Feature(name) { IsEnabled = isEnabled });
                    }
                }

                XmlElement updateDelayElement = document.SelectSingleNode($"{KEY_DORRILIA_SETTINGS}/{KEY_UPDATE_DELAY}") as XmlElement;
                if (updateDelayElement != null)
                {

                    // A missing or unparsable Date gives the current local time rather than a
                    // failed load.
                    if (DateTime.TryParse(
                            ReadXMLStringAttribute(
                                updateDelayElement,
                                KEY_UPDATE_DELAY_DATE,
                                "",
                                decrypt: false),
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out DateTime updateDate))
                    {
                        result.UpdateDelayDate = updateDate;
                    }
                    else
                    {
                        result.UpdateDelayDate = DateTime.Now;
                    }

                    // Unlike the date, a missing or malformed Duration makes TimeSpan.Parse throw,
                    // so the whole load ends in the catch below and returns default settings.
                    result.UpdateDelayDuration = TimeSpan.Parse(
                        ReadXMLStringAttribute(
                            updateDelayElement,
                            KEY_UPDATE_DELAY_DURATION,
                            "",
                            decrypt: false));
                }

                // A plain-text user file is rewritten in place with encryption. Override files and
                // the machine-wide file are left as plain text. rememberFilename is false here, and
                // Filename is set above instead.
                if (!isEncrypted && !isOverrideFile && !String.Equals(filename, ProgramDataFile, StringComparison.OrdinalIgnoreCase))
                {
                    result.Save(filename, false, true);
                }

                return result;
            }
            catch (Exception ex)
            {
                // The logGenerator parameter is used only here.
                Log.Error($"{logGenerator.LogHeader}::: ApplicationSettings.LoadFromFile()", ex);
                // The returned default instance has an empty Filename and does not reflect any
                // value from the file.
                return new ApplicationSettings();
            }
        }

        /// <summary>
        /// Static, so a serialiser passed once to CreateUpgradeApplicationSettings stays in effect
        /// for every later Save, load and instance in the process. While it is null, proxy settings
        /// are neither written nor read.
        /// </summary>
        private static IProxyResolverSettingsSerializer ProxyResolverSettingsSerialiser { get; set; }

        /// <summary>
        /// Stores the serialiser before loading, so the proxy reads in the other overload, and any
        /// Save it triggers, can use it.
        /// </summary>
        public static ApplicationSettings CreateUpgradeApplicationSettings(IProxyResolverSettingsSerializer serialiser,
            ProcessLogGenerator logGenerator)
        {
            ProxyResolverSettingsSerialiser = serialiser;
            return CreateUpgradeApplicationSettings(logGenerator);
        }

        /// <summary>
        /// Chooses the settings source in a fixed order: the override file, then the user file,
        /// then the machine-wide file, and otherwise a default instance that is not saved. Only the
        /// machine-wide branch migrates old values and writes a new user file, so on the next start
        /// the user-file branch is taken.
        /// </summary>
        public static ApplicationSettings CreateUpgradeApplicationSettings(ProcessLogGenerator logGenerator)
        {
            ApplicationSettings result;
            if (!String.IsNullOrEmpty(OverrideFilename) && File.Exists(OverrideFilename))
            {
                // Loaded with isOverrideFile set, so the timeout values are read and the file is
                // never rewritten.
                result = LoadFromFile(OverrideFilename, logGenerator, isOverrideFile: true);
                // Replaces the default ProxySettings from the constructor. The result is null when
                // there is no serialiser or no ProxySupport element.
                result.ProxySettings = LoadProxySettingsFromFile(OverrideFilename, logGenerator);
            }
            else if (!String.IsNullOrEmpty(DefaultFilename) && File.Exists(DefaultFilename))
            {
                // Loading can re-save this user file encrypted if it was stored as plain text.
                result = LoadFromFile(DefaultFilename, logGenerator);
                result.ProxySettings = LoadProxySettingsFromFile(DefaultFilename, logGenerator);
            }
            else if (!String.IsNullOrEmpty(ProgramDataFile) && File.Exists(ProgramDataFile))
            {
                // No previous user settings, look for a new version.
                result = LoadFromFile(ProgramDataFile, logGenerator);
                result.ProxySettings = LoadProxySettingsFromFile(ProgramDataFile, logGenerator);
                // Searches the user folders of earlier versions, newest first; for the current
                // "3.4" that is "3.3", then "3.2", then "3.1".
                ApplicationSettings previousSettings = GetMostRecentSettings(KEY_PRODUCTVERSION, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), logGenerator);

                if (previousSettings != null)
                {
                    // Only the default workbook settings carry over; everything else keeps the
                    // machine-wide values.
                    UpdateUserSettings(result, previousSettings);

                    // previousSettings.Filename is the older file's path, which LoadFromFile set.
                    IProxyResolverSettings previousProxySettings = LoadProxySettingsFromFile(previousSettings.Filename, logGenerator);
                    if (previousProxySettings != null)
                    {
                        // Proxy settings from the earlier version replace the machine-wide ones
                        // only when the older file actually contained them.
                        result.ProxySettings = previousProxySettings;
                    }
                }
                // The writer needs the folder to exist. CreateDirectory does nothing when the
                // folder is already there.
                Directory.CreateDirectory(Path.GetDirectoryName(DefaultFilename));
                // Encrypts by default and records the user path as Filename for later Save()
                // calls.
                result.Save(DefaultFilename, true);
            }
            else
            {
                // When no file exists anywhere, the result holds defaults only, nothing is
                // written, and Filename stays empty.
                result = new ApplicationSettings();
            }

            return result;
        }

        /// <summary>
        /// Copies the old default workbook settings into the new object. The setter copies again,
        /// so the two objects never share a WorkbookSettings instance.
        /// oldSettings.DefaultWorkbookSettings must not be null, since Copy is called on it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Some properties (obj), which are not flagged with the 'Required' attribute, are never verified against 'null' before being used.")]
        public static void UpdateUserSettings(ApplicationSettings newSettings, ApplicationSettings oldSettings)
        {
            newSettings.DefaultWorkbookSettings = oldSettings.DefaultWorkbookSettings.Copy();
        }

        /// <summary>
        /// Walks the version strings from GetPreviousVersions and loads the first settings file
        /// that exists under appFolder, returning null when none does. Loading can rewrite that
        /// older file encrypted, since it is neither an override file nor the machine-wide file. A
        /// malformed version throws ArgumentException when the loop starts, because the iterator
        /// runs lazily.
        /// </summary>
        public static ApplicationSettings GetMostRecentSettings(String version, String appFolder, IProcessLogGenerator logGenerator)
        {
            foreach (string currentVersion in GetPreviousVersions(version))
            {
                var appdataFileName = GetSettingsFile(currentVersion, appFolder);
                if (File.Exists(appdataFileName))
                {
                    return LoadFromFile(appdataFileName, logGenerator);
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the path only; it does not check that the file or its folders exist.
        /// </summary>
        public static String GetSettingsFile(String version, String appFolder)
        {
            // For example, version "3.4" and folder "C:\Data" give
            // "C:\Data\Dorrilia\ExcelAddIn\3.4\Settings.xml".
            return $"{appFolder}{Path.DirectorySeparatorChar}{KEY_COMPANYNAME}{Path.DirectorySeparatorChar}{KEY_PRODUCT}{Path.DirectorySeparatorChar}{version}{Path.DirectorySeparatorChar}Settings.xml";
        }

        /// <summary>
        /// Yields the version strings below currentVersion, newest first, for input of the form
        /// "major.minor". The format checks run only when enumeration starts. For major 3, minors
        /// run from one below the current minor down to 1, so "3.4" gives "3.3", "3.2", "3.1", and
        /// "3.1" gives nothing. For a higher major, the lower minors down to 0 come first, then
        /// each earlier major from minor 100 down to 0, so "4.2" gives "4.1", "4.0", "3.100"
        /// through "3.0".
        /// </summary>
        public static IEnumerable<String> GetPreviousVersions(String currentVersion)
        {
            int[] lowestVersion = new[] { 3, 1 };

            String[] versionBits = currentVersion.Split('.');

            if (versionBits.Length != 2)
            {
                throw new ArgumentException("Current Version is in the wrong format", currentVersion);
            }

            if (!Int32.TryParse(versionBits[0], out Int32 majorVersion))
            {
                throw new ArgumentException("Current Version is in the wrong format", currentVersion);
            }

            if (!Int32.TryParse(versionBits[1], out Int32 minorVersion))
            {
                throw new ArgumentException("Current Version is in the wrong format", currentVersion);
            }

            // The loop stops at major 3, so no version below 3 is ever returned.
            for (Int32 major = majorVersion; major >= lowestVersion[0]; major--)
            {
                // This compares the starting major, not the loop variable. It is true only for
                // input major 3, where the loop runs once.
                if (majorVersion == lowestVersion[0])
                {
                    for (Int32 minor = minorVersion - 1; minor >= lowestVersion[1]; minor--)
                    {
                        yield return $"{major}.{minor}";
                    }
                }
                else
                {
                    // 100 is the highest minor tried for each earlier major.
                    Int32 currentMinorVersion = major == majorVersion ? minorVersion - 1 : 100;

                    for (Int32 minor = currentMinorVersion; minor >= 0; minor--)
                    {
                        yield return $"{major}.{minor}";
                    }
                }
            }
        }

        #region DataSources
        /// <summary>
        /// Turns every add, remove or reset on the subscribed DataSources collection into a
        /// "DataSources" change.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Some properties (obj), which are not flagged with the 'Required' attribute, are never verified against 'null' before being used.")]
        [ExcludeFromCodeCoverage]
        private void DataSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CallValueChanged(KEY_DATASOURCES);
        }

        /// <summary>
        /// Compared by reference in the setter below.
        /// </summary>
        private IDataSourceSettings _selDataSource;

        /// <summary>
        /// Assigning the same reference again does nothing. Otherwise OnDataSourceChanging runs
        /// first and may veto the change; only then is the field replaced and CallValueChanged
        /// raised with "SelectedDataSource". With several handlers, they all share one flag, so any
        /// handler can clear it and a later one can set it back.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IDataSourceSettings SelectedDataSource
        {
            get => _selDataSource;
            set
            {
                if (_selDataSource == value)
                {
                    return;
                }

                Boolean changingDataSource = true;
                // Handlers see the current source as the old value, which is null before any
                // source has been selected.
                OnDataSourceChanging?.Invoke(this, _selDataSource, value, ref changingDataSource);

                if (!changingDataSource)
                {
                    return;
                }

                _selDataSource = value;
                CallValueChanged();
            }
        }
        #endregion

        /// <summary>
        /// Created in the constructor and used only for the log header that Save() writes.
        /// </summary>
        private IProcessLogGenerator _logGenerator;

        /// <summary>
        /// The single change hook. It marks the object dirty first and then raises
        /// OnSettingChanged, so a handler already sees IsDirty as true. With no argument, the
        /// compiler passes the calling member's name.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [SuppressMessage("Microsoft.Design", "CA1062:Some properties (obj), which are not flagged with the 'Required' attribute, are never verified against 'null' before being used.")]
        [SuppressMessage("Highlander.Reliability", "HL0009"
                    , Justification = "There is an empty implementation injected by Fody PropertyChanged.")]
        private void CallValueChanged([CallerMemberName]String propertyName = null)
        {
            IsDirty = true;
            OnSettingChanged?.Invoke(this, propertyName);
        }

        /// <summary>
        /// Forwards any change inside the stored workbook copy as one "DefaultWorkbookSettings"
        /// change, dropping the inner property name.
        /// </summary>
        private void _workbookSettingsDefault_OnSettingChanged(Object sender, String propertyName)
        {
            CallValueChanged(KEY_DEFWORKBOOKSETTINGS);
        }

        /// <summary>
        /// The setter stores a copy, so later edits to the object passed in are not seen here.
        /// Edits through the object returned by the getter are reported via the forwarded event.
        /// The == check compares against the stored copy, not the caller's original.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [SuppressMessage("Microsoft.Design", "CA1062:Some properties (obj), which are not flagged with the 'Required' attribute, are never verified against 'null' before being used.")]
        public WorkbookSettings DefaultWorkbookSettings
        {
            get => _defWorkbookSettings;
            set
            {
                if (_defWorkbookSettings == value)
                {
                    return;
                }

                if (_defWorkbookSettings != null)
                {
                    // Unhooking first means a replaced copy no longer raises changes on this
                    // object.
                    _defWorkbookSettings.OnSettingChanged -= _workbookSettingsDefault_OnSettingChanged;
                }

                if (value == null)
                {
                    // Clearing to null returns before CallValueChanged, so it leaves IsDirty and
                    // OnSettingChanged untouched.
                    _defWorkbookSettings = null;
                    return;
                }
                else
                {
                    _defWorkbookSettings = value.Copy();
                }

                if (_defWorkbookSettings != null)
                {
                    _defWorkbookSettings.OnSettingChanged += _workbookSettingsDefault_OnSettingChanged;
                }

                CallValueChanged(KEY_DEFWORKBOOKSETTINGS);
            }
        }
    }
}
