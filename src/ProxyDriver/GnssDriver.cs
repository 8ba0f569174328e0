/*
 * Supplies a proxy GNSS driver whose transformation factory is built lazily on first access and
 * pointed at a geodata folder that the license may relocate.
 */
using System.IO;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge;

namespace ProxyDriver
{
    [Brimeto.Ssi.SensorDriverAttribute(typeof(DriverInformation))]
    internal class GnssDriver : ProxyGnssDriver
    {
        private ITransformationFactory mTransfactory;

        private GnssDriver(Brimeto.Ssi.IApplicationLicense license) : base(license, "Brimeto.Ssi.Driver.CarpoBased.Driver.RSeries")
        {
        }

        public override ITransformationFactory TransformationFactory
        {
            get
            {
                // Built once and cached in mTransfactory; later gets skip the path lookup and
                // return the cached instance.
                if (mTransfactory == null)
                {
                    string geoDataDir =
                        Path.Combine(
                            Path.Combine(
                                System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                                "Brimeto"), "GeoData");

                    // Only a license implementing the V2 interface can sync the list file;
                    // otherwise licenseV2 is null and the fixed default folder stays in use.
                    Brimeto.Ssi.IApplicationLicenseV2 licenseV2 = License as Brimeto.Ssi.IApplicationLicenseV2;
                    string filePath = licenseV2?.SyncGeoidFile("CoordSystemFiles.lst");

                    // A null or blank result keeps the default folder; otherwise the synced file's
                    // own folder becomes the geodata folder, so both XML databases are looked up
                    // beside it.
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        geoDataDir = Path.GetDirectoryName(filePath);
                    }

                    string databaseFilePath = Path.Combine(geoDataDir, "CoordSystemDatabase.xml");
                    string tddFilePath = Path.Combine(geoDataDir, "TimeDependentTransformationDatabase.xml");

                    mTransfactory = new global::TransformationFactory.TransformationFactory(geoDataDir, databaseFilePath, tddFilePath);
                }

                return mTransfactory;
            }
        }
    }
}
