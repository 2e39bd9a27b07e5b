/*
 * Shows an animated progress image for sync. The constructor injects the view model reference and
 * gets a progress animation created with this control's dispatcher; each frame the animation
 * raises is copied into the image. Start and stop switch the animation on or off and set the
 * image's visibility through the dispatcher.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Core.UI;
using WelroLio.Core.Config;
using IFrameworkElement = WelroLio.Core.UI.IFrameworkElement;

namespace WelroLio.Capsure.UI
{
    public partial class SyncSettingsControl : ISyncSettingsControl, ISyncProgressAnimationView
    {
        #region Progress image animation

        private readonly IProgressAnimation _progressAnimation;

        public SyncSettingsControl()
        {
            InitializeComponent();
            ViewInjector.InjectViewModelReference<ISyncSettingsControl>(this);

            // Resolved from the container with this control's Dispatcher passed as its argument.
            _progressAnimation = InjectionContainer.GetInstanceWith<IProgressAnimation, System.Windows.Threading.Dispatcher>(Dispatcher);
            RegisterListeners();
        }

        /// <summary>
        /// The finalizer detaches the frame handler from the animation.
        /// </summary>
        ~SyncSettingsControl()
        {
            UnregisterListeners();
        }        
        
        private void RegisterListeners()
        {
            _progressAnimation.ProgressAnimationImageUpdated += OnProgressAnimationImageUpdated;
        }

        private void UnregisterListeners()
        {
            _progressAnimation.ProgressAnimationImageUpdated -= OnProgressAnimationImageUpdated;
        }

        public void StartProgressAnimation()
        {
            _progressAnimation.StartAnimation();
            // Visibility is changed through the control's dispatcher instead of being set
            // directly.
            Dispatcher.SafeDispatch(() => SetProgressControlVisible(Visibility.Visible), true);
        }

        public void StopProgressAnimation()
        {
            _progressAnimation.StopAnimation();
            Dispatcher.SafeDispatch(() => SetProgressControlVisible(Visibility.Collapsed), true);
        }

        private void OnProgressAnimationImageUpdated(BitmapImage bitmapImage)
        {
            _progressWorkImage.Source = bitmapImage;
        }

        private void SetProgressControlVisible(Visibility visibility)
        {
            _progressWorkImage.Visibility = visibility;
        }

        #endregion // Progress image animation
    }
}
