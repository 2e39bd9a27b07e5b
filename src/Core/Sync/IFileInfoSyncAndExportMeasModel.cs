/*
 * File info sync model that can also export measurements to the configured path and keep the
 * exported palette.
 */
using WelroLio.Core.ColorObjects;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileInfoSyncAndExportMeasModel : IFileInfoSyncModelBase
    {
        void BeginExportToConfiguredPath(string deviceId, System.Action exportCompletedAction);
        Palette LastExportedPalette { get; }
    }
}
