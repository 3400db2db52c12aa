/*
 * Base for dimension metadata. Every stored field goes through Set, which raises PropertyChanged
 * only on a real change. Identity is the ID alone: equality, hashing and ordering all compare ID,
 * so objects with equal IDs but different names count as equal. The data-type properties return
 * null here; subclasses override them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// What dimension members and line items share: the hierarchy fields with change notification, and equality and
    /// order by ID. Only a line item has a data type (from its format).
    /// </summary>
    public abstract class DimensionMetaData : IDimensionMetaData
    {
        private long id;
        private string name;
        private string label;
        private long? parentID;
        private int depth;
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual long ID { get => id; set => Set(ref id, value); }
        public virtual string Name { get => name; set => Set(ref name, value); }
        public virtual string Label { get => label; set => Set(ref label, value); }
        public virtual long? ParentID { get => parentID; set => Set(ref parentID, value); }
        public virtual int Depth { get => depth; set => Set(ref depth, value); }
        public virtual bool IsSelected { get => isSelected; set => Set(ref isSelected, value); }

        public virtual DataType? DataType => null;
        public virtual NumberType? NumberType => null;
        public virtual TextType? TextType => null;
        public virtual TimespanType? TimespanType => null;
        public virtual long? DimensionAid => null;

        /// <summary>
        /// A null other sorts first, so this compares greater; IDs 3 and 7 give a negative result.
        /// </summary>
        public int CompareTo(IDimensionDataType other) => other == null ? 1 : ID.CompareTo(other.ID);

        public bool Equals(IDimensionDataType other) => other != null && ID.Equals(other.ID);

        /// <summary>
        /// Any object that does not implement IDimensionDataType is unequal. The hash below follows
        /// ID so that it agrees with equality.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as IDimensionDataType);

        public override int GetHashCode() => ID.GetHashCode();

        /// <summary>
        /// Returns Name, which may be null.
        /// </summary>
        public override string ToString() => Name;

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // An equal value raises no event. Changing ID changes the hash, so an object must not
            // have its ID changed while it sits in a hash set or as a dictionary key.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            // CallerMemberName supplies the calling property's name, for example "Label" from the
            // Label setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
