namespace Dorrilia.Office.BusinessLibrary.Data.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// represents a dimension within a model
    /// </summary>
    public class ModelDimension
    {
        /// <summary>
        /// The property below applies no rules to this backing field. A value of zero is
        /// indistinguishable from a default that was never set.
        /// </summary>
        private long _defaultItemId;

        /// <summary>
        /// Gets or sets the dimension ((list)) id of the dimension
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the dimension (list) name of the dimension
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the default id of this dimension (some have a notional blank always)
        /// </summary>
        public long DefaultItemId
        {
            get
            {
                return _defaultItemId;
            }

            set
            {
                _defaultItemId = value;
            }
        }

        /// <summary>
        /// Gets or sets the list items on this dimensions
        /// </summary>
        public ICollection<ModelDimensionListItem> ListItems { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelDimension" /> class.
        /// </summary>
        public ModelDimension()
        {
            // ListItems starts empty, not null, so callers can add items or enumerate them right
            // away.
            this.ListItems = new List<ModelDimensionListItem>();
        }
    }

    /// <summary>
    /// Defines the equality test between two instances of this object
    /// </summary>
    public class ModelDimensionIdComparer : IEqualityComparer<ModelDimension>
    {
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object of type <see cref="ModelDimension"/> to compare.</param>
        /// <param name="y">The second object of type <see cref="ModelDimension"/> to compare.</param>
        /// <returns>
        /// true if the specified objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(ModelDimension x, ModelDimension y)
        {
            // Two nulls compare equal, and a single null compares unequal.
            if (y == null && x == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Only Id is compared. Two dimensions with the same Id are treated as duplicates even
            // when their Name, DefaultItemId or ListItems differ.
            if (x.Id == y.Id)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object" /> for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(ModelDimension obj)
        {
            // This hash matches Equals because both use only Id. It throws when obj is null.
            return obj.Id.GetHashCode();
        }
    }
}
