/*
 * Lets the user pick a local cache metadata (.xml) file in an open dialog and loads its
 * FileInfoItem. It then either hands the item to the sync update model for upload to the active
 * device, or reads the item's data and writes it to a .data path chosen in a save dialog. Failures
 * are shown to the user in error message dialogs rather than thrown. Both public entry points
 * share the same file picking and FileInfoItem loading helpers.
 */
using System;
using System.Windows;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.ImportExport;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync
{
  /// <summary>
  /// Singleton implementation of <see cref="IDeviceFileLoader"/> which can fulfill its role
  /// using injected constructors, and must be injected.
  /// </summary>
  [InjectedSingleton]
  public class DeviceFileLoader : IDeviceFileLoader
  {
    private readonly IFileImportExportOptionProvider _fileImportExportOptionProvider;
    private readonly IDialogShower _dialogShower;
    private readonly ISyncDeviceFileUpdateModel _syncDeviceFileUpdateModel;
    private readonly IFileLocalCacheModel _fileLocalCacheModel;
    private readonly ISyncFileDataCompressor _syncFileDataCompressor;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DeviceFileLoader(IFileImportExportOptionProvider fileImportExportOptionProvider, IDialogShower dialogShower, ISyncDeviceFileUpdateModel syncDeviceFileUpdateModel, IFileLocalCacheModel fileLocalCacheModel, ISyncFileDataCompressor syncFileDataCompressor)
    {
      _fileImportExportOptionProvider = fileImportExportOptionProvider;
      _dialogShower = dialogShower;
      _syncDeviceFileUpdateModel = syncDeviceFileUpdateModel;
      _fileLocalCacheModel = fileLocalCacheModel;
      _syncFileDataCompressor = syncFileDataCompressor;
    }

    /// <summary>
    /// Begins an uploading of a local cache file of the user's choosing to
    /// the active device. Upon completion, calls updateEndAction.
    /// </summary>
    public bool BeginUploadUserSelectedFile(Action updateEndAction)
    {
      string metadataFilePath;
      // Short-circuits: if the open dialog is cancelled no upload starts, false is returned and
      // updateEndAction is not called.
      return LoadUserSelectedMetadataFile(out metadataFilePath) && BeginFileUpload(metadataFilePath, updateEndAction);
    }

    private bool LoadUserSelectedMetadataFile(out string filePath)
    {
      string fileFilter = _fileImportExportOptionProvider.GetFileTypeFilter("Metadata Files", ".xml");
      string[] filePaths = _dialogShower.ShowFileOpenDialog("Load Local Cache File", fileFilter, false);
      // A null array means the dialog was cancelled; otherwise only the first selected path is
      // used.
      if(filePaths != null)
      {
        filePath = filePaths[0];
        return true;
      }
      filePath = null;
      return false;
    }

    private bool BeginFileUpload(string metadataFilePath, Action updateEndAction)
    {
      FileInfoItem fileInfo;
      if (!LoadFileInfo(metadataFilePath, out fileInfo))
      {
        // Failure paths after a file was chosen still schedule updateEndAction asynchronously, so
        // the caller's completion step runs even though nothing was uploaded.
        DelegateHelper.BeginInvoke(updateEndAction);
        return false;
      }

      // Device settings files are refused with a dialog; only other file types reach the upload
      // model.
      if (fileInfo.FileType == SyncWebService.FileTypes.DeviceSettings)
      {
        _dialogShower.ShowMessageDialog(
          "Error",
          "Uploading settings files is not currently implemented.",
          MessageBoxImage.Error);
        DelegateHelper.BeginInvoke(updateEndAction);
        return false;
      }

      // Marks the item so the upload model copies it from the local cache to the device and
      // reboots the device afterwards; updateEndAction is passed on to that model.
      fileInfo.NextSyncAction = FileSyncActions.SyncFromLocalCacheToDevice;
      fileInfo.NextSyncRebootAction = FileSyncRebootActions.RebootAfterUpload;
      _syncDeviceFileUpdateModel.UploadFileToActiveDevice(fileInfo, updateEndAction);
      return true;
    }

    private bool LoadFileInfo(string metadataFilePath, out FileInfoItem fileInfo)
    {
      // A null result from the cache model is the only failure signal here; it becomes an error
      // dialog and a false return.
      fileInfo = _fileLocalCacheModel.LoadFileInfoItemFromMetadataPath(metadataFilePath);

      if (fileInfo == null)
      {
        _dialogShower.ShowMessageDialog(
          "Error",
          "Unable to load specified file.",
          MessageBoxImage.Error);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Decompresses a file the user has chosen and writes it to the location of the user's choosing.
    /// </summary>
    public void DecompressUserSelectedFile()
    {
      string filePath;

      if (!LoadUserSelectedMetadataFile(out filePath))
        return;

      string fileFilter = _fileImportExportOptionProvider.GetFileTypeFilter("Data Files", ".data");
      var saveInfo = _dialogShower.ShowFileSaveDialog("Save Local Cache File",
                                                      fileFilter,
                                                      "Output.data");

      // A null save result, or a null path inside it, ends the operation silently, just like a
      // cancel.
      if (saveInfo == null)
        return;

      var filePathToSave = saveInfo.FilePath;

      if (filePathToSave == null)
        return;

      FileInfoItem fileInfo;
      if (!LoadFileInfo(filePath, out fileInfo))
        return;

      // Reads the stored data for the item through the compressor; null means the data could not
      // be read.
      var bytes = _syncFileDataCompressor.ReadBytesFromFile(fileInfo);

      if (bytes == null)
      {
        _dialogShower.ShowMessageDialog(
          "Error",
          "Unable to read specified file data.",
          MessageBoxImage.Error);
        return;
      }

      try
      {
        _syncFileDataCompressor.WriteBytesToFile(bytes, filePathToSave, false);
      }
      catch (Exception)
      {
        // Any write exception is swallowed after the dialog is shown; it is neither logged nor
        // rethrown.
        _dialogShower.ShowMessageDialog(
          "Error",
          "Unable to write specified file.",
          MessageBoxImage.Error);
      }
    }
  }
}
