/*
 * Switches a user control's image between two images looked up by resource key, one for success
 * and one for pending. Both public methods route through SetImage, which assigns the source of the
 * imgImage element. FindResource throws if a key cannot be found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    /// <summary>
    /// Interaction logic for AnimationControl.xaml
    /// </summary>
    public partial class AnimationControl : UserControl
    {
        public AnimationControl()
        {
            InitializeComponent();
        }

        public void SetImageSuccess()
        {
            ImageSource imageSource = (ImageSource)FindResource("LoginSuccess");
            SetImage(imageSource);
        }

        public void SetImagePending()
        {
            ImageSource imageSource = (ImageSource)FindResource("LoginPending");
            SetImage(imageSource);
        }

        private void SetImage(ImageSource image)
        {
            imgImage.Source = image;
        }
    }
}
