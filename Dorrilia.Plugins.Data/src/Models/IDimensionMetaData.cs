/*
 * Describes a selectable, labelled dimension item. Its nullable ParentID lets an item have no
 * parent, and INotifyPropertyChanged reports property edits to listeners.
 */
namespace Dorrilia.Plugins.Data.Models
{
    using System.ComponentModel;

    public interface IDimensionMetaData : IDimensionDataType, INotifyPropertyChanged
    {
        long ID { get; set; }
        bool IsSelected { get; set; }
        string Name { get; set; }
        string Label { get; set; }
        long? ParentID { get; set; }
        int Depth { get; set; }
    }
}
