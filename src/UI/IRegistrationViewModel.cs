/*
 * View model that exposes only a register command.
 */
using System.Windows.Input;

namespace WelroLio.Capsure.UI
{
    public interface IRegistrationViewModel
    {
        ICommand RegisterCommand { get; }
    }
}
