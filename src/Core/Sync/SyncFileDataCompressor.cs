/*
 * Reads and writes locally cached sync file data through a compressor, and keeps temporary
 * uncompressed copies for device upload. ReadBytesFromFile decompresses according to the item's
 * IsCompressed flag, and it deletes the item's local cache files when the read returns null. The
 * string and temp-file readers build on that method. UncompressToTempDataFile writes the plain
 * bytes to a new temp path and records it on the FileInfoItem. DeleteTempDataFile removes that
 * file and clears the path, so it belongs after the upload that used the copy.
 */
using System;
using System.Text;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;
using WelroLio.Core.Compression;
using WelroLio.Capsure.Core.Config;

namespace WelroLio.Capsure.Core.Sync
{
	[InjectedSingleton]
	public class SyncFileDataCompressor : ISyncFileDataCompressor
	{
		#region Logging

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
		private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

		#endregion

		#region Fields

		private readonly IFileDataCompressor _fileDataCompressor;
		private readonly IFileLocalCacheModel _fileLocalCacheModel;
		private readonly IFileUtility _fileUtility;

		#endregion

		#region Constructors

		public SyncFileDataCompressor(IFileDataCompressor fileDataCompressor,
		                              IFileLocalCacheModel fileLocalCacheModel,
		                              IFileUtility fileUtility)
		{
			_fileDataCompressor = fileDataCompressor;
			_fileLocalCacheModel = fileLocalCacheModel;
			_fileUtility = fileUtility;
		}

		#endregion

		#region Implementation of ISyncFileDataCompressor

		public byte[] ReadBytesFromFile(FileInfoItem fileInfo)
		{
			// IsCompressed decides whether the stored bytes are decompressed while they are read.
			var bytes = _fileDataCompressor.ReadAndDecompressBytesFromFile(fileInfo.LocalDataFilePath, fileInfo.IsCompressed);
			if (bytes == null)
			{
				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("Unable to read data for file [{0}], deleting the file and its associated metadata.", fileInfo);
				}

				// An unreadable file has its local cache files removed, and null is still returned
				// to the caller.
				_fileLocalCacheModel.DeleteLocalCacheFiles(fileInfo);
			}

			return bytes;
		}

		public string ReadStringFromFile(FileInfoItem fileInfo)
		{
			var bytes = ReadBytesFromFile(fileInfo);
			if (bytes == null)
			{
				return null;
			}

			// Decoded as UTF-8; a failed read propagates as null instead of throwing.
			return Encoding.UTF8.GetString(bytes);
		}

		public bool UncompressToTempDataFile(FileInfoItem fileInfo)
		{
			var bytes = ReadBytesFromFile(fileInfo);
			if (bytes == null)
			{
				return false;
			}

			var tempFilePath = _fileUtility.GetTempFilePath();
			try
			{
				// false writes the bytes without compressing them, so the temp file holds the
				// plain data.
				_fileDataCompressor.CompressAndWriteBytesToFile(bytes, tempFilePath, false);
			}
			catch (Exception exception)
			{
				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("Unable to write temporary file for [{0}]:{1}{2}", fileInfo, Environment.NewLine, exception);
				}

				// On failure LocalDataTempFilePath is left unchanged, so DeleteTempDataFile has no
				// new path to remove.
				return false;
			}

			if (IsLogDebugEnabled)
			{
				Log.DebugFormat("Wrote out compressed file [{0}] to [{1}] for device upload.", fileInfo, tempFilePath);
			}

			fileInfo.LocalDataTempFilePath = tempFilePath;

			return true;
		}

		public void DeleteTempDataFile(FileInfoItem fileInfo)
		{
			var tempPath = fileInfo.LocalDataTempFilePath;
			if (tempPath != null)
			{
				if (_fileUtility.FileExists(tempPath))
				{
					try
					{
						_fileUtility.DeleteFile(tempPath);
						if (IsLogDebugEnabled)
						{
							Log.DebugFormat("Removed temporary file for [{0}].", fileInfo);
						}
					}
					catch (Exception exception)
					{
						if (IsLogErrorEnabled)
						{
							Log.ErrorFormat("Unable to remove temporary file for [{0}]:{1}{2}", fileInfo, Environment.NewLine, exception);
						}
					}
				}

				// Cleared even when the file was missing or could not be deleted, so a repeated
				// call does nothing.
				fileInfo.LocalDataTempFilePath = null;
			}
		}

		public void WriteBytesToFile(byte[] bytes, string filePath, bool shouldCompressFile)
		{
			_fileDataCompressor.CompressAndWriteBytesToFile(bytes, filePath, shouldCompressFile);
		}

		#endregion

	}
}
