/*
 * Returns the system palette for a sync file. It takes the palette from the tracker when it is
 * already loaded; otherwise it reads the file's cached data through the compressor, imports it
 * with validation and registers the result with the tracker.
 */
using System.Linq;
using System.Reflection;
using log4net;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;
using WelroLio.Core.ImportExport;
using WelroLio.Core.StateTrackers;

namespace WelroLio.Capsure.Core.Sync {
    [InjectedSingleton]
    public class SyncPaletteImporter : ISyncPaletteImporter {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

        private readonly IPaletteStateTracker _paletteStateTracker;
        private readonly IValidatingFileImporter _validatingFileImporter;
        private readonly ISyncFileDataCompressor _syncFileDataCompressor;
        /// <summary>
        /// Guards lookup and load together so that two calls for the same ObjectId cannot both miss
        /// the tracker and load the palette twice.
        /// </summary>
        private readonly object _lockObject = new object();

        public SyncPaletteImporter(IPaletteStateTracker paletteStateTracker, IValidatingFileImporter validatingFileImporter,
            ISyncFileDataCompressor syncFileDataCompressor) {
            _paletteStateTracker = paletteStateTracker;
            _validatingFileImporter = validatingFileImporter;
            _syncFileDataCompressor = syncFileDataCompressor;
        }

        public Palette FindOrLoadSystemPalette(FileInfoItem syncFileInfo) {
            lock (_lockObject) {
                Palette systemPaletteAlreadyLoaded = _paletteStateTracker.FindSystemPaletteById(syncFileInfo.ObjectId);
                if (systemPaletteAlreadyLoaded != null) return systemPaletteAlreadyLoaded;
                if (IsLogDebugEnabled) {
                    Log.DebugFormat("Loading fan deck file [{0}] from local cache file [{1}] ...", syncFileInfo.NameAndVersion, syncFileInfo.LocalDataFilePath);
                }
                string fileDataContent =
                    _syncFileDataCompressor.ReadStringFromFile(syncFileInfo);
                // When the compressor returns no content, null is returned and the tracker is left
                // unchanged.
                if (fileDataContent == null) {
                    return null;
                }
                return LoadAndAddSystemPalette(fileDataContent);
            }
        }

        /// <summary>
        /// Takes the first palette the validating importer produces. First throws if there is none,
        /// and any further palettes in the content are ignored.
        /// </summary>
        private Palette LoadAndAddSystemPalette(string fileDataContent) {
            var loadedSystemPalette = _validatingFileImporter.ReadFromStringAndValidate(fileDataContent, PaletteTypes.SystemPalette).First();
            _paletteStateTracker.AddSystemPalette(loadedSystemPalette);
            return loadedSystemPalette;
        }
    }
}
