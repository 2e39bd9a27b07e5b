/*
 * Per-device file info store, filled from a list of T and read back as FileInfoItem lists through
 * the device-id indexer.
 */
using System.Collections.Generic;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileInfoDictionary<T>
    {
        IList<FileInfoItem> this[string deviceId] { get; }

        void SetFiles(string deviceId, IList<T> valuesToConvertFrom);
        void Clear(string deviceId);
    }
}
