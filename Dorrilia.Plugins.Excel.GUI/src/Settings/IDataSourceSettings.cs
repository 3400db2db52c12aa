/*
 * Describes a data source's connection settings and the events around them.
 * DataSourceChangingEventHandler passes the old and new settings together with a ref canChange
 * flag that handlers can write back to whoever raises the event.
 */
namespace Dorrilia.Plugins.Excel.GUI.Settings
{
    public delegate void DataSourceChangingEventHandler(object sender, IDataSourceSettings oldValue, IDataSourceSettings newValue, ref bool canChange);

    public interface IDataSourceSettings
    {
        string Name { get; set; }

        bool IsSSO { get; set; }

        string QUATAVIOServer { get; set; }

        string AuthServer { get; set; }

        string FriendlyName { get; set; }

        string FrontDoor { get; }

        string Referer { get; }

        string AuthTicket { get; }

        string TokenURL { get; }

        string APIPath { get; }
        
        string PasswordResetUrl { get; set; }

        bool IsMock { get; set; }

        string Endpoint { get; set; }

        event SettingChangedEventHandler OnValueChanged;
    }

    /// <summary>
    /// The handler receives the sender and the name of the property whose value changed.
    /// </summary>
    public delegate void SettingChangedEventHandler(object sender, string propertyName);
}
