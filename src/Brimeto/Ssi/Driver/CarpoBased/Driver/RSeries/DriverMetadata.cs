using System;
using Brimeto.Ssi.DriverCommon.Interfaces;

namespace Brimeto.Ssi.Driver.CarpoBased.Driver.RSeries
{
    /// <summary>
    /// Declaration of meta information for the RSeries proxy driver
    /// </summary>
    class DriverMetadata : IDriverInformation
    {
        /// <summary>
        /// Each read parses the same literal, so every returned Guid compares equal.
        /// </summary>
        public Guid UniqueId { get { return new Guid("FD3E1328-C5FA-4B5F-86CC-41F0F63BE07E"); } }

        public string DisplayName
        {
            get
            {
                return "Brimeto RSeries Proxy Driver";
            }
        }

        /// <summary>
        /// Reads the shared constant, so the reported version matches the one applied to all
        /// assemblies.
        /// </summary>
        public string Version { get { return CommonAssemblyInfo.Version; } }

        public string Copyright { get { return CommonAssemblyInfo.Copyright; } }

        public string LicenseName { get { return "BrimetoRSeries"; } }
    }
}
