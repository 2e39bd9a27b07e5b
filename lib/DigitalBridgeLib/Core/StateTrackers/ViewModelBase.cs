using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using log4net;
using WelroLio.Core.Utility;

namespace WelroLio.Core.StateTrackers
{
    public abstract class ViewModelBase : DisposableBase, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler == null)
                return;

            var args = new PropertyChangedEventArgs(propertyName);
            foreach (PropertyChangedEventHandler listener in handler.GetInvocationList())
            {
                try
                {
                    listener(this, args);
                }
                catch (Exception ex) when (PlatformUtility.IsMissingPlatformPart(ex))
                {
                    // A listener that needs WPF where it is missing (Mono) must not keep the others from hearing.
                    Log.WarnFormat("{0} cannot hear of [{1}] on this platform: {2}", listener.Target, propertyName, ex.Message);
                }
            }
        }

        protected void NotifyAllPublicPropertiesChanged()
        {
            foreach (var property in GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
                NotifyPropertyChanged(property.Name);
        }
    }
}
