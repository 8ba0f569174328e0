// Stand-in for the maker's GNSS SDK: the contracts that the drivers use, the proxy driver base (the
// receiver behind it is a device and is not rebuilt) and, for the maker's file sync service, a licence
// object that serves files from a local folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;

namespace Brimeto.Ssi
{
    public interface IDriverInformation
    {
        Guid UniqueId { get; }
        string DisplayName { get; }
        string Version { get; }
        string Copyright { get; }
        string LicenseName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SensorDriverAttribute : Attribute
    {
        public SensorDriverAttribute(Type driverInformationType)
        {
            DriverInformationType = driverInformationType;
        }

        public Type DriverInformationType { get; }
    }

    public interface IApplicationLicense
    {
    }

    public interface IApplicationLicenseV2 : IApplicationLicense
    {
        string SyncGeoidFile(string fileName);
    }

    /// <summary>
    /// Stand-in for the maker's file sync service: hands out the files of a local folder.
    /// </summary>
    public class FolderSyncLicense : IApplicationLicenseV2
    {
        private readonly string folder;

        public FolderSyncLicense(string folder)
        {
            this.folder = folder;
        }

        public string SyncGeoidFile(string fileName)
        {
            string path = Path.GetFullPath(Path.Combine(folder, fileName));
            return File.Exists(path) ? path : null;
        }
    }
}

namespace Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge
{
    public abstract class ProxyGnssDriver
    {
        protected ProxyGnssDriver(IApplicationLicense license, string driverName)
        {
            License = license;
            DriverName = driverName;
        }

        public IApplicationLicense License { get; }

        public string DriverName { get; }

        public abstract ITransformationFactory TransformationFactory { get; }
    }
}

namespace Brimeto.Ssi.Interfaces.Gnss.Rtk
{
    /// <summary>
    /// The values 0 to 56 are the plate ids of the plate database.
    /// </summary>
    public enum TectonicPlate
    {
        None = 0
    }
}

namespace Brimeto.Ssi.DriverCommon
{
    /// <summary>
    /// A two-way lookup, one instance per table type, filled once by its Fill; an unmapped value throws.
    /// </summary>
    public abstract class MappingTable<TTable, TKey, TValue> where TTable : MappingTable<TTable, TKey, TValue>, new()
    {
        private readonly Dictionary<TKey, TValue> keyToValue = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TValue, TKey> valueToKey = new Dictionary<TValue, TKey>();

        public static TTable Map { get; } = Create();

        private static TTable Create()
        {
            TTable table = new TTable();
            table.Fill();
            return table;
        }

        protected abstract void Fill();

        protected void Add(TKey key, TValue value)
        {
            keyToValue.Add(key, value);
            valueToKey.Add(value, key);
        }

        public TValue MapKeyToValue(TKey key)
        {
            return keyToValue[key];
        }

        public TKey MapValueToKey(TValue value)
        {
            return valueToKey[value];
        }
    }
}

namespace Brimeto.Ssi.DriverCommon.Core
{
    public interface IGeoidTransformer
    {
        int Initialize(string geoidGridFileFullPath);
        bool IsGeoidModelWGS84Based();
        string GeoidModelName { get; }
        int CalculateGeoidUndulation([In] ref double latitude, [In] ref double longitude, [In] ref double height, out double undulation);
    }

    public interface IITRFTransformer
    {
        string GetDatumNameFromPosition([In] ref double latitude, [In] ref double longitude, [In] ref double height);
        double GetFrameReferenceEpoch(string frame);
        bool Transform(string sourceFrame, string longPlateName, [In] ref double srcEpoch, [In] ref double srcL, [In] ref double srcG, [In] ref double srcH, string destinationFrame, [In] ref double destEpoch, out double destL, out double destG, out double destH);
    }
}

namespace Brimeto.Ssi.DriverCommon.Interfaces.Gnss
{
    public enum ReferenceFrameEpoch
    {
        User,
        Reference,
        Observation
    }

    public class ReferenceSystemParams
    {
        public int ReferenceFrameId { get; set; }
        public string ReferenceFrameName { get; set; }
        public int ReferenceGlobalEpsgId { get; set; }
        public int ReferenceISOId { get; set; }
        public double ReferenceEpoch { get; set; }
    }

    public class TransformationParameters
    {
        public ReferenceSystemParams Source { get; set; }
        public ReferenceSystemParams Target { get; set; }
        public ReferenceSystemParams SourceGlobal { get; set; }
        public TectonicPlate TectonicPlate { get; set; }
    }

    public class TransformationResult
    {
        public bool success;
        public double destL, destG, destH, geoidUndulation, sourceEpochUsed, targetEpochUsed;
    }

    public interface ITransformationFactory
    {
        TransformationParameters Initialize(double latitude, double longitude, int sourceFrameID, ReferenceFrameEpoch sourceEpochMode, double userSourceEpoch, int targetFrameID, ReferenceFrameEpoch targetEpochMode, double userTargetEpoch, TectonicPlate tectonicPlate);
        double GetReferenceEpoch(int referenceFrameID);
        int GetGlobalEpsgId(int referenceFrameID);
        int GetReferenceFrameIDFromGlobalEpsgId(int epsgId);
        int GetReferenceFrameIDFromISOId(int isoId);
        string GetReferenceName(int referenceFrameId);
        IEnumerable<TectonicPlate> GetTectonicPlateNeighbours(in double latitude, in double longitude, in double height);
        bool InitializeGeoidTransformer(string geoidGridFileFullPath);
        bool IsGeoidModelWGS84Based();
        void ValidateGeoidFileExtension(string value);
        void ValidateGeoidFileExists(string value);
        string GetGeoidModelName();
        int GetISOId(int systemId);
        TransformationResult Transform(int sourceFrameID, in double srcEpoch, in double srcL, in double srcG, in double srcH, long gpsTime);
    }
}
