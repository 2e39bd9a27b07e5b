/*
 * Turns a device settings XML document, supplied either as a file path or as a string, into a
 * DeviceSettingsSet. Both public entry points build an XmlDocument with no resolver, load the
 * input and pass it to ReadFromXmlDocument. That method picks six values by XPath and converts
 * them to numbers. Any exception raised while loading, selecting or converting is logged and
 * becomes a null return, so callers must test for null rather than catch.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class DeviceSettingsReader : IDeviceSettingsReader
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Both level flags are read once, when the type is initialized, so a log level changed
        /// later at run time is not seen by this class.
        /// </summary>
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        private static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;

        private readonly ICultureConverter _cultureConverter;

        public DeviceSettingsReader(ICultureConverter cultureConverter)
        {
            _cultureConverter = cultureConverter;
        }
        public DeviceSettingsSet ReadFromFile(string settingsName, string filePath)
        {
            // With XmlResolver set to null the document loads without fetching external resources
            // such as DTDs or entities referenced by URI.
            var xmlDocument = new XmlDocument { XmlResolver = null };

            try
            {
                if (IsLogInfoEnabled)
                    Log.InfoFormat("Loading device settings file [{0}] from [{1}] ...", settingsName, filePath);

                xmlDocument.Load(filePath);
                return ReadFromXmlDocument(xmlDocument);
            }
            catch (Exception e)
            {
                if (IsLogErrorEnabled)
                    Log.ErrorFormat("Got an error while processing device settings file [{0}]:{1}{2}", filePath, Environment.NewLine, e);

                // Null here covers every failure alike: missing file, malformed XML, a missing
                // element or an unparsable number.
                return null;
            }
        }

        /// <summary>
        /// Same flow as ReadFromFile, but the XML comes from fileContent and only settingsName
        /// appears in the log messages.
        /// </summary>
        public DeviceSettingsSet ReadFromString(string settingsName, string fileContent)
        {
            var xmlDocument = new XmlDocument { XmlResolver = null };

            try
            {
                if (IsLogInfoEnabled)
                    Log.InfoFormat("Loading device settings file [{0}] ...", settingsName);

                xmlDocument.LoadXml(fileContent);
                return ReadFromXmlDocument(xmlDocument);
            }
            catch (Exception e)
            {
                if (IsLogErrorEnabled)
                    Log.ErrorFormat("Got an error while processing device settings file [{0}]:{1}{2}", settingsName, Environment.NewLine, e);

                return null;
            }
        }

        private DeviceSettingsSet ReadFromXmlDocument(XmlNode xmlDocument)
        {
            // Each "//" path matches anywhere in the document and takes the first hit in document
            // order, so "//Offset", "//L", "//C" and "//H" are not tied to a parent element. If a
            // node is absent, SelectSingleNode returns null and .InnerText throws, which the
            // calling method turns into a null result.
            var matchPerformanceToleranceString = xmlDocument.SelectSingleNode("//MatchPerformanceTolerance").InnerText;
            var priorityFandeckId = xmlDocument.SelectSingleNode("//PriorityFandeck/ID").InnerText;
            var priorityFandeckOffsetString = xmlDocument.SelectSingleNode("//Offset").InnerText;
            var deltaEWeightFactorLString = xmlDocument.SelectSingleNode("//L").InnerText;
            var deltaEWeightFactorCString = xmlDocument.SelectSingleNode("//C").InnerText;
            var deltaEWeightFactorHString = xmlDocument.SelectSingleNode("//H").InnerText;

            // Tolerance and offset are parsed through the injected culture converter, while the
            // weight factors use Convert.ToInt32, which throws FormatException on a value such as
            // "1.5".
            return new DeviceSettingsSet
            {
                MatchPerformanceTolerance = _cultureConverter.ToDouble(matchPerformanceToleranceString),
                PriorityFandeckId = priorityFandeckId,
                PriorityFandeckOffset = _cultureConverter.ToDouble(priorityFandeckOffsetString),
                DeltaEWeightFactorL = Convert.ToInt32(deltaEWeightFactorLString),
                DeltaEWeightFactorC = Convert.ToInt32(deltaEWeightFactorCString),
                DeltaEWeightFactorH = Convert.ToInt32(deltaEWeightFactorHString)
            };
        }
    }
}
