/*
 * Shows and hides sync dialogs in pairs: settings, errors and three prompts (registration, sync
 * confirmation, continuing to work offline). Each prompt has its own checkbox prompt view model
 * property.
 */
using WelroLio.UI.Dialogs;

namespace WelroLio.Capsure.UI
{
    public interface ISyncDialogShower
    {
        void ShowSettingsView();
        void HideSettingsView();

        void ShowErrorView();
        void HideErrorView();

        void ShowRegistrationPromptView();
        void HideRegistrationPromptView();
        ICheckboxPromptViewModel RegistrationPromptViewModel { get; }

        void ShowSyncConfirmPromptView();
        void HideSyncConfirmPromptView();
        ICheckboxPromptViewModel SyncConfirmPromptViewModel { get; }

        void ShowContinueWorkOfflinePromptView();
        void HideContinueWorkOfflinePromptView();
        ICheckboxPromptViewModel ContinueWorkOfflinePromptViewModel { get; }
    }
}
