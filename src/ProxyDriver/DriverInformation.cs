namespace ProxyDriver
{
    internal class DriverInformation : Brimeto.Ssi.IDriverInformation
    {
        /// <summary>
        /// Parses the same literal on each get, so every call returns an equal Guid.
        /// </summary>
        public System.Guid UniqueId
        {
            get
            {
                return new System.Guid("FD3E1328-C5FA-4B5F-86CC-41F0F63BE07E");
            }
        }

        public string DisplayName
        {
            get
            {
                return "Brimeto RSeries Proxy Driver";
            }
        }

        public string Version
        {
            get
            {
                return ProxyDriver.DriverConstants.Version;
            }
        }

        public string Copyright
        {
            get
            {
                return ProxyDriver.DriverConstants.CopyrightNotice;
            }
        }

        public string LicenseName
        {
            get
            {
                return "BrimetoRSeries";
            }
        }
    }
}
