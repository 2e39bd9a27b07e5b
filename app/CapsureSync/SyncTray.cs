using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using log4net;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Network;
using WelroLio.Capsure.UI;
using WelroLio.Core.UI;

namespace WelroLio.Capsure
{
    /// <summary>
    /// The program's main view: the notification-area icon and its menu, which run the sync process view model's commands.
    /// The icon lives on an STA thread of its own with its own WinForms message loop; each click is run on the app's UI dispatcher.
    /// </summary>
    public sealed class SyncTray : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int MaxToolTipLength = 63;

        private readonly ISyncProcessViewModel _syncProcessViewModel;
        private readonly ISyncDialogShower _syncDialogShower;
        private readonly IOfflineModeModel _offlineModeModel;
        private readonly IDeviceSyncOptionsModel _deviceSyncOptionsModel;
        private readonly IAppQuitRequestTracker _appQuitRequestTracker;
        private readonly IDispatcherWrapper _dispatcherWrapper;

        private SynchronizationContext _trayContext;
        private NotifyIcon _notifyIcon;
        private ToolStripMenuItem _workOfflineItem;

        public SyncTray(ISyncProcessViewModel syncProcessViewModel, ISyncDialogShower syncDialogShower, IOfflineModeModel offlineModeModel,
                        IDeviceSyncOptionsModel deviceSyncOptionsModel, IAppQuitRequestTracker appQuitRequestTracker, IDispatcherWrapper dispatcherWrapper)
        {
            _syncProcessViewModel = syncProcessViewModel;
            _syncDialogShower = syncDialogShower;
            _offlineModeModel = offlineModeModel;
            _deviceSyncOptionsModel = deviceSyncOptionsModel;
            _appQuitRequestTracker = appQuitRequestTracker;
            _dispatcherWrapper = dispatcherWrapper;
        }

        public ContextMenuStrip Menu { get; private set; }

        /// <summary>
        /// Shows the icon on its own thread, and keeps its tooltip and Work offline item in step with the app (called on the UI thread).
        /// </summary>
        public void Show()
        {
            var toolTip = _syncProcessViewModel.SyncStatusDetailed;
            var areTestCommandsVisible = _deviceSyncOptionsModel.AreSyncTrayTestCommandsVisible;
            var shown = new ManualResetEvent(false);
            var trayThread = new Thread(() =>
            {
                _trayContext = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(_trayContext);
                CreateIcon(toolTip, areTestCommandsVisible);
                shown.Set();
                Application.Run();
            }) { IsBackground = true, Name = "SyncTray" };
            trayThread.SetApartmentState(ApartmentState.STA);
            trayThread.Start();
            shown.WaitOne();

            _syncProcessViewModel.PropertyChanged += OnSyncProcessPropertyChanged;
            _offlineModeModel.IsWorkingOfflineChanged += UpdateWorkOfflineItem;
            _offlineModeModel.IsWorkingOfflineAvailableChanged += UpdateWorkOfflineItem;
            UpdateWorkOfflineItem();
        }

        private void CreateIcon(string toolTip, bool areTestCommandsVisible)
        {
            var helpItem = new ToolStripMenuItem("Help");
            helpItem.DropDownItems.Add(CommandItem("Help", _syncProcessViewModel.HelpCommand));
            if (areTestCommandsVisible)
            {
                helpItem.DropDownItems.Add(CommandItem("Clean device", _syncProcessViewModel.CleanDeviceCommand));
                helpItem.DropDownItems.Add(CommandItem("Upload file...", _syncProcessViewModel.UploadFileCommand));
                helpItem.DropDownItems.Add(CommandItem("Decompress file...", _syncProcessViewModel.DecompressFileCommand));
            }

            _workOfflineItem = ActionItem("Work offline", () => _offlineModeModel.IsWorkingOffline = !_offlineModeModel.IsWorkingOffline);

            Menu = new ContextMenuStrip();
            Menu.Items.AddRange(new ToolStripItem[]
            {
                CommandItem("Sync now", _syncProcessViewModel.SyncCommand),
                ActionItem("Settings...", _syncDialogShower.ShowSettingsView),
                new ToolStripSeparator(),
                CommandItem("Export measurements...", _syncProcessViewModel.ExportMeasurementsCommand),
                CommandItem("Back up offline cache...", _syncProcessViewModel.BackUpOfflineCacheCommand),
                CommandItem("Restore offline cache...", _syncProcessViewModel.RestoreOfflineCacheCommand),
                _workOfflineItem,
                new ToolStripSeparator(),
                CommandItem("Register", _syncProcessViewModel.RegisterCommand),
                helpItem,
                new ToolStripSeparator(),
                ActionItem("Exit", Exit)
            });
            Menu.Opening += OnMenuOpening;

            _notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, ContextMenuStrip = Menu };
            SetToolTip(toolTip);
            _notifyIcon.Visible = true;
        }

        private ToolStripMenuItem CommandItem(string text, ICommand command)
        {
            var item = ActionItem(text, () => command.Execute(null));
            item.Tag = command;
            return item;
        }

        /// <summary>
        /// A menu item whose click runs the action on the app's UI dispatcher, never on the menu's thread.
        /// </summary>
        private ToolStripMenuItem ActionItem(string text, Action action)
        {
            return new ToolStripMenuItem(text, null, (sender, e) => _dispatcherWrapper.SafeDispatch(action, true));
        }

        /// <summary>
        /// Enables each command item by its command's CanExecute, asked on the UI thread.
        /// </summary>
        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            var commandItems = Menu.Items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(i.DropDownItems.OfType<ToolStripMenuItem>()))
                                   .Where(i => i.Tag is ICommand).ToList();
            var canExecute = _dispatcherWrapper.SafeDispatch(() => commandItems.Select(i => ((ICommand)i.Tag).CanExecute(null)).ToList());
            for (var index = 0; index < commandItems.Count; index++)
                commandItems[index].Enabled = canExecute[index];
        }

        private void OnSyncProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var toolTip = _syncProcessViewModel.SyncStatusDetailed;
            _trayContext.Post(state => SetToolTip(toolTip), null);
        }

        private void SetToolTip(string toolTip)
        {
            toolTip = toolTip ?? string.Empty;
            _notifyIcon.Text = toolTip.Length > MaxToolTipLength ? toolTip.Substring(0, MaxToolTipLength) : toolTip;
        }

        private void UpdateWorkOfflineItem()
        {
            var isWorkingOffline = _offlineModeModel.IsWorkingOffline;
            var isWorkingOfflineAvailable = _offlineModeModel.IsWorkingOfflineAvailable;
            _trayContext.Post(state =>
            {
                _workOfflineItem.Checked = isWorkingOffline;
                _workOfflineItem.Enabled = isWorkingOfflineAvailable;
            }, null);
        }

        /// <summary>
        /// Ends the program by shutting the UI dispatcher down, unless a sync holds the quit.
        /// </summary>
        private void Exit()
        {
            if (_appQuitRequestTracker.IsQuitSuspended)
            {
                Log.Info("CAPSURE Sync cannot be quit while a sync is running.");
                return;
            }

            Log.Info("Exiting CAPSURE Sync.");
            _dispatcherWrapper.Dispatcher.InvokeShutdown();
        }

        /// <summary>
        /// Hides the icon. Its thread, a background one, ends with the program (Mono's WinForms serves no further
        /// message loop once one thread has left its own).
        /// </summary>
        public void Dispose()
        {
            _syncProcessViewModel.PropertyChanged -= OnSyncProcessPropertyChanged;
            _offlineModeModel.IsWorkingOfflineChanged -= UpdateWorkOfflineItem;
            _offlineModeModel.IsWorkingOfflineAvailableChanged -= UpdateWorkOfflineItem;
            _trayContext.Send(state =>
            {
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
            }, null);
        }
    }
}
