using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception that indicates that there is no access to an Dorrilia entity.
    /// </summary>
    public class NoAccessException : Exception
    {
        /// <inheritdoc cref="NoAccessException"/>
        /// <param name="entity">The Dorrilia entity name.</param>
        public NoAccessException(EntityType entity) : base($"Cannot access {entity.ToString()}.")
        {
        }
    }
}
