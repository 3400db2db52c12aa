namespace Dorrilia.Office.BusinessLibrary
{
    using System;

    /// <summary>
    /// Interface for the factory to create streams based on enumeration type.
    /// </summary>
    public interface IStreamFactory
    {
        /// <summary>
        /// Creates the stream.
        /// </summary>
        /// <param name="streamType">Type of the stream.</param>
        /// <param name="pathResolver">The path resolver to return the path.</param>
        System.IO.Stream CreateStream(StreamType streamType, IPathResolver pathResolver);
    }

    /// <summary>
    /// Enumeration to decide on the stream to create. 
    /// </summary>
    public enum StreamType
    {
        /// <summary>
        /// Stream for options.
        /// </summary>
        AddinOptionsStream,

        /// <summary>
        /// Stream for cache endpoint configuration.
        /// </summary>
        AddinEndpointsStream
    }
}
