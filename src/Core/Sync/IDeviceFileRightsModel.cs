/*
 * Tracks authorized file ids per device. They are read back as strings but updated from
 * FileInfoItem sequences, through add, replace and a reset with no device argument.
 */
using System.Collections.Generic;
using log4net;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IDeviceFileRightsModel
    {
        List<string> GetAuthorizedFileIds(string deviceId);
        List<string> GetAllAuthorizedFileIds();

        void AddAuthorizedFileIds(string deviceId, IEnumerable<FileInfoItem> authorizedFiles);
        void ReplaceAuthorizedFileIds(string deviceId, IEnumerable<FileInfoItem> authorizedFiles);

        void ResetAuthorizedFileIds();
    }
}
