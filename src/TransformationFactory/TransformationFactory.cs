/*
 * Adapts a time-dependent coordinate transformation engine to the host's ITransformationFactory
 * interface. One CoordinateTransformation instance, created in the constructor from the geodata
 * folder and two database paths, is shared by all members. Initialize sets its source and target
 * frames and returns the resulting parameters, Transform converts single positions, and the
 * remaining members forward lookups and geoid calls. Values cross between the two type systems
 * through TransformationParamConverter, name-based enum parsing and a plate mapping table.
 */
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;
using TDDTransformation;
using System;
using System.Collections.Generic;
using System.Linq;
using TransformationParameters = Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationParameters;
using TransformationResult = Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationResult;
using TectonicPlate = Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate;

namespace TransformationFactory
{
    public class TransformationFactory : ITransformationFactory
    {
        /// <summary>
        /// Kept only so the guarded members can return null or -1 when the folder does not exist;
        /// the check runs on every call, not once.
        /// </summary>
        private readonly string geoDataDir;
        private CoordinateTransformation coordinateTransformation;

        public TransformationFactory(string geoDataPath, string databaseFilePath, string tddFilePath)
        {
            geoDataDir = geoDataPath;
            coordinateTransformation = new CoordinateTransformation(geoDataPath, databaseFilePath, tddFilePath);
        }

        public TransformationParameters Initialize(double latitude, double longitude, int sourceFrameID, ReferenceFrameEpoch sourceEpochMode, double userSourceEpoch, int targetFrameID, ReferenceFrameEpoch targetEpochMode, double userTargetEpoch, TectonicPlate tectonicPlate)
        {
            if (!System.IO.Directory.Exists(geoDataDir))
            {
                return null;
            }
            // The epoch mode is converted by enum name, so each ReferenceFrameEpoch name must also
            // exist in RefrenceFrameEpoch or Enum.Parse throws ArgumentException.
            TDDTransformation.ReferenceFrameDefinition sourceRef = new TDDTransformation.ReferenceFrameDefinition
            {
                SystemId = sourceFrameID,
                Epoch = userSourceEpoch,
                ReferenceEpoch = (TDDTransformation.RefrenceFrameEpoch)Enum.Parse(typeof(TDDTransformation.RefrenceFrameEpoch), sourceEpochMode.ToString())
            };
            TDDTransformation.ReferenceFrameDefinition targetRef = new TDDTransformation.ReferenceFrameDefinition
            {
                SystemId = targetFrameID,
                Epoch = userTargetEpoch,
                ReferenceEpoch = (TDDTransformation.RefrenceFrameEpoch)Enum.Parse(typeof(TDDTransformation.RefrenceFrameEpoch), targetEpochMode.ToString())
            };

            // The plate is translated to the engine's enum through the mapping table; this setup
            // stays before the initialization call, which receives only the position.
            coordinateTransformation.SetSourceAndTargetReferenceFrames(sourceRef, targetRef, TectonicPlateMappingTable.Map.MapKeyToValue(tectonicPlate));

            var tddParameters = coordinateTransformation.InitializeTimeDependentTransformation(latitude, longitude);
            if (tddParameters == null)
            {
                return null;
            }

            // A result with none of the three parts set counts as a failure, the same as a null
            // result.
            if (tddParameters.Source == null && tddParameters.Target == null && tddParameters.SourceGlobal == null)
            {
                return null;
            }

            var transformationParameters = new TransformationParameters();

            // Each part is copied only when present, so a partial result leaves the missing parts
            // at their defaults in the returned object.
            if (tddParameters.Source != null)
                transformationParameters.Source = TransformationParamConverter(tddParameters.Source);

            if (tddParameters.Target != null)
            transformationParameters.Target = TransformationParamConverter(tddParameters.Target);

            if (tddParameters.SourceGlobal != null)
                transformationParameters.SourceGlobal = TransformationParamConverter(tddParameters.SourceGlobal);

            // The plate maps back to the host enum by the same numeric value used in Fill.
            transformationParameters.TectonicPlate = TectonicPlateMappingTable.Map.MapValueToKey(tddParameters.TectonicPlate);

            return transformationParameters;
        }

        /// <summary>
        /// Field-by-field copy of frame id, name, global EPSG id, ISO id and epoch; callers check
        /// for null before calling.
        /// </summary>
        private static ReferenceSystemParams TransformationParamConverter(TDDTransformation.ReferenceSystem tddRefSystem)
        {
            return new ReferenceSystemParams()
            {
                ReferenceFrameId = tddRefSystem.ReferenceFrameId,
                ReferenceFrameName = tddRefSystem.ReferenceFrameName,
                ReferenceGlobalEpsgId = tddRefSystem.ReferenceGlobalEpsgId,
                ReferenceISOId = tddRefSystem.ReferenceISOId,
                ReferenceEpoch = tddRefSystem.ReferenceEpoch
            };
        }
        /// <summary>
        /// -1.0 signals a missing geodata folder; the id lookups below use -1 the same way and
        /// GetReferenceName uses null.
        /// </summary>
        public double GetReferenceEpoch(int referenceFrameID)
        {
            if (!System.IO.Directory.Exists(geoDataDir))
            {
                return -1.0;
            }
            return coordinateTransformation.GetReferenceFrameEpoch(referenceFrameID);
        }

        public int GetGlobalEpsgId(int referenceFrameID)
        {
            if (!System.IO.Directory.Exists(geoDataDir))
            {
                return -1;
            }

            return coordinateTransformation.GetTargetGlobalEpsgId(referenceFrameID);
        }

        public int GetReferenceFrameIDFromGlobalEpsgId(int epsgId)
        {
            if (!System.IO.Directory.Exists(geoDataDir))
            {
                return -1;
            }

            return coordinateTransformation.GetReferenceFrameIDFromGlobalEpsgId(epsgId);
        }

        public int GetReferenceFrameIDFromISOId(int isoId)
        {
            if (!System.IO.Directory.Exists(geoDataDir))
            {
                return -1;
            }

            return coordinateTransformation.GetReferenceFrameIDFromISOId(isoId);
        }

        public string GetReferenceName(int referenceFrameId)
        {
            if (!System.IO.Directory.Exists(geoDataDir))
            {
                return null;
            }

            // referenceFrameId is passed by ref from the local parameter, so any change the engine
            // makes stays inside this method and the caller's argument is untouched.
            return coordinateTransformation.GetReferenceName(ref referenceFrameId);
        }


        /// <summary>
        /// Unlike the lookups above, this method and the geoid members below do not check the
        /// geodata folder. ToList maps every plate at call time rather than lazily on enumeration.
        /// </summary>
        public IEnumerable<TectonicPlate> GetTectonicPlateNeighbours(in double latitude, in double longitude, in double height)
        {
            var neighbours = coordinateTransformation.GetTectonicPlateNeighbours(new Coordinates(latitude, longitude, height));
            return neighbours.Select(x => TectonicPlateMappingTable.Map.MapValueToKey(x)).ToList();
        }

        public bool InitializeGeoidTransformer(string geoidGridFileFullPath)
        {
            return coordinateTransformation.SetGeoid(geoidGridFileFullPath);
        }

        public bool IsGeoidModelWGS84Based()
        {
            return coordinateTransformation.IsGeoidModelWGS84Based();
        }

        public void ValidateGeoidFileExtension(string value)
        {
            coordinateTransformation.ValidateGeoidFileExtension(value);
        }

        public void ValidateGeoidFileExists(string value)
        {
            coordinateTransformation.ValidateGeoidFileExists(value);
        }

        public string GetGeoidModelName()
        {
            return coordinateTransformation.GetGeoidModelName();
        }

        public int GetISOId(int systemId)
        {
            return coordinateTransformation.GetISOID(systemId);
        }

        public TransformationResult Transform(int sourceFrameID, in double srcEpoch, in double srcL, in double srcG, in double srcH, long gpsTime)
        {
            // Starts from a failure result: NaN coordinates and undulation, target epoch -1.0 and
            // the caller's source epoch, so fields the engine does not fill stay recognisable.
            TransformationResult transformResult = new TransformationResult();
            transformResult.success = false;
            transformResult.destL = double.NaN;
            transformResult.destG = double.NaN;
            transformResult.destH = double.NaN;
            transformResult.geoidUndulation = double.NaN;
            transformResult.targetEpochUsed = -1.0;
            transformResult.sourceEpochUsed = srcEpoch;

            // Only the system id and epoch are set; no target frame is passed here.
            TDDTransformation.ReferenceFrameDefinition sourceRef = new TDDTransformation.ReferenceFrameDefinition() { Epoch = srcEpoch, SystemId = sourceFrameID };
            TDDTransformation.TransformationResult transformInfo = coordinateTransformation.Transform(new TDDTransformation.Coordinates(srcL, srcG, srcH), sourceRef, gpsTime);

            // Coordinates and undulation are copied only when the engine flags them; for example,
            // a result with coordinates but no undulation keeps geoidUndulation at NaN.
            if (transformInfo.HasTransformedCoordinates)
            {
                transformResult.destL = transformInfo.Coordinates.Latitude;
                transformResult.destG = transformInfo.Coordinates.Longitude;
                transformResult.destH = transformInfo.Coordinates.Height;
            }
            if(transformInfo.HasGeoidUndulation)
            {
                transformResult.geoidUndulation = transformInfo.GeoidUndulation;
            }
            // Both epochs are overwritten unconditionally, replacing the defaults set above even
            // when the transform failed.
            transformResult.sourceEpochUsed = transformInfo.SourceReferenceFrameEpoch;
            transformResult.targetEpochUsed = transformInfo.Epoch;
            // success depends only on the error code, regardless of which fields were filled.
            transformResult.success = transformInfo.Error == TDDTransformationError.NoError;
            return transformResult;
        }

        /// <summary>
        /// Maps plates between the host and engine enums in both directions for Initialize and
        /// GetTectonicPlateNeighbours.
        /// </summary>
        private class TectonicPlateMappingTable : Brimeto.Ssi.DriverCommon.MappingTable<TectonicPlateMappingTable, Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate, TDDTransformation.TectonicPlate>
        {
            protected override void Fill()
            {
                // Both plate enumerations share the same numeric values.
                foreach (int plate in Enumerable.Range(1, 54).Concat(new[] { 0, 55, 56 }))
                {
                    // Range(1, 54) yields 1 to 54, and 0, 55 and 56 are appended, so 57 values
                    // from 0 to 56 are paired; plate 7 in one enum pairs with 7 in the other.
                    Add((Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate)plate, (TDDTransformation.TectonicPlate)plate);
                }
            }
        }
    }
}
