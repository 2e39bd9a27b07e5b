/*
 * Pulls measurements from a sync device and writes them to an export file, and separately runs a
 * fan-deck check on the same measurements. An export runs as an asynchronous chain. BeginExport
 * resets the per-run state and deletes the audio subdirectory, then sends GetMeasurements. The
 * response is converted into a Palette, and audio tags are downloaded one at a time through a
 * shared enumerator. Images are downloaded next, and finally the palette is written by the CXF3
 * converter. IsExportingMeasurements rejects overlapping runs of either operation, and the
 * caller's completion action, pushed at the start, is popped in EndUpdate, which each aborting
 * failure path and each normal finish calls.
 */
using System;
using System.Collections.Generic;
using log4net;
using System.IO;
using XRite.DeviceServices;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.Utility;
using WelroLio.Core.Compression;
using WelroLio.Core.Serialization;
using WelroLio.Core.ImportExport;
using WelroLio.Core.ColorObjects;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Device;

namespace WelroLio.Capsure.Core.Sync
{
	[InjectedSingleton]
	public class SyncExportMeasurementsModel : SyncDeviceCommandSenderBase, ISyncExportMeasurementsModel
	{

		#region Constants

		public const string GetMeasurementsCommandName = "GetMeasurements";
		/// <summary>
		/// Filled with a 1-based counter, so the first downloaded tag is named A1.wav.
		/// </summary>
		private const string AudioFileNameFormat = "A{0}.wav";
		public const string DownloadCommandName = "Download";
		/// <summary>
		/// Both argument keys are set on each Download command and read back from response.Command
		/// when the download completes.
		/// </summary>
		public const string FileUploadNameKey = "filename";
		public const string OutputPathKey = "outputPath";
		#endregion

		#region Events

		public event Action LastExportedPaletteUpdated;

		#endregion

		#region Fields

		/// <summary>
		/// Guards only the exporting flag, which callbacks on other threads may read or set.
		/// </summary>
		private readonly object _lockObject = new object();
		
		private readonly ISyncDeviceStateTracker _deviceStateTracker;
		private readonly IDeviceBridgeColorProcessor _deviceBridgeColorProcessor;
		private readonly IFileUtility _fileUtility;
		private readonly IPaletteExportSettingsFactory _paletteExportSettingsFactory;
		private readonly ICxf3PaletteConverter _cxf3PaletteConverter;
		private readonly IDeviceSyncOptionsModel _deviceSyncOptionsModel;
		private readonly IDeviceFactory _deviceFactory;
		private readonly ISyncErrorCollector _syncErrorCollector;
		private readonly ISimpleDelegateHolder _delegateHolder;
		private readonly IDelegateHelperWrapper _delegateHelperWrapper;
		private readonly ISyncDeviceImageDownloadModel _deviceImageDownloadModel;
		private readonly ISpectralValuesPermissionProvider _spectralValuesPermissionProvider;
		
		private bool _isExportingMeasurements;
		private string _exportFilePath;
		/// <summary>
		/// Device of the current export, used to start the first audio download and the image
		/// download.
		/// </summary>
		protected string _exportDeviceId;
		private int _audioTagDownloadCounter;
		private string _audioTagSubdirPath;
		/// <summary>
		/// Stays at -1 until a measurement set arrives, then holds the device's count so dropped
		/// colors can be detected after conversion.
		/// </summary>
		private int _colorCountOnDevice;
		private Palette _lastConvertedPalette;
		/// <summary>
		/// Cursor shared across the asynchronous download chain; each completed download advances
		/// it by calling BeginDownloadNextAudioTag again.
		/// </summary>
		private IEnumerator<Color> _colorsEnumerator;

		private Palette _lastExportedPalette;

		#endregion

		#region Constructors

		public SyncExportMeasurementsModel(ISyncDeviceStateTracker deviceStateTracker,
		                                   IDeviceBridgeColorProcessor deviceBridgeColorProcessor,
		                                   IFileUtility fileUtility,
		                                   IPaletteExportSettingsFactory paletteExportSettingsFactory,
		                                   ICxf3PaletteConverter cxf3PaletteConverter,
		                                   IDeviceSyncOptionsModel deviceSyncOptionsModel,
		                                   IDeviceFactory deviceFactory,
		                                   ISyncErrorCollector syncErrorCollector,
		                                   ISimpleDelegateHolder delegateHolder,
		                                   IAppPluginLoader appPluginLoader,
		                                   IDelegateHelperWrapper delegateHelperWrapper,
		                                   ISyncDeviceImageDownloadModel deviceImageDownloadModel)
			: base(syncErrorCollector)
		{
			_deviceStateTracker = deviceStateTracker;
			_deviceBridgeColorProcessor = deviceBridgeColorProcessor;
			_fileUtility = fileUtility;
			_paletteExportSettingsFactory = paletteExportSettingsFactory;
			_cxf3PaletteConverter = cxf3PaletteConverter;
			_deviceSyncOptionsModel = deviceSyncOptionsModel;
			_deviceFactory = deviceFactory;
			_syncErrorCollector = syncErrorCollector;
			_delegateHolder = delegateHolder;
			_delegateHelperWrapper = delegateHelperWrapper;
			_deviceImageDownloadModel = deviceImageDownloadModel;

			// The plugin is loaded once; its permission later decides whether spectral measurement
			// matches are included in the export settings.
			_spectralValuesPermissionProvider = appPluginLoader.LoadSinglePluginInstance<ISpectralValuesPermissionProvider>();
		}

		#endregion

		#region ISyncExportMeasurementsModel Implementation

		#region Measurement Fan Deck Examination

		public void ExamineMeasurementFanDecks(string deviceId, Action endAction)
		{
			if (IsExportingMeasurements)
			{
				// Examination and export share the same flag, so neither can start while the other
				// is running.
				throw new ApplicationException("Cannot examine while measurement exporting is in progress.");
			}

			IsExportingMeasurements = true;
			// The end action is keyed by this instance and runs when EndUpdate pops it.
			_delegateHolder.PushDelegate(this, endAction);

			SendGetMeasurementsCommand(deviceId, OnGetMeasurementsForExamineCompleted);
		}

		private void OnGetMeasurementsForExamineCompleted(IXRDeviceCommandResponseWrapper response)
		{
			// On failure EndUpdate still runs, so the flag is cleared and the caller's end action
			// is not lost.
			if (!CheckDeviceResponseSuccess(response))
			{
				if (IsLogErrorEnabled && response != null)
				{
					Log.ErrorFormat("Unable to examine measurements because of command error [{0}].", response.ErrorCodeString);
				}

				EndUpdate();
				return;
			}

			var device = _deviceStateTracker.GetDevice(response.Command.DeviceNameOfResponse);
			using (var measurementSet = response.CopyMeasurementSetWrapper())
			{
				if (measurementSet == null)
				{
					if (IsLogErrorEnabled)
					{
						Log.Error("Unable to examine measurements because a null measurement set was returned.");
					}

					_syncErrorCollector.AddExportMeasurementsError(true);

					EndUpdate();
					return;
				}

				// EndUpdate is handed over as the completion callback, so the processor finishes
				// the examination.
				_deviceBridgeColorProcessor.BeginFlagMissingDeviceMeasurementFanDecks(measurementSet, device, EndUpdate);
			}
		}

		#endregion

		#region Properties

		public bool IsExportingMeasurements
		{
			get
			{
				lock (_lockObject)
				{
					return _isExportingMeasurements;
				}
			}
			private set
			{
				lock (_lockObject)
				{
					_isExportingMeasurements = value;
				}
			}
		}

		#endregion

		public void BeginExportToConfiguredPath(string deviceId, Action exportCompletedAction)
		{
			// This path passes clearErrors false, so errors already collected stay in place; the
			// public BeginExport overload clears them first.
			var outputFilePath = _deviceSyncOptionsModel.SyncMeasurementOutputFilePath;
			if (IsLogDebugEnabled)
			{
				Log.DebugFormat("Exporting measurements for device [{0}] to [{1}] ...", deviceId, outputFilePath);
			}

			BeginExport(deviceId, outputFilePath, exportCompletedAction, false);
		}

		public void BeginExport(string deviceId, string exportFilePath, Action exportCompletedAction)
		{
			BeginExport(deviceId, exportFilePath, exportCompletedAction, true);
		}

		private void BeginExport(string deviceId, string exportFilePath, Action exportCompletedAction, bool clearErrors)
		{
			if (IsExportingMeasurements)
			{
				throw new ApplicationException("Should not start exporting measurements again.");
			}

			if (clearErrors)
			{
				// Only the ExportMeasurements error group is reset before collecting again.
				_syncErrorCollector.ClearAndCollectErrorsFor(SyncErrorGroupTypes.ExportMeasurements);
			}

			IsExportingMeasurements = true;
			_exportDeviceId = deviceId;
			_exportFilePath = exportFilePath;
			_delegateHolder.PushDelegate(this, exportCompletedAction);

			// Per-run state is reset so a previous export's counter, color count, palette or
			// enumerator cannot leak into this one.
			_audioTagDownloadCounter = 1;
			_colorCountOnDevice = -1;
			_lastConvertedPalette = null;
			_colorsEnumerator = null;

			// Deletion happens before any download, so stale audio files from an earlier export to
			// the same path are removed. The directory is recreated only when a tag is actually
			// written.
			SetAndDeleteAudioTagSubDir();

			SendGetMeasurementsCommand(deviceId, OnGetMeasurementsForExportCompleted);
		}

		private void SendGetMeasurementsCommand(string deviceId, Action<IXRDeviceCommandResponseWrapper> endAction)
		{
			// The command wrapper is disposed once the send call returns; the result arrives later
			// through endAction.
			using (var command = _deviceFactory.CreateCommandWrapper(GetMeasurementsCommandName))
			{
				_deviceStateTracker.SendCommandToDevice(deviceId, command, endAction);

			}
		}

		private void SetAndDeleteAudioTagSubDir()
		{
			var parentDir = _fileUtility.GetParentFullPath(_exportFilePath);
			var exportFilePathWithoutExt = _fileUtility.GetFileNameWithoutExtension(_exportFilePath);
			// Example: an export path of C:\out\scan.cxf gives the audio directory
			// C:\out\scan_files.
			var parentSubDirName = exportFilePathWithoutExt + "_files";

			_audioTagSubdirPath = _fileUtility.CombinePath(parentDir, parentSubDirName);

			if (_fileUtility.DirectoryExists(_audioTagSubdirPath))
			{
				_fileUtility.DeleteDirectory(_audioTagSubdirPath);
			}
		}

		private void OnGetMeasurementsForExportCompleted(IXRDeviceCommandResponseWrapper response)
		{
			if (!CheckDeviceResponseSuccess(response))
			{
				if (IsLogErrorEnabled && (response != null))
				{
					Log.ErrorFormat("Unable to export measurements because of command error [{0}].", response.ErrorCodeString);
				}

				EndUpdate();
				return;
			}
			
			using (var measurementSet = response.CopyMeasurementSetWrapper())
			{
				if (measurementSet == null)
				{
					if (IsLogErrorEnabled)
					{
						Log.Error("Unable to export measurements because a null measurement set was returned.");
					}

					_syncErrorCollector.AddExportMeasurementsError(false);

					EndUpdate();
					return;
				}

				// The count is taken before conversion so EndConvertAndBridge can compare it with
				// what survived.
				_colorCountOnDevice = measurementSet.NumberOfMeasurements;

				var device = _deviceStateTracker.GetDevice(response.Command.DeviceNameOfResponse);
				_deviceBridgeColorProcessor.BeginConvertAndBridge(measurementSet, device, EndConvertAndBridge);
			}
		}

		private void EndConvertAndBridge(Palette palette)
		{
			_lastConvertedPalette = palette;
			if (_lastConvertedPalette == null)
			{
				if (IsLogErrorEnabled)
				{
					Log.Error("Unable to export measurements because a null palette was returned.");
				}

				_syncErrorCollector.AddExportMeasurementsError(true);

				EndUpdate();
				return;
			}

			var actualColorCount = _lastConvertedPalette.Colors.Count;

			// A mismatch is only a warning and the export continues. For example, 10 colors on the
			// device with 8 converted records a warning (10, 8) and still exports all 8.
			if (_colorCountOnDevice != actualColorCount)
			{
				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("{0} color(s) were on the device, but only {1} of them could be exported.", _colorCountOnDevice, actualColorCount);
				}

				_syncErrorCollector.AddExportMeasurementsWarning(_colorCountOnDevice, actualColorCount);
			}

			if (IsLogInfoEnabled)
			{
				Log.InfoFormat("Found {0} measurement color(s) to export.", _lastConvertedPalette.Colors.Count);
			}

			_colorsEnumerator = _lastConvertedPalette.Colors.GetEnumerator();

			BeginDownloadNextAudioTag(_exportDeviceId);
		}

		private void BeginDownloadNextAudioTag(string deviceId)
		{
			// Colors without an audio device file name are skipped by the enumerator, so the
			// counter numbers only the tags that are downloaded.
			var color = GetNextColorForAudioDownload();

			if (color != null)
			{
				// Post-increment: the first tag gets A1.wav and the next gets A2.wav.
				var hostFileName = string.Format(AudioFileNameFormat, _audioTagDownloadCounter++);
				var hostFilePath = _fileUtility.CombinePath(_audioTagSubdirPath, hostFileName);

				// The local path is assigned before the download runs, so the palette refers to it
				// even if that download later fails.
				color.MeasurementAudioLocalFullFilePath = hostFilePath;

				if (IsLogDebugEnabled && color.HasBridgedColor)
				{
					Log.DebugFormat("Color [{0}] has an audio tag [{1}] that will be downloaded to [{2}].",
					               color.BridgedColor.Name,
					               color.MeasurementAudioDeviceFileName,
					               color.MeasurementAudioLocalFullFilePath);
				}

				// The palette stores this path relative to the export file, for use in the written
				// file.
				color.MeasurementAudioLocalRelativeUriPath = _fileUtility.GetRelativeUriPathOfFileInSubDir(_exportFilePath, color.MeasurementAudioLocalFullFilePath);

				using (var downloadCommand = _deviceFactory.CreateCommandWrapper(DownloadCommandName))
				{
					downloadCommand.SetArgument(FileUploadNameKey, color.MeasurementAudioDeviceFileName);
					downloadCommand.SetArgument(OutputPathKey, hostFilePath);

					// Only one download is in flight at a time: EndDownloadAudioTag re-enters this
					// method for the next color.
					_deviceStateTracker.SendCommandToDevice(deviceId, downloadCommand, EndDownloadAudioTag);
				}
			}
			else
			{
				// Once the enumerator is exhausted, the chain moves on to image downloads, which
				// end by writing the export file.
				_deviceImageDownloadModel.BeginDownloadImages(_exportDeviceId, _lastConvertedPalette.Colors, EndDownloadImages);
			}
		}

		private void EndDownloadImages()
		{
			WriteExportMeasurementsFile();
		}

		private void EndDownloadAudioTag(IXRDeviceCommandResponseWrapper response)
		{
			// A missing response aborts the whole export without writing the file, although
			// EndUpdate still publishes the converted palette.
			if (!CheckHasResponse(response))
			{
				if (IsLogErrorEnabled)
				{
					Log.Error("Unable to download audio tag because of device departure or command timeout.");
				}

				EndUpdate();
				return;
			}
			var command = response.Command;
			var audioFileName = command.GetArgumentStringValue(FileUploadNameKey);

			// A failed download is recorded for that file only, and the chain still continues with
			// the next tag.
			if (response.IsSuccess)
			{
				WriteAudioTagToDisk(response, audioFileName);
			}
			else
			{
				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("Command [{0}] for file [{1}] finished with error code [{2}].", command.Name, audioFileName, response.ErrorCodeString);
				}
				_syncErrorCollector.AddDeviceFileError(audioFileName, response.ErrorCodeString);
			}

			// The next download is addressed with the device id taken from the response rather
			// than from _exportDeviceId.
			var device = _deviceStateTracker.GetDevice(response.Command.DeviceNameOfResponse);
			BeginDownloadNextAudioTag(device.DeviceId);
		}

		private void WriteAudioTagToDisk(IXRDeviceCommandResponseWrapper response,
		                                 string measurementAudioDeviceFileName)
		{
			var data = response.Data;
			// Missing data or bytes are only logged; no error is collected and the chain
			// continues.
			if (data == null)
			{
				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("No response data found after download of audio tag [{0}].", measurementAudioDeviceFileName);
				}
				return;
			}

			var bytes = data.GetBytes();
			if (bytes == null)
			{
				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("No audio data found after download of audio tag [{0}].", measurementAudioDeviceFileName);
				}
				return;
			}

			try
			{
				// The directory was deleted at the start of the run, so it is created on the first
				// tag that is written.
				if (!_fileUtility.DirectoryExists(_audioTagSubdirPath))
				{
					if (IsLogDebugEnabled)
					{
						Log.DebugFormat("Creating audio tag directory [{0}] ...", _audioTagSubdirPath);
					}
					_fileUtility.CreateDirectory(_audioTagSubdirPath);
				}

				// This is the same host path that BeginDownloadNextAudioTag put into the command's
				// arguments.
				var downloadOutputPath = response.Command.GetArgumentStringValue(OutputPathKey);
				if (IsLogDebugEnabled)
				{
					Log.DebugFormat("Successfully received device data, writing audio file to [{0}] ...", downloadOutputPath);
				}

				// FileMode.Create overwrites any existing file at the path.
				using (var fileStream = new FileStream(downloadOutputPath, FileMode.Create, FileAccess.Write))
				{
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			catch (Exception exception)
			{
				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("Unable to write audio tag [{0}]:{1}{2}", measurementAudioDeviceFileName, Environment.NewLine, exception);
				}

				_syncErrorCollector.AddExportMeasurementsError(false);
			}
		}

		private void WriteExportMeasurementsFile()
		{
			// The settings depend on the plugin's permission to export spectral measurement
			// matches.
			var exportSettings = _paletteExportSettingsFactory.CreateExportMeasurements(_spectralValuesPermissionProvider.CanExportSpectralMeasurementMatches);
			
			try
			{
				_cxf3PaletteConverter.WritePaletteToFile(_lastConvertedPalette, _exportFilePath, exportSettings);
			}
			catch (Exception exception)
			{
				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("Unable to output measurements file [{0}]:{1}{2}", _exportFilePath, Environment.NewLine, exception);
				}

				// A write failure is recorded, but EndUpdate still runs so the caller is always
				// released.
				_syncErrorCollector.AddExportMeasurementsError(false);
			}

			EndUpdate();
		}

		private Color GetNextColorForAudioDownload()
		{
			// Returns the next color with a non-empty audio device file name, or null once the
			// enumerator is exhausted.
			while (_colorsEnumerator.MoveNext())
			{
				var color = _colorsEnumerator.Current;

				if (!String.IsNullOrEmpty(color.MeasurementAudioDeviceFileName))
				{
					return color;
				}
			}

			return null;
		}

		public Palette LastExportedPalette
		{
			get { return _lastExportedPalette; }
			private set
			{
				_lastExportedPalette = value;

				// Every assignment queues the update event, even when the palette is unchanged.
				_delegateHelperWrapper.BeginInvoke(LastExportedPaletteUpdated);
			}
		}

		private void EndUpdate()
		{
			if (IsLogDebugEnabled)
			{
				Log.Debug("Finished exporting device measurements.");
			}

			// The flag is cleared before the completion action is popped, so that action can start
			// a new export.
			IsExportingMeasurements = false;

			// The examination path also reaches this line and republishes whatever palette remains
			// from the last export, or null if none has been converted.
			LastExportedPalette = _lastConvertedPalette;

			_delegateHolder.PopAndBeginAction(this);
		}

		#endregion

	}
}
