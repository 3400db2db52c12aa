using System.Drawing;
using System.Resources;

namespace Dorrilia.PowerPointAddIn.Ribbon
{
    /// <summary>
    /// The ribbon's image resources ("{RibbonImage}_{size}"); the project ships no ribbon images, so every
    /// lookup finds none and buttons fall back to Help_64, drawn here as a plain square.
    /// </summary>
    internal static class RibbonImages
    {
        internal static ResourceManager ResourceManager { get; } = new ResourceManager("Dorrilia.PowerPointAddIn.RibbonImages", typeof(RibbonImages).Assembly);

        internal static Bitmap Help_64 => new Bitmap(64, 64);
    }
}
