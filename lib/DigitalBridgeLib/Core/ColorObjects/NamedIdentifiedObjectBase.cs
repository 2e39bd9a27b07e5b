using System.ComponentModel;

namespace WelroLio.Core.ColorObjects
{
    /// <summary>
    /// Base of objects known by an id and a name, which notify changes of their properties.
    /// </summary>
    public abstract class NamedIdentifiedObjectBase : INamedIdentifiedItem, INotifyPropertyChanged
    {
        private string _objectId;
        private string _name;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ObjectId
        {
            get { return _objectId; }
            set
            {
                _objectId = value;
                NotifyPropertyChanged("ObjectId");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
