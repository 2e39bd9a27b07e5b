/*
 * Decides whether to ask the user before a device sync continues and, when it asks, shows a
 * checkbox prompt and later queues the caller's continue or decline action.
 * ConfirmContinueSyncWithUser queues the continue action straight away when the sync option is off
 * or no confirmation text can be built. Otherwise it stores both actions and shows the prompt
 * view. The prompt view model comes from the dialog shower and is set up on first use. Its Hidden
 * event drives OnViewHidden, which saves the checkbox as the inverted option and queues one of the
 * stored actions, while a tracker listener hides the prompt once no device is active.
 */
using System;
using System.ComponentModel;
using WelroLio.UI.Dialogs;
using WelroLio.Core.Config;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.Utility;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.UI;

namespace WelroLio.Capsure.Core.Sync
{
	[InjectedSingleton]
	public class SyncConfirmPromptModel : DisposableBase, ISyncConfirmPromptModel
	{
		#region Fields

		private readonly ISyncDeviceStateTracker _syncDeviceStateTracker;
		private readonly IDeviceSyncOptionsModel _deviceSyncOptionsModel;
		private readonly ISyncConfirmPromptBuilder _syncConfirmPromptBuilder;
		private readonly ISyncDialogShower _syncDialogShower;
		private readonly IAppLevelModel _appLevelModel;

		/// <summary>
		/// Null until the prompt is first needed; OnDispose checks it so it only unsubscribes from
		/// a view it actually subscribed to.
		/// </summary>
		private ICheckboxPromptViewModel _checkboxPromptViewModel;
		/// <summary>
		/// Both callbacks are held only between showing the prompt and the view being hidden.
		/// </summary>
		private Action _continueAction;
		private Action _declineAction;

		#endregion

		#region Constructors

		public SyncConfirmPromptModel(ISyncDeviceStateTracker syncDeviceStateTracker,
									  IDeviceSyncOptionsModel deviceSyncOptionsModel,
		                              ISyncConfirmPromptBuilder syncConfirmPromptBuilder,
		                              ISyncDialogShower syncDialogShower,
		                              IAppLevelModel appLevelModel)
		{
			_syncDeviceStateTracker = syncDeviceStateTracker;
			_deviceSyncOptionsModel = deviceSyncOptionsModel;
			_syncConfirmPromptBuilder = syncConfirmPromptBuilder;
			_syncDialogShower = syncDialogShower;
			_appLevelModel = appLevelModel;

			// The subscription made here is removed in OnDispose.
			RegisterListeners();
		}

		private void RegisterListeners()
		{
			_syncDeviceStateTracker.PropertyChanged += OnSyncDeviceStateTrackerPropertyChanged;
		}
		#endregion

		#region Event Handlers

		protected override void OnDispose()
		{
			_syncDeviceStateTracker.PropertyChanged -= OnSyncDeviceStateTrackerPropertyChanged;

			if (_checkboxPromptViewModel != null)
			{
				_checkboxPromptViewModel.View.Hidden -= OnViewHidden;
			}
		}

		private void OnSyncDeviceStateTrackerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only this property name is handled; the state it reacts to is read back from the
			// tracker's HasActiveDeviceId.
			if (e.PropertyName == "HasActiveDevice")
			{
				CheckForActiveDevice();
			}
		}

		private void CheckForActiveDevice()
		{
			if (!HasActiveDevice)
			{
				// Losing the active device closes an open prompt; any Hidden event this raises
				// reaches OnViewHidden like any other hide.
				_syncDialogShower.HideSyncConfirmPromptView();
			}
		}
		#endregion

		#region Properties

		private bool HasActiveDevice
		{
			get { return _syncDeviceStateTracker.HasActiveDeviceId; }
		}

		private ICheckboxPromptViewModel CheckboxPromptViewModel
		{
			// Lazy initialisation: the first access configures the shared view model, and later
			// accesses return the cached one.
			get { return _checkboxPromptViewModel ?? InitCheckboxPromptViewModel(); }
		}

		private ICheckboxPromptViewModel InitCheckboxPromptViewModel()
		{
			_checkboxPromptViewModel = _syncDialogShower.SyncConfirmPromptViewModel;
			_checkboxPromptViewModel.Title = string.Format("{0} - {1}", Properties.Resources.SyncConfirmPromptModel_Title, _appLevelModel.Title);
			_checkboxPromptViewModel.CheckboxText = Properties.Resources.SyncConfirmPromptModel_CheckboxText;
			// The checkbox shows the inverse of the option. For example,
			// ShouldShowUpdateListBeforeSync true leaves the box unchecked.
			_checkboxPromptViewModel.IsCheckboxChecked = !_deviceSyncOptionsModel.ShouldShowUpdateListBeforeSync;
			_checkboxPromptViewModel.ContinueButtonText = Properties.Resources.SyncConfirmPromptModel_ContinueButtonText;
			_checkboxPromptViewModel.CancelButtonText = Properties.Resources.SyncConfirmPromptModel_CancelButtonText;

			// Runs only while the field is null, so the handler is attached once.
			_checkboxPromptViewModel.View.Hidden += OnViewHidden;

			return _checkboxPromptViewModel;
		}

		#endregion

		#region Implementation of ISyncConfirmPromptModel

		public void ConfirmContinueSyncWithUser(string deviceId, Action continueAction, Action declineAction)
		{
			// With the option off the user is never asked: continue is queued asynchronously and
			// declineAction is ignored.
			if (!_deviceSyncOptionsModel.ShouldShowUpdateListBeforeSync)
			{
				DelegateHelper.BeginInvoke(continueAction);
				return;
			}

			string confirmationText;
			// When the builder reports no text, there is nothing to confirm, so the sync also
			// continues without asking.
			if (!_syncConfirmPromptBuilder.GetConfirmationText(deviceId, out confirmationText))
			{
				DelegateHelper.BeginInvoke(continueAction);
				return;
			}

			// Stored for OnViewHidden; a second request made before the view hides replaces the
			// first pair.
			_continueAction = continueAction;
			_declineAction = declineAction;

			ShowSyncConfirmPrompt(confirmationText);
		}

		private void ShowSyncConfirmPrompt(string confirmationText)
		{
			CheckboxPromptViewModel.PromptText = confirmationText;
			// The previous answer is cleared so it cannot decide this showing.
			CheckboxPromptViewModel.ResetWasContinueSelected();
			_syncDialogShower.ShowSyncConfirmPromptView();
		}

		private void OnViewHidden()
		{
			// Checking the box turns future prompts off, and the new setting is saved at once.
			_deviceSyncOptionsModel.ShouldShowUpdateListBeforeSync = !_checkboxPromptViewModel.IsCheckboxChecked;
			_deviceSyncOptionsModel.Save();

			// Only an explicit true selects continue; any other value, including the reset state,
			// selects decline.
			var actionToRaise = _checkboxPromptViewModel.WasContinueSelected == true ? _continueAction : _declineAction;
			DelegateHelper.BeginInvoke(actionToRaise);
			// Both callbacks are cleared after one is queued, so a later hide cannot reuse them.
			_continueAction = null;
			_declineAction = null;
		}

		#endregion
	}
}
