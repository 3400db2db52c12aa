/*
 * Bindable and comparable data-source settings. Name and AuthServer are redeclared with get and
 * set under new, which hides the inherited members of the same name. FrontDoor is read-only and
 * IsMock is settable.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;
using System.ComponentModel;

namespace Dorrilia.Plugins.Excel.GUI.Settings
{
    public interface IDataSourceSettingsViewModel : INotifyPropertyChanged, IEquatable<IDataSourceSettingsViewModel>, Integrations.Common.Settings.Interfaces.IDataSourceSettings
    {
        new string Name { get; set; }
        new string AuthServer { get; set; }

        string FrontDoor { get; }

        bool IsMock { get; set; }

    }
}
