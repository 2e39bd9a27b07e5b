/*
 * Filters the files in the local cache down to those whose ObjectId appears in the device file
 * rights, either for one device or for all devices together.
 */
using System.Collections.Generic;
using System.Linq;
using WelroLio.Core.Config;


namespace WelroLio.Capsure.Core.Sync
{
  /// <summary>
  /// Singleton implementation of <see cref="IDeviceFileLocalCacheModel"/>.
  /// </summary>
  [InjectedSingleton]
  public class DeviceFileLocalCacheModel : IDeviceFileLocalCacheModel
  {
    private readonly IFileLocalCacheModel _fileLocalCacheModel;
    private readonly IDeviceFileRightsModel _deviceFileRightsModel;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DeviceFileLocalCacheModel(IFileLocalCacheModel fileLocalCacheModel, IDeviceFileRightsModel deviceFileRightsModel)
    {
      _fileLocalCacheModel = fileLocalCacheModel;
      _deviceFileRightsModel = deviceFileRightsModel;
    }

    /// <summary>
    /// Load only the authorized local cache files per device
    /// </summary>
    public IList<FileInfoItem> LoadLocalCachedFilesAuthorizedFor(string deviceId)
    {
      List<FileInfoItem> localCachedFiles = _fileLocalCacheModel.LoadLocalCachedFiles();
      List<string> authorizedFileIds = _deviceFileRightsModel.GetAuthorizedFileIds(deviceId);
      // Keeps cache order: for example, cached ObjectIds A, B, C with authorized ids [B, D] yield
      // [B]. A device with no recorded rights yields an empty list.
      var authorizedLocalCachedFiles = localCachedFiles.Where(localCachedFiles1 => authorizedFileIds.Contains(localCachedFiles1.ObjectId)).ToList();
      return authorizedLocalCachedFiles;
    }

    public IList<FileInfoItem> LoadAllAuthorizedLocalCacheFiles()
    {
      List<FileInfoItem> localCachedFiles = _fileLocalCacheModel.LoadLocalCachedFiles();
      // The combined id list can repeat an id across devices, but Contains only tests membership,
      // so no cached file is duplicated in the result.
      List<string> allAuthorizedFileIds = _deviceFileRightsModel.GetAllAuthorizedFileIds();
      var authorizedLocalCachedFiles = localCachedFiles.Where(localCachedFiles1 => allAuthorizedFileIds.Contains(localCachedFiles1.ObjectId)).ToList();
      return authorizedLocalCachedFiles;
    }
  }
}
