using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using WelroLio.Capsure.Core.Device;
using WelroLio.Core.Config;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;


namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// Suite of messagebox/dialog methods that require monitoring for nothing-attached states.
    /// </summary>
    /// <seealso cref="IDialogShower"/>
    /// <seealso cref="IProcessUtility.FindDialogAndCancelIt"/>
    /// <seealso cref="ISyncDeviceStateTracker"/>
    [InjectedSingleton]
    public class TimedSyncDialogShower : ITimedSyncDialogShower
    {
        #region Constants

        /// <summary>
        /// The format expression to resolve the complete window title of a dialog.
        /// </summary>
        public const string DialogTitleWithAppNameFormat = "{0} - {1}";

        #endregion Constants


        #region Fields

        /// <summary>
        /// Generic dialog handling methods for non-view-model code.
        /// </summary>
        private readonly IDialogShower _dialogShower;

        /// <summary>
        /// Timed dialog-finding code.
        /// </summary>
        private readonly ITimedDialogFinder _timedDialogFinder;

        /// <summary>
        /// Service to inform us when the device goes (or is not) active.
        /// </summary>
        private readonly ISyncDeviceStateTracker _syncDeviceStateTracker;

        /// <summary>
        /// Used for the <see cref="IProcessUtility.FindDialogAndCancelIt"/> method.
        /// </summary>
        private readonly IProcessUtility _processUtility;

        /// <summary>
        /// Used to get the title of the app for constructing the found message box title.
        /// </summary>
        private readonly IAppLevelModel _appLevelModel;

        /// <summary>
        /// All active dialog titles being tracked for nothing-attached states.
        /// </summary>
        private readonly List<string> _dialogTitles;

        /// <summary>
        /// The last HasActiveDevice state for this tray, so we don't react to all the multiple notifications 
        /// for other properties in ISyncDeviceStateTracker.
        /// </summary>
        private bool? _lastHasActiveDevice;

        #endregion Fields


        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        public TimedSyncDialogShower(IDialogShower dialogShower, ITimedDialogFinder timedDialogFinder,
            ISyncDeviceStateTracker syncDeviceStateTracker, IProcessUtility processUtility, IAppLevelModel appLevelModel)
        {
            _dialogShower = dialogShower;
            _timedDialogFinder = timedDialogFinder;
            _syncDeviceStateTracker = syncDeviceStateTracker;
            _processUtility = processUtility;
            _appLevelModel = appLevelModel;
            _dialogTitles = new List<string>();

            // The subscription is made in the constructor so device changes are seen before any
            // dialog is shown.
            RegisterListeners();
        }

        /// <summary>
        /// Register any listeners for important events.
        /// </summary>
        private void RegisterListeners()
        {
            _syncDeviceStateTracker.PropertyChanged += OnSyncDeviceStateTrackerPropertyChanged;
        }

        #endregion Construction


        #region Event Handlers

        /// <summary>
        /// Event handler for the _syncDeviceStateTracker.PropertyChanged event.
        /// </summary>
        private void OnSyncDeviceStateTrackerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other tracker properties also raise PropertyChanged and are ignored here.
            if (e.PropertyName == DeviceStateTrackerProperties.HasActiveDevice)
            {
                // Always close any outstanding dialogs if the device active status changes.
                //
                bool hasActiveDevice = _syncDeviceStateTracker.HasActiveDevice;
                // _lastHasActiveDevice starts null, so the first HasActiveDevice notification
                // always counts as a change and cancels any tracked dialogs.
                if (hasActiveDevice != _lastHasActiveDevice)
                {
                    // The stored value is what later notifications are compared against. Repeated
                    // notifications with the same state do nothing.
                    _lastHasActiveDevice = _syncDeviceStateTracker.HasActiveDevice;
                    // Every tracked title is cancelled, not just the newest, so stacked dialogs
                    // all close on a device change.
                    foreach (string dialogTitle in _dialogTitles)
                    {
                        _processUtility.FindDialogAndCancelIt(dialogTitle);
                    }
                }                
            }
        }

        #endregion Event Handlers

        
        #region ITimedSyncDialogShower Members

        /// <summary>
        /// Invokes a yes/no message box dialog, which may have a status that needs to be cleared later.
        /// </summary>
        /// <param name="caption">The appname for which the message is meant.</param>
        /// <param name="text">The text of the message box.</param>
        /// <param name="icon">The message box image.</param>
        /// <returns>The dialog result value.</returns>
        public bool? ShowTopMostYesNoDialog(string caption, string text, MessageBoxImage icon)
        {
            // The full title, not the caption, must become the window title so that it matches the
            // tracked entry.
            return ShowDialog(caption, fullDialogTitle => _dialogShower.ShowYesNoDialog(fullDialogTitle, text, icon));
        }

        /// <summary>
        /// Invokes a message dialog with OK button, which may have a status that needs to be cleared later.
        /// </summary>
        /// <param name="caption">The appname for which the message is meant.</param>
        /// <param name="text">The text of the message box.</param>
        /// <param name="icon">The message box image.</param>
        /// <returns>The dialog result value.</returns>
        public bool ShowTopMostMessageDialog(string caption, string text, MessageBoxImage icon)
        {
            return ShowDialog(caption, fullDialogTitle => _dialogShower.ShowMessageDialog(fullDialogTitle, text, icon));
        }

        /// <summary>
        /// Invokes a file-save dialog box.
        /// </summary>
        /// <param name="dialogTitle">The main title of the dialog.</param>
        /// <param name="fileFilter">The file types to be listed as available on the Files of Type dropdown.  Uses the format "(Display Text)|(Filter Formats;...)|(Next);(more)" as specced under OpenFileDialog.</param>
        /// <param name="defaultFileName">The default file name, or an empty string for none.</param>
        /// <param name="defaultFilterIndex">The zero-based index number of the item to be preselected in the file type dropdown.</param>
        /// <returns>A new FileSaveDialogResult instance, whose IsResultOK will indicate success of the file-save dialog.</returns>
        public FileSaveDialogResult ShowTopMostFileSaveDialog(string dialogTitle, string fileFilter, string defaultFileName, int defaultFilterIndex = 0)
        {
            // The file dialog title also gets the app name appended, so it can be tracked and
            // cancelled like the message boxes.
            return ShowDialog(dialogTitle, fullDialogTitle =>
                _dialogShower.ShowFileSaveDialog(fullDialogTitle, fileFilter, defaultFileName, defaultFilterIndex));
        }

        /// <summary>
        /// Invokes a file-open dialog box with custom title and file type list.
        /// </summary>
        /// <param name="dialogTitle">The title listed as the title of the dialog window.</param>
        /// <param name="fileFilter">The file types to be listed as available on the Files of Type dropdown.  Uses the format "(Display Text)|(Filter Formats;...)|(Next);(more)" as specced under OpenFileDialog.</param>
        /// <returns>List of name(s) of file(s) selected by the user, or empty list if the user cancelled the operation.</returns>
        public string[] ShowTopMostFileOpenDialog(string dialogTitle, string fileFilter, bool allowMultiSelect, int defaultFilterIndex)
        {
            return ShowDialog(dialogTitle, fullDialogTitle =>
                _dialogShower.ShowFileOpenDialog(fullDialogTitle, fileFilter, allowMultiSelect, defaultFilterIndex));
        }

        #endregion ITimedSyncDialogShower Members


        #region Internal methods

        /// <summary>
        /// Sets up and tears down the process of verifying that a dialog is on screen as its title is given.
        /// </summary>
        /// <remarks>
        /// <para>The dialog will automatically be cancelled as soon as the device's active state changes.</para>
        /// </remarks>
        private T ShowDialog<T>(string caption, Func<string, T> showDialogAction)
        {
            // The caption "Export" with the app title "Main" gives "Export - Main". Finding and
            // cancelling match the window by this exact string.
            string fullDialogTitle = String.Format(DialogTitleWithAppNameFormat, caption, _appLevelModel.Title);

            // The title is registered before the show call, which returns only with the dialog's
            // result. That lets a device change cancel the dialog while it is open.
            _dialogTitles.Add(fullDialogTitle);
            // The search starts before the dialog exists, so it has to keep looking until the
            // window appears.
            _timedDialogFinder.BeginFindWindowAndMakeItTopMost(fullDialogTitle);

            T result = showDialogAction.Invoke(fullDialogTitle);

            // List.Remove drops only the first equal entry. Two open dialogs with the same title
            // leave one entry until the second one returns.
            _dialogTitles.Remove(fullDialogTitle);

            return result;
        }

        #endregion Internal methods
    }
}
