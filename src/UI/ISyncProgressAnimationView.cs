/*
 * Framework element that can start and stop its progress animation.
 */
using WelroLio.Core.UI;

namespace WelroLio.Capsure.UI
{
    public interface ISyncProgressAnimationView : IFrameworkElement
    {
        void StartProgressAnimation();
        void StopProgressAnimation();
    }
}
