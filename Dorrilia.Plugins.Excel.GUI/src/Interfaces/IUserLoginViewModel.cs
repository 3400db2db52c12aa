/*
 * Internal contract exposing a read-only User, usable only inside this assembly.
 */
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    internal interface IUserLoginViewModel
    {
        User User { get; }
    }
}
