/*
 * Animation that is started and stopped, raising an event with each new frame bitmap and another
 * when it stops.
 */
using System;
using System.Windows.Media.Imaging;

namespace WelroLio.Capsure.UI
{
    public interface IProgressAnimation
    {
        event Action<BitmapImage> ProgressAnimationImageUpdated;
        event Action ProgressAnimationStopped;

        void StartAnimation();
        void StopAnimation();
    }
}
