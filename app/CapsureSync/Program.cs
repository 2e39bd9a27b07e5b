using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using WelroLio.Capsure.Core.Network;
using WelroLio.Capsure.UI;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.UI;

namespace WelroLio.Capsure
{
    /// <summary>
    /// The start of CAPSURE Sync: one instance per user, launched plainly or through the sync protocol
    /// (x-capsure-sync:settings, x-capsure-sync:sync).
    /// </summary>
    public static class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [STAThread]
        public static int Main(string[] args)
        {
            ConfigureLogging();

            var protocolHandler = InjectionContainer.GetInstance<ISyncProtocolHandler>();
            var launchAction = ReadLaunchAction(args, protocolHandler.ProtocolName);

            if (TryNotifyExistingInstance(protocolHandler.PipeName, launchAction))
            {
                Log.InfoFormat("CAPSURE Sync is already running; handed it the launch action [{0}].", launchAction);
                return 0;
            }

            Log.InfoFormat("CAPSURE Sync started (launch action [{0}]).", launchAction);

            if (launchAction != null)
                protocolHandler.HandleNewInstanceStarted(launchAction.Value);

            var listenerThread = new Thread(() => ListenForOtherInstances(protocolHandler)) { IsBackground = true, Name = "SyncProtocolPipe" };
            listenerThread.Start();

            var syncProcessViewModel = InjectionContainer.GetInstance<ISyncProcessViewModel>();
            var syncTray = InjectionContainer.GetInstance<SyncTray>();
            syncTray.Show();
            if (syncProcessViewModel.WasSettingsViewRequestedByStartupArg)
            {
                var syncDialogShower = InjectionContainer.GetInstance<ISyncDialogShower>();
                InjectionContainer.GetInstance<IDispatcherWrapper>().SafeDispatch(syncDialogShower.ShowSettingsView, true);
            }

            InjectionContainer.GetInstance<IDeviceCenter>().Start();

            Dispatcher.Run();
            syncTray.Dispose();
            return 0;
        }

        private static void ConfigureLogging()
        {
            var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            layout.ActivateOptions();

            var consoleAppender = new ConsoleAppender { Layout = layout };
            consoleAppender.ActivateOptions();

            var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CAPSURE Sync");
            var fileAppender = new FileAppender { Layout = layout, File = Path.Combine(logFolder, "CapsureSync.log"), AppendToFile = true, LockingModel = new FileAppender.MinimalLock() };
            fileAppender.ActivateOptions();

            var hierarchy = (Hierarchy)LogManager.GetRepository(Assembly.GetExecutingAssembly());
            hierarchy.Root.AddAppender(consoleAppender);
            hierarchy.Root.AddAppender(fileAppender);
            hierarchy.Root.Level = Level.Debug;
            hierarchy.Configured = true;
        }

        /// <summary>
        /// The action of a protocol argument such as "x-capsure-sync:sync", or null when the app was launched plainly.
        /// </summary>
        private static LaunchActions? ReadLaunchAction(string[] args, string protocolName)
        {
            var prefix = protocolName + ":";
            foreach (var arg in args)
            {
                LaunchActions launchAction;
                if (arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                    && Enum.TryParse(arg.Substring(prefix.Length).Trim('/'), true, out launchAction))
                    return launchAction;
            }

            return null;
        }

        private static bool TryNotifyExistingInstance(string pipeName, LaunchActions? launchAction)
        {
            using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                try
                {
                    pipe.Connect(500);
                }
                catch (TimeoutException)
                {
                    return false;
                }
                catch (IOException)
                {
                    return false;
                }

                using (var writer = new StreamWriter(pipe))
                {
                    writer.WriteLine(launchAction == null ? string.Empty : launchAction.Value.ToString());
                }
                return true;
            }
        }

        private static void ListenForOtherInstances(ISyncProtocolHandler protocolHandler)
        {
            while (true)
            {
                using (var pipe = new NamedPipeServerStream(protocolHandler.PipeName, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    string line;
                    using (var reader = new StreamReader(pipe))
                    {
                        line = reader.ReadLine();
                    }

                    LaunchActions launchAction;
                    if (Enum.TryParse(line, true, out launchAction))
                    {
                        Log.InfoFormat("Another start handed over the launch action [{0}].", launchAction);
                        protocolHandler.HandleExistingInstanceNotified(launchAction);
                    }
                    else
                    {
                        Log.Info("Another start was made with no launch action.");
                    }
                }
            }
        }
    }
}
