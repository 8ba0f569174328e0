using System.Runtime.CompilerServices;
using Brimeto.Ssi.DriverCommon.Interfaces;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge;

namespace Brimeto.Ssi.Driver.CarpoBased.Driver.RSeries.Windows
{
    /// <summary>
    /// Represents the main driver for an RSeries GNSS receiver. 
    /// This driver is basically a proxy onto the RSeries driver.
    /// </summary>
    [SensorDriver(typeof(DriverMetadata))]
    class RSeriesDriver : ProxyGnssDriver
    {
        /// <summary>
        /// The base receives the name of the driver assembly that all receiver work is forwarded
        /// to.
        /// </summary>
        private RSeriesDriver(IApplicationLicense license)
            : base(license, "Brimeto.Ssi.Driver.CarpoBased.Driver.RSeries")
        {
        }

        /// <summary>
        /// Null means this driver offers no coordinate transformations.
        /// </summary>
        public override ITransformationFactory TransformationFactory
        {
            get { return null; }
        }
    }
}
