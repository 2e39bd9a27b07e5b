using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using log4net;
using WelroLio.Core.Bridging;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.ColorObjectSupport;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.Utility;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
  /// <summary>
  /// A singleton implementation of <see cref="IDeviceBridgeColorProcessor"/>.
  /// </summary>
  [InjectedSingleton]
  public class DeviceBridgeColorProcessor : IDeviceBridgeColorProcessor
  {
    private readonly IMeasurementSetToColorConverter _measurementSetToColorConverter;
    private readonly IFileInfoModel _fileInfoModel;
    private readonly IBridgeColorInfoUtility _bridgeColorInfoUtility;
    private readonly IPaletteFactory _paletteFactory;
    private readonly IFileInfoMerger _fileInfoMerger;
    private readonly ISyncPaletteImporter _syncPaletteImporter;

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
    private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DeviceBridgeColorProcessor(IMeasurementSetToColorConverter measurementSetToColorConverter,
                                      IFileInfoModel fileInfoModel,
                                      IBridgeColorInfoUtility bridgeColorInfoUtility,
                                      IPaletteFactory paletteFactory,
                                      IFileInfoMerger fileInfoMerger,
                                      ISyncPaletteImporter syncPaletteImporter)
    {
      _measurementSetToColorConverter = measurementSetToColorConverter;
      _fileInfoModel = fileInfoModel;
      _bridgeColorInfoUtility = bridgeColorInfoUtility;
      _paletteFactory = paletteFactory;
      _fileInfoMerger = fileInfoMerger;
      _syncPaletteImporter = syncPaletteImporter;
    }

    /// <summary>
    /// Converts the provided measurements to Zenvira colors that claim to have been bridged using
    /// the colors from the device. Attempts to discover if the color was actually bridged or not by
    /// verifying that a device bridged color with the reported name actually exists in the device
    /// measurement fan deck (and that fan deck is authorized for sync with this device). For matched
    /// colors, it links the returned color to the matching one in the loaded fan deck. Unmatched colors
    /// are only kept if they claim no bridged color and have measured values, and do not link to any
    /// fan deck colors.
    /// </summary>
    public Palette ConvertAndBridge(IXRMeasurementSetWrapper measurementSet, IDeviceInfo deviceInfo)
    {
      var convertedColors = ConvertMeasuredColors(measurementSet, deviceInfo);
      return ConvertAndBridge(deviceInfo.DeviceId, convertedColors);
    }

    private IEnumerable<Color> ConvertMeasuredColors(IXRMeasurementSetWrapper measurementSet, IDeviceInfo deviceInfo)
    {
      return _measurementSetToColorConverter.Convert(measurementSet, deviceInfo.ModelNumber, deviceInfo.SerialNumber);
    }

    /// <summary>
    /// Bridging is tried on every color first. A color with no bridge name still goes through the
    /// lookup and logs an error before the fallback keeps it, provided it has measured values.
    /// Colors that fail both tests are dropped.
    /// </summary>
    private Palette ConvertAndBridge(string deviceId, IEnumerable<Color> measuredColors)
    {
      List<Color> matchedColors = new List<Color>();
      foreach (var measuredColor in measuredColors)
      {
        if (BridgeColorToMatchedColor(measuredColor, deviceId) ||
            (string.IsNullOrEmpty(measuredColor.MeasurementBridgeColorName) && measuredColor.HasColorValues))
        {
          matchedColors.Add(measuredColor);
        }
      }

      var measuredPalette = _paletteFactory.Create(null, PaletteTypes.Measurement, matchedColors);
      // The result is bridged to itself and marked complete, as the BeginConvertAndBridge summary
      // states.
      measuredPalette.SetBridgeToItem(measuredPalette, false);
      measuredPalette.IsBridgeInfoComplete = true;

      return measuredPalette;
    }

    private bool BridgeColorToMatchedColor(Color color, string deviceId)
    {
      // Find the fan deck the device claims to have bridged to:
      string measurementFileId = color.MeasurementBridgeDeviceFileId;
      var bridgedFileInfo = _fileInfoModel.GetSyncAvailableFileByDeviceFileId(deviceId, measurementFileId);

      // The fan deck must be sync available for this device and present in the local cache.
      // Downloading a missing one is left to FlagMissingDeviceMeasurementFanDecks.
      if ((bridgedFileInfo == null) || !bridgedFileInfo.IsInLocalCache)
      {
        if (IsLogErrorEnabled) Log.ErrorFormat("Unable to output measured color [{0}] because file [{1}] is not in the local cache (or is not authorized for device {2}).", color.MeasurementBridgeColorName, measurementFileId, deviceId);
        return false;
      }

      // Load the full fan deck:
      var bridgedPalette = _syncPaletteImporter.FindOrLoadSystemPalette(bridgedFileInfo);
      if (bridgedPalette == null)
      {
        if (IsLogErrorEnabled) Log.ErrorFormat("Unable to output measured color [{0}] because its local cache file could not be read.", color.MeasurementBridgeColorName);
        return false;
      }

      // Lookup the claimed bridged color in that fan deck, by name:
      Color matchedColor = bridgedPalette.Colors.FirstOrDefault(x => x.Name == color.MeasurementBridgeColorName);
      if (matchedColor == null)
      {
        if (IsLogErrorEnabled) Log.ErrorFormat("Matched color [{0}] was not found in fan deck [{1}], so cannot use it for bridging.", color.MeasurementBridgeColorName, bridgedPalette.Name);
        return false;
      }
      if (IsLogDebugEnabled) Log.DebugFormat("Found matched color [{0}] in fan deck [{1}].", color.MeasurementBridgeColorName, bridgedPalette.Name);

      // Apply the found bridge name and values to the color we have before us:
      _bridgeColorInfoUtility.SetFixedBridgeColor(color, matchedColor);
      // Measured values are kept when present. Fan deck values are copied only into a color that
      // has none.
      if (!color.HasColorValues)
      {
        color.ColorValues.AddRange(matchedColor.ColorValues);
      }

      return true;
    }

    /// <summary>
    /// Converts measurements in the provided measurement set to Zenvira colors, and begins the process of
    /// bridging those colors to matching colors using a measurement fan deck provided by the device.
    /// Calls endAction when bridging is complete, and passes a palette containing the bridged colors
    /// to that action, or null if bridging failed. The palette so passed is bridged to itself.
    /// </summary>
    public void BeginConvertAndBridge(IXRMeasurementSetWrapper measurementSet, IDeviceInfo deviceInfo, Action<Palette> endAction)
    {
      // Conversion runs on the caller's thread and only bridging runs asynchronously. Delegate
      // BeginInvoke works only on .NET Framework; on .NET Core it throws
      // PlatformNotSupportedException.
      var convertedColors = ConvertMeasuredColors(measurementSet, deviceInfo);

      Func<string, IEnumerable<Color>, Palette> func = ConvertAndBridge;
      // endAction is passed as the async state and read back in EndConvertAndBridge.
      func.BeginInvoke(deviceInfo.DeviceId, convertedColors, EndConvertAndBridge, endAction);
    }

    private static void EndConvertAndBridge(IAsyncResult iar)
    {
      // Results from delegate BeginInvoke are AsyncResult instances, which expose the original
      // delegate that EndInvoke needs.
      AsyncResult result = (AsyncResult)iar;

      Action<Palette> endAction = (Action<Palette>)result.AsyncState;

      Palette measuredPalette = null;
      try
      {
        Func<string, IEnumerable<Color>, Palette> func = (Func<string, IEnumerable<Color>, Palette>)result.AsyncDelegate;
        // EndInvoke rethrows any exception from ConvertAndBridge. It is logged, and endAction is
        // still invoked, receiving null.
        measuredPalette = func.EndInvoke(result);
      }
      catch (Exception ex)
      {
        if (IsLogErrorEnabled) Log.ErrorFormat("Error converting and bridging measurement colors:{0}{1}", Environment.NewLine, ex);
      }

      DelegateHelper.BeginInvoke(endAction, measuredPalette);
    }

    private void FlagMissingDeviceMeasurementFanDecks(string deviceId, IEnumerable<Color> measuredColors)
    {
      foreach (var color in measuredColors)
      {
        FlagMissingDeviceMeasurementFanDeck(color, deviceId);
      }
    }

    /// <summary>
    /// If the file has no record, nothing is flagged. If it is cached and loadable, nothing is
    /// done. If it is cached but unreadable, or not cached, it is flagged for download.
    /// </summary>
    private void FlagMissingDeviceMeasurementFanDeck(Color color, string deviceId)
    {
      string measurementFileId = color.MeasurementBridgeDeviceFileId;

      // Look for the bridged file, from the client database of sync_available fan decks:
      var bridgedFileInfo = _fileInfoModel.GetSyncAvailableFileByDeviceFileId(deviceId, measurementFileId);
      if (bridgedFileInfo == null)
      {
        if(IsLogErrorEnabled) Log.ErrorFormat("Measured color [{0}] cannot be checked because file [{1}] could not be found.", color.MeasurementBridgeColorName, measurementFileId);
        return;
      }

      // If the bridged file is in the local cache, make sure our cached copy can be loaded:
      if (bridgedFileInfo.IsInLocalCache)
      {
        var sourcePalette = _syncPaletteImporter.FindOrLoadSystemPalette(bridgedFileInfo);
        if (sourcePalette != null)
          return;
      }

      // Otherwise, flag as needing to download this fan deck:
      _fileInfoMerger.SetFileToDownloadToCache(bridgedFileInfo);
    }

    /// <summary>
    /// Flags all fan decks from the device that the provided color measurements are bridged to, if they are not
    /// already in the local cache or the local cache copy cannot be loaded, so that they will be downloaded.
    /// </summary>
    public void BeginFlagMissingDeviceMeasurementFanDecks(IXRMeasurementSetWrapper measurementSet, IDeviceInfo deviceInfo, Action endAction)
    {
      var convertedColors = ConvertMeasuredColors(measurementSet, deviceInfo);

      // Same pattern as BeginConvertAndBridge: conversion happens here, flagging runs on a thread
      // pool thread, and endAction is passed as the async state.
      Action<string, IEnumerable<Color>> action = FlagMissingDeviceMeasurementFanDecks;
      action.BeginInvoke(deviceInfo.DeviceId, convertedColors, EndFlagMissingDeviceMeasurementFanDecks, endAction);
    }

    private static void EndFlagMissingDeviceMeasurementFanDecks(IAsyncResult iar)
    {
      AsyncResult result = (AsyncResult)iar;
      try
      {
        Action<string, IEnumerable<Color>> action = (Action<string, IEnumerable<Color>>)result.AsyncDelegate;
        action.EndInvoke(result);
      }
      catch (Exception ex)
      {
        if (IsLogErrorEnabled) Log.ErrorFormat("Error flagging missing device measurement fan decks:{0}{1}", Environment.NewLine, ex);
      }

      // endAction is read after EndInvoke and invoked whether or not flagging threw.
      var endAction = (Action)result.AsyncState;

      DelegateHelper.BeginInvoke(endAction);
    }
  }
}
