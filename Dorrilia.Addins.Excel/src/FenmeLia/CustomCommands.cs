/*
 * Declares a single routed UI command, Login, owned by CustomCommands, so command bindings can
 * attach can-execute and execute handlers to it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace FenmeLia
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public static class CustomCommands
    {
        public static readonly RoutedUICommand Login = new RoutedUICommand
        (
            "Login",
            "Login",
            typeof(CustomCommands)
        );
    }
}
