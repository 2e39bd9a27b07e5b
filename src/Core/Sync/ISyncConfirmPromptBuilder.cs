/*
 * Builds a device's sync confirmation: the items to list, plus text returned through an out
 * parameter alongside a bool.
 */
using System.Collections.Generic;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncConfirmPromptBuilder
    {
        IEnumerable<FileInfoItem> GetPromptableItems(string deviceId);
        bool GetConfirmationText(string deviceId, out string confirmationText);
    }
}
