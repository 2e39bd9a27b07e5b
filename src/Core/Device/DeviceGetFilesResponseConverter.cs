/*
 * Turns a device's file-list response into FileInfoItem objects marked as already on the device.
 * The response data is an array of string dictionaries; the known keys in each entry fill matching
 * item fields, and unknown keys are ignored. Entries without a parseable file type, or with
 * neither ID, are dropped, and missing IDs and names are filled from what was sent. The copied
 * array and each entry's dictionary are disposed as soon as they have been read.
 */
using System;
using System.Collections.Generic;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;
using XRite.DeviceServices;
using log4net;

namespace WelroLio.Capsure.Core.Device
{
    [InjectedSingleton]
    public class DeviceGetFilesResponseConverter : IDeviceGetFilesResponseConverter
    {
        /// <summary>
        /// Key names as they appear in each entry's string dictionary; the switch below matches
        /// them exactly and is case-sensitive.
        /// </summary>
        public const string ByteLengthKey = "ByteLength";
        public const string DescriptionKey = "Description";
        public const string DeviceFileIdKey = "DeviceFileID";
        public const string FileIdKey = "FileID";
        public const string FileTypeKey = "FileType";
        public const string FileUrlKey = "FileURL";
        public const string RequiresPurchaseKey = "RequiresPurchase";
        public const string SkuKey = "SKU";
        public const string VersionDateKey = "VersionDate";
        public const string VersionStringKey = "VersionString";
        
        private readonly ICultureConverter _cultureConverter;
        
        public DeviceGetFilesResponseConverter(ICultureConverter cultureConverter)
        {
            _cultureConverter = cultureConverter;
        }

        public List<FileInfoItem> ConvertResponse(IXRDeviceCommandResponseWrapper response)
        {
            var fileInfos = new List<FileInfoItem>();

            // The copied array is disposed when the loop ends, and each entry's dictionary at the
            // end of its own iteration, including entries skipped by continue.
            using (var responseFileArray = response.Data.CopyToArray())
            {
                for (var i = 0; i < responseFileArray.Count; ++i)
                {
                    using (var fileDictionary = responseFileArray.GetDictionaryValue(i))
                    {
                        // Every item produced here starts marked as present on the device; fields
                        // whose keys are absent keep their defaults.
                        var fileItem = new FileInfoItem
                        {
                            IsOnDevice = true
                        };

                        // NOTE - IOS4 may not send name or object ID in response, hence we need to keep these bool flags
                        bool foundName = false;
                        bool foundDeviceObjectId = false;
                        bool foundObjectId = false;
                        bool foundFileType = false;
                        foreach (var dictionaryItem in fileDictionary.StringValueDictionary)
                        {
                            switch (dictionaryItem.Key)
                            {
                                case ByteLengthKey:
                                    // Parsed through the injected culture converter, which handles
                                    // the number format.
                                    fileItem.ByteLength = _cultureConverter.ToDouble(dictionaryItem.Value);
                                    break;
                                case DescriptionKey:
                                    fileItem.Name = dictionaryItem.Value;
                                    foundName = true;
                                    break;
                                case DeviceFileIdKey:
                                    fileItem.DeviceFileId = dictionaryItem.Value;
                                    foundDeviceObjectId = true;
                                    break;
                                case FileIdKey:
                                    fileItem.ObjectId = dictionaryItem.Value;
                                    foundObjectId = true;
                                    break;
                                case FileTypeKey:
                                    try
                                    {
                                        // A value that is not a FileTypes member throws here and
                                        // is logged, leaving foundFileType false, so the entry is
                                        // skipped below.
                                        fileItem.FileType = Enum<FileTypes>.Parse(dictionaryItem.Value);
                                        
                                        foundFileType = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        if (IsLogErrorEnabled)
                                        {
                                            Log.ErrorFormat("Got an error parsing device file type [{0}]:{1}{2}", dictionaryItem.Value, Environment.NewLine, ex);
                                        }
                                    }
                                    break;
                                case FileUrlKey:
                                    fileItem.FileUrl = dictionaryItem.Value;
                                    break;
                                case RequiresPurchaseKey:
                                    // Convert.ToBoolean accepts only true or false text, ignoring
                                    // case and surrounding spaces; any other text throws a
                                    // FormatException, which is not caught here and ends the whole
                                    // conversion.
                                    fileItem.RequiresPurchase = Convert.ToBoolean(dictionaryItem.Value);
                                    break;
                                case SkuKey:
                                    fileItem.SKU = dictionaryItem.Value;
                                    break;
                                case VersionDateKey:
                                    // Kept as the raw string; no date parsing happens here.
                                    fileItem.VersionDate = dictionaryItem.Value;
                                    break;
                                case VersionStringKey:
                                    fileItem.VersionDescription = dictionaryItem.Value;
                                    break;
                            }
                        }

                        // IOS4 devices - check that we've got a valid file type, otherwise skip this entry completely
                        if(!foundFileType)
                        {
                            if (IsLogDebugEnabled)
                            {
                                Log.DebugFormat("Skipping converting device file info because it has an invalid file type.");
                            }

                            continue;
                        }

                        // IOS4 devices - check that there is either a file ID or device file ID, and skip if neither are present
                        if (!foundDeviceObjectId && !foundObjectId)
                        {
                            if (IsLogDebugEnabled)
                            {
                                Log.DebugFormat("Skipping converting device file info [{0}] because neither file ID was found.", fileItem);
                            }

                            continue;
                        }

                        // IOS4 devices - fall back to the device object ID when no object ID was sent
                        if (!foundObjectId)
                        {
                            // Must run before the name fallback: an entry with only DeviceFileID
                            // d1 and no Description ends up with ObjectId d1 and Name d1.
                            fileItem.ObjectId = fileItem.DeviceFileId;
                        }

                        // IOS4 devices - name may be missing, in which case we just use object Id
                        if (!foundName)
                        {
                            fileItem.Name = fileItem.ObjectId;
                        }

                        // Items keep the order of the device's array, minus any skipped entries.
                        fileInfos.Add(fileItem);
                    }
                }
            }

            // An empty response array yields an empty list.
            return fileInfos;
        }

        /// <summary>
        /// The enabled flags are read once when the type is initialised, so changing log levels at
        /// run time does not affect this class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;
    }
}
