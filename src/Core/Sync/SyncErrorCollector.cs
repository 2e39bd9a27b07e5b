using System.Collections.Generic;
using WelroLio.Capsure.Properties;
using WelroLio.Core.Config;
using WelroLio.Core.StateTrackers;

namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// As a singleton, this collector keeps its errors and warnings across calls until
    /// ClearAndCollectErrorsFor is called again.
    /// </summary>
    [InjectedSingleton]
    public class SyncErrorCollector : ViewModelBase, ISyncErrorCollector
    {
        private List<string> _errors;
        private List<string> _warnings;

        public SyncErrorGroupTypes ErrorGroupType { get; private set; }

        public void ClearAndCollectErrorsFor(SyncErrorGroupTypes syncErrorGroupType)
        {
            Errors.Clear();
            Warnings.Clear();
            ErrorGroupType = syncErrorGroupType;

            // The lists are mutated in place and raise no change events of their own, so every
            // public property is re-notified here. This lets bindings to HasErrors, HasWarnings
            // and ErrorGroupType refresh together.
            NotifyAllPublicPropertiesChanged();
        }

        public List<string> Errors
        {
            // The list is created on first access, so this getter never returns null and callers
            // can Add or Clear directly.
            get { return _errors ?? (_errors = new List<string>()); }
        }

        public List<string> Warnings
        {
            get { return _warnings ?? (_warnings = new List<string>()); }
        }
        
        public bool HasErrors
        {
            get { return Errors.Count > 0; }
        }
        
        public bool HasWarnings
        {
            get { return Warnings.Count > 0; }
        }

        public bool HasErrorsOrWarnings
        {
            get { return HasErrors || HasWarnings; }
        }

        private void AddErrorAndNotify(string message)
        {
            Errors.Add(message);
            NotifyAllPublicPropertiesChanged();
        }

        public void AddGeneralError(string localizedErrorMessage)
        {
            AddErrorAndNotify(localizedErrorMessage);
        }

        public void AddSyncServiceError(string localizedErrorMessage, int statusCode, string statusMessage)
        {
            var message = string.Format(Resources.SyncErrorCollector_ErrorSyncService,
                localizedErrorMessage, statusCode, statusMessage);

            AddErrorAndNotify(message);
        }

        public void AddFileDownloadError(string fileName, string unlocalizedErrorMessage)
        {
            var message = string.Format(Resources.SyncErrorCollector_ErrorDownloadingFile, fileName, unlocalizedErrorMessage);
            AddErrorAndNotify(message);
        }

        public void AddFileSizeDownloadError(string fileName)
        {
            // This uses the same format as AddFileDownloadError, with the size text as the reason.
            var message = string.Format(Resources.SyncErrorCollector_ErrorDownloadingFile, fileName, Resources.SyncErrorCollector_ErrorDownloadingFile_SizeError);
            AddErrorAndNotify(message);
        }

        public void AddDeviceNotAvailableError()
        {
            AddErrorAndNotify(Resources.SyncErrorCollector_ErrorDeviceNotAvailable);
        }

        public void AddDeviceFileError(string fileName, string errorCodeString)
        {
            var message = string.Format(Resources.SyncErrorCollector_ErrorDeviceFile, fileName, errorCodeString);
            AddErrorAndNotify(message);
        }

        public void AddDeviceSendingFileError(string fileName)
        {
            var message = string.Format(Resources.SyncErrorCollector_ErrorSendingDeviceFile, fileName);
            AddErrorAndNotify(message);
        }

        public void AddDeviceCommandError()
        {
            AddErrorAndNotify(Resources.SyncErrorCollector_ErrorDeviceCommandGeneric);
        }

        public void AddDeviceCommandError(string commandName, string errorCodeString)
        {
            var message = string.Format(Resources.SyncErrorCollector_ErrorDeviceCommand, commandName, errorCodeString);
            AddErrorAndNotify(message);
        }

        public void AddExportMeasurementsError(bool isForExamining)
        {
            var message = isForExamining ? Resources.SyncErrorCollector_ErrorExaminingMeasurements : Resources.SyncErrorCollector_ErrorExportingMeasurements;
            AddErrorAndNotify(message);
        }
        
        public void AddExportMeasurementsWarning(int colorsOnDevice, int colorsExported)
        {
            string message;

            // With exactly one color on the device, the one-color message is used whatever
            // colorsExported is. The zero-exported and X-of-Y messages apply only when there is
            // more than one color.
            if (colorsOnDevice == 1)
            {
                message = Resources.SyncErrorCollector_ErrorExportingMeasurements_OneZero;
            }
            else if (colorsExported == 0)
            {
                message = string.Format(Resources.SyncErrorCollector_ErrorExportingMeasurements_XZero, colorsOnDevice);
            }
            else
            {
                message = string.Format(Resources.SyncErrorCollector_ErrorExportingMeasurements_XX, colorsOnDevice, colorsExported);
            }

            Warnings.Add(message);
            // Warnings do not go through AddErrorAndNotify, so the notification is raised here.
            NotifyAllPublicPropertiesChanged();
        }
    }
}
