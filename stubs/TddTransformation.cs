// Working replacement for the maker's time-dependent transformation engine (TDDTransformation): keeps
// the frames of the coordinate system database and the plates of the time-dependent transformation
// database, and hands frame transformations and geoids to the ITRF replacement (Brimeto.ITRF).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brimeto.ITRF;

namespace TDDTransformation
{
    public enum RefrenceFrameEpoch
    {
        User = 0,
        Reference,
        Observation
    }

    /// <summary>
    /// The values are the plate ids of the plate database.
    /// </summary>
    public enum TectonicPlate
    {
        None = 0
    }

    public enum TDDTransformationError
    {
        NoError,
        NotInitialized,
        UnknownReferenceFrame,
        TransformationFailed
    }

    public class ReferenceFrameDefinition
    {
        public int SystemId { get; set; }
        public double Epoch { get; set; }
        public RefrenceFrameEpoch ReferenceEpoch { get; set; }
    }

    public class ReferenceSystem
    {
        public int ReferenceFrameId { get; set; }
        public string ReferenceFrameName { get; set; }
        public int ReferenceGlobalEpsgId { get; set; }
        public int ReferenceISOId { get; set; }
        public double ReferenceEpoch { get; set; }
    }

    public class TransformationParameters
    {
        public ReferenceSystem Source { get; set; }
        public ReferenceSystem Target { get; set; }
        public ReferenceSystem SourceGlobal { get; set; }
        public TectonicPlate TectonicPlate { get; set; }
    }

    public class Coordinates
    {
        public Coordinates(double latitude, double longitude, double height)
        {
            Latitude = latitude;
            Longitude = longitude;
            Height = height;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double Height { get; }
    }

    public class TransformationResult
    {
        public Coordinates Coordinates { get; set; }
        public bool HasTransformedCoordinates { get; set; }
        public double GeoidUndulation { get; set; }
        public bool HasGeoidUndulation { get; set; }
        public double SourceReferenceFrameEpoch { get; set; } = -1.0;
        public double Epoch { get; set; } = -1.0;
        public TDDTransformationError Error { get; set; }
    }

    public class CoordinateTransformation
    {
        private static readonly DateTime GpsTimeStart = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);

        private readonly string geoDataPath;
        private readonly List<XElement> frames;
        private readonly List<XElement> plates;
        private readonly ITRFTransformer itrfTransformer = new ITRFTransformer();
        private GeoidTransformer geoid;
        private ReferenceFrameDefinition source;
        private ReferenceFrameDefinition target;
        private TectonicPlate requestedPlate;
        private XElement plate;
        private bool initialized;

        public CoordinateTransformation(string geoDataPath, string databaseFilePath, string tddFilePath)
        {
            this.geoDataPath = geoDataPath;
            frames = Load(databaseFilePath);
            plates = Load(tddFilePath);
        }

        private static List<XElement> Load(string file)
        {
            return File.Exists(file) ? XDocument.Load(file).Root.Elements().ToList() : new List<XElement>();
        }

        private XElement Frame(int id)
        {
            return frames.FirstOrDefault(f => (int)f.Attribute("Id") == id);
        }

        private int FrameId(string attribute, int value)
        {
            return (int?)frames.FirstOrDefault(f => (int?)f.Attribute(attribute) == value)?.Attribute("Id") ?? -1;
        }

        public double GetReferenceFrameEpoch(int id)
        {
            return (double?)Frame(id)?.Attribute("Epoch") ?? -1.0;
        }

        public int GetTargetGlobalEpsgId(int id)
        {
            return (int?)Frame(id)?.Attribute("GlobalEpsgId") ?? -1;
        }

        public int GetReferenceFrameIDFromGlobalEpsgId(int epsgId)
        {
            return FrameId("GlobalEpsgId", epsgId);
        }

        public int GetReferenceFrameIDFromISOId(int isoId)
        {
            return FrameId("IsoId", isoId);
        }

        public string GetReferenceName(ref int id)
        {
            return (string)Frame(id)?.Attribute("Name");
        }

        public int GetISOID(int id)
        {
            return (int?)Frame(id)?.Attribute("IsoId") ?? -1;
        }

        public void SetSourceAndTargetReferenceFrames(ReferenceFrameDefinition source, ReferenceFrameDefinition target, TectonicPlate plate)
        {
            this.source = source;
            this.target = target;
            requestedPlate = plate;
        }

        /// <summary>
        /// The plate is the requested one when it is in the database, else the first whose box holds
        /// the position. Null when the source or target frame is unknown.
        /// </summary>
        public TransformationParameters InitializeTimeDependentTransformation(double latitude, double longitude)
        {
            initialized = false;
            XElement sourceFrame = Frame(source.SystemId), targetFrame = Frame(target.SystemId);
            if (sourceFrame == null || targetFrame == null)
            {
                return null;
            }
            plate = plates.FirstOrDefault(p => PlateOf(p) == requestedPlate)
                ?? plates.FirstOrDefault(p => Holds(p, latitude, longitude));
            initialized = true;
            return new TransformationParameters
            {
                Source = ToSystem(sourceFrame),
                Target = ToSystem(targetFrame),
                SourceGlobal = ToSystem(Frame((int?)sourceFrame.Attribute("Global") ?? -1)),
                TectonicPlate = plate == null ? TectonicPlate.None : PlateOf(plate)
            };
        }

        private static ReferenceSystem ToSystem(XElement frame)
        {
            return frame == null ? null : new ReferenceSystem
            {
                ReferenceFrameId = (int)frame.Attribute("Id"),
                ReferenceFrameName = (string)frame.Attribute("Name"),
                ReferenceGlobalEpsgId = (int)frame.Attribute("GlobalEpsgId"),
                ReferenceISOId = (int)frame.Attribute("IsoId"),
                ReferenceEpoch = (double)frame.Attribute("Epoch")
            };
        }

        private static TectonicPlate PlateOf(XElement plate)
        {
            return (TectonicPlate)(int)plate.Attribute("Id");
        }

        private static bool Holds(XElement plate, double latitude, double longitude)
        {
            return (double)plate.Attribute("South") <= latitude && latitude <= (double)plate.Attribute("North")
                && (double)plate.Attribute("West") <= longitude && longitude <= (double)plate.Attribute("East");
        }

        /// <summary>
        /// Observation: the decimal year of the GPS time, in seconds since 1980-01-06.
        /// </summary>
        private double ResolveEpoch(ReferenceFrameDefinition definition, long gpsTime)
        {
            switch (definition.ReferenceEpoch)
            {
                case RefrenceFrameEpoch.Reference:
                    return GetReferenceFrameEpoch(definition.SystemId);
                case RefrenceFrameEpoch.Observation:
                    DateTime time = GpsTimeStart.AddSeconds(gpsTime);
                    DateTime year = new DateTime(time.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    return time.Year + (time - year).TotalDays / (year.AddYears(1) - year).TotalDays;
                default:
                    return definition.Epoch;
            }
        }

        public TransformationResult Transform(Coordinates coordinates, ReferenceFrameDefinition sourceDefinition, long gpsTime)
        {
            if (!initialized)
            {
                return new TransformationResult { Error = TDDTransformationError.NotInitialized };
            }
            XElement sourceFrame = Frame(sourceDefinition.SystemId);
            if (sourceFrame == null)
            {
                return new TransformationResult { Error = TDDTransformationError.UnknownReferenceFrame };
            }
            TransformationResult result = new TransformationResult
            {
                SourceReferenceFrameEpoch = ResolveEpoch(sourceDefinition, gpsTime),
                Epoch = ResolveEpoch(target, gpsTime),
                Error = TDDTransformationError.TransformationFailed
            };
            if (!itrfTransformer.Transform((string)sourceFrame.Attribute("Name"), (string)plate?.Attribute("Name") ?? "", result.SourceReferenceFrameEpoch,
                coordinates.Latitude, coordinates.Longitude, coordinates.Height, (string)Frame(target.SystemId).Attribute("Name"), result.Epoch,
                out double latitude, out double longitude, out double height))
            {
                return result;
            }
            result.Coordinates = new Coordinates(latitude, longitude, height);
            result.HasTransformedCoordinates = true;
            if (geoid != null && geoid.CalculateGeoidUndulation(latitude, longitude, height, out double undulation) == 0)
            {
                result.GeoidUndulation = undulation;
                result.HasGeoidUndulation = true;
            }
            result.Error = TDDTransformationError.NoError;
            return result;
        }

        public IEnumerable<TectonicPlate> GetTectonicPlateNeighbours(Coordinates coordinates)
        {
            return plates.Where(p => Holds(p, coordinates.Latitude, coordinates.Longitude)).Select(PlateOf).ToList();
        }

        /// <summary>
        /// A file that does not load leaves the geoid as it was.
        /// </summary>
        public bool SetGeoid(string file)
        {
            GeoidTransformer loaded = new GeoidTransformer();
            if (loaded.Initialize(Path.Combine(geoDataPath, file)) != 0)
            {
                return false;
            }
            geoid?.Dispose();
            geoid = loaded;
            return true;
        }

        public bool IsGeoidModelWGS84Based()
        {
            return geoid != null && geoid.IsGeoidModelWGS84Based();
        }

        public string GetGeoidModelName()
        {
            return geoid?.GeoidModelName;
        }

        public void ValidateGeoidFileExtension(string file)
        {
            if (!string.Equals(Path.GetExtension(file), ".ggf", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("A geoid file has the extension .ggf: " + file, nameof(file));
            }
        }

        public void ValidateGeoidFileExists(string file)
        {
            if (!File.Exists(Path.Combine(geoDataPath, file)))
            {
                throw new FileNotFoundException("The geoid file is not in the geodata folder.", file);
            }
        }
    }
}
