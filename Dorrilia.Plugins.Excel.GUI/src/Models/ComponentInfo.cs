/*
 * Immutable name/value record with an optional supported flag and an optional action, exposed as a
 * WPF command, for the unsupported case. The shorter constructors chain into the full one with
 * nulls for what is omitted.
 */
using System;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI.Commands;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public class ComponentInfo
    {
        public ComponentInfo(string name, string value)
            : this(name, value, null)
        {
        }

        public ComponentInfo(string name, string value, bool? isSupported)
            : this(name, value, isSupported, null, null)
        {
        }

        public ComponentInfo(string name, string value, bool? isSupported,
            string notSupportedCommandText, Action notSupportedCommand)
        {
            Name = name;
            Value = value;
            IsSupported = isSupported;
            // The action is wrapped in a RelayCommand that ignores the command parameter; a null
            // action leaves the command null rather than creating one.
            NotSupportedCommand = notSupportedCommand == null ? null : new RelayCommand(x => notSupportedCommand());
            NotSupportedCommandText = notSupportedCommandText;
        }

        public bool? IsSupported { get; }

        public string Name { get; }

        public string Value { get; }

        public ICommand NotSupportedCommand { get; }

        public string NotSupportedCommandText { get; }

        public override string ToString()
        {
            // Example: Name "Excel" and Value "64-bit" give "Excel: 64-bit - Not Supported" when
            // IsSupported is false, and no suffix at all when it is null.
            var supported = string.Empty;

            if (IsSupported.HasValue)
            {
                if (IsSupported.Value)
                {
                    supported = " - Supported";
                }
                else
                {
                    supported = " - Not Supported";
                }
            }

            return $"{Name}: {Value}{supported}";
        }
    }
}
