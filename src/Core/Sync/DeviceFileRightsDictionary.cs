/*
 * Serializable map from a device id to the list of file ids that device is authorized for, stored
 * and reloaded by the rights model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelroLio.Capsure.Core.Sync
{
  /// <summary>
  /// Implementation of <see cref="IDeviceFileRightsDictionary"/>.
  /// </summary>
  [Serializable]
  public class DeviceFileRightsDictionary : IDeviceFileRightsDictionary
  {
    private Dictionary<string, List<string>> _fileIdDictionary;

    private Dictionary<string, List<string>> FileIdDictionary
    {
      // Created on first access, so a null field, as before first use, is never exposed to
      // callers.
      get { return _fileIdDictionary ?? (_fileIdDictionary = new Dictionary<string, List<string>>()); }
    }

    public List<string> GetAuthorizedFileIds(string deviceId)
    {
      List<string> fileIds;
      // An unknown device gets an empty list stored under its id. The live list is returned, so
      // callers' changes go straight into the dictionary.
      if (!FileIdDictionary.TryGetValue(deviceId, out fileIds))
      {
        fileIds = new List<string>();
        FileIdDictionary.Add(deviceId, fileIds);
      }
      return fileIds;
    }

    public List<string> GetAllAuthorizedFileIds()
    {
      // Flattens every device's list without removing duplicates, so an id authorized for two
      // devices appears twice.
      var allAuthorizedFileIds = FileIdDictionary.SelectMany(keyValuePair => keyValuePair.Value).ToList();
      return allAuthorizedFileIds;
    }

    public void AddAuthorizedFileIds(string deviceId, IEnumerable<string> idsToAdd)
    {
      List<string> fileIds = GetAuthorizedFileIds(deviceId);
      foreach (string idToAdd in idsToAdd)
      {
        // Skips ids already present, including repeats within idsToAdd itself.
        if (!fileIds.Contains(idToAdd))
          fileIds.Add(idToAdd);
      }
    }

    public void ClearFileIds(string deviceId)
    {
      var fileIds = GetAuthorizedFileIds(deviceId);
      // Clears in place and keeps the key, so lists handed out earlier become empty too.
      fileIds.Clear();
    }
  }
}
