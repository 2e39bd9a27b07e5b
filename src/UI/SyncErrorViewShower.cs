/*
 * Thin facade that lets callers ask whether the shared error collector holds anything to report
 * and open the error dialog through the dialog shower; ShowErrorView itself does not check for
 * content.
 */
using WelroLio.Capsure.Core.Sync;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.UI
{
    [InjectedSingleton]
    public class SyncErrorViewShower : ISyncErrorViewShower
    {
        private readonly ISyncDialogShower _syncDialogShower;
        private readonly ISyncErrorCollector _syncErrorCollector;

        public SyncErrorViewShower(ISyncDialogShower syncDialogShower, ISyncErrorCollector syncErrorCollector)
        {
            _syncDialogShower = syncDialogShower;
            _syncErrorCollector = syncErrorCollector;
        }

        public bool HasErrorsOrWarningsToShow
        {
            get { return _syncErrorCollector.HasErrorsOrWarnings; }
        }

        public void ShowErrorView()
        {
            _syncDialogShower.ShowErrorView();
        }
    }
}
