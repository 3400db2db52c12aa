namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IApplicationSettingsFactory
    {
        IApplicationSettings GenerateDefaultSettings();
    }

    /// <summary>
    /// Converts both ways between a concrete settings model of type T and the public
    /// IApplicationSettings.
    /// </summary>
    internal interface IApplicationSettingsFactory<T>
    {
        /* This interface has to be in Settings project, as there are private members exposed in ApplicationSettings_V1_1, which public
         * Interface wouldn't be able to expose. */
        IApplicationSettings Create(T applicationSettings);
        T Create(IApplicationSettings applicationSettings);
    }

}
