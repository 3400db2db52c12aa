/*
 * Declares the add-in's configuration settings: service, help and feedback addresses, timeouts,
 * grid size limits, proxy and server connection settings, and a dirty flag. It also declares
 * change events and saving, either to the remembered file or to a named one with optional
 * encryption.
 */
using Dorrilia.Authentication;
using Dorrilia.Extensions.ProxyResolver.Interfaces;

namespace Dorrilia.Office.AddIn.Interfaces
{
    public interface IApplicationSettings
    {
        string ObsazaURL { get; set; }

        string BaseURL { get; set; }

        string FeedbackMailTo { get; set; }

        string Filename { get; set; }

        string HelpURL { get; set; }

        bool IsDirty { get; }

        bool IsUsingOverrideFile { get; }
        int TimeoutQUATAVIO { get; }

        int TimeoutWindow { get; }

        int DimensionMemberLimit { get; set; }

        int MaxColumnDimensions { get; set; }

        int MaxRowDimensions { get; set; }

        int MaxColumnLimit { get; set; }
        int MaxRowLimit { get; set; }

        IProxyResolverSettings ProxySettings { get; set; }

        bool HasProxySettings { get; }

        IDorriliaServerSettings SelectedServerSettings { get; set; }

        AddIn.Classes.ServerConnectionSettings ServerConnections { get; set; }

        string SupportMailTo { get; set; }

        string Version { get; set; }

        event DataSourceChangingEventHandler ServerChanging;

        event SettingChangedEventHandler SettingChanged;

        void Save();
        /// <summary>
        /// The encrypt flag defaults to true when callers omit it, and rememberFilename selects
        /// whether the given name is kept for later saves.
        /// </summary>
        void Save(string filename, bool rememberFilename, bool encrypt = true);
    }

    /// <summary>
    /// canChange is passed by reference, so a handler can write its answer into the same variable
    /// the raiser reads after the event returns.
    /// </summary>
    public delegate void DataSourceChangingEventHandler(object sender,
        IDorriliaServerSettings oldValue, IDorriliaServerSettings newValue, ref bool canChange);
}
