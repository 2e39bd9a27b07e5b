using System;
using System.Diagnostics;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class ProcessUtility : IProcessUtility
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void LaunchUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception exc)
            {
                Log.Error(String.Format("Could not open [{0}].", url), exc);
            }
        }

        public void FindDialogAndCancelIt(string dialogTitle)
        {
            IntPtr windowHandle = NativeMethods.FindWindow(null, dialogTitle);
            if (windowHandle == IntPtr.Zero)
            {
                return;
            }

            Log.InfoFormat("Cancelling dialog [{0}] ...", dialogTitle);
            NativeMethods.PostMessage(windowHandle, NativeMethods.WM_COMMAND, new IntPtr(NativeMethods.IDCANCEL), IntPtr.Zero);
        }
    }
}
