/*
 * Asks the user whether to continue a device sync, taking one action for continuing and one for
 * declining.
 */
using System;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncConfirmPromptModel
    {
        void ConfirmContinueSyncWithUser(string deviceId, Action continueAction, Action declineAction);
    }
}
