/*
 * Outcome of a sync: success, error or cancellation, with NotSet as the zero default.
 */
namespace WelroLio.Capsure.Core.Sync
{
    public enum SyncResults
    {
        NotSet = 0,
        FinishedWithSuccess,
        FinishedWithError,
        Cancelled
    }
}
