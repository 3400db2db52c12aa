/*
 * Describes an add-in version: its number, optional expiration date and message.
 */
using System;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IAddinVersion
    {
        Version GetVersion();
        DateTime? GetExpirationDate();
        string GetMessage();
    }
}
