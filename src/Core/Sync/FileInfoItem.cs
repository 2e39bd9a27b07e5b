/*
 * Describes one sync file as seen in three places, the online service, the local cache and the
 * device, together with the sync action planned for it. An item can be built from a web service
 * FileInfo, which marks it online and keeps the raw response, from four basic fields, or empty.
 * OnlineFileInfo, LocalCachedFileInfo and DeviceFileInfo link to other items, and the matching
 * version getters read through those links, returning null when a link is unset. Clone makes a
 * shallow copy. Equality and hashing cover every settable property declared here plus ObjectId and
 * Name.
 */
using System;
using WelroLio.Core.ColorObjects;

namespace WelroLio.Capsure.Core.Sync
{
    public class FileInfoItem : NamedIdentifiedObjectBase, ICloneable
    {
        public FileInfoItem()
        {
        }

        /// <summary>
        /// FileID becomes ObjectId and Description becomes Name. The whole response is kept in
        /// OnlineCachedResponseObject.
        /// </summary>
        public FileInfoItem(SyncWebService.FileInfo fileInfo)
        {
            IsOnline = true;
            FileType = fileInfo.FileType;
            ObjectId = fileInfo.FileID;
            Name = fileInfo.Description;
            SKU = fileInfo.SKU;
            VersionDescription = fileInfo.VersionString;
            VersionDate = fileInfo.VersionDate;
            ByteLength = fileInfo.ByteLength;
            RequiresPurchase = fileInfo.RequiresPurchase;
            FileUrl = fileInfo.FileURL;
            OnlineCachedResponseObject = fileInfo;
        }

        /// <summary>
        /// IsOnline stays false here, and all other properties keep their defaults.
        /// </summary>
        public FileInfoItem(SyncWebService.FileTypes fileType, string objectId, string name, string version)
        {
            FileType = fileType;
            ObjectId = objectId;
            Name = name;
            VersionDescription = version;
        }

        public bool IsOnline { get; set; }

        public SyncWebService.FileTypes FileType { get; set; }
        public string SKU { get; set; }
        public string VersionDescription { get; set; }
        public string VersionDate { get; set; }
        public double ByteLength { get; set; }
        public bool RequiresPurchase { get; set; }
        public string FileUrl { get; set; }

        /// <summary>
        /// For Name "Base" and VersionDescription "2.1" this gives "Base (2.1)". A null or empty
        /// version gives "Base (Unversioned)".
        /// </summary>
        public string NameAndVersion
        {
            get
            {
                if (!string.IsNullOrEmpty(VersionDescription))
                {
                    return string.Format("{0} ({1})", Name, VersionDescription);
                }
                else
                {
                    return string.Format("{0} (Unversioned)", Name);
                }
            }
        }

        /// <summary>
        /// The enum name comes first, for example "Fandeck: Base (2.1)".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}: {1}", FileType, NameAndVersion);
        }

        /// <summary>
        /// With the flag set and DeviceFileId "7", this gives "Fandeck: Base (2.1) [id] Device
        /// File:[7]". A null or empty DeviceFileId gives "... [id] No Device File". Without the
        /// flag only "... [id]" is appended.
        /// </summary>
        public string GetNameVersionIdDescription(bool includeDeviceFileId)
        {
            if (includeDeviceFileId)
                {
                    if (!string.IsNullOrEmpty(DeviceFileId))
                    {
                        return string.Format("{0} [{1}] Device File:[{2}]", ToString(), ObjectId, DeviceFileId);
                    }
                    else
                    {
                        return string.Format("{0} [{1}] No Device File", ToString(), ObjectId);
                    }
            }
            else
            {
                return string.Format("{0} [{1}]", ToString(), ObjectId);
            }
        }

        public SyncWebService.FileInfo OnlineCachedResponseObject { get; set; }
        public FileInfoItem OnlineFileInfo { get; set; }

        public string OnlineVersionDescription
        {
            get
            {
                if (OnlineFileInfo != null)
                {
                    return OnlineFileInfo.VersionDescription;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool IsInLocalCache { get; set; }
        public string LocalDataFilePath { get; set; }
        public string LocalDataTempFilePath { get; set; }
        public string LocalMetadataFilePath { get; set; }

        /// <summary>
        /// Fandeck, DeviceSettings, DeviceRights and ApplicationRights report true. Firmware, and
        /// any file type not listed, reports false.
        /// </summary>
        public bool IsCompressed
        {
            get
            {
                switch (FileType)
                {
                    case SyncWebService.FileTypes.Fandeck:
                    case SyncWebService.FileTypes.DeviceSettings:
                    case SyncWebService.FileTypes.DeviceRights:
                    case SyncWebService.FileTypes.ApplicationRights:
                        return true;
                    case SyncWebService.FileTypes.Firmware:
                    default:
                        return false;
                }
            }
        }


        private double _bytesReceivedLength;
        /// <summary>
        /// A change notification is raised on every set, even when the value has not changed.
        /// Because this field is part of equality and the hash code, the item's hash shifts each
        /// time progress is updated.
        /// </summary>
        public double BytesReceivedLength
        {
            get { return _bytesReceivedLength; }
            set
            {
                _bytesReceivedLength = value;
                NotifyPropertyChanged("BytesReceivedLength");
            }
        }

        public FileInfoItem LocalCachedFileInfo { get; set; }

        public string LocalCachedVersionDescription
        {
            get
            {
                if (LocalCachedFileInfo != null)
                {
                    return LocalCachedFileInfo.VersionDescription;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool IsOnDevice { get; set; }
        public string DeviceFileId { get; set; }
        public FileInfoItem DeviceFileInfo { get; set; }

        public string DeviceVersionDescription
        {
            get
            {
                if (DeviceFileInfo != null)
                {
                    return DeviceFileInfo.VersionDescription;
                }
                else
                {
                    return null;
                }
            }
        }

        public FileSyncActions NextSyncAction { get; set; }

        /// <summary>
        /// True only for the three actions that begin with a download from online into the local
        /// cache.
        /// </summary>
        public bool IsSetToSyncToLocalCache
        {
            get
            {
                return NextSyncAction == FileSyncActions.SyncFromOnlineToLocalCacheAndDevice
                       || NextSyncAction == FileSyncActions.SyncFromOnlineToLocalCache
                    || NextSyncAction == FileSyncActions.SyncFromOnlineToLocalCacheAndDeleteFromDevice;
            }
        }

        /// <summary>
        /// Both upload paths map to Upload and both delete paths map to Delete, while an
        /// online-to-cache-only sync maps to Download. Any FileSyncActions value without a case
        /// throws ArgumentOutOfRangeException, so adding a new action needs a case here.
        /// </summary>
        public FileSyncActionVerbs NextSyncActionVerb
        {
            get
            {
                switch (NextSyncAction)
                {
                    case FileSyncActions.NoAction:
                        return FileSyncActionVerbs.NoAction;
                    case FileSyncActions.SyncFromOnlineToLocalCacheAndDevice:
                    case FileSyncActions.SyncFromLocalCacheToDevice:
                        return FileSyncActionVerbs.Upload;
                    case FileSyncActions.SyncFromOnlineToLocalCacheAndDeleteFromDevice:
                    case FileSyncActions.DeleteFromDevice:
                        return FileSyncActionVerbs.Delete;
                    case FileSyncActions.SyncFromOnlineToLocalCache:
                        return FileSyncActionVerbs.Download;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public FileSyncActionGroups NextSyncActionGroup { get; set; }
        public FileSyncRebootActions NextSyncRebootAction { get; set; }

        public bool RequiresEnablingAfterSync { get; set; }
        public bool RequiresDeleteBeforeUpload { get; set; }

        private bool _isSelectedForDeviceSync;
        /// <summary>
        /// Raises a change notification on every set, and the value takes part in equality.
        /// </summary>
        public bool IsSelectedForDeviceSync {
            get { return _isSelectedForDeviceSync; }
            set { 
                _isSelectedForDeviceSync = value;
                NotifyPropertyChanged("IsSelectedForDeviceSync");
            }
        }

        /// <summary>
        /// The explicit ICloneable version returns the same shallow copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public FileInfoItem Clone()
        {
            // MemberwiseClone copies references, so the clone shares its linked FileInfoItem
            // objects and OnlineCachedResponseObject with the original.
            return (FileInfoItem)MemberwiseClone();
        }

        public bool Equals(FileInfoItem other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Linked items are compared by value through their own Equals, so a comparison walks
            // the whole chain of linked items. Doubles are compared exactly, and strings and
            // references through static object.Equals, so two nulls match.
            return Equals(other.ObjectId, ObjectId) && Equals(other.Name, Name) && other._bytesReceivedLength == _bytesReceivedLength && other._isSelectedForDeviceSync.Equals(_isSelectedForDeviceSync) && other.IsOnline.Equals(IsOnline) && Equals(other.FileType, FileType) && Equals(other.SKU, SKU) && Equals(other.VersionDescription, VersionDescription) && Equals(other.VersionDate, VersionDate) && other.ByteLength == ByteLength && other.RequiresPurchase.Equals(RequiresPurchase) && Equals(other.FileUrl, FileUrl) && Equals(other.OnlineCachedResponseObject, OnlineCachedResponseObject) && Equals(other.OnlineFileInfo, OnlineFileInfo) && other.IsInLocalCache.Equals(IsInLocalCache) && Equals(other.LocalDataFilePath, LocalDataFilePath) && Equals(other.LocalDataTempFilePath, LocalDataTempFilePath) && Equals(other.LocalMetadataFilePath, LocalMetadataFilePath) && Equals(other.LocalCachedFileInfo, LocalCachedFileInfo) && other.IsOnDevice.Equals(IsOnDevice) && Equals(other.DeviceFileId, DeviceFileId) && Equals(other.DeviceFileInfo, DeviceFileInfo) && Equals(other.NextSyncAction, NextSyncAction) && Equals(other.NextSyncActionGroup, NextSyncActionGroup) && Equals(other.NextSyncRebootAction, NextSyncRebootAction) && other.RequiresEnablingAfterSync.Equals(RequiresEnablingAfterSync) && other.RequiresDeleteBeforeUpload.Equals(RequiresDeleteBeforeUpload);
        }

        /// <summary>
        /// Mixes the same fields that Equals compares, with nulls counted as 0 and overflow
        /// wrapping inside unchecked. Most properties are settable, so the hash is only stable
        /// while the item is not modified.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = _bytesReceivedLength.GetHashCode();
                result = (result * 397) ^ (ObjectId != null ? ObjectId.GetHashCode() : 0);
                result = (result * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                result = (result * 397) ^ _isSelectedForDeviceSync.GetHashCode();
                result = (result * 397) ^ IsOnline.GetHashCode();
                result = (result * 397) ^ FileType.GetHashCode();
                result = (result * 397) ^ (SKU != null ? SKU.GetHashCode() : 0);
                result = (result * 397) ^ (VersionDescription != null ? VersionDescription.GetHashCode() : 0);
                result = (result * 397) ^ (VersionDate != null ? VersionDate.GetHashCode() : 0);
                result = (result * 397) ^ ByteLength.GetHashCode();
                result = (result * 397) ^ RequiresPurchase.GetHashCode();
                result = (result * 397) ^ (FileUrl != null ? FileUrl.GetHashCode() : 0);
                result = (result * 397) ^ (OnlineCachedResponseObject != null ? OnlineCachedResponseObject.GetHashCode() : 0);
                result = (result * 397) ^ (OnlineFileInfo != null ? OnlineFileInfo.GetHashCode() : 0);
                result = (result * 397) ^ IsInLocalCache.GetHashCode();
                result = (result * 397) ^ (LocalDataFilePath != null ? LocalDataFilePath.GetHashCode() : 0);
                result = (result * 397) ^ (LocalDataTempFilePath != null ? LocalDataTempFilePath.GetHashCode() : 0);
                result = (result * 397) ^ (LocalMetadataFilePath != null ? LocalMetadataFilePath.GetHashCode() : 0);
                result = (result * 397) ^ (LocalCachedFileInfo != null ? LocalCachedFileInfo.GetHashCode() : 0);
                result = (result * 397) ^ IsOnDevice.GetHashCode();
                result = (result * 397) ^ (DeviceFileId != null ? DeviceFileId.GetHashCode() : 0);
                result = (result * 397) ^ (DeviceFileInfo != null ? DeviceFileInfo.GetHashCode() : 0);
                result = (result * 397) ^ NextSyncAction.GetHashCode();
                result = (result * 397) ^ NextSyncActionGroup.GetHashCode();
                result = (result * 397) ^ NextSyncRebootAction.GetHashCode();
                result = (result * 397) ^ RequiresEnablingAfterSync.GetHashCode();
                result = (result * 397) ^ RequiresDeleteBeforeUpload.GetHashCode();
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact type, so an instance of a subclass never equals a FileInfoItem.
            if (obj.GetType() != typeof(FileInfoItem))
            {
                return false;
            }
            return Equals((FileInfoItem)obj);
        }

        public static bool operator ==(FileInfoItem left, FileInfoItem right)
        {
            // object.Equals handles nulls first and then calls the overridden Equals(object), so
            // this operator does not call itself.
            return Equals(left, right);
        }

        public static bool operator !=(FileInfoItem left, FileInfoItem right)
        {
            return !Equals(left, right);
        }
    }
}
