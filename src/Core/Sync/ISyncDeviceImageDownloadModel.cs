/*
 * Downloads device images for a list of colors, with a completion callback.
 */
using System;
using WelroLio.Core.ColorObjects;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncDeviceImageDownloadModel
    {
        void BeginDownloadImages(string deviceId, IColorList colors, Action downloadEndAction);
    }
}
