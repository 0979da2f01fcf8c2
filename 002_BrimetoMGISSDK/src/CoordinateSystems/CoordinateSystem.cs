using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

using Brimeto.MGISSDK.Utilities;
using Brimeto.MGISSDK.Geometries;

using COREGDTLib;

namespace Brimeto.MGISSDK.CoordinateSystems
{
    /// <summary>
    /// A class to represent a MGIS Coordinate System Database coordinate system.
    /// </summary>
    public class CoordinateSystem : IDisposable
    {
        /// <summary>
        /// Releases the COM transformer only if Dispose was never called, because Dispose
        /// suppresses finalization once it has released it.
        /// </summary>
        ~CoordinateSystem()
        {
            this.Dispose();
        }

        /// <summary>
        /// Disposes the instance of the class.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing once _transformer is null. An instance whose transformer
            // was never created stays finalizable, but its finalizer then does nothing.
            if (null != _transformer)
            {
                Marshal.ReleaseComObject(_transformer);
                // Clearing the field makes later Transform calls return Coordinate.Null instead of
                // using a released COM object.
                _transformer = null;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Reads out the simple name of a coordinate system from its ID.
        /// </summary>
        /// <param name="ID">The ID of the coordinate system, as returned by the CoordinateSystem.ID property.</param>
        /// <returns>The simple name of the coordinate system.</returns>
        public static string NameFromID(string ID)
        {
            // The system prefix is tried first and an ID with neither prefix comes back unchanged.
            // For example, "S:UTM" gives "UTM" and "UTM" gives "UTM". A null ID throws.
            if (ID.StartsWith(_systemPrefix))
                return ID.Substring(_systemPrefix.Length);
            else if (ID.StartsWith(_userPrefix))
                return ID.Substring(_userPrefix.Length);
            else
                return ID;
        }

        /// <summary>
        /// Whether the coordinate system is a system one or not, by ID.
        /// </summary>
        /// <param name="ID">The ID of the coordinate system, as returned by the CoordinateSystem.ID property.</param>
        /// <returns>True if the coordinate system is a system one, else false.</returns>
        public static bool IsSystemFromID(string ID)
        {
            // Only the "S:" prefix counts, so both "U:" IDs and unprefixed IDs give false.
            if (ID.StartsWith(_systemPrefix))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Create an ID for a new coordinate system.
        /// </summary>
        /// <param name="isSystem">Whether the coordinate system is a system one.</param>
        /// <param name="name">The name of the coordinate system.</param>
        /// <returns>An ID for the coordiante system.</returns>
        public static string CreateID(bool isSystem, string name)
        {
            // For example, CreateID(false, "Site1") gives "U:Site1". The name is not checked, so a
            // name that already carries a prefix gets a second one.
            return (isSystem ? CoordinateSystem._systemPrefix : CoordinateSystem._userPrefix) + name;
        }

        /// <summary>
        /// An ID to represent the ID of the latitude-longitude sytem. 
        /// Useful when coding, because this system does not have a physical CSIB file associated with it.
        /// </summary>
        public static Guid LatitudeLongitudeSystemID
        { get { return new Guid("{9A71E290-18FB-431f-956E-34F94B62D062}"); } }
        /// <summary>
        /// Unique ID for the coordinate system.
        /// </summary>
        public string ID
        {
            get { return _id; }
            private set { _id = value; }
        }

        /// <summary>
        /// Whether the coordinate system is a system one or not.
        /// </summary>
        public bool IsSystem
        {
            get { return _isSystem; }
            private set { _isSystem = value; }
        }
        
        /// <summary>
        /// The simple name of the coordinate system.
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        /// <summary>
        /// A short description of the coordinate system, computed from the rest of its properties.
        /// </summary>
        public string Description
        {
            get { return _description; }
            private set { _description = value; }
        }
        /// <summary>
        /// The name of the site that the coordinate system represents.
        /// </summary>
        public string SiteName
        {
            get { return _siteName; }
            private set { _siteName = value; }
        }
        /// <summary>
        /// The name of the system that the coordinate system represents.
        /// </summary>
        public string SystemName
        {
            get { return _systemName; }
            private set { _systemName = value; }
        }
        /// <summary>
        /// The name of the zone that the coordinate system represents.
        /// </summary>
        public string ZoneName
        {
            get { return _zoneName; }
            private set { _zoneName = value; }
        }
        /// <summary>
        /// The name of the datum that the coordinate system represents.
        /// </summary>
        public string DatumName
        {
            get { return _datumName; }
            private set { _datumName = value; }
        }
        /// <summary>
        /// The name of the geoid that the coordinate system represents.
        /// </summary>
        public string GeoidName
        {
            get { return _geoidName; }
            private set { _geoidName = value; }
        }
        /// <summary>
        /// The angular coordinate units of the system.
        /// </summary>
        public AngleUnits AngularCoordinateUnits
        {
            get { return _angularCoordinateUnits; }
            private set { _angularCoordinateUnits = value; }
        }
        /// <summary>
        /// The distance units used for positions in the coordinate system.
        /// </summary>
        public DistanceUnits CoordinateUnits
        {
            get { return _coordinateUnits; }
            private set { _coordinateUnits = value; }
        }
        /// <summary>
        /// The distance units used for altitudes in the coordinate system.
        /// </summary>
        public DistanceUnits AltitudeUnits
        {
            get { return _altitudeUnits; }
            private set { _altitudeUnits = value; }
        }
        /// <summary>
        /// Does the coordinate system use a geiod?
        /// </summary>
        public bool UsesGeoid
        {
            get { return _usesGeoid; }
            private set { _usesGeoid = value; }
        }
        /// <summary>
        /// A list of the files that are required to use the coordinate system.
        /// </summary>
        public List<string> RequiredSupportFiles
        {
            get { return _requiredSupportFiles; }
            private set { _requiredSupportFiles = value; }
        }
        /// <summary>
        /// Whether the coordinate system is a latitude-longitude system or not. If it is, then no transformation is required to use ECEF coordinates with it.
        /// </summary>
        public bool IsLatitudeLongitudeSystem
        {
            get { return _isLatitudeLongitudeSystem; }
            private set { _isLatitudeLongitudeSystem = value; }
        }
        /// <summary>
        /// Whether the coordinate system represents a site or not.
        /// </summary>
        public bool IsASite
        {
            get { return _isASite; }
            private set { _isASite = value; }
        }
        /// <summary>
        /// Whether the coordinate system represents a valid coordinate system.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            private set { _isValid = value; }
        }
        /// <summary>
        /// A name to represent the latitude-longitude sytem. 
        /// Useful when coding, because this system does not have a physical CSIB file associated with it.
        /// </summary>
        public static string LatitudeLongitudeSystemName
        { get { return Utilities.Properties.Resources.LatitudeLongitude; } }
        /// <summary>
        /// The name of the WGS1984 datum. WGS1984 is the native datum for XYZ latit/long coordinate systems.
        /// </summary>
        public static string WGS1984DatumName
        { get { return Utilities.Properties.Resources.WGS1984; } }
        /// <summary>
        /// The name of the EGM96-Global geoid. EGM96-Global is the native geoid for XYZ latit/long coordinate systems.
        /// </summary>
        public static string EGM96GeoidName
        { get { return Utilities.Properties.Resources.EGM96Global; } }

        /// <summary>
        /// Builds the latitude-longitude system from an empty CSIB array. The ID comes from a
        /// resource string, so it can differ between cultures.
        /// </summary>
        public CoordinateSystem() :
            this(CoordinateSystem.CreateID(true, LatitudeLongitudeSystemName), new byte[0])
        {
        }

        /// <summary>
        /// Initialize the CoordinateSystem instance
        /// </summary>
        /// <param name="id">The ID of the coordinate system.</param>
        /// <param name="csibData">The CSIB data describing the coordinate system.</param>
        public CoordinateSystem(string id, byte[] csibData)
        {
            // A single manager is created by the first constructor call and shared by every
            // instance after that.
            if (null == _coordinateSystemManager)
                _coordinateSystemManager = new CoordinateSystemManager();

            // The ID and name are set before anything can fail, so invalid instances still report
            // them and ToString still works.
            ID = id;
            IsSystem = IsSystemFromID(id);
            Name = NameFromID(id);

            // Any failure to create the transformer is swallowed, and the null check below marks
            // the instance invalid instead of throwing from the constructor.
            try
            {
                _transformer = _coordinateSystemManager.GetCoordinateTransformer(csibData);
            }
            catch (System.Exception)
            {                
            }

            if (null == _transformer)
            {
                // On this path SetProperties never runs, so Description and the name properties
                // stay null.
                IsValid = false;
            }
            else
            {
                try
                {
                    // Get the properties of the coordinate system.
                    string siteName, systemName, zoneName, datumName, geoidName;
                    bool usesGeoid;
                    AngleUnits angularCoordinateUnits;
                    DistanceUnits coordinateUnits, altitudeUnits;
                    List<string> requiredSupportFiles;
                    // The out values are copied only after the whole call returns. A failure
                    // therefore leaves every property at its default.
                    _coordinateSystemManager.GetProperties(csibData, out siteName, out systemName, out zoneName,
                        out datumName, out geoidName, out usesGeoid, out angularCoordinateUnits, out coordinateUnits,
                        out altitudeUnits, out requiredSupportFiles);

                    // Stuff the result away
                    SiteName = siteName;
                    SystemName = systemName;
                    ZoneName = zoneName;
                    DatumName = datumName;
                    GeoidName = geoidName;
                    UsesGeoid = usesGeoid;
                    AngularCoordinateUnits = angularCoordinateUnits;
                    CoordinateUnits = coordinateUnits;
                    AltitudeUnits = altitudeUnits;
                    RequiredSupportFiles = requiredSupportFiles;
                }
                catch (System.Exception)
                {
                    // SetProperties below recomputes IsValid anyway. Because RequiredSupportFiles
                    // is still null here, IsValid stays false.
                    IsValid = false;
                }

                // Properties that are computed from the other properties.
                SetProperties();
            }
        }

        // Using the other properties, set some informational properties, such as a description and
        // if it is valid or not.
        private void SetProperties()
        {
            // The classification is as follows. A non-empty site name marks a site. No site and no
            // system name marks a latitude-longitude system. Anything else is a plain system. For
            // example, site "Farm", system "UTM", zone "33N" and datum "D1" give "Farm, UTM, 33N,
            // D1".
            Description = string.Empty;
            if (!string.IsNullOrEmpty(SiteName))
            {
                IsASite = true;
                IsLatitudeLongitudeSystem = false;
                // The system and zone names are always included. The datum and geoid names are
                // appended only when they are non-empty.
                Description = string.Format("{0}, {1}, {2}", SiteName, SystemName, ZoneName);
                if (!string.IsNullOrEmpty(DatumName))
                    Description += string.Format(", {0}", DatumName);
                if (!string.IsNullOrEmpty(GeoidName))
                    Description += string.Format(", {0}", GeoidName);
            }
            else if (string.IsNullOrEmpty(SystemName))
            {
                IsASite = false;
                IsLatitudeLongitudeSystem = true;
                // The description starts with the localized latitude-longitude name, so it is
                // culture-dependent.
                Description = LatitudeLongitudeSystemName;
                if (!string.IsNullOrEmpty(DatumName))
                    Description += string.Format(", {0}", DatumName);
                if (!string.IsNullOrEmpty(GeoidName))
                    Description += string.Format(", {0}", GeoidName);
            }
            else
            {
                IsASite = false;
                IsLatitudeLongitudeSystem = false;
                // For example, system "UTM", zone "33N" and no datum or geoid give "UTM, 33N".
                Description = string.Format("{0}, {1}", SystemName, ZoneName);
                if (!string.IsNullOrEmpty(DatumName))
                    Description += string.Format(", {0}", DatumName);
                if (!string.IsNullOrEmpty(GeoidName))
                    Description += string.Format(", {0}", GeoidName);
            }

            // This overwrites any earlier IsValid value. Validity depends only on the support
            // files that existed at construction time and is not rechecked later.
            IsValid = HasRequiredSupportFiles();
        }

        /// <summary>
        /// This is shared across all instances and is never released by Dispose.
        /// </summary>
        static CoordinateSystemManager _coordinateSystemManager = null;

        #region Transform

        /// <summary>
        /// Transforms a coordinate to that coordinate system's coordinates from WGS84 ECEF coordinates.
        /// </summary>
        /// <param name="coordToTransform">A coordinate in WGS84 ECEF coordinates to be transformed.</param>
        /// <returns>The input coordinate transformed into the coordinate system's coordinates.</returns>
        public Coordinate TransformFromWgs84(Coordinate coordToTransform)
        {
            // The output is angular for latitude-longitude systems and grid coordinates otherwise,
            // and TransformToWgs84 mirrors this choice.
            return Transform(coordToTransform, CoordinateTypes.cttGeoCentric,
                IsLatitudeLongitudeSystem ? CoordinateTypes.cttAngular : CoordinateTypes.cttGrid);
        }

        /// <summary>
        /// Transforms a coordinate in the coordinate system's coordinates to WGS84 ECEF coordinates.
        /// </summary>
        /// <param name="coordToTransform">A coordinate in the coordinate system's coordinates to be transformed.</param>
        /// <returns>The input coordinate transformed into WGS84 ECEF coordinates using the coordinate system.</returns>
        public Coordinate TransformToWgs84(Coordinate coordToTransform)
        {
            return Transform(coordToTransform, IsLatitudeLongitudeSystem ? CoordinateTypes.cttAngular : CoordinateTypes.cttGrid,
                CoordinateTypes.cttGeoCentric);
        }

        /// <summary>
        /// Converts a coordinate between the ECEF, Angular, and Grid (X/Y) coordinate types.
        /// </summary>
        /// <param name="coordToConvert">The coordinate to convert.</param>
        /// <param name="fromType">The type of coordinate to convert from. Must support the geoid being used.</param>
        /// <param name="toType">The type of coordinate to convert to.</param>
        /// <returns>The transformed coordinate, or Coordinate.Null if there was an error.</returns>
        private Coordinate Transform(Coordinate coordToConvert, CoordinateTypes fromType, CoordinateTypes toType)
        {
            // An invalid or disposed instance always yields Coordinate.Null and never calls the
            // library.
            if (!IsValid || ((null == _transformer)))
                return Coordinate.Null;

            // hack: since X and Y are swapped in the transformation library from what we expect in a coordinate, we have to swap
            // the coordinates going to and coming from the library.
            Coordinate coord = (fromType == CoordinateTypes.cttECEF || fromType == CoordinateTypes.cttWgs84ECEF) ? coordToConvert : SwapXY(coordToConvert);

            double newX, newY, newZ;
            // Without Z the library receives 0.0 and the returned Z is dropped, so 2D input gives
            // 2D output.
            bool hasZ = coordToConvert.HasZ;
            // Any code other than examsNoError becomes Coordinate.Null, and the error code itself
            // is not kept.
            TransformationErrorCodes transformationError =  _transformer.Transform(fromType, coord.X, coord.Y, hasZ ? coord.Z : 0.0, toType, out newX, out newY, out newZ);

            // Dealing with the error may be tricky, because in some cases, such as entering in an extreme coordinate in the wrong projection,
            // it can cause a GDT assertion. In the meantime, just return a null coordinate on an error, which will at least alert the
            // user that there was a transformation problem.
            Coordinate transformedCoord = (transformationError != TransformationErrorCodes.examsNoError) ? Coordinate.Null :
                hasZ ? new Coordinate(newX, newY, newZ) : new Coordinate(newX, newY);

            // Only cttECEF and cttWgs84ECEF skip the swap. Every other type, including
            // cttGeoCentric, is swapped on both input and output. The swap is its own inverse, so
            // the two swaps cancel for the caller.
            return (toType == CoordinateTypes.cttECEF || toType == CoordinateTypes.cttWgs84ECEF) ? transformedCoord : SwapXY(transformedCoord);
        }

        private Coordinate SwapXY(Coordinate c)
        {
            // For example, (10, 20, 5) becomes (20, 10, 5) and (10, 20) becomes (20, 10).
            return c.HasZ ? new Coordinate(c.Y, c.X, c.Z) : new Coordinate(c.Y, c.X);
        }

        /// <summary>
        /// Transforms a latitude-longitude-based coordinate system coordinate in ECEF coordinates to WGS84 ECEF coordinates.
        /// Useful for transforming coordinates between sites and system/datum/geoid combinations.
        /// </summary>
        /// <param name="coordToConvert">A coordinate in the coordinate system's ECEF coordinates to be transformed.</param>
        /// <returns>The input coordinate transformed into WGS84 ECEF coordinates using the coordinate system.</returns>
        public Coordinate ECEFToWgs84ECEF(Coordinate coordToConvert)
        {
            // The assert only runs in debug builds. In release builds, non-latitude-longitude
            // systems pass straight through to Transform.
            Debug.Assert(IsLatitudeLongitudeSystem);
            return Transform(coordToConvert, CoordinateTypes.cttECEF, CoordinateTypes.cttWgs84ECEF);
        }
       
        #endregion

        #region RequiredSupportFiles

        /// <summary>
        /// A null list gives false and an empty list gives true. Files are checked on disk at call
        /// time, unlike IsValid, which is fixed at construction.
        /// </summary>
        public bool HasRequiredSupportFiles()
        {
            if (null == RequiredSupportFiles) return false;

            foreach (string file in RequiredSupportFiles)
            {
                // File.Exists returns false rather than throwing for null, malformed or
                // inaccessible paths, so such entries make the system invalid.
                if (!File.Exists(file)) return false;
            }

            return true;
        }
        #endregion

        #region Variables

        string _id;
        bool _isSystem;
        string _name;
        string _description;
        string _siteName;
        string _systemName;
        string _zoneName;
        string _datumName;
        string _geoidName;
        AngleUnits _angularCoordinateUnits;
        DistanceUnits _coordinateUnits;
        DistanceUnits _altitudeUnits;
        bool _usesGeoid;
        List<string> _requiredSupportFiles;
        bool _isLatitudeLongitudeSystem;
        bool _isASite;
        bool _isValid;

        /// <summary>
        /// This is owned by this instance. It is null when creation failed or after Dispose.
        /// </summary>
        ICoordinateTransformer _transformer = null;

        /// <summary>
        /// These prefixes are the only link between an ID and IsSystem or Name, so changing them
        /// breaks every stored ID.
        /// </summary>
        const string _systemPrefix = "S:";
        const string _userPrefix = "U:";

        #endregion
        /// <summary>
        /// Used to convert coordinate system to a string.
        /// </summary>
        /// <returns>The ID of the coordinate system.</returns>
        public override string ToString()
        {
            // Returns the prefixed ID, not Name or Description.
            return ID;
        }
    }
}
