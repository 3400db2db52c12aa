/*
 * Shows an animated GDI+ bitmap inside a WPF Image by converting the bitmap's current frame to a
 * BitmapSource each time the frame changes. On Loaded the control takes the LoadingImage property,
 * or else the default Processing resource. StartAnimate then registers the bitmap with
 * ImageAnimator, and its frame notifications are queued on the dispatcher to rebuild Source.
 * Unloading the control, or calling SetImageSuccess, stops the animation on the current bitmap.
 * The _bitmap field is shared by every step, so StartAnimate has an image only after Loaded or
 * SetImageSuccess has set it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    /// <summary>
    /// 提供一个GIF动画显示功能
    /// </summary>
    public class GifAnimationControl : System.Windows.Controls.Image
    {
        #region DependencyProperty Defines

        /// <summary>
        /// GIF所用的图片
        /// </summary>
        public static readonly DependencyProperty LoadingImageProperty =
            DependencyProperty.Register("LoadingImage", typeof(Bitmap), typeof(GifAnimationControl),
                                        new PropertyMetadata(null));

        /// <summary>
        /// GIF所用的图片
        /// </summary>
        public Bitmap LoadingImage
        {
            get { return (Bitmap)GetValue(LoadingImageProperty); }
            set { SetValue(LoadingImageProperty, value); }
        }
        #endregion

        /// <summary>
        /// The GDI+ bitmap that is currently displayed and animated; it stays null until the Loaded
        /// handler or SetImageSuccess assigns it.
        /// </summary>
        private Bitmap _bitmap;

        /// <summary>
        /// The last converted frame; GetBitmapSource overwrites this field as a side effect as well
        /// as returning it.
        /// </summary>
        private BitmapSource _bitmapSource;

        #region DLL Methods

        /// <summary>
        /// Releases the GDI handle created by Bitmap.GetHbitmap, which the managed Bitmap does not
        /// free on its own.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion

        #region Override

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Controls.Image.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.Controls.Image.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The handlers attach after base initialization. Loaded can fire again whenever the
            // control rejoins a visual tree, and each time it reloads the bitmap.
            WeakEventManager<GifAnimationControl, RoutedEventArgs>.
                AddHandler(this, "Loaded", GifAnimationControlLoaded);

            WeakEventManager<GifAnimationControl, RoutedEventArgs>.
                AddHandler(this, "Unloaded", GifAnimationControlUnloaded);
        }

        #endregion

        #region EventHandler

        private void GifAnimationControlLoaded(object sender, RoutedEventArgs e)
        {
            // A custom image keeps the control's existing Width and Height, while the default
            // resource below sizes the control to the bitmap's pixel dimensions.
            if (LoadingImage != null) // 支持自定义加载动画
            {
                _bitmap = LoadingImage;
                _bitmapSource = GetBitmapSource();
                Source = _bitmapSource;
            }
            else
            {
                if (Properties.Resources.Processing != null)
                {
                    // 使用默认的加载动画
                    _bitmap = Properties.Resources.Processing;
                    Width = _bitmap.Width;
                    Height = _bitmap.Height;
                    _bitmapSource = GetBitmapSource();
                    Source = _bitmapSource;
                }
            }
        }

        private void GifAnimationControlUnloaded(object sender, RoutedEventArgs e)
        {
            StopAnimate();
        }

        private void OnFrameChanged(object sender, EventArgs e)
        {
            // ImageAnimator reports frame changes from its own worker thread, so the rebuild is
            // queued on the control's dispatcher without waiting for it.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                   new FrameUpdatedEventHandler(FrameUpdatedCallback));
        }

        #endregion

        #region Private Methods

        private void FrameUpdatedCallback()
        {
            // Advances the registered animated images whose next frame is due, so _bitmap now
            // holds the frame to convert.
            ImageAnimator.UpdateFrames();

            if (_bitmapSource != null)
            {
                // The previous source is frozen before a freshly converted frame replaces it.
                _bitmapSource.Freeze();
            }

            _bitmapSource = GetBitmapSource();
            Source = _bitmapSource;
            InvalidateVisual();
        }

        private BitmapSource GetBitmapSource()
        {
            var hBitmap = IntPtr.Zero;

            try
            {
                // Each call allocates a new GDI handle for the current frame; the finally block
                // deletes it even if the conversion throws, so no handle is left behind per frame.
                hBitmap = _bitmap.GetHbitmap();

                _bitmapSource =
                    Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty,
                                                          BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                if (hBitmap != IntPtr.Zero)
                {
                    DeleteObject(hBitmap);
                }
            }

            return _bitmapSource;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// 开始动画
        /// </summary>
        public void StartAnimate()
        {
            // Subscribes OnFrameChanged for _bitmap; the animation never starts by itself, so a
            // caller must invoke this once the control has loaded.
            ImageAnimator.Animate(_bitmap, OnFrameChanged);
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        public void StopAnimate()
        {
            ImageAnimator.StopAnimate(_bitmap, OnFrameChanged);
        }

        #endregion

        public delegate void FrameUpdatedEventHandler();

        public void SetImageSuccess()
        {
            // Stopping first detaches OnFrameChanged from the old bitmap; the success image is
            // then shown as one converted frame and animates only if StartAnimate is called again.
            StopAnimate();
            _bitmap = Properties.Resources.Success;
            _bitmapSource = GetBitmapSource();
            Source = _bitmapSource;
        }
    }
}
