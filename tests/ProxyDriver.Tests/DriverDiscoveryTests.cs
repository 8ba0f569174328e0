using System;
using System.IO;
using Brimeto.Ssi;
using Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge;
using Xunit;

namespace ProxyDriver.Tests
{
    public class DriverDiscoveryTests
    {
        /// <summary>
        /// The other test classes also use this as the geodata folder.
        /// </summary>
        public static readonly string GeoData = Path.Combine(AppContext.BaseDirectory, "GeoData");

        [Theory]
        [InlineData("ProxyDriver", "2025.1.28484.68", "Copyright (c) 2024, Brimeto Inc.", true)]
        [InlineData("Brimeto.Ssi.Driver.CarpoBased.Driver.RSeries.Windows", "2023.1.26696.79", "Copyright (c) 2023, Brimeto Inc.", false)]
        public void HostFindsDescribesAndCreatesEachDriver(string assemblyName, string version, string copyright, bool offersTransformations)
        {
            Type type = Host.FindDriver(assemblyName);
            IDriverInformation info = Host.CreateInformation(type);
            Assert.Equal(new Guid("FD3E1328-C5FA-4B5F-86CC-41F0F63BE07E"), info.UniqueId);
            Assert.Equal("Brimeto RSeries Proxy Driver", info.DisplayName);
            Assert.Equal(version, info.Version);
            Assert.Equal(copyright, info.Copyright);
            Assert.Equal("BrimetoRSeries", info.LicenseName);

            FolderSyncLicense license = new FolderSyncLicense(GeoData);
            ProxyGnssDriver driver = Host.CreateDriver(type, license);
            // The driver must keep the very licence instance it was given, not a copy.
            Assert.Same(license, driver.License);
            Assert.Equal("Brimeto.Ssi.Driver.CarpoBased.Driver.RSeries", driver.DriverName);
            Assert.Equal(offersTransformations, driver.TransformationFactory != null);
        }
    }
}
