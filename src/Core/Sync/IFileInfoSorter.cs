/*
 * Orders FileInfoItem lists in place, one order for the sync process and one for the prompt.
 */
using System.Collections.Generic;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileInfoSorter
    {
        void SortForSyncProcess(List<FileInfoItem> fileInfos);
        void SortForSyncPrompt(List<FileInfoItem> fileInfos);
    }
}
