/*
 * Exports a device's measurements to the configured path or a given file path with a completion
 * callback. It keeps the last exported palette and raises an event when that palette changes. It
 * can also examine measurement fan decks and reports whether an export is running.
 */
using System;
using WelroLio.Core.Device;
using WelroLio.Core.Data;
using WelroLio.Core.ColorObjects;
using WelroLio.Core;
using XRite.DeviceServices;
using log4net;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncExportMeasurementsModel
    {
        event Action LastExportedPaletteUpdated;

        void ExamineMeasurementFanDecks(string deviceId, Action endAction);

        bool IsExportingMeasurements { get; }

        void BeginExportToConfiguredPath(string deviceId, Action exportCompletedAction);
        void BeginExport(string deviceId, string exportFilePath, Action exportCompletedAction);
        Palette LastExportedPalette { get; }
    }
}
