/*
 * Editable settings for one data source that combine property-change notification, equality with
 * other settings view models and the base IDataSourceSettings contract.
 */
using System;
using System.ComponentModel;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Authentication.Interfaces
{
    public interface IDataSourceSettingsViewModel : INotifyPropertyChanged, IEquatable<IDataSourceSettingsViewModel>, IDataSourceSettings
    {
        string Name { get; set; }
        string AuthServer { get; set; }
        string FrontDoor { get; }
        bool IsMock { get; set; }
        string APIPath { get; }
    }
}
