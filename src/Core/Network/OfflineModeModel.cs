/*
 * Decides whether an action that needs a network feature may run while the app is set to work
 * offline; the offline flag is stored and saved in the sync app options. When offline and a prompt
 * is allowed, the continue and stay-offline callbacks are kept and a localized confirmation prompt
 * is shown. The callbacks are resolved when the prompt view hides. Choosing continue turns offline
 * mode off, which schedules the continue callback; any other answer schedules the stay-offline
 * callback. Only one pair of callbacks is held at a time, and it is cleared after each resolution.
 */
using System;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Properties;
using WelroLio.Capsure.UI;
using WelroLio.UI.Dialogs;

namespace WelroLio.Capsure.Core.Network
{
  [InjectedSingleton]
  public class OfflineModeModel : IOfflineModeModel
  {
    #region Logging

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;

    #endregion



    #region Constants

    /// <summary>
    /// The feature enum name is appended to form the resource key; a feature named X looks up
    /// "OfflineModeModel_Features_X".
    /// </summary>
    private const string FeatureKeyPrefix = "OfflineModeModel_Features_";

    #endregion



    #region Events

    public event Action IsWorkingOfflineAvailableChanged;

    public event Action IsWorkingOfflineChanged;

    #endregion



    #region Private fields

    private readonly ISyncAppOptionsModel _syncAppOptionsModel;
    private readonly ICultureUtility _cultureUtility;
    private readonly ISyncDialogShower _syncDialogShower;
    private readonly IDelegateHelperWrapper _delegateHelperWrapper;
    private readonly IAppLevelModel _appLevelModel;

    private bool _isWorkingOfflineAvailable;
    /// <summary>
    /// Callbacks from the most recent prompted CheckOfflineModeForFeature call; each new prompt
    /// replaces them.
    /// </summary>
    private Action _continueAction;
    private Action _stayOfflineAction;
    private ICheckboxPromptViewModel _checkboxPromptViewModel;

    #endregion



    #region Constructors

    public OfflineModeModel(ISyncAppOptionsModel syncAppOptionsModel, ICultureUtility cultureUtility, ISyncDialogShower syncDialogShower, IDelegateHelperWrapper delegateHelperWrapper, IAppLevelModel appLevelModel)
    {
      _syncAppOptionsModel = syncAppOptionsModel;
      _cultureUtility = cultureUtility;
      _syncDialogShower = syncDialogShower;
      _delegateHelperWrapper = delegateHelperWrapper;
      _appLevelModel = appLevelModel;

      // Assigned through the setter, so the availability change event is invoked here as well.
      IsWorkingOfflineAvailable = true;
    }

    #endregion



    #region Public properties

    public bool IsWorkingOfflineAvailable
    {
      get { return _isWorkingOfflineAvailable; }
      // The event fires on every assignment, even when the value is unchanged.
      set
      {
        _isWorkingOfflineAvailable = value;
        _delegateHelperWrapper.Invoke(IsWorkingOfflineAvailableChanged);
      }
    }

    public bool IsWorkingOffline
    {
      get { return _syncAppOptionsModel.IsWorkingOffline; }
      set { SetIsWorkingOffline(value); }
    }

    /// <summary>
    /// The setting is saved and the prompt hidden before the callbacks are handled. Turning offline
    /// off schedules the pending continue callback; the delegate is passed before the fields are
    /// cleared. Setting offline on discards both callbacks without calling either.
    /// </summary>
    private void SetIsWorkingOffline(bool isWorkingOffline)
    {
      _syncAppOptionsModel.IsWorkingOffline = isWorkingOffline;
      _syncAppOptionsModel.Save();

      _syncDialogShower.HideContinueWorkOfflinePromptView();

      if (!isWorkingOffline)
        _delegateHelperWrapper.BeginInvoke(_continueAction);

      _continueAction = null;
      _stayOfflineAction = null;

      _delegateHelperWrapper.Invoke(IsWorkingOfflineChanged);
    }

    #endregion



    #region Offline mode checking

    /// <summary>
    /// If not offline, the continue callback runs synchronously. If offline without a prompt, the
    /// stay-offline callback runs synchronously. Only the prompt path defers the callbacks until
    /// the view hides.
    /// </summary>
    public void CheckOfflineModeForFeature(OfflineModeFeatures feature, bool canShowPrompt, Action continueAction, Action stayOfflineAction)
    {
      if (!IsWorkingOffline)
      {
        _delegateHelperWrapper.Invoke(continueAction);
        return;
      }

      if (!canShowPrompt)
      {
        _delegateHelperWrapper.Invoke(stayOfflineAction);
        return;
      }

      _continueAction = continueAction;
      _stayOfflineAction = stayOfflineAction;

      var culture = _cultureUtility.CurrentThreadCulture;
      var featureText = Resources.ResourceManager.GetString(FeatureKeyPrefix + feature, culture);
      // A missing localized text falls back to the enum name and is logged as an error.
      if (featureText == null)
      {
        if (IsLogErrorEnabled)
          Log.ErrorFormat("Localized equivalent of offline feature [{0}] was not found for current culture [{1}].", feature, _cultureUtility.CurrentCultureAbbreviation);
        featureText = feature.ToString();
      }
      var confirmationText = String.Format(Resources.OfflineModeModel_DialogPromptFormat, featureText);

      ShowContinueWorkOfflinePrompt(confirmationText);
    }

    private void ShowContinueWorkOfflinePrompt(string confirmationText)
    {
      CheckboxPromptViewModel.PromptText = confirmationText;
      // Clears the previous answer so an earlier Continue does not count for this prompt.
      CheckboxPromptViewModel.ResetWasContinueSelected();

      _syncDialogShower.ShowContinueWorkOfflinePromptView();
    }

    /// <summary>
    /// Created lazily; the first access configures the shared view model and subscribes to its
    /// Hidden event once.
    /// </summary>
    private ICheckboxPromptViewModel CheckboxPromptViewModel
    {
      get { return _checkboxPromptViewModel ?? InitCheckboxPromptViewModel(); }
    }

    private ICheckboxPromptViewModel InitCheckboxPromptViewModel()
    {
      _checkboxPromptViewModel = _syncDialogShower.ContinueWorkOfflinePromptViewModel;
      _checkboxPromptViewModel.Title = String.Format(Resources.OfflineModeModel_DialogTitle, _appLevelModel.Title);
      _checkboxPromptViewModel.ContinueButtonText = Resources.OfflineModeModel_ContinueButtonText;
      _checkboxPromptViewModel.CancelButtonText = Resources.OfflineModeModel_CancelButtonText;
      _checkboxPromptViewModel.IsCheckboxVisible = false;
      _checkboxPromptViewModel.View.Hidden += OnViewHidden;
      return _checkboxPromptViewModel;
    }

    private void OnViewHidden()
    {
      // Only an explicit true counts as Continue; any other value takes the stay-offline path. The
      // continue path goes through the property setter, which saves the option and schedules the
      // continue callback.
      if (_checkboxPromptViewModel.WasContinueSelected == true)
      {
        IsWorkingOffline = false;
        return;
      }

      // NOTE: We can't trust the device to continue to be around long, whether it's on or in cradle,
      //        so it's highly important we continue the action outside the above Hidden event.
      _delegateHelperWrapper.BeginInvoke(_stayOfflineAction);
      _continueAction = null;
      _stayOfflineAction = null;
    }

    #endregion
  }
}
