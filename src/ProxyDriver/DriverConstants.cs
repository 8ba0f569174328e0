namespace ProxyDriver
{
    /// <summary>
    /// Version and file version are kept identical.
    /// </summary>
    internal static class DriverConstants
    {
        internal const string CompanyName = "Brimeto Inc.";
        internal const string ProductName = "Brimeto Precision SDK";
        internal const string CopyrightNotice = "Copyright (c) 2024, Brimeto Inc.";
        internal const string Version = "2025.1.28484.68";
        internal const string FileVersion = "2025.1.28484.68";
    }
}
