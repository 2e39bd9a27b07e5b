/*
 * Turns a device measurement set plus device info into a Palette, either directly or through Begin
 * methods that report by callback. A third operation flags fan decks that the device measurements
 * lack.
 */
using System;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Device;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IDeviceBridgeColorProcessor
    {
        Palette ConvertAndBridge(IXRMeasurementSetWrapper measurementSet, IDeviceInfo deviceInfo);
        void BeginConvertAndBridge(IXRMeasurementSetWrapper measurementSet, IDeviceInfo deviceInfo, 
            Action<Palette> endAction);
        void BeginFlagMissingDeviceMeasurementFanDecks(IXRMeasurementSetWrapper measurementSet, IDeviceInfo deviceInfo,
            Action endAction);
    }
}
