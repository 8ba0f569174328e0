/*
 * Tests the ProxyDriver transformation factory through the public driver host. Each test builds
 * its factory from a FolderSyncLicense over the shared geodata, except the last, which uses a
 * license with no members. The tests cover frame lookups in both directions, choosing tectonic
 * plates from a position, Initialize followed by Transform, geoid file checks, and what a license
 * without that data returns.
 */
using System;
using System.IO;
using Brimeto.Ssi;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;
using Xunit;

namespace ProxyDriver.Tests
{
    public class TransformationFactoryTests
    {
        /// <summary>
        /// Casts give readable names to plate values 1 and 2, which the tests expect back from the
        /// factory.
        /// </summary>
        private const TectonicPlate Eurasia = (TectonicPlate)1, NorthAmerica = (TectonicPlate)2;

        /// <summary>
        /// Adds no members, so it is not a FolderSyncLicense and gives the factory no geodata
        /// folder.
        /// </summary>
        private class PlainLicense : IApplicationLicense
        {
        }

        /// <summary>
        /// Each call finds the driver named "ProxyDriver" and creates a new instance with the given
        /// license.
        /// </summary>
        private static ITransformationFactory Factory(IApplicationLicense license)
        {
            return Host.CreateDriver(Host.FindDriver("ProxyDriver"), license).TransformationFactory;
        }

        /// <summary>
        /// xUnit creates a new class instance for each test, so state set by Initialize never
        /// carries into another test. The first Transform call in the failure test depends on this.
        /// </summary>
        private readonly ITransformationFactory factory = Factory(new FolderSyncLicense(DriverDiscoveryTests.GeoData));

        [Fact]
        public void FramesAreLookedUpBothWays()
        {
            Assert.Equal(2000.0, factory.GetReferenceEpoch(4));
            Assert.Equal(7930, factory.GetGlobalEpsgId(4));
            Assert.Equal(4, factory.GetReferenceFrameIDFromGlobalEpsgId(7930));
            Assert.Equal(1004, factory.GetISOId(4));
            Assert.Equal(4, factory.GetReferenceFrameIDFromISOId(1004));
            Assert.Equal("ETRF2000", factory.GetReferenceName(4));
            // Unknown inputs give -1 for ids and null for names, not an exception.
            Assert.Equal(-1, factory.GetReferenceFrameIDFromGlobalEpsgId(4326));
            Assert.Null(factory.GetReferenceName(9));
        }

        [Fact]
        public void PlatesAreThoseWhoseBoxHoldsThePositionUnlessOneIsRequested()
        {
            // Position 64, -18 lies in both plate boxes, so both plates are listed in this order.
            // Position 50, 10 lies only in the Eurasia box.
            Assert.Equal(new[] { Eurasia, NorthAmerica }, factory.GetTectonicPlateNeighbours(64, -18, 0));
            Assert.Equal(new[] { Eurasia }, factory.GetTectonicPlateNeighbours(50, 10, 0));
            // With TectonicPlate.None, the parameters carry Eurasia, the first plate listed for
            // this position.
            TransformationParameters parameters = factory.Initialize(64, -18, 4, ReferenceFrameEpoch.User, 2020, 1, ReferenceFrameEpoch.Reference, 0, TectonicPlate.None);
            Assert.Equal("ETRF2000", parameters.Source.ReferenceFrameName);
            Assert.Equal("ITRF2014", parameters.SourceGlobal.ReferenceFrameName);
            Assert.Equal(7789, parameters.Target.ReferenceGlobalEpsgId);
            Assert.Equal(Eurasia, parameters.TectonicPlate);
            // Source frame 1 has no separate global frame. A requested plate is kept as given.
            parameters = factory.Initialize(64, -18, 1, ReferenceFrameEpoch.User, 2020, 4, ReferenceFrameEpoch.Reference, 0, NorthAmerica);
            Assert.Null(parameters.SourceGlobal);
            Assert.Equal(NorthAmerica, parameters.TectonicPlate);
            // Source frame 9 is unknown, so Initialize returns null.
            Assert.Null(factory.Initialize(50, 10, 9, ReferenceFrameEpoch.User, 2020, 4, ReferenceFrameEpoch.Reference, 0, TectonicPlate.None));
        }

        [Fact]
        public void TransformGoesFromItrf2014ToEtrf2000WithTheGeoidUndulation()
        {
            // The geoid grid must be loaded before Transform can report geoidUndulation.
            Assert.True(factory.InitializeGeoidTransformer("CentralEurope.ggf"));
            factory.Initialize(50, 10, 1, ReferenceFrameEpoch.User, 2020.5, 4, ReferenceFrameEpoch.Reference, 0, TectonicPlate.None);
            TransformationResult result = factory.Transform(1, 2020.5, 50, 10, 300, 0);
            Assert.True(result.success);
            // Worked apart from the engine: matrix Helmert inverse and a closed-form geocentric inverse.
            Assert.Equal(49.9999949357, result.destL, 1e-10);
            Assert.Equal(9.9999919863, result.destG, 1e-10);
            Assert.Equal(300.002402, result.destH, 1e-6);
            Assert.Equal(42.80, result.geoidUndulation, 1e-3);
            Assert.Equal(2020.5, result.sourceEpochUsed);
            // Reference mode takes the target epoch from frame 4's reference epoch, 2000.0, and
            // ignores the GPS time.
            Assert.Equal(2000.0, result.targetEpochUsed);

            // An observation epoch is the decimal year of the GPS time: 2020-01-01 here.
            factory.Initialize(50, 10, 1, ReferenceFrameEpoch.User, 2020.5, 4, ReferenceFrameEpoch.Observation, 0, TectonicPlate.None);
            // In Observation mode the target epoch comes from the final GPS-time argument, not
            // from the 2020.5 source epoch.
            Assert.Equal(2020.0, factory.Transform(1, 2020.5, 50, 10, 300, 1261872000).targetEpochUsed, 1e-9);
        }

        [Fact]
        public void TransformFailsBeforeInitializeAndForAnUnknownSourceFrame()
        {
            // Transform runs here before any Initialize.
            Assert.False(factory.Transform(1, 2020, 50, 10, 0, 0).success);
            factory.Initialize(50, 10, 1, ReferenceFrameEpoch.User, 2020, 4, ReferenceFrameEpoch.Reference, 0, TectonicPlate.None);
            TransformationResult result = factory.Transform(9, 2020, 50, 10, 0, 0);
            Assert.False(result.success);
            // Failed results hold NaN coordinates, not zeros.
            Assert.True(double.IsNaN(result.destL) && double.IsNaN(result.destG) && double.IsNaN(result.destH));
        }

        [Fact]
        public void GeoidValidationsThrow()
        {
            Assert.Throws<ArgumentException>(() => factory.ValidateGeoidFileExtension("CentralEurope.txt"));
            Assert.Throws<FileNotFoundException>(() => factory.ValidateGeoidFileExists("Missing.ggf"));
            // Passes only because no exception is thrown.
            factory.ValidateGeoidFileExists("CentralEurope.ggf");
        }

        [Fact]
        public void LicenceWithoutSyncUsesTheMissingCommonDataFolder()
        {
            ITransformationFactory plain = Factory(new PlainLicense());
            // Without synced geodata, frame 1 gives -1 and null, matching the results for unknown
            // frames.
            Assert.Equal(-1, plain.GetGlobalEpsgId(1));
            Assert.Null(plain.GetReferenceName(1));
        }
    }
}
