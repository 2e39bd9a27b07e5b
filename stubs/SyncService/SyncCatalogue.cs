// Stand-in for the vendor's sync web service (replacement server): the catalogue it serves from.
// The catalogue is the file "catalogue.xml" in the server's data folder, read afresh on each request:
//
//   <Catalogue>
//     <File Type="Fandeck" Id="FD-100" SKU="FD100" Description="Interior Colors" Version="1.2"
//           Date="2012-05-01" RequiresPurchase="false" DataFile="fandeck100.bin" />
//     <Device Id="00112233" SecurityKey="secret" Registered="true" />
//   </Catalogue>
//
// DataFile is a path relative to the data folder; its byte length is what GetAvailableFiles reports.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WelroLio.Capsure.SyncWebService;

namespace SyncService
{
    public class SyncCatalogue
    {
        public const string CatalogueFileName = "catalogue.xml";

        private readonly string _dataDir;

        public SyncCatalogue(string dataDir)
        {
            _dataDir = dataDir;
        }

        public class CatalogueFile
        {
            public FileTypes Type;
            public string Id;
            public string Sku;
            public string Description;
            public string Version;
            public string Date;
            public bool RequiresPurchase;
            public string DataFilePath;
        }

        public class CatalogueDevice
        {
            public string Id;
            public string SecurityKey;
            public bool IsRegistered;
        }

        private XElement Load()
        {
            return XDocument.Load(Path.Combine(_dataDir, CatalogueFileName)).Root;
        }

        public IList<CatalogueFile> GetFiles()
        {
            return Load().Elements("File").Select(e => new CatalogueFile
            {
                Type = (FileTypes)Enum.Parse(typeof(FileTypes), (string)e.Attribute("Type")),
                Id = (string)e.Attribute("Id"),
                Sku = (string)e.Attribute("SKU"),
                Description = (string)e.Attribute("Description"),
                Version = (string)e.Attribute("Version"),
                Date = (string)e.Attribute("Date"),
                RequiresPurchase = (bool?)e.Attribute("RequiresPurchase") ?? false,
                DataFilePath = Path.Combine(_dataDir, (string)e.Attribute("DataFile"))
            }).ToList();
        }

        public CatalogueFile FindFile(string fileId)
        {
            return GetFiles().FirstOrDefault(f => f.Id == fileId);
        }

        public CatalogueDevice FindDevice(string deviceId)
        {
            return Load().Elements("Device")
                .Where(e => (string)e.Attribute("Id") == deviceId)
                .Select(e => new CatalogueDevice
                {
                    Id = deviceId,
                    SecurityKey = (string)e.Attribute("SecurityKey"),
                    IsRegistered = (bool?)e.Attribute("Registered") ?? false
                })
                .FirstOrDefault();
        }
    }
}
