/*
 * Describes the host the add-in runs in. It declares the host-type and bitness enums, the provider
 * interface, and a base class in which subclasses supply the path and the host type, while bitness
 * comes from the current process.
 */
using System;
using Dorrilia.Integrations.Common.Enumerations;
using Dorrilia.Integrations.Common.Interfaces;

namespace Dorrilia.Integrations.Common.Enumerations
{
    public enum ApplicationHostType
    {
        Unknown
    }

    public enum Bitness
    {
        x86,
        x64
    }
}

namespace Dorrilia.Integrations.Common.Interfaces
{
    /// <summary>
    /// Tells what the add-in runs in: the host's path, its type and the bitness of the process.
    /// </summary>
    public interface IApplicationHostInformationProvider
    {
        string GetPath();

        ApplicationHostType GetHostType();

        Bitness GetBitness();
    }
}

namespace Dorrilia.Integrations.Common.Classes
{
    public abstract class ApplicationHostInformationProviderBase : IApplicationHostInformationProvider
    {
        public abstract string GetPath();

        public abstract ApplicationHostType GetHostType();

        public virtual Bitness GetBitness()
        {
            // Is64BitProcess describes the process, not the operating system: a 32-bit host on
            // 64-bit Windows yields x86.
            return Environment.Is64BitProcess ? Bitness.x64 : Bitness.x86;
        }
    }
}
