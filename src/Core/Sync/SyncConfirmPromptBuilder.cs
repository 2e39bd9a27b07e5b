/*
 * Builds the text of the sync confirmation prompt for one device from the files that are available
 * for sync. GetPromptableItems drops files whose next action is no action or a download from
 * online into the local cache. GetConfirmationText sorts the remaining files and writes an upload
 * section and then a delete section into one StringBuilder, which is inserted into the main prompt
 * resource. Within a section, bootloader, fandeck and firmware files are listed one per line with
 * a localized type name, and all other files are only counted.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Capsure.SyncWebService;
using System.Collections.Generic;
using System.Reflection;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class SyncConfirmPromptBuilder : ISyncConfirmPromptBuilder
    {
        #region Constants

        /// <summary>
        /// Joined with the enum name to form resource keys, for example
        /// SyncConfirmPromptBuilder_FileTypes_Firmware for FileTypes.Firmware.
        /// </summary>
        private const string LocalizedFileTypeNamePrefix = "SyncConfirmPromptBuilder_FileTypes_";

        #endregion

        #region Variables

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        /// <summary>
        /// Only these types get a line of their own; every other type is folded into the unlisted
        /// count of its section.
        /// </summary>
        private static readonly List<FileTypes> ListedPromptableFileTypes = new List<FileTypes>
                                                                                {
                                                                                    FileTypes.Bootloader,
                                                                                    FileTypes.Fandeck,
                                                                                    FileTypes.Firmware
                                                                                };

        /// <summary>
        /// Files whose next action is in this list are never shown or counted in the prompt.
        /// </summary>
        private static readonly List<FileSyncActions> NonPromptableSyncActions = new List<FileSyncActions>
                                                                                     {
                                                                                         FileSyncActions.NoAction,
                                                                                         FileSyncActions.SyncFromOnlineToLocalCache
                                                                                     };

        private readonly IFileInfoModel _fileInfoModel;
        private readonly IFileInfoSorter _fileInfoSorter;
        private readonly ICultureUtility _cultureUtility;

        #endregion

        #region Constructor

        public SyncConfirmPromptBuilder(IFileInfoModel fileInfoModel, IFileInfoSorter fileInfoSorter,
            ICultureUtility cultureUtility)
        {
            _fileInfoModel = fileInfoModel;
            _fileInfoSorter = fileInfoSorter;
            _cultureUtility = cultureUtility;
        }

        #endregion

        #region Methods

        public IEnumerable<FileInfoItem> GetPromptableItems(string deviceId)
        {
            var filesAvailableForSync = _fileInfoModel.GetSyncAvailableFiles(deviceId);
            // Returns a deferred query, so the filter runs again each time the result is
            // enumerated.
            return filesAvailableForSync.Where(file => !NonPromptableSyncActions.Contains(file.NextSyncAction));
        }

        public bool GetConfirmationText(string deviceId, out string confirmationText)
        {
            // Materialized into a list because SortForSyncPrompt receives it and both sections
            // enumerate it again.
            var promptableItems = GetPromptableItems(deviceId).ToList();
            confirmationText = null;

            // A false return with null text tells the caller that there is nothing to confirm.
            if (promptableItems.Count == 0)
            {
                return false; // No files to show in the prompt
            }

            _fileInfoSorter.SortForSyncPrompt(promptableItems);

            var builder = new StringBuilder();
            AppendFileInfos(builder, promptableItems, FileSyncActionVerbs.Upload, Properties.Resources.SyncConfirmPromptBuilder_UploadHeader, false);
            // Only the Upload and Delete verbs are written; promptable files with any other verb
            // still make the method return true, but they do not appear in the text.
            AppendFileInfos(builder, promptableItems, FileSyncActionVerbs.Delete, Properties.Resources.SyncConfirmPromptBuilder_DeleteHeader, true);

            // The StringBuilder is formatted into the main prompt through its ToString.
            confirmationText = string.Format(Properties.Resources.SyncConfirmPromptBuilder_MainPrompt, builder);
            return true;
        }

        private void AppendFileInfos(StringBuilder builder, IEnumerable<FileInfoItem> promptableItems,
            FileSyncActionVerbs syncActionVerb, string fileHeader,
            bool prependNewLine)
        {
            // Deferred filter; each Count() call and the listing loop below enumerate it again.
            var filteredFileInfos = promptableItems.Where(item => item.NextSyncActionVerb == syncActionVerb);

            if (filteredFileInfos.Count() == 0)
            {
                return;
            }

            // The blank line separates the delete section from the upload section and is skipped
            // when the upload section wrote nothing.
            if (prependNewLine && builder.Length > 0)
            {
                builder.Append(Environment.NewLine); // Add a separator line
            }

            builder.Append(fileHeader);
            builder.Append(Environment.NewLine); // Add a separator line

            // Filter to just the listed types, and provide an unlisted total count
            var listedPromptableItems = filteredFileInfos.Where(
                item => ListedPromptableFileTypes.Contains(item.FileType));

            foreach (var listedPromptableItem in listedPromptableItems)
            {
                var fileTypeName = GetLocalizedFileTypeName(listedPromptableItem.FileType);
                builder.AppendFormat("{0}: {1}", fileTypeName, listedPromptableItem.NameAndVersion);
                builder.Append(Environment.NewLine);
            }

            // Example: a section with two firmware files and three files of other types writes two
            // named lines and an unlisted count of 3.
            int totalUnlistedCount = filteredFileInfos.Count() - listedPromptableItems.Count();

            if (totalUnlistedCount > 0)
            {
                builder.AppendFormat(Properties.Resources.SyncConfirmPromptBuilder_UnlistedSystemFiles,
                    totalUnlistedCount);
                builder.Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Looks the key up for the current thread culture; a missing entry is logged and the enum
        /// name is shown instead, so the line never gets a null type name.
        /// </summary>
        private string GetLocalizedFileTypeName(FileTypes fileType)
        {
            CultureInfo culture = _cultureUtility.CurrentThreadCulture;
            string fileTypeName = Properties.Resources.ResourceManager.GetString(
                LocalizedFileTypeNamePrefix + fileType, culture);

            if (fileTypeName == null)
            {
                if (IsLogErrorEnabled)
                {
                    Log.ErrorFormat("Localized equivalent of file type [{0}] was not found for current culture [{1}].",
                        fileType, _cultureUtility.CurrentCultureAbbreviation);
                }

                fileTypeName = fileType.ToString();
            }

            return fileTypeName;
        }

        #endregion
    }
}
