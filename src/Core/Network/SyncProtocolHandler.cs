using System;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.UI;
using WelroLio.Capsure.UI;

namespace WelroLio.Capsure.Core.Network
{
  /// <summary>
  /// Handles interpreting a Capsure sync protocol callback.
  /// </summary>
  [InjectedSingleton]
  public class SyncProtocolHandler : ISyncProtocolHandler
  {
    #region Logging

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

    #endregion



    #region Private fields

    private readonly IDispatcherWrapper _dispatcherWrapper;
    private readonly ISyncDialogShower _syncDialogShower;
    private readonly ISyncProcessViewModel _syncProcessViewModel;

    #endregion



    #region Constructors

    public SyncProtocolHandler(ISyncProcessViewModel syncProcessViewModel, IDispatcherWrapper dispatcherWrapper, ISyncDialogShower syncDialogShower)
    {
      _syncProcessViewModel = syncProcessViewModel;
      _dispatcherWrapper = dispatcherWrapper;
      _syncDialogShower = syncDialogShower;
    }

    #endregion



    #region Protocol handling

    public string ProtocolName
    {
      get { return "x-capsure-sync"; }
    }

    public string PipeName
    {
      get { return "capsuresyncpipe"; }
    }

    /// <summary>
    /// A new instance has no running UI yet, so this only sets startup flags for the view model to
    /// act on later.
    /// </summary>
    public void HandleNewInstanceStarted(LaunchActions launchAction)
    {
      ProcessLaunchAction(launchAction, RequestShowSettings, RequestSync);
    }

    /// <summary>
    /// An already running instance acts at once, with UI work sent through the dispatcher.
    /// </summary>
    public void HandleExistingInstanceNotified(LaunchActions launchAction)
    {
      ProcessLaunchAction(launchAction, ShowSettings, StartSync);
    }

    /// <summary>
    /// Sync always runs the settings action before the sync action. Any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static void ProcessLaunchAction(LaunchActions launchAction, Action settingsAction, Action syncAction)
    {
      switch (launchAction)
      {
        case LaunchActions.Settings:
          settingsAction();
          break;
        case LaunchActions.Sync:
          settingsAction();
          syncAction();
          break;
        default:
          throw new ArgumentOutOfRangeException("launchAction");
      }
    }

    /// <summary>
    /// If the app has not already ran, then we cannot notify because there's no opportunity to respond,
    /// rather a new instance is spawned, so we just need to actually make the request.
    /// </summary>
    private void RequestShowSettings()
    {
      if (IsLogDebugEnabled)
        Log.Debug("App was launched with startup parameter, requested showing settings screen.");

      _syncProcessViewModel.WasSettingsViewRequestedByStartupArg = true;
    }

    /// <summary>
    /// If the app has not already ran, then we cannot notify because there's no opportunity to respond,
    /// rather a new instance is spawned, so we just need to actually make the request.
    /// </summary>
    private void RequestSync()
    {
      if (IsLogDebugEnabled)
        Log.Debug("App was launched by protocol, requested sync when device is connected.");

      _syncProcessViewModel.WasAutoSyncRequestedByStartupArg = true;
    }

    private void ShowSettings()
    {
      if (IsLogDebugEnabled)
        Log.Debug("App was notified by startup parameter, showing settings screen ...");

      _dispatcherWrapper.SafeDispatch(_syncDialogShower.ShowSettingsView);
    }

    private void StartSync()
    {
      _dispatcherWrapper.SafeDispatch(delegate
      {
        // CanExecute is checked inside the dispatched delegate, right before Execute. If the
        // command cannot run, the request is only logged and dropped.
        if (_syncProcessViewModel.SyncCommand.CanExecute(null))
        {
          if (IsLogDebugEnabled)
            Log.Debug("App was notified by protocol, starting full sync ...");

          _syncProcessViewModel.SyncCommand.Execute(null);
        }
        else
        {
          if (IsLogDebugEnabled)
            Log.Debug("App was notified by protocol, but cannot start full sync right now.");
        }
      }, true);
    }

    #endregion
  }
}
