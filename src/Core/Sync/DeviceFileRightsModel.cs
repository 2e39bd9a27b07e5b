/*
 * Keeps per-device file authorization in a lazily loaded dictionary backed by DeviceFileInfo.bin
 * in the sync cache root folder. Reads go straight to the in-memory dictionary, while adding or
 * replacing ids also writes the whole dictionary back to that file. Resetting drops the in-memory
 * copy, so the next access reloads it from disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Core.Config;
using WelroLio.Core.Serialization;
using WelroLio.Core.Utility;


namespace WelroLio.Capsure.Core.Sync
{
  /// <summary>
  /// Singleton implementation of <see cref="IDeviceFileRightsModel"/>.
  /// </summary>
  [InjectedSingleton]
  public class DeviceFileRightsModel : IDeviceFileRightsModel
  {
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;

    private readonly ISyncAppFileUtility _syncAppFileUtility;
    private readonly IFileUtility _fileUtility;
    private readonly IBinarySerializerWrapper<IDeviceFileRightsDictionary> _deviceFileRightsSerializer;

    private IDeviceFileRightsDictionary _deviceFileRightsDictionary;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DeviceFileRightsModel(ISyncAppFileUtility syncAppFileUtility, IFileUtility fileUtility, IBinarySerializerWrapper<IDeviceFileRightsDictionary> deviceFileRightsSerializer)
    {
      _syncAppFileUtility = syncAppFileUtility;
      _fileUtility = fileUtility;
      _deviceFileRightsSerializer = deviceFileRightsSerializer;
    }

    public List<string> GetAuthorizedFileIds(string deviceId)
    {
      return DeviceFileRightsDictionary.GetAuthorizedFileIds(deviceId);
    }

    public List<string> GetAllAuthorizedFileIds()
    {
      return DeviceFileRightsDictionary.GetAllAuthorizedFileIds();
    }

    public void AddAuthorizedFileIds(string deviceId, IEnumerable<FileInfoItem> authorizedFiles)
    {
      // Only the ObjectId of each file is stored.
      var authorizedFilesIds = authorizedFiles.Select(authorizedFile => authorizedFile.ObjectId);
      AddAuthorizedFileIds(deviceId, authorizedFilesIds);
    }

    private void AddAuthorizedFileIds(string deviceId, IEnumerable<string> authorizedFilesIds)
    {
      DeviceFileRightsDictionary.AddAuthorizedFileIds(deviceId, authorizedFilesIds);

      // The file is rewritten even when no new id was added; this is what persists a cleared list
      // in ReplaceAuthorizedFileIds.
      var filePath = GetDeviceFileRightsPath();
      _deviceFileRightsSerializer.WriteToFile(filePath, DeviceFileRightsDictionary);
    }

    public void ReplaceAuthorizedFileIds(string deviceId, IEnumerable<FileInfoItem> authorizedFiles)
    {
      // Clearing alone is not written to disk. The following add writes the emptied list, so
      // replacing with no files leaves the device with none.
      DeviceFileRightsDictionary.ClearFileIds(deviceId);
      AddAuthorizedFileIds(deviceId, authorizedFiles);
    }

    public void ResetAuthorizedFileIds()
    {
      // Only the cached instance is discarded and the file is untouched. Changes made through
      // returned lists that were never saved are lost, and saved ones reload.
      _deviceFileRightsDictionary = null;
    }

    private IDeviceFileRightsDictionary DeviceFileRightsDictionary
    {
      get
      {
        if (_deviceFileRightsDictionary == null)
        {
          var filePath = GetDeviceFileRightsPath();
          if (_fileUtility.FileExists(filePath))
          {
            try
            {
              _deviceFileRightsDictionary = _deviceFileRightsSerializer.ReadFromFile(filePath);
            }
            catch (Exception ex)
            {
              if(IsLogErrorEnabled) Log.ErrorFormat("Got an error while reading deviceFileRightsDictionary from file [{0}]{1}{2}", filePath, Environment.NewLine, ex);
              // An unreadable file is logged and deleted, and the empty dictionary created below
              // replaces it on the next save.
              _fileUtility.DeleteFile(filePath);
            }
          }
          // Reached with null when the file is absent or could not be read; the new empty
          // dictionary is then kept as the cached instance.
          _deviceFileRightsDictionary = _deviceFileRightsDictionary ?? new DeviceFileRightsDictionary();
        }

        return _deviceFileRightsDictionary;
      }
    }

    private string GetDeviceFileRightsPath()
    {
      return _syncAppFileUtility.GetFileInSpecialSyncAppFolder(SpecialSyncAppFolders.CacheRoot, "DeviceFileInfo.bin");
    }
  }
}
