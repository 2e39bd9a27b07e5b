namespace WelroLio.Capsure.Core.Config
{
    /// <summary>
    /// The program's own UI configuration: Help is offered, and the settings buttons read "OK" and "Cancel".
    /// </summary>
    public class CapsureUIConfigurationPlugin : ICapsureUIConfigurationPlugin
    {
        public bool IsHelpAvailable
        {
            get { return true; }
        }

        public bool UseApplyRevertSettingsWording
        {
            get { return false; }
        }
    }
}
