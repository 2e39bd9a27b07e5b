/*
 * Applies device settings from a settings file to a device as a chain of two commands: first the
 * Delta E values, then the preferred fan deck. BeginApplySettings blocks overlapping runs, pushes
 * the caller's end action, parses the first file into a settings set and sends the first command.
 * Each response handler either sends the next command or stops. Normal completion and each handled
 * failure go through EndUpdate, which releases the guard and pops the end action. The device ID,
 * file and parsed settings are kept in fields because the callbacks need them, and a failed
 * command marks the file's NextSyncAction as NoAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelroLio.Capsure.Core.Device;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.Utility;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
	/// <summary>
	/// View model for updating the settings on the device from a device settings file.
	/// </summary>
	[InjectedSingleton]
	public class SyncDeviceSettingsUpdateModel : SyncDeviceCommandSenderBase, ISyncDeviceSettingsUpdateModel
	{
		#region Constants

		private const string SetDeltaECommandName = "SetDeltaE";
		private const string SetPreferredFandeckCommandName = "SetPreferredFandeck";

		#endregion

		#region Data members

		private readonly ISyncDeviceStateTracker _deviceStateTracker;
		private readonly IDeviceFactory _deviceFactory;

		private readonly ISimpleDelegateHolder _delegateHolder;

		private readonly ISyncFileDataCompressor _syncFileDataCompressor;
		private readonly IDeviceSettingsReader _deviceSettingsReader;
		private readonly IFileInfoModel _fileInfoModel;

		/// <summary>
		/// Guards only _isProcessing, the flag that blocks a second BeginApplySettings while one is
		/// running.
		/// </summary>
		private readonly object _lockObject = new object();

		// protected by lock...
		private bool _isProcessing;
		// ...protected by lock

		// the rest are only called from the main thread
		private string _processingDeviceId;
		/// <summary>
		/// Only the first file passed to BeginApplySettings; its NextSyncAction is set to NoAction
		/// when a settings command fails.
		/// </summary>
		private FileInfoItem _settingFileInfo;
		private DeviceSettingsSet _deviceSettingsSet;

		#endregion

		#region Construction and initialization

		/// <summary>
		/// Constructor for dependency injection.
		/// </summary>
		public SyncDeviceSettingsUpdateModel(ISyncDeviceStateTracker deviceStateTracker, IDeviceFactory deviceFactory,
			ISyncErrorCollector syncErrorCollector, ISimpleDelegateHolder delegateHolder, ISyncFileDataCompressor syncFileDataCompressor,
			IDeviceSettingsReader deviceSettingsReader, IFileInfoModel fileInfoModel)
			: base(syncErrorCollector)
		{
			_deviceStateTracker = deviceStateTracker;
			_deviceFactory = deviceFactory;
			_delegateHolder = delegateHolder;
			_syncFileDataCompressor = syncFileDataCompressor;
			_deviceSettingsReader = deviceSettingsReader;
			_fileInfoModel = fileInfoModel;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Updates device settings from the given file infos.
		/// </summary>
		public void BeginApplySettings(string deviceId, IEnumerable<FileInfoItem> fileInfos, Action updateEndAction)
		{
			lock (_lockObject)
			{
				// A second call while a run is active throws rather than queuing.
				if (_isProcessing)
				{
					throw new ApplicationException("Should not be called again when already processing files.");
				}

				_isProcessing = true;
			}

			_processingDeviceId = deviceId;

			// save off update end delegate in STA, called after all settings operations complete
			_delegateHolder.PushDelegate(this, updateEndAction);

			// The end action has already been pushed, so an empty list still completes through
			// EndUpdate and the caller's action is popped and begun.
			int fileCount = fileInfos.Count();
			if (fileCount == 0)
			{
				EndUpdate();
				return;
			}

			if (fileCount > 1 && IsLogErrorEnabled)
			{
				Log.ErrorFormat("More than 1 device settings file found for device [{0}], which is unsupported. Only the 1st file will be processed.", deviceId);
			}

			// Extra files are ignored after the log message above; fileInfos is enumerated twice,
			// once by Count and again by First.
			_settingFileInfo = fileInfos.First();

			// On a read or parse failure ParseDeviceSettingsFile has already ended the update, so
			// nothing is sent.
			if (ParseDeviceSettingsFile())
			{
				BeginSetDeltaESettings();
			}
		}

		#endregion

		#region Read settings file

		/// <summary>
		/// Reads the file as text, then parses it into _deviceSettingsSet. Either failure, a null
		/// string or a null set, ends the update and returns false; the file's NextSyncAction is
		/// left unchanged on these paths.
		/// </summary>
		private bool ParseDeviceSettingsFile()
		{
			string dataString = _syncFileDataCompressor.ReadStringFromFile(_settingFileInfo);
			if (dataString == null)
			{
				if (IsLogErrorEnabled) Log.ErrorFormat("There was an error reading device settings file [{0}], no device attributes will be changed.", _settingFileInfo);
				EndUpdate();
				return false;
			}

			_deviceSettingsSet = _deviceSettingsReader.ReadFromString(_settingFileInfo.NameAndVersion, dataString);
			if (_deviceSettingsSet == null)
			{
				if (IsLogErrorEnabled) Log.ErrorFormat("There was an error parsing device settings file [{0}], no device attributes will be changed.", _settingFileInfo);
				EndUpdate();
				return false;
			}

			return true;
		}

		#endregion

		#region Set Delta E settings

		/// <summary>
		/// Sends all five Delta E values in one command; its response decides whether the fan deck
		/// step runs.
		/// </summary>
		private void BeginSetDeltaESettings()
		{
			using (IXRDeviceCommandWrapper sendCommand = _deviceFactory.CreateCommandWrapper(SetDeltaECommandName))
			{
				SetCommandAttribute(sendCommand, "MatchPerformanceTolerance", _deviceSettingsSet.MatchPerformanceTolerance);
				SetCommandAttribute(sendCommand, "PriorityFandeckOffset", _deviceSettingsSet.PriorityFandeckOffset);
				SetCommandAttribute(sendCommand, "DEWeightFactorL", _deviceSettingsSet.DeltaEWeightFactorL);
				SetCommandAttribute(sendCommand, "DEWeightFactorC", _deviceSettingsSet.DeltaEWeightFactorC);
				SetCommandAttribute(sendCommand, "DEWeightFactorH", _deviceSettingsSet.DeltaEWeightFactorH);

				_deviceStateTracker.SendCommandToDevice(_processingDeviceId, sendCommand, EndSetDeltaESettings);
			}
		}

		/// <summary>
		/// Logs each value and sends it as a string through ToString, so the value must not be
		/// null.
		/// </summary>
		private static void SetCommandAttribute<T>(IXRDeviceCommandWrapper command, string attributeName, T value)
		{
			if (IsLogDebugEnabled) Log.DebugFormat("Device setting [{0}] will be set to [{1}].", attributeName, value);
			command.SetArgument(attributeName, value.ToString());
		}

		private void EndSetDeltaESettings(IXRDeviceCommandResponseWrapper response)
		{
			if (CheckDeviceResponseSuccess(response))
			{
				if (IsLogDebugEnabled) Log.DebugFormat("Setting Delta E values from settings file [{0}] was successful.", _settingFileInfo.NameAndVersion);
				BeginSetPrimaryFanDeck();
			}
			else
			{
				if (IsLogErrorEnabled) Log.ErrorFormat("Setting Delta E values from settings file [{0}] was not successful, file will not be uploaded.", _settingFileInfo.NameAndVersion);
				// On failure the settings file is marked NoAction and the fan deck step is
				// skipped.
				_settingFileInfo.NextSyncAction = FileSyncActions.NoAction;
				EndUpdate();
			}
		}

		#endregion

		#region Set primary fan deck

		/// <summary>
		/// Resolves the settings' PriorityFandeckId to a sync-available file for this device. If
		/// the file is missing or not on the device, the update ends without a command and without
		/// changing the settings file's NextSyncAction. Otherwise the DeviceFileID sent is the one
		/// on the found file.
		/// </summary>
		private void BeginSetPrimaryFanDeck()
		{
			string deviceFileId = _deviceSettingsSet.PriorityFandeckId;
			FileInfoItem fileInfo = _fileInfoModel.GetSyncAvailableFileByDeviceFileId(_processingDeviceId, deviceFileId);

			if (fileInfo == null || !fileInfo.IsOnDevice)
			{
				LogUnavailableDeviceFile(deviceFileId, fileInfo);
				EndUpdate();
				return;
			}

			if (IsLogDebugEnabled) Log.DebugFormat("Setting primary fan deck of device to [{0}].", fileInfo);

			deviceFileId = fileInfo.DeviceFileId;
			// Throws instead of sending a fan deck command with no ID.
			if (deviceFileId == null)
			{
				throw new ApplicationException("A fan deck with a null device file ID should not be possible at this point in the sync.");
			}

			using (IXRDeviceCommandWrapper sendCommand = _deviceFactory.CreateCommandWrapper(SetPreferredFandeckCommandName))
			{
				SetCommandAttribute(sendCommand, "DeviceFileID", deviceFileId);
				_deviceStateTracker.SendCommandToDevice(_processingDeviceId, sendCommand, EndSetPrimaryFanDeck);
			}
		}

		private static void LogUnavailableDeviceFile(string deviceFileId, FileInfoItem fileInfo)
		{
			if (!IsLogErrorEnabled) return;

			if (fileInfo == null)
			{
				Log.ErrorFormat("Unable to set primary fan deck to [{0}] because it could not be found.", deviceFileId);
			}
			else
			{
				Log.ErrorFormat("Unable to set primary fan deck to [{0}] because file [{1}] is not on the device.", deviceFileId, fileInfo.NameAndVersion);
			}
		}
		
		/// <summary>
		/// The last step: EndUpdate runs whether the fan deck command succeeded or not, and a
		/// failure only marks the settings file NoAction.
		/// </summary>
		private void EndSetPrimaryFanDeck(IXRDeviceCommandResponseWrapper response)
		{
			if (CheckDeviceResponseSuccess(response))
			{
				if (IsLogDebugEnabled) Log.DebugFormat("Setting primary fan deck from settings file [{0}] was successful.", _settingFileInfo.NameAndVersion);
			}
			else
			{
				if (IsLogErrorEnabled) Log.ErrorFormat("Setting primary fan deck from settings file [{0}] was not successful, file will not be uploaded.", _settingFileInfo.NameAndVersion);
				_settingFileInfo.NextSyncAction = FileSyncActions.NoAction;
			}

			EndUpdate();
		}

		#endregion

		/// <summary>
		/// _isProcessing is cleared before the end action is popped and begun, so that action can
		/// start a new BeginApplySettings without hitting the already-processing exception.
		/// </summary>
		private void EndUpdate()
		{
			lock (_lockObject)
			{
				_isProcessing = false;
			}

			// call back to start whatever is waiting after this
			_delegateHolder.PopAndBeginAction(this);
		}
	}
}
