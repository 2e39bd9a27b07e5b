/*
 * View model behind the injected error view, giving an error message and an observable list of
 * errors.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WelroLio.Core.UI;

namespace WelroLio.Capsure.UI
{
    public interface ISyncErrorViewModel : IViewInjectedViewModel<ISyncErrorView>, IDisposable, INotifyPropertyChanged
    {
        string ErrorMessage { get; }
        ObservableCollection<string> Errors { get; }
    }
}
