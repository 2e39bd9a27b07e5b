using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// A turning ring of dots, shown frame by frame on the view's dispatcher while a sync runs.
    /// </summary>
    public class ProgressAnimation : IProgressAnimation
    {
        #region Constants

        private const int FrameCount = 12;
        private const int FrameSize = 24;
        private const double DotRadius = 2.0;
        private const double RingRadius = 8.0;
        private static readonly TimeSpan FrameInterval = TimeSpan.FromMilliseconds(80);

        #endregion

        public event Action<BitmapImage> ProgressAnimationImageUpdated;
        public event Action ProgressAnimationStopped;

        private readonly Dispatcher _dispatcher;
        private readonly DispatcherTimer _timer;
        private readonly BitmapImage[] _frames;
        private int _frameIndex;

        public ProgressAnimation(Dispatcher dispatcher, IImageUtility imageUtility)
        {
            _dispatcher = dispatcher;
            _frames = new BitmapImage[FrameCount];
            // Every frame is rendered once here. Timer ticks only cycle through these cached
            // images.
            for (int i = 0; i < FrameCount; i++)
            {
                _frames[i] = CreateFrame(i, imageUtility);
            }

            // The timer is bound to the given dispatcher, so ticks run on the same thread as the
            // Start and Stop dispatches.
            _timer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher) { Interval = FrameInterval };
            _timer.Tick += (sender, e) => ShowNextFrame();
        }

        public void StartAnimation()
        {
            _dispatcher.SafeDispatch(() =>
                                         {
                                             // Shows a frame at once so the first image does not
                                             // wait a full 80 ms interval.
                                             ShowNextFrame();
                                             _timer.Start();
                                         }, true);
        }

        public void StopAnimation()
        {
            _dispatcher.SafeDispatch(() =>
                                         {
                                             _timer.Stop();
                                             DelegateHelper.BeginInvoke(ProgressAnimationStopped);
                                         }, true);
        }

        private void ShowNextFrame()
        {
            // The index advances before use, so the first frame shown is frame 1. It wraps from 11
            // back to 0.
            _frameIndex = (_frameIndex + 1) % FrameCount;
            DelegateHelper.BeginInvoke(ProgressAnimationImageUpdated, _frames[_frameIndex]);
        }

        /// <summary>
        /// Draws one frame: the dot at the frame's position is darkest, the dots behind it fade out.
        /// </summary>
        private static BitmapImage CreateFrame(int frameIndex, IImageUtility imageUtility)
        {
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                for (int dot = 0; dot < FrameCount; dot++)
                {
                    double angle = 2 * Math.PI * dot / FrameCount;
                    // Age is how far a dot trails the current one. For example, frame 3 and dot 1
                    // give age 2. Alpha falls from 255 at age 0 to 72 at age 11, so no dot
                    // disappears.
                    int age = (frameIndex - dot + FrameCount) % FrameCount;
                    var brush = new SolidColorBrush(Color.FromArgb((byte) (255 - age * 200 / FrameCount), 0x30, 0x30, 0x30));
                    // Angle 0 is straight up. With y pointing down, sine and cosine place the dots
                    // clockwise on a radius-8 ring centred at (12,12).
                    var center = new Point(FrameSize / 2.0 + RingRadius * Math.Sin(angle), FrameSize / 2.0 - RingRadius * Math.Cos(angle));
                    context.DrawEllipse(brush, null, center, DotRadius, DotRadius);
                }
            }

            var bitmap = new RenderTargetBitmap(FrameSize, FrameSize, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            var image = new BitmapImage();
            using (var stream = new MemoryStream(imageUtility.ConvertImageToPngData(bitmap)))
            {
                image.BeginInit();
                // OnLoad reads the whole PNG during EndInit, so the stream can be disposed right
                // after.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            // Frozen so the same frames can be passed to listeners on other threads.
            image.Freeze();
            return image;
        }
    }
}
