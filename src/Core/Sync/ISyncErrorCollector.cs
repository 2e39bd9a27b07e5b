/*
 * Gathers sync errors and warnings for one SyncErrorGroupTypes group at a time, and
 * ClearAndCollectErrorsFor starts a new group. Typed Add methods cover general, web service,
 * download, device command and measurement export problems, and the Has flags summarize both lists
 * for bindings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using WelroLio.Capsure.Properties;
using log4net;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncErrorCollector : INotifyPropertyChanged
    {
        SyncErrorGroupTypes ErrorGroupType { get; }

        void ClearAndCollectErrorsFor(SyncErrorGroupTypes syncErrorGroupType);

        List<string> Errors { get; }
        List<string> Warnings { get; }
        bool HasErrors { get; }
        bool HasWarnings { get; }
        bool HasErrorsOrWarnings { get; }

        void AddGeneralError(string localizedErrorMessage);
        void AddSyncServiceError(string localizedErrorMessage, int statusCode, string statusMessage);

        /// <summary>
        /// Unlike the general and service methods, this one takes an unlocalized message.
        /// </summary>
        void AddFileDownloadError(string fileName, string unlocalizedErrorMessage);
        void AddFileSizeDownloadError(string fileName);

        void AddDeviceNotAvailableError();
        void AddDeviceFileError(string fileName, string errorCodeString);
        void AddDeviceSendingFileError(string fileName);

        void AddDeviceCommandError();
        /// <summary>
        /// Overload carrying the command name and error code string, while the parameterless form
        /// carries no details.
        /// </summary>
        void AddDeviceCommandError(string commandName, string errorCodeString);

        void AddExportMeasurementsError(bool isForExamining);
        void AddExportMeasurementsWarning(int colorsOnDevice, int colorsExported);
     }
}
