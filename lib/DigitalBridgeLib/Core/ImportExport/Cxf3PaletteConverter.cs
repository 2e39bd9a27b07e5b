using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using log4net;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.ColorObjectSupport;
using WelroLio.Core.Config;
using WelroLio.Core.Data;
using WelroLio.Core.Utility;

namespace WelroLio.Core.ImportExport
{
    /// <summary>
    /// Writes a palette as a CxF3 file: one Object per color (name, id, CIELab and reflectance spectrum values,
    /// tags for the measurement's audio and image files), the palette's name and id in FileInformation, and
    /// one ColorSpecification per kind of value and measuring device. Reads such content back.
    /// </summary>
    [InjectedSingleton]
    public class Cxf3PaletteConverter : ICxf3PaletteConverter
    {
        #region Constants

        private static readonly XNamespace Cc = "http://colorexchangeformat.com/CxF3-core";

        private const string PaletteIdTagName = "PaletteId";
        private const string AudioTagName = "MeasurementAudio";
        private const string ImageTagName = "MeasurementImage";
        private const string ImageFileNameFormat = "I{0}.png";
        private const string FilesSubDirSuffix = "_files";
        private const string Illuminant = "D50";
        private const string Observer = "2_Degree";

        #endregion

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

        private readonly IFileUtility _fileUtility;
        private readonly IPaletteFactory _paletteFactory;

        public Cxf3PaletteConverter(IFileUtility fileUtility, IPaletteFactory paletteFactory)
        {
            _fileUtility = fileUtility;
            _paletteFactory = paletteFactory;
        }

        #region Write

        public void WritePaletteToFile(Palette palette, string filePath, PaletteExportSettings exportSettings)
        {
            if (IsLogDebugEnabled)
            {
                Log.DebugFormat("Writing {0} color(s) of palette [{1}] to CxF3 file [{2}] ...", palette.Colors.Count, palette.Name, filePath);
            }

            var specifications = new Dictionary<string, XElement>();
            var objects = new XElement(Cc + "ObjectCollection");
            var position = 1;
            foreach (var color in palette.Colors)
            {
                objects.Add(CreateObject(color, position++, palette.PaletteType, filePath, exportSettings, specifications));
            }

            var fileInformation = new XElement(Cc + "FileInformation",
                                               new XElement(Cc + "Creator", (Assembly.GetEntryAssembly() ?? typeof(Cxf3PaletteConverter).Assembly).GetName().Name),
                                               new XElement(Cc + "CreationDate", DateTime.Now.ToString("s", CultureInfo.InvariantCulture)));
            if (palette.Name != null)
            {
                fileInformation.Add(new XElement(Cc + "Description", palette.Name));
            }
            if (palette.ObjectId != null)
            {
                fileInformation.Add(CreateTag(PaletteIdTagName, palette.ObjectId));
            }

            var resources = new XElement(Cc + "Resources", objects);
            if (specifications.Count > 0)
            {
                resources.Add(new XElement(Cc + "ColorSpecificationCollection", specifications.Values));
            }

            new XDocument(new XElement(Cc + "CxF", new XAttribute(XNamespace.Xmlns + "cc", Cc), fileInformation, resources)).Save(filePath);
        }

        private XElement CreateObject(Color color, int position, PaletteTypes paletteType, string filePath,
                                      PaletteExportSettings exportSettings, Dictionary<string, XElement> specifications)
        {
            var colorObject = new XElement(Cc + "Object",
                                           new XAttribute("ObjectType", paletteType == PaletteTypes.Measurement ? "Sample" : "Standard"),
                                           new XAttribute("Name", color.Name ?? string.Empty),
                                           new XAttribute("Id", color.ObjectId ?? position.ToString(CultureInfo.InvariantCulture)));

            var colorValues = new XElement(Cc + "ColorValues");
            foreach (var colorValue in color.ColorValues)
            {
                var lab = colorValue as LabColorValue;
                if (lab != null)
                {
                    colorValues.Add(new XElement(Cc + "ColorCIELab",
                                                 new XAttribute("ColorSpecification", GetSpecificationId(lab, specifications)),
                                                 new XElement(Cc + "L", Format(lab.L)),
                                                 new XElement(Cc + "A", Format(lab.A)),
                                                 new XElement(Cc + "B", Format(lab.B))));
                }

                var spectrum = colorValue as SpectralColorValue;
                if (spectrum != null && (!color.HasBridgedColor || exportSettings.IncludeSpectralValuesOfBridgedColors))
                {
                    colorValues.Add(new XElement(Cc + "ReflectanceSpectrum",
                                                 new XAttribute("ColorSpecification", GetSpecificationId(spectrum, specifications)),
                                                 new XAttribute("StartWL", spectrum.StartWavelength),
                                                 string.Join(" ", spectrum.Values.Select(Format))));
                }
            }
            colorObject.Add(colorValues);

            var tags = new XElement(Cc + "TagCollection");
            if (!string.IsNullOrEmpty(color.MeasurementAudioLocalRelativeUriPath) && _fileUtility.FileExists(color.MeasurementAudioLocalFullFilePath))
            {
                tags.Add(CreateTag(AudioTagName, color.MeasurementAudioLocalRelativeUriPath));
            }
            if (color.MeasurementImageData != null)
            {
                tags.Add(CreateTag(ImageTagName, WriteImageFile(color, filePath)));
            }
            if (tags.HasElements)
            {
                colorObject.Add(tags);
            }

            return colorObject;
        }

        /// <summary>
        /// Writes the measurement's PNG image beside the audio tags (subdir "[file name]_files") and returns its relative URI.
        /// </summary>
        private string WriteImageFile(Color color, string filePath)
        {
            var subDirPath = _fileUtility.CombinePath(_fileUtility.GetParentFullPath(filePath),
                                                      _fileUtility.GetFileNameWithoutExtension(filePath) + FilesSubDirSuffix);
            if (!_fileUtility.DirectoryExists(subDirPath))
            {
                _fileUtility.CreateDirectory(subDirPath);
            }

            var imageFilePath = _fileUtility.CombinePath(subDirPath, string.Format(ImageFileNameFormat, color.MeasurementIndex + 1));
            File.WriteAllBytes(imageFilePath, color.MeasurementImageData);

            return _fileUtility.GetRelativeUriPathOfFileInSubDir(filePath, imageFilePath);
        }

        private static string GetSpecificationId(ColorValue colorValue, Dictionary<string, XElement> specifications)
        {
            var spectrum = colorValue as SpectralColorValue;
            var key = string.Format("{0}|{1}|{2}", spectrum == null ? "Lab" : spectrum.StartWavelength + "/" + spectrum.WavelengthIncrement,
                                    colorValue.DeviceModel, colorValue.DeviceSerialNumber);
            XElement existing;
            if (specifications.TryGetValue(key, out existing))
            {
                return existing.Attribute("Id").Value;
            }

            var measurementSpec = new XElement(Cc + "MeasurementSpec",
                                               new XElement(Cc + "MeasurementType", spectrum == null ? "Colorimetric_Reflectance" : "Spectrum_Reflectance"));
            if (spectrum != null)
            {
                measurementSpec.Add(new XElement(Cc + "WavelengthRange",
                                                 new XAttribute("StartWL", spectrum.StartWavelength),
                                                 new XAttribute("Increment", spectrum.WavelengthIncrement)));
            }
            if (colorValue.DeviceModel != null || colorValue.DeviceSerialNumber != null)
            {
                measurementSpec.Add(new XElement(Cc + "Device",
                                                 new XElement(Cc + "Model", colorValue.DeviceModel),
                                                 new XElement(Cc + "SerialNumber", colorValue.DeviceSerialNumber)));
            }

            var id = "CS" + (specifications.Count + 1);
            specifications.Add(key, new XElement(Cc + "ColorSpecification",
                                                 new XAttribute("Id", id),
                                                 new XElement(Cc + "TristimulusSpec",
                                                              new XElement(Cc + "Illuminant", Illuminant),
                                                              new XElement(Cc + "Observer", Observer),
                                                              new XElement(Cc + "Method", "E308")),
                                                 measurementSpec));
            return id;
        }

        private static XElement CreateTag(string name, string value)
        {
            return new XElement(Cc + "Tag", new XAttribute("Name", name), new XAttribute("Value", value));
        }

        private static string Format(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        #endregion

        #region Read

        public Palette ReadPaletteFromString(string cxfContent, PaletteTypes paletteType)
        {
            XDocument document;
            try
            {
                document = XDocument.Parse(cxfContent);
            }
            catch (System.Xml.XmlException exception)
            {
                throw new InvalidDataException("The content is not XML.", exception);
            }

            var root = document.Root;
            if (root == null || root.Name != Cc + "CxF")
            {
                throw new InvalidDataException("The content is not a CxF3 document.");
            }

            var specifications = root.Descendants(Cc + "ColorSpecification")
                                     .Where(element => element.Attribute("Id") != null)
                                     .ToDictionary(element => element.Attribute("Id").Value);

            var colors = root.Descendants(Cc + "Object").Select(element => ReadColor(element, specifications)).ToList();

            var fileInformation = root.Element(Cc + "FileInformation");
            var palette = _paletteFactory.Create(fileInformation == null ? null : (string)fileInformation.Element(Cc + "Description"), paletteType, colors);
            var paletteId = fileInformation == null ? null : GetTagValue(fileInformation, PaletteIdTagName);
            if (paletteId != null)
            {
                palette.ObjectId = paletteId;
            }

            return palette;
        }

        private static Color ReadColor(XElement colorObject, Dictionary<string, XElement> specifications)
        {
            var color = new Color
                        {
                            Name = (string)colorObject.Attribute("Name"),
                            ObjectId = (string)colorObject.Attribute("Id")
                        };

            var colorValues = colorObject.Element(Cc + "ColorValues");
            if (colorValues != null)
            {
                foreach (var element in colorValues.Elements())
                {
                    ColorValue colorValue;
                    XElement specification;
                    specifications.TryGetValue((string)element.Attribute("ColorSpecification") ?? string.Empty, out specification);

                    if (element.Name == Cc + "ColorCIELab")
                    {
                        colorValue = new LabColorValue(Parse(element.Element(Cc + "L")), Parse(element.Element(Cc + "A")), Parse(element.Element(Cc + "B")));
                    }
                    else if (element.Name == Cc + "ReflectanceSpectrum")
                    {
                        var range = specification == null ? null : specification.Descendants(Cc + "WavelengthRange").FirstOrDefault();
                        var values = element.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(Parse).ToArray();
                        colorValue = new SpectralColorValue((int)element.Attribute("StartWL"), range == null ? 10 : (int)range.Attribute("Increment"), values);
                    }
                    else
                    {
                        continue;
                    }

                    var device = specification == null ? null : specification.Descendants(Cc + "Device").FirstOrDefault();
                    if (device != null)
                    {
                        colorValue.DeviceModel = (string)device.Element(Cc + "Model");
                        colorValue.DeviceSerialNumber = (string)device.Element(Cc + "SerialNumber");
                    }
                    color.ColorValues.Add(colorValue);
                }
            }

            var tags = colorObject.Element(Cc + "TagCollection");
            if (tags != null)
            {
                color.MeasurementAudioLocalRelativeUriPath = GetTagValue(tags, AudioTagName);
            }

            return color;
        }

        private static string GetTagValue(XElement parent, string tagName)
        {
            return parent.Elements(Cc + "Tag")
                         .Where(tag => (string)tag.Attribute("Name") == tagName)
                         .Select(tag => (string)tag.Attribute("Value"))
                         .FirstOrDefault();
        }

        private static double Parse(XElement element)
        {
            return Parse(element.Value);
        }

        private static double Parse(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
