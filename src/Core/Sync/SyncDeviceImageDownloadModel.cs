/*
 * Fetches measurement images from a device, one command at a time, for the colors in a list that
 * have no image data yet. BeginDownloadImages stores the list and an enumerator over it and pushes
 * the caller's end action. Each response handler stores the PNG-converted image and sends the next
 * request. When no colors remain or a response is missing, the end action is popped and started.
 * The enumerator is the position these callbacks share, and the delegate holder entry marks a
 * request in progress.
 */
using System;
using System.Collections.Generic;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Core.Config;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Device;
using WelroLio.Core.Utility;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
	/// <summary>
	/// Sends commands to the device to get image data for a number of measurements.
	/// </summary>
	[InjectedSingleton]
	public class SyncDeviceImageDownloadModel : SyncDeviceCommandSenderBase, ISyncDeviceImageDownloadModel
	{
		#region Data members

		/// <summary>
		/// Name of device command for getting the measurement image data. 
		/// </summary>
		public const string GetMeasurementImageCommandName = "GetMeasurementImageAtIndex";

		/// <summary>
		/// Key in command for measurement color data. 
		/// </summary>
		public const string IndexKey = "index";

		private readonly ISimpleDelegateHolder _delegateHolder;
		private readonly ISyncDeviceStateTracker _deviceStateTracker;
		private readonly IDeviceFactory _deviceFactory;
		private readonly ISyncDeviceImageUtility _syncDeviceImageUtility;

		private IColorList _colors;
		private IEnumerator<Color> _colorsEnumerator;

		#endregion

		#region Construction and initialization

		/// <summary>
		/// Constructor for dependency injection.
		/// </summary>
		public SyncDeviceImageDownloadModel(ISyncErrorCollector syncErrorCollector, ISimpleDelegateHolder delegateHolder, ISyncDeviceStateTracker deviceStateTracker,
			IDeviceFactory deviceFactory, ISyncDeviceImageUtility syncDeviceImageUtility)
			: base(syncErrorCollector)
		{
			_delegateHolder = delegateHolder;
			_deviceStateTracker = deviceStateTracker;
			_deviceFactory = deviceFactory;
			_syncDeviceImageUtility = syncDeviceImageUtility;
		}

		/// <summary>
		/// Start downloads all images in the given color list.
		/// </summary>
		public void BeginDownloadImages(string deviceId, IColorList colors, Action downloadEndAction)
		{
			// An entry for this instance in the delegate holder means a request is still running;
			// the new request is logged and dropped, and its end action is not called.
			if (_delegateHolder.HasDelegate(this))
			{
				if (IsLogErrorEnabled) Log.ErrorFormat("Unable to start downloading images b/c already processing a previous request.");
				return;
			}

			_colors = colors;
			_colorsEnumerator = _colors.GetEnumerator();
			_delegateHolder.PushDelegate(this, downloadEndAction);
			BeginDownloadNextMeasurementImage(deviceId);
		}

		#endregion

		#region Measurement image download

		private void BeginDownloadNextMeasurementImage(string exportDeviceId)
		{
			Color color = GetNextColorForImageDownload();

			if (color != null)
			{
				using (IXRDeviceCommandWrapper sendCommand = _deviceFactory.CreateCommandWrapper(GetMeasurementImageCommandName))
				{
					sendCommand.SetArgument(IndexKey, color.MeasurementIndex.ToString());
					_deviceStateTracker.SendCommandToDevice(exportDeviceId, sendCommand, EndDownloadImage);
				}
			}
			else
			{
				EndDownloadImages();
			}
		}

		/// <summary>
		/// Advances past colors that already have image data, including those filled earlier in
		/// this run from a matching measurement index; null means the list is used up.
		/// </summary>
		private Color GetNextColorForImageDownload()
		{
			// find next color that doesn't have image data
			while (_colorsEnumerator.MoveNext())
			{
				Color color = _colorsEnumerator.Current;
				if (color.MeasurementImageData == null)
				{
					return color;
				}
			}

			return null;
		}

		private void EndDownloadImage(IXRDeviceCommandResponseWrapper response)
		{
			// A missing response ends the whole download instead of moving on to the next color.
			if (!CheckHasResponse(response))
			{
				if (IsLogErrorEnabled) Log.Error("Unable to download image because of device departure or command timeout.");
				EndDownloadImages();
				return;
			}

			if (response.IsSuccess)
			{
				byte[] rawDataImageData = response.Data.GetBytes();
				byte[] pngImageData = _syncDeviceImageUtility.ConvertMeasurementImageToPngData(rawDataImageData);

				Color color = _colorsEnumerator.Current;
				color.MeasurementImageData = pngImageData;

				// Colors that share the measurement index get the same PNG bytes, so they are
				// passed over later instead of being downloaded again. Example: if the colors at
				// positions 1 and 4 both have index 7, the response for position 1 fills both, and
				// GetNextColorForImageDownload skips position 4.
				foreach (Color matchingColor in _colors)
				{
					if ((matchingColor != color) && (matchingColor.MeasurementIndex == color.MeasurementIndex))
					{
						matchingColor.MeasurementImageData = pngImageData;
					}
				}
			}

			// always proceed to next measurement, even if the last one failed
			{
				// The next request goes to the device named in this response, looked up through
				// the tracker, rather than to a stored device ID.
				IDevice device = _deviceStateTracker.GetDevice(response.Command.DeviceNameOfResponse);
				BeginDownloadNextMeasurementImage(device.DeviceId);
			}
		}

		/// <summary>
		/// Pops and starts the end action pushed by BeginDownloadImages.
		/// </summary>
		private void EndDownloadImages()
		{
			_delegateHolder.PopAndBeginAction(this);
		}

		#endregion
	}
}
