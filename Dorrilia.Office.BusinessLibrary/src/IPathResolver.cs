namespace Dorrilia.Office.BusinessLibrary
{
    /// <summary>
    /// The interface for a path resolver
    /// </summary>
    public interface IPathResolver
    {
        /// <summary>
        /// Gets the Resolved Path
        /// </summary>
        /// <value>The resolved path.</value>
        string ResolvedPath { get; }
    }
}
