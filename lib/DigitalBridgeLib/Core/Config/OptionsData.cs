/*
 * Holds option values by key in a dictionary and presents them to XmlSerializer as an array of
 * entries. Each entry is written as an Option element with a Key attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// The values of an options file, by key.
    /// </summary>
    [XmlRoot("Options")]
    public class OptionsData
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public T GetValue<T>(string key, T defaultValue)
        {
            object value;
            // A missing key, a null value or a value of another type yields the default; for
            // example, an int stored under a key and read with GetValue<string> returns
            // defaultValue.
            return _values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public void SetValue<T>(string key, T value)
        {
            _values[key] = value;
        }

        [XmlElement("Option")]
        public OptionsEntry[] Entries
        {
            get { return _values.Select(pair => new OptionsEntry { Key = pair.Key, Value = pair.Value }).ToArray(); }
            set
            {
                // Setting Entries replaces every value; when keys repeat, the last entry wins.
                _values.Clear();
                foreach (var entry in value)
                    _values[entry.Key] = entry.Value;
            }
        }
    }

    public class OptionsEntry
    {
        [XmlAttribute]
        public string Key { get; set; }

        public object Value { get; set; }
    }
}
