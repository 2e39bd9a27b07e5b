/*
 * Keeps a separate list of FileInfoItem for each device id. Each list is filled by converting
 * caller values through the function given to the constructor. The indexer creates the dictionary
 * and any missing list on first use, and returns the stored list itself, so SetFiles, Clear and
 * any caller who edits the returned list all change the same instance. A null device id yields a
 * new list that is never stored, so SetFiles and Clear with null have no lasting effect.
 */
using System;
using System.Collections.Generic;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync
{
    public class FileInfoDictionary<T> : IFileInfoDictionary<T>
    {
        private readonly Func<IList<T>, IList<FileInfoItem>> _convertAction;
        private Dictionary<string,List<FileInfoItem>> _fileDictionary;

        public FileInfoDictionary(Func<IList<T>, IList<FileInfoItem>> convertAction)
        {
            _convertAction = convertAction;
        }

        public IList<FileInfoItem> this[string deviceId]
        {
            get 
            {
                if (deviceId == null)
	            {
		            return new List<FileInfoItem>();
	            }

                if (_fileDictionary == null)
	            {
		             _fileDictionary = new Dictionary<string, List<FileInfoItem>>();
	            }
            
                List<FileInfoItem> list;

                if (!_fileDictionary.TryGetValue(deviceId, out list))
                {
                    list = new List<FileInfoItem>();
                    _fileDictionary.Add(deviceId,list);
                }

                return list;
            }
        }

        public void SetFiles(string deviceId, IList<T> valuesToConvertFrom)
        {
            var list = this[deviceId];
            // The list is emptied before the null check, so passing null values clears the
            // device's files.
            list.Clear();

            if (valuesToConvertFrom != null)
            {
                var convertedValues = _convertAction(valuesToConvertFrom);
                list.AddRange(convertedValues);
            }
        }

        public void Clear(string deviceId)
        {
            var list = this[deviceId];
            list.Clear();
        }
    }
}
