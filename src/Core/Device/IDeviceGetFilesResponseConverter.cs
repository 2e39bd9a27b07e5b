using System.Collections.Generic;
using WelroLio.Capsure.Core.Sync;
using XRite.DeviceServices;


namespace WelroLio.Capsure.Core.Device
{

    /// <summary>
    /// Device utility that converts an XRD command response to a collection of <see cref="FileInfoItem" /> objects.
    /// </summary>
    public interface IDeviceGetFilesResponseConverter
    {

        #region Methods

        /// <summary>
        /// Converts the XRD response into FileInfoItems.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>
        /// A list of FileInfoItems.  If the response was not successful, returns an empty list.
        /// </returns>
        List<FileInfoItem> ConvertResponse(IXRDeviceCommandResponseWrapper response);

        #endregion Methods

    }

}
