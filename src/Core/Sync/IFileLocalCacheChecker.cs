/*
 * Examines a device's local cache against a set of update files and reports completion through a
 * callback.
 */
using System;
using System.Collections.Generic;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileLocalCacheChecker
    {
        void ExamineLocalCachedFiles(string deviceId, IEnumerable<FileInfoItem> updateFiles, Action endAction);
    }
}
