/*
 * Loads a user-chosen file, with an upload that reports by callback and a separate decompression
 * step.
 */
using System;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IDeviceFileLoader
    {
        bool BeginUploadUserSelectedFile(Action updateEndAction);
        void DecompressUserSelectedFile();
    }
}
