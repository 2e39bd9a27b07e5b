using System;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class SyncCommandTimeoutCalculator : ISyncCommandTimeoutCalculator
    {
        private const int BaseTimeoutMilliseconds = 40000; // 40 seconds for the base time before any more is permitted
        private const int ChunkSize = 250000; // Unit of bytes for per-chunk size (250 kb is on the large end of what we were averaging)
        private const int SecondsPerChunk = 5; // Allow 5 seconds per chunk

        #region Fields

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        private readonly IFileUtility _fileUtility;

        #endregion

        #region Constructor

        public SyncCommandTimeoutCalculator(IFileUtility fileUtility)
        {
            _fileUtility = fileUtility;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns an upload timeout in milliseconds that grows with file size but never drops
        /// below the base.
        /// </summary>
        public int GetTimeoutMsForFileUpload(string filePath)
        {
            // A null path skips the size lookup and returns the base timeout.
            if (filePath == null)
            {
                if (IsLogErrorEnabled)
                {
                    Log.Error("Specified file path is null, so using default timeout");
                }

                return BaseTimeoutMilliseconds;
            }

            double fileSizeBytes = _fileUtility.GetFileSize(filePath);

            // Rounds up to whole chunks. For example, 600000 bytes gives 2 full chunks plus 100000
            // left over, so 3 chunks and 15000 ms, and the 40000 ms base wins.
            int chunks = (int)Math.Floor(fileSizeBytes / ChunkSize);
            double remainingBytesAfterChunks = fileSizeBytes % ChunkSize;

            if (remainingBytesAfterChunks > 0)
            {
                chunks++; // Count the remaining chunk as one more chunk
            }

            int allowedSeconds = chunks * SecondsPerChunk;
            int allowedMilliseconds = allowedSeconds * 1000; // Allow  SecondsPerChunk seconds per min chunk
            // Only files over 2000000 bytes (9 or more chunks) exceed the base; an empty file
            // counts 0 chunks.
            int timeoutMilliseconds = Math.Max(BaseTimeoutMilliseconds, allowedMilliseconds);

            return timeoutMilliseconds; // Make sure that we always allow a minimum raw maximum timeout for any file (the base time)
        }

        #endregion
    }
}
