using System.IO;
using Brimeto.Ssi.DriverCommon.Core;
using TransformationFactory;
using Xunit;

namespace ProxyDriver.Tests
{
    public class ItrfReplacementTests
    {
        private readonly IITRFTransformer itrf = new ITRFTransformerImpl();

        [Fact]
        public void GeoidUndulationIsInterpolatedInsideTheGridOnly()
        {
            using GeoidTransformerImpl impl = new GeoidTransformerImpl();
            IGeoidTransformer geoid = impl;
            // A file that is not there must give a nonzero code, and a later valid file must still
            // load.
            Assert.NotEqual(0, geoid.Initialize(Path.Combine(DriverDiscoveryTests.GeoData, "Missing.ggf")));
            Assert.Equal(0, geoid.Initialize(Path.Combine(DriverDiscoveryTests.GeoData, "CentralEurope.ggf")));
            Assert.Equal("Sample central Europe geoid", geoid.GeoidModelName);
            Assert.True(geoid.IsGeoidModelWGS84Based());

            double latitude = 48, longitude = 10, height = 0;
            Assert.Equal(0, geoid.CalculateGeoidUndulation(ref latitude, ref longitude, ref height, out double undulation));
            // At a grid node the undulation is that node's value.
            Assert.Equal(45.59, undulation, 1e-9);
            latitude = 49;
            longitude = 11;
            geoid.CalculateGeoidUndulation(ref latitude, ref longitude, ref height, out undulation);
            // At the cell centre the expected value is the mean of the four corners: (45.59 +
            // 44.33 + 42.80 + 41.67) / 4 = 43.5975.
            Assert.Equal((45.59 + 44.33 + 42.80 + 41.67) / 4, undulation, 1e-9);
            latitude = 30;
            // Latitude 30 is outside the grid. The call must return nonzero and set the undulation
            // to NaN.
            Assert.NotEqual(0, geoid.CalculateGeoidUndulation(ref latitude, ref longitude, ref height, out undulation));
            Assert.True(double.IsNaN(undulation));
        }

        [Fact]
        public void DatumNameAndReferenceEpochsComeFromTheTables()
        {
            double latitude = 50, longitude = 10, height = 0;
            Assert.Equal("ETRF2000", itrf.GetDatumNameFromPosition(ref latitude, ref longitude, ref height));
            latitude = -30;
            longitude = 140;
            Assert.Equal("ITRF2014", itrf.GetDatumNameFromPosition(ref latitude, ref longitude, ref height));
            Assert.Equal(2005.0, itrf.GetFrameReferenceEpoch("ITRF2008"));
            Assert.Equal(-1.0, itrf.GetFrameReferenceEpoch("ITRF1900"));
        }

        [Fact]
        public void Itrf2014ToItrf2008AtThePoleRaisesTheHeightByT3PlusDZ()
        {
            double epoch = 2010.0, latitude = 90, longitude = 0, height = 0;
            // The same variable serves as source and target epoch, so no time span enters the
            // result.
            Assert.True(itrf.Transform("ITRF2014", "", ref epoch, ref latitude, ref longitude, ref height, "ITRF2008", ref epoch, out _, out _, out double destH));
            // Expected height is 0.0024 - 0.02e-9 × 6356752.314 ≈ 0.0022729 m. 6356752.314 m is
            // the polar radius.
            Assert.Equal(0.0024 - 0.02e-9 * 6356752.314, destH, 1e-6);
            // An unknown plate name must make Transform fail, with NaN outputs.
            Assert.False(itrf.Transform("ITRF2014", "Atlantis", ref epoch, ref latitude, ref longitude, ref height, "ITRF2008", ref epoch, out double destL, out _, out _));
            Assert.True(double.IsNaN(destL));
        }

        [Fact]
        public void Etrf2000ToItrf2014WithPlateMotionAndBackReturnsToTheStart()
        {
            double from = 2000.0, to = 2020.0, latitude = 50, longitude = 10, height = 300;
            Assert.True(itrf.Transform("ETRF2000", "Eurasia", ref from, ref latitude, ref longitude, ref height, "ITRF2014", ref to, out double l, out double g, out double h));
            // A latitude change above 1e-6 degrees shows that the 20 years of plate motion were
            // applied.
            Assert.True(System.Math.Abs(l - latitude) > 1e-6);
            Assert.True(itrf.Transform("ITRF2014", "Eurasia", ref to, ref l, ref g, ref h, "ETRF2000", ref from, out l, out g, out h));
            // The way back must return the start within 1e-9 degrees and 0.1 mm of height.
            Assert.Equal(latitude, l, 1e-9);
            Assert.Equal(longitude, g, 1e-9);
            Assert.Equal(height, h, 1e-4);
        }
    }
}
