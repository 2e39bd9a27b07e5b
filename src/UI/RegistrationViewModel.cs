/*
 * Decides whether to offer product registration for the device the tracker reports as active, and
 * drives both the register command and the reminder prompt. A change to the tracker's
 * HasActiveDevice property or to offline mode reruns CheckForActiveDevice. That method clears the
 * known state, then either marks the device unregistered when offline or verifies the network and
 * asks the web service. The web service's callback stores the answer and requeries command
 * enablement. An unregistered answer shows a reminder prompt if reminders are enabled and the last
 * one is older than ReminderDaysInterval days. The command and the prompt's Continue choice both
 * persist the reminder options and open the device-based registration URL.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Network;
using WelroLio.Capsure.Core.WebService;
using WelroLio.Capsure.Properties;
using WelroLio.Core.Config;
using WelroLio.Core.Network;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;
using WelroLio.Core.Web;
using WelroLio.UI.Command;
using WelroLio.UI.Dialogs;
using log4net;
using log4net.Core;

namespace WelroLio.Capsure.UI
{
    [InjectedSingleton]
    public class RegistrationViewModel : DisposableBase, IRegistrationViewModel
    {
        #region Constants

        /// <summary>
        /// Minimum gap in days between reminder prompts; CheckShowRegistrationPrompt subtracts it
        /// from the current time to get the cutoff for repeating a prompt.
        /// </summary>
        public const int ReminderDaysInterval = 7;

        #endregion

        #region Logging

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These flags are read once when the type initializes, so later log level changes in
        /// configuration do not switch the guards below.
        /// </summary>
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

        #endregion

        #region Fields

        private readonly ISyncDeviceStateTracker _syncDeviceStateTracker;
        private readonly ISyncAppOptionsModel _syncAppOptionsModel;
        private readonly ISyncDialogShower _syncDialogShower;
        private readonly IProcessUtility _processUtility;
        private readonly IUrlLogic _urlLogic;
        private readonly ISyncWebServiceModel _syncWebServiceModel;
        private readonly IAppLevelModel _appLevelModel;
        private readonly INetworkConnVerifier _networkConnVerifier;
        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly IDateTimeUtility _dateTimeUtility;
        private readonly IOfflineModeModel _offlineModeModel;

        private ICommand _registerCommand;
        /// <summary>
        /// Tri-state registration answer: null means unknown or still being fetched, false means
        /// unregistered or treated as such (offline or a failed check), true means registered. Only
        /// false enables the register command.
        /// </summary>
        private bool? _isCurrentDeviceRegistered;
        /// <summary>
        /// Prompt view model taken from the dialog shower and configured on first use; it stays
        /// null until a prompt is first shown, which OnDispose relies on when unhooking Hidden.
        /// </summary>
        private ICheckboxPromptViewModel _checkboxPromptViewModel;

        #endregion


        public RegistrationViewModel(
            ISyncDeviceStateTracker syncDeviceStateTracker,
            ISyncAppOptionsModel syncAppOptionsModel,
            ISyncDialogShower syncDialogShower,
            IProcessUtility processUtility,
            IUrlLogic urlLogic,
            ISyncWebServiceModel syncWebServiceModel,
            IAppLevelModel appLevelModel,
            INetworkConnVerifier networkConnVerifier,
            IDispatcherWrapper dispatcherWrapper,
            IDateTimeUtility dateTimeUtility,
            IOfflineModeModel offlineModeModel)
        {
            _syncDeviceStateTracker = syncDeviceStateTracker;
            _syncAppOptionsModel = syncAppOptionsModel;
            _syncDialogShower = syncDialogShower;
            _processUtility = processUtility;
            _urlLogic = urlLogic;
            _syncWebServiceModel = syncWebServiceModel;
            _appLevelModel = appLevelModel;
            _networkConnVerifier = networkConnVerifier;
            _dispatcherWrapper = dispatcherWrapper;
            _dateTimeUtility = dateTimeUtility;
            _offlineModeModel = offlineModeModel;

            // Listen for track events
            RegisterListeners();
        }

        #region ViewModel Tracking

        /// <summary>
        /// Subscribes both triggers for a recheck; OnDispose removes the same handlers, so any
        /// subscription added here needs a matching removal there.
        /// </summary>
        private void RegisterListeners()
        {
            _syncDeviceStateTracker.PropertyChanged += OnSyncDeviceStateTrackerPropertyChanged;
            _offlineModeModel.IsWorkingOfflineChanged += OnIsWorkingOfflineChanged;
        }

        #endregion

        #region Disposal

        protected override void OnDispose()
        {
            _syncDeviceStateTracker.PropertyChanged -= OnSyncDeviceStateTrackerPropertyChanged;
            _offlineModeModel.IsWorkingOfflineChanged -= OnIsWorkingOfflineChanged;

            // The Hidden handler is attached only inside InitCheckboxPromptViewModel, so unhooking
            // is skipped when that never ran.
            if (_checkboxPromptViewModel != null)
                _checkboxPromptViewModel.View.Hidden -= OnViewHidden;
        }

        #endregion

        #region Registration - Active Device Handling / Web Service Checking

        /// <summary>
        /// Only HasActiveDevice changes matter and other tracker properties are ignored. The
        /// requery after CheckForActiveDevice publishes the reset to null, or false when offline,
        /// so the button's state updates at once.
        /// </summary>
        private void OnSyncDeviceStateTrackerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DeviceStateTrackerProperties.HasActiveDevice)
            {
                CheckForActiveDevice();
                ForceCommandCanExecuteCheck();
            }
        }

        protected virtual void ForceCommandCanExecuteCheck()
        {
            // Must run on the UI thread since commands can only requery from the UI thread
            _dispatcherWrapper.SafeDispatch(CommandManager.InvalidateRequerySuggested);
        }

        private void CheckForActiveDevice()
        {
            // Reset the registration state so the register command stays disabled until the online call completes
            _isCurrentDeviceRegistered = null;

            if (HasActiveDevice)
            {
                // Bail if working offline
                if (_offlineModeModel.IsWorkingOffline)
                {
                    // With an active device but offline mode on, the device counts as unregistered
                    // without asking the web service, which enables the register command; Register
                    // then goes through the offline-mode check.
                    _isCurrentDeviceRegistered = false;

                    ForceCommandCanExecuteCheck();

                    if (IsLogDebugEnabled)
                        Log.Debug("Cannot check registration because user has selected to work offline");

                    return;
                }

                if (IsLogDebugEnabled)
                    Log.Debug("Verifying network connection before checking registration");

                // BeginCheckForRegistration is handed over as the continuation; until its web call
                // returns, the state stays null and the command stays disabled.
                _networkConnVerifier.VerifyConnectionAndThen(BeginCheckForRegistration);
            }
            else
            {
                // With no active device any open prompt is closed; the command is already disabled
                // because CanRegister requires an active device.
                _syncDialogShower.HideRegistrationPromptView();
            }
        }

        private bool HasActiveDevice
        {
            get { return _syncDeviceStateTracker.HasActiveDeviceId; }
        }

        private string ActiveDeviceId
        {
            get { return _syncDeviceStateTracker.ActiveDeviceId; }
        }

        /// <summary>
        /// Switching offline mode in either direction reruns the full check, so going back online
        /// queries the web service again.
        /// </summary>
        private void OnIsWorkingOfflineChanged()
        {
            CheckForActiveDevice();
        }

        private void BeginCheckForRegistration()
        {
            if (IsLogDebugEnabled)
                Log.DebugFormat("Starting online registration check for device [{0}] ...", ActiveDeviceId);

            // The device id is read at call time, and EndCheckForRegistration receives the result
            // as a callback.
            _syncWebServiceModel.BeginCheckIsDeviceRegistered(ActiveDeviceId, EndCheckForRegistration);
        }

        /// <summary>
        /// wasSuccessful false means no answer was obtained. isRegistered is nullable: a successful
        /// but null answer leaves the state unknown, which keeps the command disabled and takes the
        /// already-registered branch below.
        /// </summary>
        private void EndCheckForRegistration(bool wasSuccessful, bool? isRegistered)
        {
            // Bail if not successful
            if (!wasSuccessful)
            {
                // A failed check counts as unregistered but shows no prompt.
                _isCurrentDeviceRegistered = false;

                if (IsLogErrorEnabled)
                    Log.Error("Unable to show registration prompt because could not determine online registration status.");
                
                return;
            }

            _isCurrentDeviceRegistered = isRegistered;

            // Re-run can execute to fire the command binding
            ForceCommandCanExecuteCheck();

            // If the device hasn't been registered yet
            if (_isCurrentDeviceRegistered == false)
            {
                // Handle showing the registration prompt
                CheckShowRegistrationPrompt();
            }
            else
            {
                if (IsLogDebugEnabled)
                    Log.Debug("Not showing registration prompt because device is already registered.");
            }
        }

        private void CheckShowRegistrationPrompt()
        {
            if (IsLogDebugEnabled)
                Log.Debug("Device was connected, checking whether registration reminder is necessary and possible ...");

            // If the user has elected to no longer show registration reminders
            if (!_syncAppOptionsModel.CanShowRegistrationReminders)
            {
                if (IsLogDebugEnabled)
                    Log.Debug("Registration reminders were disabled, not showing.");
                return;
            }

            // See how many days we've waited since the last reminder
            var minDateTimeForPromptRepeat = _dateTimeUtility.Now.AddDays(-ReminderDaysInterval);

            // If the registration reminder hasn't been shown in a while
            if (_syncAppOptionsModel.LastRegistrationPromptDateTime < minDateTimeForPromptRepeat)
            {
                // Reached when the last prompt is older than the cutoff. With ReminderDaysInterval
                // 7, a prompt last shown ten days ago is repeated, while one shown three days ago
                // is not. One exactly seven days old equals the cutoff and is also not repeated.
                ShowRegistrationPrompt();
            }
            else
            {
                if (IsLogDebugEnabled)
                    Log.DebugFormat("Registration reminder was already shown on [{0}], so not showing again", _syncAppOptionsModel.LastRegistrationPromptDateTime);
            }
        }

        #endregion

        #region Registration - Launch / Continue/Cancel button handling

        public ICommand RegisterCommand
        {
            // Created on first read and cached, so every binding gets the same RelayCommand, with
            // Register as the action and CanRegister as the enablement check.
            get { return _registerCommand ?? (_registerCommand = new RelayCommand(Register, CanRegister)); }
        }

        /// <summary>
        /// Enabled only with an active device and a definite false; null during a pending check and
        /// true both disable it. For example, offline mode with a device gives false, so the
        /// command is enabled.
        /// </summary>
        private bool CanRegister()
        {
            return HasActiveDevice && _isCurrentDeviceRegistered == false;
        }

        private void Register()
        {
            // Any open reminder prompt is closed first, so the prompt does not stay up while
            // registration proceeds from the command.
            _syncDialogShower.HideRegistrationPromptView();

            // The save-and-launch action is passed to the offline-mode check for the registration
            // feature rather than run directly. Inside it, stamping the prompt time restarts the
            // reminder interval and reminders are switched back on. Save then persists both before
            // the browser opens.
            _offlineModeModel.CheckOfflineModeForFeature(OfflineModeFeatures.RegisterProduct, true, () =>
                                      {
                                          _syncAppOptionsModel.LastRegistrationPromptDateTime = _dateTimeUtility.Now;
                                          _syncAppOptionsModel.CanShowRegistrationReminders = true;
                                          _syncAppOptionsModel.Save();

                                          LaunchRegistrationUrl();
                                      }, null);
        }

        private void LaunchRegistrationUrl()
        {
            // Builds the registration address from the active device id as it is at launch time.
            _processUtility.LaunchUrl(_urlLogic.GetDeviceBasedRegistrationUrl(ActiveDeviceId));
        }

        #endregion

        #region Prompt UI - Checkbox view creation / displaying

        /// <summary>
        /// Called only from CheckShowRegistrationPrompt; the first access to
        /// CheckboxPromptViewModel also configures the prompt texts and hooks its Hidden event.
        /// </summary>
        private void ShowRegistrationPrompt()
        {
            // Must ensure the view model has no remnants from previous manipulation (ex: continueButtonText, remindMeCheckbox)
            CheckboxPromptViewModel.ResetWasContinueSelected();

            // Show it
            _syncDialogShower.ShowRegistrationPromptView();
        }

        #endregion

        #region Dialog Creation / UI Handling

        private ICheckboxPromptViewModel CheckboxPromptViewModel
        {
            // InitCheckboxPromptViewModel assigns the field, so the texts and the Hidden
            // subscription are set only once.
            get { return _checkboxPromptViewModel ?? InitCheckboxPromptViewModel(); }
        }

        private ICheckboxPromptViewModel InitCheckboxPromptViewModel()
        {
            _checkboxPromptViewModel = _syncDialogShower.RegistrationPromptViewModel;

            // The title combines this dialog's title resource with the application title through
            // the shared format string from TimedSyncDialogShower.
            _checkboxPromptViewModel.Title = String.Format(TimedSyncDialogShower.DialogTitleWithAppNameFormat, Resources.RegistrationViewModel_Title, _appLevelModel.Title);
            _checkboxPromptViewModel.PromptText = Resources.RegistrationViewModel_PromptText;
            _checkboxPromptViewModel.CheckboxText = Resources.RegistrationViewModel_CheckboxText;
            // The checkbox reflects the reminder option only as of first use; later showings keep
            // whatever value the user left in it.
            _checkboxPromptViewModel.IsCheckboxChecked = !_syncAppOptionsModel.CanShowRegistrationReminders;       // Must be inverted
            _checkboxPromptViewModel.ContinueButtonText = Resources.RegistrationViewModel_ContinueButtonText;
            _checkboxPromptViewModel.CancelButtonText = Resources.RegistrationViewModel_CancelButtonText;
            _checkboxPromptViewModel.View.Hidden += OnViewHidden;

            return _checkboxPromptViewModel;
        }

        /// <summary>
        /// Runs whenever the prompt view is hidden, and a null WasContinueSelected leaves the
        /// options untouched. Otherwise either button saves the prompt time and the checkbox
        /// choice, and only Continue opens the registration URL.
        /// </summary>
        private void OnViewHidden()
        {
            // Bail if we have no bool to process
            if (_checkboxPromptViewModel.WasContinueSelected == null)
                return;

            // Recording the time restarts the seven-day interval even after Cancel. With the box
            // ticked, CanShowRegistrationReminders becomes false, and later checks stop before the
            // date test.
            _syncAppOptionsModel.LastRegistrationPromptDateTime = _dateTimeUtility.Now;
            _syncAppOptionsModel.CanShowRegistrationReminders = !_checkboxPromptViewModel.IsCheckboxChecked;            // Must be inverted
            _syncAppOptionsModel.Save();

            // If the user continued
            if (_checkboxPromptViewModel.WasContinueSelected.GetValueOrDefault())
            {
                LaunchRegistrationUrl();
            }
        }

        #endregion
    }
}
