/*
 * Exposes read-only write options and an event that reports a changed setting by its property
 * name. Listeners can then re-read only that one value.
 */
namespace Dorrilia.Plugins.Business
{
    public delegate void SettingChangedEventHandler(object sender, string propertyName);

    public interface IWriteSettings
    {
        bool PreserveExcelFormulas { get; }
        bool PreserveExcelFormatting { get; }
        bool ApplyDorriliaFormatting { get; }
        bool ApplyDorriliaStyling { get; }
        bool DisplayConnectionDetails { get; }
        bool InsertNewMembersOnRefresh { get; }

        event SettingChangedEventHandler OnSettingChanged;
    }
}
