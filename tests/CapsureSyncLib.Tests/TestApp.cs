using System;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using WelroLio.Core.Config;
using WelroLio.Core.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelroLio.Capsure.Tests
{
    /// <summary>
    /// The app as the program joins it: a fresh container, its objects created and run on a UI dispatcher thread of
    /// their own (a frame of its own: Mono's Dispatcher.Run serves one thread a process), and an empty app folder under the tests' home (test.runsettings).
    /// </summary>
    internal sealed class TestApp : IDisposable
    {
        /// <summary>
        /// This folder is deleted by each new TestApp and recreated by Service.WriteOptions.
        /// </summary>
        public static readonly string AppFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CAPSURE Sync");

        private readonly Dispatcher _dispatcher;
        private readonly DispatcherFrame _frame = new DispatcherFrame();

        public TestApp()
        {
            // Resetting the container and deleting the folder means no objects, options or cache
            // survive from an earlier test.
            InjectionContainer.Reset();
            if (Directory.Exists(AppFolder))
                Directory.Delete(AppFolder, true);

            var started = new ManualResetEvent(false);
            Dispatcher dispatcher = null;
            // A background thread so a frame that is never ended cannot keep the test process
            // alive.
            var thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                started.Set();
                Dispatcher.PushFrame(_frame);
            }) { IsBackground = true };
            thread.Start();
            // Waits until the thread has captured its dispatcher, since _dispatcher is used
            // straight after.
            started.WaitOne();
            _dispatcher = dispatcher;

            // The app's UI dispatcher is this thread's, as the program's is its main thread's.
            Get<IDispatcherWrapper>();
        }

        public T Get<T>()
        {
            return Run(() => InjectionContainer.GetInstance<T>());
        }

        public T Run<T>(Func<T> func)
        {
            var result = default(T);
            _dispatcher.InvokeAndWait(() => result = func());
            return result;
        }

        public void Run(Action action)
        {
            _dispatcher.InvokeAndWait(action);
        }

        /// <summary>
        /// Starts work on the UI thread that ends by calling the action it is handed, and waits for that.
        /// </summary>
        public void RunToEnd(Action<Action> begin, int timeoutMs = 60000)
        {
            var ended = new ManualResetEvent(false);
            Run(() => begin(() => ended.Set()));
            // Fails after one minute by default (60000 ms) rather than blocking the run forever.
            Assert.True(ended.WaitOne(timeoutMs), "The work did not end in time.");
        }

        public void Dispose()
        {
            Run(InjectionContainer.Reset);
            // Ending the frame lets PushFrame return and the dispatcher thread finish.
            Run(() => _frame.Continue = false);
        }
    }
}
