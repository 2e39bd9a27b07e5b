using System.ComponentModel;
using System.Linq;
using WelroLio.Core.Utility;

namespace WelroLio.Core.StateTrackers
{
    public abstract class ViewModelBase : DisposableBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyAllPublicPropertiesChanged()
        {
            foreach (var property in GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
                NotifyPropertyChanged(property.Name);
        }
    }
}
