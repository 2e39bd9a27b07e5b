/*
 * Builds the sync settings dialog title by formatting a resource string with the application-level
 * model's title; that model comes in through the constructor, and the dispatcher wrapper is passed
 * on to the base class.
 */
using System;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.UI;
using WelroLio.Capsure.Properties;

namespace WelroLio.Capsure.UI
{
    [InjectedSingleton]
    // ReSharper disable once ClassNeverInstantiated.Global
    public class SyncSettingsDialogViewModel : ViewModelDispatcherBase<ISyncSettingsView>, ISyncSettingsDialogViewModel
    {
        private readonly IAppLevelModel _appLevelModel;

        public SyncSettingsDialogViewModel(IDispatcherWrapper dispatcherWrapper, IAppLevelModel appLevelModel) : base(dispatcherWrapper)
        {
            _appLevelModel = appLevelModel;
        }

        public string Title
        {
            get
            {
                // Formatted on each read, so a changed application title appears on the next
                // access.
                return String.Format(Resources.SyncSettingsViewModel_Title, _appLevelModel.Title);
            }
        }
    }
}
