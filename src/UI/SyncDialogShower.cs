/*
 * Lazily creates, shows and hides five windows: sync settings, sync errors, and three checkbox
 * prompts for registration, sync confirmation and continuing offline. Each window has a field, a
 * property that creates it on first read, and a create method that stores the result. Show and
 * hide calls take the base class lock, which serializes creation between those callers. The view
 * model getters read a view's data context without the lock and create the view if it does not
 * exist yet.
 */
using WelroLio.Capsure.Core.Config;
using WelroLio.Core.Config;
using WelroLio.Core.UI;
using WelroLio.UI.Dialogs;

namespace WelroLio.Capsure.UI
{
    [InjectedSingleton]
    public class SyncDialogShower : HidableWindowShowerBase, ISyncDialogShower
    {
        private ISyncSettingsView _syncSettingsView;
        private ISyncErrorView _syncErrorView;
        private ICheckboxPromptView _registrationPromptView;
        private ICheckboxPromptView _syncConfirmPromptView;
        private ICheckboxPromptView _continueWorkOfflinePromptView;

        /// <summary>
        /// Both dependencies go to the base class; the view fields start null and are filled on
        /// demand.
        /// </summary>
        public SyncDialogShower(IInjectionContainerFactory injectionContainerFactory, IDispatcherWrapper dispatcherWrapper) : base(injectionContainerFactory, dispatcherWrapper)
        {
        }

        #region Settings View/Hide

        private ISyncSettingsView SyncSettingsView
        {
            get { return _syncSettingsView ?? CreateSyncSettingsView(); }
        }

        private ISyncSettingsView CreateSyncSettingsView()
        {
            // Assigns and returns in one step so the property getter can use it through ??; it is
            // also passed to SafeShowOrActivateView alongside the current view.
            return _syncSettingsView = SafeCreate<ISyncSettingsView>();
        }

        public void ShowSettingsView()
        {
            lock(_lockObject)
            {
                // Reading SyncSettingsView creates the window on the first show.
                SafeShowOrActivateView(SyncSettingsView, CreateSyncSettingsView);
            }
        }

        public void HideSettingsView()
        {
            lock(_lockObject)
            {
                // Bail if not created yet
                if (_syncSettingsView == null)
                    return;

                // The field check above bypasses the property so hiding never creates a window;
                // past that check, the property just returns the field.
                SafeHide(SyncSettingsView);
            }
        }

        #endregion

        #region Error View/Hide

        private ISyncErrorView SyncErrorView
        {
            get { return _syncErrorView ?? CreateSyncErrorView(); }
        }

        private ISyncErrorView CreateSyncErrorView()
        {
            // Same lazy pattern as the settings window, for the error dialog that
            // SyncErrorViewShower opens.
            return _syncErrorView = SafeCreate<ISyncErrorView>();
        }

        public void ShowErrorView()
        {
            lock(_lockObject)
            {
                SafeShowOrActivateView(SyncErrorView, CreateSyncErrorView);
            }
        }

        public void HideErrorView()
        {
            lock(_lockObject)
            {
                // Bail if not created yet
                if (_syncErrorView == null)
                    return;

                SafeHide(SyncErrorView);
            }
        }

        #endregion

        #region RegistrationPrompt View/Hide/ViewModel

        private ICheckboxPromptView RegistrationPromptView
        {
            get { return _registrationPromptView ?? CreateRegistrationPromptView(); }
        }

        private ICheckboxPromptView CreateRegistrationPromptView()
        {
            // The three prompts share the ICheckboxPromptView type but are requested and cached
            // through separate fields.
            return _registrationPromptView = SafeCreate<ICheckboxPromptView>();
        }

        public void ShowRegistrationPromptView()
        {
            lock(_lockObject)
            {
                SafeShowOrActivateView(RegistrationPromptView, CreateRegistrationPromptView);
            }
        }

        public void HideRegistrationPromptView()
        {
            lock(_lockObject)
            {
                // Bail if not created yet
                if (_registrationPromptView == null)
                    return;

                SafeHide(RegistrationPromptView);
            }
        }

        public ICheckboxPromptViewModel RegistrationPromptViewModel
        {
            // Reads the view model from the view's data context; if the prompt has not been
            // created yet, this read creates it. RegistrationViewModel sets the prompt texts
            // through this before the first show.
            get { return SafeGetDataContext<ICheckboxPromptViewModel>(RegistrationPromptView); }
        }

        #endregion

        #region SyncConfirmPrompt View/Hide

        private ICheckboxPromptView SyncConfirmPromptView
        {
            get { return _syncConfirmPromptView ?? CreateSyncConfirmPromptView(); }
        }

        private ICheckboxPromptView CreateSyncConfirmPromptView()
        {
            return _syncConfirmPromptView = SafeCreate<ICheckboxPromptView>();
        }

        public void ShowSyncConfirmPromptView()
        {
            lock(_lockObject)
            {
                SafeShowOrActivateView(SyncConfirmPromptView, CreateSyncConfirmPromptView);
            }
        }

        public void HideSyncConfirmPromptView()
        {
            lock(_lockObject)
            {
                // Bail if not created yet
                if (_syncConfirmPromptView == null)
                    return;

                SafeHide(SyncConfirmPromptView);
            }
        }

        public ICheckboxPromptViewModel SyncConfirmPromptViewModel
        {
            // Same pattern as RegistrationPromptViewModel, applied to the sync confirmation
            // prompt.
            get { return SafeGetDataContext<ICheckboxPromptViewModel>(SyncConfirmPromptView); }
        }

        #endregion

        #region ContinueWorkOfflinePrompt View/Hide

        private ICheckboxPromptView ContinueWorkOfflinePromptView
        {
            get { return _continueWorkOfflinePromptView ?? CreateContinueWorkOfflinePromptView(); }
        }

        private ICheckboxPromptView CreateContinueWorkOfflinePromptView()
        {
            return _continueWorkOfflinePromptView = SafeCreate<ICheckboxPromptView>();
        }

        public void ShowContinueWorkOfflinePromptView()
        {
            lock(_lockObject)
            {
                SafeShowOrActivateView(ContinueWorkOfflinePromptView, CreateContinueWorkOfflinePromptView);
            }
        }

        public void HideContinueWorkOfflinePromptView()
        {
            lock(_lockObject)
            {
                // Bail if not created yet
                if (_continueWorkOfflinePromptView == null)
                    return;

                SafeHide(ContinueWorkOfflinePromptView);
            }
        }

        public ICheckboxPromptViewModel ContinueWorkOfflinePromptViewModel
        {
            // Same pattern again, applied to the continue-offline prompt.
            get { return SafeGetDataContext<ICheckboxPromptViewModel>(ContinueWorkOfflinePromptView); }
        }

        #endregion
    }
}
