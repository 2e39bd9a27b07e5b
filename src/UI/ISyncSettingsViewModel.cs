/*
 * Declares what a sync settings view model exposes to its injected ISyncSettingsControl view:
 * commands for syncing, saving, cancelling, buying and help, device details as display strings, a
 * fan deck file list, sync and download progress, and two auto-sync preference flags.
 */
using System;
using WelroLio.Core.UI;
using System.ComponentModel;
using WelroLio.Capsure.Core.Sync;

namespace WelroLio.Capsure.UI
{
	/// <summary>
	/// Because PropertyChanged is part of this contract, implementers must raise it for the
	/// get-only members, or bound views never see their new values.
	/// </summary>
	public interface ISyncSettingsViewModel : IViewInjectedViewModel<ISyncSettingsControl>, IDisposable, INotifyPropertyChanged
	{
		System.Windows.Input.ICommand SyncCommand { get; }
		System.Windows.Input.ICommand SaveSettingsCommand { get; }
		System.Windows.Input.ICommand CancelSettingsCommand { get; }
		System.Windows.Input.ICommand BuyCommand { get; }
		System.Windows.Input.ICommand HelpCommand { get; }
		bool IsDeviceUIEnabled { get; }
		System.Windows.Media.Imaging.BitmapImage Logo { get; }
		string StorageAvailable { get; }
		string SerialNumber { get; }
		string FirmwareVersion { get; }
		bool IsManualSyncEnabled { get; set; }
		System.Collections.ObjectModel.ObservableCollection<FileInfoItem> FanDecks { get; }
		bool IsSyncInProgress { get; }
		string SyncStatus { get; }
		bool ShowFileDownloadProgress { get; }
		FileInfoItem CurrentlyDownloadingFile { get; }
		/// <summary>
		/// Together with IsManualSyncEnabled, these are the only settable members.
		/// </summary>
		bool ShouldAutoSyncAtDeviceConnection { get; set; }
		bool ShouldShowUpdateListBeforeSync { get; set; }
		bool IsHelpAvailable { get; }
		string SaveSettingsButtonText { get; }
		string CancelSettingsButtonText { get; }
	}
}
