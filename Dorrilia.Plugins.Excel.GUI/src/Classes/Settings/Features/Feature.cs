/*
 * A named on/off flag: the name is fixed at creation, while IsEnabled can change.
 */
namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features
{
    public class Feature
    {
        public Feature(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public bool IsEnabled { get; set; }
    }
}
