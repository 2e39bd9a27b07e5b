/*
 * Covers program start and the tray. One test launches the built program twice as real processes
 * under mono and watches their console output. Another drives the protocol handler's new-instance
 * path in-process, and a third builds the tray from a prepared options file. The two processes
 * share a fresh temporary HOME, so the second start finds the first and hands over its launch
 * action.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Network;
using WelroLio.Capsure.UI;
using WelroLio.Core.Config;
using Xunit;

namespace WelroLio.Capsure.Tests
{
    public class StartTests
    {
        [Fact]
        public void SecondStartHandsItsActionToTheRunningProgram()
        {
            // A unique folder under the temp path keeps these runs apart from any real user
            // profile and from other test runs.
            var home = Path.Combine(Path.GetTempPath(), "capsure-sync-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            var firstOutput = new StringBuilder();
            using (var first = StartProgram(home, null, firstOutput))
            {
                try
                {
                    // The second start is launched only after the first has logged that it
                    // started, so there is a running program to hand the action to.
                    WaitFor(() => Read(firstOutput).Contains("CAPSURE Sync started"), firstOutput);

                    var secondOutput = new StringBuilder();
                    using (var second = StartProgram(home, "x-capsure-sync:sync", secondOutput))
                    {
                        // The second start must exit on its own with code 0 within a minute, after
                        // which the first must log the handed-over Sync action and keep running.
                        Assert.True(second.WaitForExit(60000), "The second start did not end.");
                        Assert.Equal(0, second.ExitCode);
                    }

                    WaitFor(() => Read(firstOutput).Contains("Another start handed over the launch action [Sync]"), firstOutput);
                    Assert.False(first.HasExited);
                }
                finally
                {
                    // The first program is killed only if it is still running, so a failed
                    // assertion cannot leave it behind.
                    if (!first.HasExited)
                        first.Kill();
                }
            }
        }

        [Fact]
        public void LaunchActionsOfANewStartAreRequestedFromTheSyncProcess()
        {
            using (var app = new TestApp())
            {
                var syncProcessViewModel = app.Get<ISyncProcessViewModel>();
                // A Settings launch action sets only the settings-view request, and a later Sync
                // action sets the auto-sync request.
                app.Run(() => app.Get<ISyncProtocolHandler>().HandleNewInstanceStarted(LaunchActions.Settings));
                Assert.True(syncProcessViewModel.WasSettingsViewRequestedByStartupArg);
                Assert.False(syncProcessViewModel.WasAutoSyncRequestedByStartupArg);

                app.Run(() => app.Get<ISyncProtocolHandler>().HandleNewInstanceStarted(LaunchActions.Sync));
                Assert.True(syncProcessViewModel.WasAutoSyncRequestedByStartupArg);
            }
        }

        [Fact]
        public void TrayWorksOfflineAndShowsTheDiagnosticCommandsOnlyWhenAsked()
        {
            foreach (var areTestCommandsVisible in new[] { false, true })
            {
                using (var app = new TestApp())
                {
                    Directory.CreateDirectory(TestApp.AppFolder);
                    // The value is lowercased because bool.ToString gives True or False, while
                    // xsd:boolean expects true or false.
                    File.WriteAllText(Path.Combine(TestApp.AppFolder, "device_options.xml"),
                        "<Options xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Option Key=\"AreSyncTrayTestCommandsVisible\">"
                        + "<Value xsi:type=\"xsd:boolean\">" + areTestCommandsVisible.ToString().ToLowerInvariant() + "</Value></Option></Options>");
                    var tray = app.Get<SyncTray>();
                    app.Run(tray.Show);
                    try
                    {
                        var items = tray.Menu.Items.OfType<ToolStripMenuItem>().ToList();
                        // The one menu item that has a submenu holds 4 entries when the test
                        // commands are visible and 1 when they are not.
                        Assert.Equal(areTestCommandsVisible ? 4 : 1, items.Single(i => i.HasDropDownItems).DropDownItems.Count);

                        items.Single(i => i.Text == "Work offline").PerformClick();
                        var offlineModeModel = app.Get<IOfflineModeModel>();
                        // This polls until the model reports offline, then resets the container,
                        // so the flag read next must come from the saved options.
                        DeviceTests.SimDevice.WaitUntil(() => app.Run(() => offlineModeModel.IsWorkingOffline));
                        app.Run(InjectionContainer.Reset);
                        Assert.True(app.Get<ISyncAppOptionsModel>().IsWorkingOffline);
                    }
                    finally
                    {
                        tray.Dispose();
                    }
                }
            }
        }

        private static Process StartProgram(string home, string argument, StringBuilder output)
        {
            var startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CapsureSync.exe") + "\" " + argument)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // HOME points both processes at the same private folder.
            startInfo.EnvironmentVariables["HOME"] = home;
            var process = new Process { StartInfo = startInfo };
            // Output arrives on other threads, so every append and Read share a lock on the
            // builder; the null Data at the end of a stream appends an empty line.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        private static string Read(StringBuilder output)
        {
            lock (output)
                return output.ToString();
        }

        private static void WaitFor(Func<bool> condition, StringBuilder output)
        {
            var waitUntil = DateTime.UtcNow.AddSeconds(60);
            while (!condition())
            {
                // Polls run 100 ms apart, and the wait fails after 60 seconds, showing everything
                // the program wrote.
                Assert.True(DateTime.UtcNow < waitUntil, "Timed out waiting; the program wrote:" + Environment.NewLine + Read(output));
                Thread.Sleep(100);
            }
        }
    }
}
