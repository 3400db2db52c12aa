using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception that indicates that not exactly one module was found.
    /// </summary>
    public class ModuleCountMismatchException : Exception
    {
        /// <inheritdoc cref="ModuleCountMismatchException"/>
        public ModuleCountMismatchException() :
            base($"Did not find exactly one Module")
        {
        }
    }
}
