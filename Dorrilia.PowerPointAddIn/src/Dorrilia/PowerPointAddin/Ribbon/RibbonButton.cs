/*
 * Models a ribbon button with a size flag, an image and a click action. Each parameterized
 * constructor chains to the full one, filling in RibbonImage.Default, EnabledFlags.None,
 * VisibleFlags.Visible or a null action as needed. The image is resolved once at construction from
 * the screen scale band and the size flag. It falls back to Help_64 when no matching resource
 * exists.
 */
using System.Drawing;
using System;

namespace Dorrilia.PowerPointAddIn.Ribbon
{
    public class RibbonButton : RibbonObject
    {
        public bool IsLarge { get; private set; } = true;

        public Bitmap Image { get; private set; }

        public Action Click { get; }

        /// <summary>
        /// Leaves Image and Click null and takes the base placeholder texts.
        /// </summary>
        public RibbonButton() { }

        public RibbonButton(bool isLarge, string label) :
            this(isLarge, RibbonImage.Default, label, string.Empty, string.Empty, EnabledFlags.None, VisibleFlags.Visible, null)
        { }

        public RibbonButton(bool isLarge, string label, string screenTip, string superTip, Action click) :
            this(isLarge, RibbonImage.Default, label,
                screenTip, superTip, EnabledFlags.None, VisibleFlags.Visible, click)
        { }

        public RibbonButton(bool isLarge, RibbonImage image, string label, string screenTip, string superTip, Action click) :
            this(isLarge, image, label, screenTip, superTip, EnabledFlags.None, VisibleFlags.Visible, click)
        { }

        public RibbonButton(bool isLarge, RibbonImage image, string label, string screenTip, string superTip, EnabledFlags enabledStates, Action click) :
            this(isLarge, image, label, screenTip, superTip, enabledStates, VisibleFlags.Visible, click)
        { }

        public RibbonButton(bool isLarge, RibbonImage image, string label, string screenTip, string superTip,
            EnabledFlags enabledStates, VisibleFlags visibleStates, Action click)
                    : base(label, screenTip, superTip, enabledStates, visibleStates)
        {
            // IsLarge must be assigned before GetImage, which reads it to choose the size suffix.
            IsLarge = isLarge;
            Image = GetImage(image);
            Click = click;
        }

        private Bitmap GetImage(RibbonImage imageName)
        {
            string resourceName = string.Empty;

            // The resource name is the image name plus a pixel suffix. At a 1.25 scale (Medium) a
            // large button asks for "<name>_48" and a small one for "<name>_24". Above a 2.0 scale
            // it asks for "_128" or "_64".
            switch (EasyScreenDPI)
            {
                case ScreenDPISpan.Small:
                    resourceName = IsLarge ?
                        string.Format("{0}_32", imageName.ToString()) :
                        string.Format("{0}_16", imageName.ToString());
                    break;
                case ScreenDPISpan.Medium:
                    resourceName = IsLarge ?
                        string.Format("{0}_48", imageName.ToString()) :
                        string.Format("{0}_24", imageName.ToString());
                    break;
                case ScreenDPISpan.Large:
                    resourceName = IsLarge ?
                        string.Format("{0}_64", imageName.ToString()) :
                        string.Format("{0}_32", imageName.ToString());
                    break;
                case ScreenDPISpan.Default:
                default:
                    resourceName = IsLarge ?
                        string.Format("{0}_128", imageName.ToString()) :
                        string.Format("{0}_64", imageName.ToString());
                    break;
            }

            try
            {
                // GetObject returns null for an unknown name, and the as-cast gives null for a
                // resource that is not a bitmap. Both cases fall back to Help_64, as does any
                // exception.
                Bitmap image = RibbonImages.ResourceManager.GetObject(resourceName) as Bitmap;

                if (image != null)
                {
                    return image;
                }

                return RibbonImages.Help_64;
            }
            catch (Exception)
            {
                return RibbonImages.Help_64;
            }
        }
    }
}
