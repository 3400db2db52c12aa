namespace Dorrilia.Office.Addin.Classes.Settings.Features
{
    /// <summary>
    /// A named feature flag held in the settings (ApplicationSettings.Features).
    /// </summary>
    public class Feature
    {
        public string Name { get; set; }

        public bool IsEnabled { get; set; }
    }
}
