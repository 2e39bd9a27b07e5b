/*
 * Base for an options model that keeps its values in an OptionsData and round-trips them through
 * one XML file. Load replaces the entries from the file, or with no entries when the file cannot
 * be deserialized, then calls OnFinishedDataLoad so a subclass can read its values. Save first
 * calls OnStartingDataSave so a subclass can write its values into _data, then overwrites the
 * file. Both raise PropertyChanged with an empty name, which tells bindings that every property
 * may have changed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using log4net;
using WelroLio.Core.Utility;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// Base of an options model: its values are read from and saved to one XML file.
    /// </summary>
    public abstract class BaseOptionsModel : IBaseOptionsModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IFileUtility _fileUtility;
        private readonly string _filePath;
        /// <summary>
        /// Option values are typed object, so any value type the serializer cannot infer must be
        /// passed in extraTypes to be written or read.
        /// </summary>
        private readonly XmlSerializer _serializer;

        protected OptionsData _data = new OptionsData();

        protected BaseOptionsModel(IFileUtility fileUtility, string filePath, params Type[] extraTypes)
        {
            _fileUtility = fileUtility;
            _filePath = filePath;
            _serializer = new XmlSerializer(typeof(OptionsData), extraTypes);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Load()
        {
            // A missing file leaves _data as it is, but the load hook and the notification still
            // run.
            if (_fileUtility.FileExists(_filePath))
            {
                try
                {
                    using (var stream = File.OpenRead(_filePath))
                    {
                        _data.Entries = ((OptionsData)_serializer.Deserialize(stream)).Entries;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // XmlSerializer reports malformed content as InvalidOperationException, which
                    // is caught here; an IO failure from opening the file is not caught and
                    // propagates.
                    Log.Error(string.Format("Unable to read options file [{0}]; using defaults.", _filePath), ex);
                    _data.Entries = new OptionsEntry[0];
                }
            }

            OnFinishedDataLoad();
            NotifyPropertyChanged(string.Empty);
        }

        public void Save()
        {
            OnStartingDataSave();

            // Creating the parent directory first lets the first save into a new folder succeed;
            // File.Create then truncates any existing file.
            _fileUtility.CreateDirectory(_fileUtility.GetParentFullPath(_filePath));
            using (var stream = File.Create(_filePath))
            {
                _serializer.Serialize(stream, _data);
            }

            NotifyPropertyChanged(string.Empty);
        }

        protected virtual void OnFinishedDataLoad()
        {
        }

        protected virtual void OnStartingDataSave()
        {
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
