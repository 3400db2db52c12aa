using Dorrilia.CoreLib;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    /// Enumeration of Dorrilia entity types 
    /// </summary>
    public enum EntityType
    {
        /// <summary>
        /// Dorrilia module
        /// </summary>
        [StringValue("module")]
        Module,

        /// <summary>
        /// Dorrilia view
        /// </summary>
        [StringValue("view")]
        View,
    }
}
