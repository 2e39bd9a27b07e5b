// Stand-in for the X-Rite Device Services SDK: the SDK's own log, written by the simulated device.
using System;
using System.IO;

namespace XRite.DeviceServices
{
    public static class XRLogWrapper
    {
        private static readonly object LockObject = new object();
        private static string _outputFile;
        private static XRLogLevel _level = XRLogLevel.LOG_INFO;

        public static void SetOutputFile(string filePath)
        {
            lock (LockObject)
                _outputFile = filePath;
        }

        public static void SetLevel(XRLogLevel level)
        {
            lock (LockObject)
                _level = level;
        }

        internal static void Write(XRLogLevel level, string format, params object[] args)
        {
            lock (LockObject)
            {
                if (_outputFile == null || level < _level)
                    return;

                try
                {
                    File.AppendAllText(_outputFile, String.Format("{0:yyyy-MM-dd HH:mm:ss,fff} [XRD] {1} {2}{3}", DateTime.Now, level, String.Format(format, args), Environment.NewLine));
                }
                catch (IOException)
                {
                    // the file is held by another writer: the SDK's log line is dropped
                }
            }
        }
    }
}
