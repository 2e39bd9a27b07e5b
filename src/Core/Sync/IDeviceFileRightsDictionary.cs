/*
 * Keeps authorized file id strings per device id, with lookup for one device or all, adding ids,
 * and per-device clearing.
 */
using System.Collections.Generic;
using log4net;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IDeviceFileRightsDictionary
    {
        List<string> GetAuthorizedFileIds(string deviceId);
        List<string> GetAllAuthorizedFileIds();

        void AddAuthorizedFileIds(string deviceId, IEnumerable<string> idsToAdd);
        void ClearFileIds(string deviceId);
    }
}
