/*
 * Orders lists of file info items in place for the two sync uses. Both orderings share one
 * comparison chain: next sync action group, then a fixed rank per file type, then the file type's
 * own ordering, then the name. The rank runs from bootloader (1) through device settings (6), with
 * both rights types at 99. The prompt ordering puts the next sync action verb ahead of that chain.
 * A file type missing from the rank table throws from inside the sort.
 */
using System;
using System.Collections.Generic;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class FileInfoSorter : IFileInfoSorter
    {
        #region Interface IFileInfoSorter Implementation

        /// <summary>
        /// Sorts the caller's list in place. List.Sort is not stable, so items that tie on every
        /// key may come out in either order.
        /// </summary>
        public void SortForSyncProcess(List<FileInfoItem> fileInfos)
        {
            fileInfos.Sort(GetCompareResultForSyncProcess);
        }
        /// <summary>
        /// Keys are tried in order, and the first non-zero result decides. Example: in the same
        /// action group, a Firmware file (rank 2) and a DeviceRights file (rank 99) compare as -1,
        /// so Firmware sorts first whatever the names.
        /// </summary>
        private static int GetCompareResultForSyncProcess(FileInfoItem fileInfoItem1, FileInfoItem fileInfoItem2)
        {
            // Order By Next Sync Action Group
            int compareResult = fileInfoItem1.NextSyncActionGroup.CompareTo(fileInfoItem2.NextSyncActionGroup);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // Order by Sync Group Number - Boot loader FIRST, Firmware second, Settings after those, Rights LAST
            int syncGroupNumber1 = GetSyncGroupNumber(fileInfoItem1.FileType);
            int syncGroupNumber2 = GetSyncGroupNumber(fileInfoItem2.FileType);
            compareResult = syncGroupNumber1.CompareTo(syncGroupNumber2);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // Order by the FileType
            compareResult = fileInfoItem1.FileType.CompareTo(fileInfoItem2.FileType);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // Finally, Order By Name since nothing else has applied
            compareResult = String.Compare(fileInfoItem1.Name, fileInfoItem2.Name);

            return compareResult;
        }
        /// <summary>
        /// Any type not listed throws ArgumentOutOfRangeException. Thrown from a comparison, it
        /// aborts the whole List.Sort call, which wraps it in an InvalidOperationException.
        /// </summary>
        private static int GetSyncGroupNumber(FileTypes fileType)
        {
            switch (fileType)
            {
                case FileTypes.Bootloader:
                    return 1;

                case FileTypes.Firmware:
                    return 2;

                case FileTypes.Fandeck:
                case FileTypes.MeasurementScreen:
                    return 3;

                case FileTypes.StartSound:
                case FileTypes.EndSound:
                case FileTypes.MulticolorSound:
                    return 4;

                case FileTypes.WelcomeScreen:
                case FileTypes.InversionMatrix:
                    return 5;

                case FileTypes.DeviceSettings:
                    return 6;

                case FileTypes.DeviceRights:
                case FileTypes.ApplicationRights:
                    return 99;

                default:
                    throw new ArgumentOutOfRangeException("fileType");
            }
        }


        /// <summary>
        /// Because the verb is the primary key, items with the same verb stay together even when
        /// their action groups differ.
        /// </summary>
        public void SortForSyncPrompt(List<FileInfoItem> fileInfos)
        {
            fileInfos.Sort((fileInfoItem1, fileInfoItem2) =>
                           {
                               // Order by Next Sync Action Verb
                               int compareResult = fileInfoItem1.NextSyncActionVerb.CompareTo(fileInfoItem2.NextSyncActionVerb);
                               if (compareResult != 0)
                               {
                                   return compareResult;
                               }

                               // Now, do the same sorting as we do for the online sync process
                               compareResult = GetCompareResultForSyncProcess(fileInfoItem1, fileInfoItem2);
                               return compareResult;
                           });
        }

        #endregion
    }
}
