using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;

using Brimeto.MGISSDK.Utilities;
using System.Reflection;

namespace Brimeto.MGISSDK.CoordinateSystems
{
	public class CoordinateSystemManager : IDisposable
	{
		private CSDLib.Database _database = null;
		private CSDLib.ICoordinateSystemRecord _latLongSystemRecord = null;
		private CSDLib.IZoneBasedSiteRecord _lastSiteRecord = null;
		private CSDLib.IZoneGroupRecord _lastZoneGroupRecord = null;
		private CSDLib.IZoneRecord _lastZoneRecord = null;

		#region Non Public
		/// <summary>
		/// Create an object with license from interop COM object
		/// </summary>
		/// <param name="progID">ProgID of the object</param>
		/// <param name="isGeodetic">True if geodetic DLL, must be false for CSD DLL</param>
		internal static object CreateLicensedObject(string progID, bool isGeodetic)
		{
			//Get IClassFactory2 interface guid
			Guid classFactory2IIDGuid = GetInterfaceGuid(typeof(IClassFactory2));

			// Create IClassFactory2 COM object
			Guid geodeticFactoryClsid; // Retrieve CLSID 
			CLSIDFromProgID(progID, out geodeticFactoryClsid);
			// IClassFactory2 is needed because only CreateInstanceLic accepts a license key. With
			// PreserveSig = false, a failing HRESULT from CoGetClassObject surfaces as an
			// exception instead of a null factory.
			IClassFactory2 cf2 = CoGetClassObject(ref geodeticFactoryClsid, INPROC_SERVER, 0, ref classFactory2IIDGuid);

			// Create licensed object
			object geoObject; 
			string license = isGeodetic? _gdtLicense :  _csdLicense;
			// The object is requested as IUnknown, so the caller casts the returned RCW to the
			// interface it needs. The geodetic and database components each take their own key.
			cf2.CreateInstanceLic(null, null, ref IID_IUnknown, license, out geoObject);

			return geoObject;
		}
		private static Guid GetInterfaceGuid(Type interfaceType)
		{
			GuidAttribute myAttribute = (GuidAttribute)Attribute.GetCustomAttribute(interfaceType, typeof(GuidAttribute));
			if (myAttribute == null)
				throw new Exception("Could not get interface from GUID");
			return new Guid(myAttribute.Value);
		}

		#endregion

		// Windows API's
		#region windows api

		[DllImport("ole32.dll")]
		static extern int CLSIDFromProgID([MarshalAs(UnmanagedType.LPWStr)] string lpszProgID,
			out Guid pclsid);


		public static Guid IID_IUnknown = new Guid("{00000000-0000-0000-C000-000000000046}");

		// CLSCTX value used in the activation call to determine the context in 
		// which the newly activated object should be executed (see the Platform 
		// SDK documentation for additional details). (Windows header file)
		private const int INPROC_SERVER = 0x1;

		// IClassFactory2 interface declaration
		[ComImport, Guid("B196B28F-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IClassFactory2
		{
			/// <summary>
			/// Declaration order must match the COM vtable: the three IClassFactory members first,
			/// then GetLicInfo, RequestLicKey and CreateInstanceLic. Reordering or removing a
			/// member makes calls land in the wrong slot.
			/// </summary>
			void CreateInstance(
				[In, MarshalAs(UnmanagedType.Interface)] object unused,
				[In] ref Guid refiid,
				[Out, MarshalAs(UnmanagedType.LPArray)] Object[] ppunk);

			void LockServer(int fLock);

			void GetLicInfo(
				[Out] IntPtr licInfo);

			void RequestLicKey(
				[In, MarshalAs(UnmanagedType.U4)] int dwReserved,
				[Out, MarshalAs(UnmanagedType.LPArray)] string[] pBstrKey);
		
			void CreateInstanceLic(
				[In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
				[In, MarshalAs(UnmanagedType.Interface)] object pUnkReserved,
				[In] ref Guid riid,
				[In, MarshalAs(UnmanagedType.BStr)] string bstrKey,
				[MarshalAs(UnmanagedType.Interface)] out object ppVal);
		};

		[DllImport("Ole32.dll", PreserveSig = false)]
		public static extern IClassFactory2 CoGetClassObject(
			[In] ref System.Guid clsid,
			int dwContext,
			int serverInfo,
			[In] ref System.Guid refiid);

		#endregion windows api


		// Names of the land survey products
		private const string _csdLicense = "Brimeto Coordinate System Database Component";
		private const string _gdtLicense = "Brimeto Core Geodetic Component";

		public CoordinateSystemManager()
		{
			CSDLib.WorkAreaDatabase wad = null;
			// The two try blocks are independent. A failed database read still lets the lat/long
			// template be built, and neither failure escapes the constructor, so callers must
			// check IsValid.
			try
			{
				wad = (CSDLib.WorkAreaDatabase)CreateLicensedObject("Brimeto.CoordinateSystemDatabase.WorkAreaDatabase", false);

                object dbPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Brimeto\\Share", "CurrentGeoDBFile", null);
                // A missing registry value leaves _database null without an exception, which makes
                // IsValid false.
                if (dbPath != null)
                {
                    string pathName = (string)dbPath;
                    _database = ((CSDLib.IDatabaseReader)wad).Read(pathName);
                }
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message);
				_database = null;
			}

			try
			{
				_latLongSystemRecord = (CSDLib.ICoordinateSystemRecord)CreateLicensedObject("Brimeto.CoordinateSystemDatabase.LatLongCoordinateSystem", false);
				if (_latLongSystemRecord == null)
					throw new Exception("Failed to create Brimeto.CoordinateSystemDatabase.LatLongCoordinateSystem");

                _latLongSystemRecord.Name = CoordinateSystem.LatitudeLongitudeSystemName;
				_latLongSystemRecord.Datum = (CSDLib.IDatumRecord)CreateLicensedObject("Brimeto.CoordinateSystemDatabase.WGS84DatumRecord", false);
				if (_latLongSystemRecord.Datum == null)
					throw new Exception("Failed to create Brimeto.CoordinateSystemDatabase.WGS84DatumRecord");
				// The datum must be assigned to the template before its ellipsoid can be set
				// through it. Each created object is checked so a failure is reported by name.
				_latLongSystemRecord.Datum.Ellipsoid = (CSDLib.EllipsoidRecord)CreateLicensedObject("Brimeto.CoordinateSystemDatabase.EllipsoidRecord", false);
				if (_latLongSystemRecord.Datum.Ellipsoid == null)
					throw new Exception("Failed to create Brimeto.CoordinateSystemDatabase.EllipsoidRecord");
				_latLongSystemRecord.Datum.Ellipsoid.Name = "World Geodetic System 1984";
				// 6378137.0 m and 6356752.3142 m are the WGS84 semi-major and semi-minor axes.
				_latLongSystemRecord.Datum.Ellipsoid.SetParameters(
					6378137.0,
					CSDLib.csdEllipsoidParameterizationTypes.csdEllipParamTypeAA,
					6356752.3142);
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message);
				_latLongSystemRecord = null;
			}
		}

		~CoordinateSystemManager()
		{
			Dispose();
		}

		public bool IsValid()
		{
			// Both the database and the lat/long template are required. Every call that builds or
			// loads records checks this first.
			return _database != null && _latLongSystemRecord != null;
		}

		/// <summary>
		/// Get the GeoData folder from the registry.
		/// </summary>
		/// <returns>The folder on succeess.  Otherwise, null.</returns>
		private string GetGeoDataFolder()
		{
			try
			{
				object geoDataFolder = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Brimeto\\Share", "CurrentGeoDataDirectory", null);
				if (geoDataFolder != null)
				{
					return (string)geoDataFolder;
				}
			}
			catch (Exception) { }

			return null;
		}

		#region IDisposable Members

		/// <summary>
		/// Release the unmanged database connection
		/// </summary>
		public void Dispose()
		{
			if (null != _latLongSystemRecord)
			{
				// Fields are nulled after release, so a second Dispose call, including the one
				// from the finalizer, does nothing for them.
				Marshal.ReleaseComObject(_latLongSystemRecord);
				_latLongSystemRecord = null;
			}

			if (null != _database)
			{
				Marshal.ReleaseComObject(_database);
				_database = null;
				GC.SuppressFinalize(this);
			}
		}

		#endregion

		#region coordinate system utilities

		/// <summary>
		/// Create a new CoordinateSystem instance.
		/// </summary>
		/// <param name="id">Id of the coordinate system</param>
		/// <param name="siteName">Site name, nullable</param>
		/// <param name="systemName">Coordinate System name, nullable - no datum/geoid but can have geoid</param>
		/// <param name="zoneName">Zone name with geoid and noneed datum. e.g. State plane</param>
		/// <param name="datumName">Datum name with geoid. It's for overriding default datum under the System or Zone</param>
		/// <param name="geoidName">Geoid name with datum. It's for overriding default geoid under the System or Zone</param>
		/// <param name="useGeoid">True to use geoid</param>
		/// <param name="angularCoordinateUnits">Angular unit</param>
		/// <param name="coordinateUnits">Coordinate unit</param>
		/// <param name="altitudeUnits">Altitude unit</param>
		/// <returns>New CoordinateSystem instance</returns>
		public CoordinateSystem GetCoordinateSystem(
			string id,
			string siteName,
			string systemName,
			string zoneName,
			string datumName,
			string geoidName,
			bool useGeoid,
			AngleUnits angularCoordinateUnits,
			DistanceUnits coordinateUnits,
			DistanceUnits altitudeUnits
			)
		{
			byte[] csib = GetCSIB(siteName, systemName, zoneName, datumName, geoidName, useGeoid, angularCoordinateUnits, coordinateUnits, altitudeUnits);
			if (csib == null) return null;
            return new CoordinateSystem(id, csib);
		}

		/// <summary>
		/// Get CSIB (Coordinate System Information Block) for lat/long WGS84.
		/// </summary>
		/// <returns>Byte array of the block</returns>
		public byte[] GetLatLongWgs84CSIB()
		{
			// This throws when the template failed to build, but returns null when writing the
			// block fails.
			if (_latLongSystemRecord == null || _latLongSystemRecord.Datum == null) throw new Exception("Failed to get Lat/Long WGS84 CSID");
			try
			{
				// Convert managed CoordinateSystem to CSDLib objects
				CSDLib.ICoordinateSystemRecord coordinateSystemRecord = ((CSDLib.ICoordinateSystemRecord)_latLongSystemRecord.Clone());
				CSDLib.IAZIParameters aziParameters = ((CSDLib.IAZIParameters)coordinateSystemRecord);
				aziParameters.HorizontalUnits = DistanceUnitsToCsdLengthUnits(DistanceUnits.Meters);
				aziParameters.AngleUnits = AngleUnitsToCsdAngleUnits(AngleUnits.Degrees);
				aziParameters.VerticalUnits = DistanceUnitsToCsdLengthUnits(DistanceUnits.Meters);
				aziParameters.HeightMode = CSDLib.csdHeightMode.csdHeightModeEllipsoid;

				// Create a coordinate system create an object, don't use GeoMaster or PocketBrimeto Coordinatecreator
				CSDLib.ICSIB csib = (CSDLib.ICSIB)CreateLicensedObject("Brimeto.CoordinateSystemDatabase.CSIB", false);
				// Datum and geoid arguments are null because the cloned template already holds the
				// WGS84 datum. Units are fixed to meters, degrees and ellipsoid heights.
				byte[] csibBytes = (byte[])csib.Write(coordinateSystemRecord, null, null);

				Marshal.ReleaseComObject(csib);
				return csibBytes;
			}
			catch (Exception) { return null; }
		}

		// Main function to generate coordinate system for CoordinateSystem class
		// This function generates new coordinate info systems(CSIB)
		/// <summary>
		/// Get CSIB (Coordinate System Information Block).
		/// </summary>
		/// <param name="siteName">Site name, nullable</param>
		/// <param name="systemName">Coordinate System name, nullable - no datum/geoid but can have geoid</param>
		/// <param name="zoneName">Zone name with geoid and noneed datum. e.g. State plane</param>
		/// <param name="datumName">Datum name with geoid. It's for overriding default datum under the System or Zone</param>
		/// <param name="geoidName">Geoid name with datum. It's for overriding default geoid under the System or Zone</param>
		/// <param name="useGeoid">True to use geoid</param>
		/// <param name="angularCoordinateUnits">Angular unit</param>
		/// <param name="coordinateUnits">Coordinate unit</param>
		/// <param name="altitudeUnits">Altitude unit</param>
		/// <returns>Byte array of the block</returns>
		public byte[] GetCSIB(
			string siteName,
			string systemName,
			string zoneName,
			string datumName,
			string geoidName,
			bool useGeoid,
			AngleUnits angularCoordinateUnits,
			DistanceUnits coordinateUnits,
			DistanceUnits altitudeUnits
			)
		{
			// This check sits outside the try, so an invalid manager throws. Lookup, cast or write
			// failures inside the try, including unknown names or unmapped units, return null.
			if (!IsValid()) throw new Exception("Coordinate System is invalid");
			try
			{
				// Get coordinate system record from CSD
				CSDLib.ICoordinateSystemRecord coordinateSystemRecord = null;
				CSDLib.IDatumRecord datumRecord = null;
				CSDLib.IGeoidRecord geoidRecord = null;
				if (!string.IsNullOrEmpty(siteName))
				{
					// A site fully defines the system, so combining it with any other name yields
					// null rather than an ambiguous block.
					if (!string.IsNullOrEmpty(systemName) || !string.IsNullOrEmpty(zoneName) ||
						!string.IsNullOrEmpty(datumName) || !string.IsNullOrEmpty(geoidName)) return null;
					// If site name is not null or empty, return CoordinateSystem by site name, not allow to combination
					coordinateSystemRecord = (CSDLib.ICoordinateSystemRecord)_database.Sites.Item(siteName);
					// A name in the site collection that does not resolve to a site record yields
					// null.
					if (coordinateSystemRecord.Type != CSDLib.csdRecordTypes.csdRecordTypeSite) return null;
					// Clone before the units are set on the record below, so the database's own
					// site record is never changed.
					coordinateSystemRecord = ((CSDLib.ICoordinateSystemRecord)coordinateSystemRecord.Clone());
				}
				else if (string.IsNullOrEmpty(systemName))
				{
					// Lat/Long WGS84
					coordinateSystemRecord = (CSDLib.ICoordinateSystemRecord)_latLongSystemRecord.Clone();
					if (!string.IsNullOrEmpty(datumName))
					{
						// In the lat/long case an overriding datum goes onto the cloned record
						// itself. In the zone case it is passed separately to Write.
						coordinateSystemRecord.Datum = (CSDLib.IDatumRecord)_database.Datums.Get(datumName, CSDLib.csdRecordTypes.csdRecordTypeDatum);
					}
					// A geoid name is only applied when useGeoid is set. Otherwise the template's
					// geoid stays as cloned.
					if (useGeoid)
					{
						if (!string.IsNullOrEmpty(geoidName))
						{
							coordinateSystemRecord.Geoid = (CSDLib.IGeoidRecord)_database.Geoids.Item(geoidName);
						}
					}
				}
				else
				{
					// If site is null or empty, return CoordinateSystem by System name, not allow to combination
					CSDLib.IZoneGroupRecord zoneGroup = (CSDLib.IZoneGroupRecord)_database.ZoneGroups.Item(systemName);
					// The zone is read from the named zone group and cloned before the datum,
					// geoid and unit overrides below are applied.
					coordinateSystemRecord = ((CSDLib.IZoneRecord)zoneGroup.Zones.Item(zoneName));
					coordinateSystemRecord = (CSDLib.ICoordinateSystemRecord)coordinateSystemRecord.Clone();

					// An empty datum name keeps the zone's own datum. A non-empty one is looked up
					// and passed to Write alongside the zone record.
					if (string.IsNullOrEmpty(datumName))
					{
						datumRecord = coordinateSystemRecord.Datum;
					}
					else
					{
						datumRecord = (CSDLib.IDatumRecord)_database.Datums.Get(datumName, CSDLib.csdRecordTypes.csdRecordTypeDatum);
					}
					if (useGeoid)
					{
						// By default geoid is overridden and saved in zone record
						// In Geomaster, if geoid name is not changed in geoid dropdown list, geoid name will be null or empty
						// Treat geoid name as null or empty here because geoid is already based on the zone
						if (string.IsNullOrEmpty(geoidName))
						{
							geoidRecord = coordinateSystemRecord.Geoid;
						}
						else
						{
							geoidRecord = (CSDLib.IGeoidRecord)_database.Geoids.Item(geoidName);
						}
					}
					else
					{
						// Without a geoid the clone's geoid is cleared, so the block carries no
						// geoid reference. HeightMode below switches to ellipsoid heights.
						coordinateSystemRecord.Geoid = null;
					}
				}

				// Convert managed CoordinateSystem to CSDLib objects
				CSDLib.IAZIParameters aziParameters = ((CSDLib.IAZIParameters)coordinateSystemRecord);
				aziParameters.HorizontalUnits = DistanceUnitsToCsdLengthUnits(coordinateUnits);
				aziParameters.AngleUnits = AngleUnitsToCsdAngleUnits(angularCoordinateUnits);
				aziParameters.VerticalUnits = DistanceUnitsToCsdLengthUnits(altitudeUnits);
				// HeightMode always follows useGeoid, even if the record still holds a geoid.
				aziParameters.HeightMode = useGeoid ? CSDLib.csdHeightMode.csdHeightModeGeoid : CSDLib.csdHeightMode.csdHeightModeEllipsoid;

				// Create a coordinate system create an object, don't use GeoMaster or PocketBrimeto Coordinatecreator
				CSDLib.ICSIB csib = (CSDLib.ICSIB)CreateLicensedObject("Brimeto.CoordinateSystemDatabase.CSIB", false);
				// datumRecord and geoidRecord stay null in the site and lat/long cases, where the
				// record itself carries them.
				byte[] csibBytes = (byte[])csib.Write(coordinateSystemRecord, datumRecord, geoidRecord);

				// The CSIB writer is released on success only. The byte array returned by Write no
				// longer depends on it.
				Marshal.ReleaseComObject(csib);
				return csibBytes;
			}
			catch (Exception) { return null; }
		}

		/// <summary>
		/// Get CoordinateTransformer instance for the CoordinateSystem
		/// </summary>
		/// <param name="csibData">Byte array of the block</param>
		/// <returns>CoordinateTransformer instance for the CoordinateSystem</returns>
		internal COREGDTLib.ICoordinateTransformer GetCoordinateTransformer(byte[] csibData)
		{
			// Create licensed coordinate transformer object
			COREGDTLib.ICoordinateTransformer ct = (COREGDTLib.ICoordinateTransformer)CreateLicensedObject("Brimeto.Core.Geodetic.CoordinateTransformer", true);
			object rmsErrors=null;
			// A load result other than OK releases the transformer and returns null. On success
			// the returned object is not kept here, so the caller holds the only reference.
			COREGDTLib.CSIBErrorCodes error = ct.LoadCSIB(csibData, out rmsErrors);
			if (COREGDTLib.CSIBErrorCodes.CSIB_ERROR_OK != error)
			{
				// failed to load CSIB
				Debug.WriteLine(string.Format("Failed to create transformer - {0}", rmsErrors.ToString()));
				Marshal.ReleaseComObject(ct);
				return null;
			}
			return ct;
		}
		#endregion

		#region retrieve the underlying data

		internal void GetProperties(
			byte[] csibData,
			out string siteName,
			out string systemName,
			out string zoneName,
			out string datumName,
			out string geoidName,
			out bool usesGeoid,
			out AngleUnits angularCoordinateUnits,
			out DistanceUnits coordinateUnits,
			out DistanceUnits altitudeUnits,
			out List<string> requiredSupportFiles
			)
		{
			// Create a coordinate system create an object, don't use GeoMaster or PocketBrimeto Coordinatecreator
			CSDLib.ICSIB csib = (CSDLib.ICSIB)CreateLicensedObject("Brimeto.CoordinateSystemDatabase.CSIB", false);
			CSDLib.IRecord csibRecord = csib.Read(csibData);

			// Every string output starts empty, so a field the block does not carry comes back as
			// an empty string, never null.
			siteName = string.Empty;
			systemName = string.Empty;
			zoneName = string.Empty;
			datumName = string.Empty;
			geoidName = string.Empty;
            requiredSupportFiles = new List<string>();

			CSDLib.IDatumRecord datumRecord = null;
			CSDLib.IGeoidRecord geoidRecord = null;

			// The record type picks which names are filled. A plain coordinate system record, as
			// written for lat/long, gives only datum and geoid. A site gives site, system and
			// zone. Any other record is treated as a zone when it can be cast to one.
			if (csibRecord.Type == CSDLib.csdRecordTypes.csdRecordTypeCoordinateSystem)
			{
				// Lat/Long WGS84
				CSDLib.ICoordinateSystemRecord coordinateSystemRecord = ((CSDLib.ICoordinateSystemRecord)csibRecord);
				datumRecord = coordinateSystemRecord.Datum;
				geoidRecord = coordinateSystemRecord.Geoid;
			}
			else if (csibRecord.Type == CSDLib.csdRecordTypes.csdRecordTypeSite)
			{
				// Site
				CSDLib.IZoneBasedSiteRecord siteRecord = ((CSDLib.IZoneBasedSiteRecord)csibRecord);
				siteName = siteRecord.Name;
                AddRequiredSupportFilesForRecord(siteRecord, ref requiredSupportFiles);

				CSDLib.IZoneRecord zoneRecord = siteRecord.Zone;
				systemName = ((CSDLib.IZoneGroupRecord)zoneRecord.Group).Name;
				zoneName = zoneRecord.Name;
                AddRequiredSupportFilesForRecord(zoneRecord, ref requiredSupportFiles);

				// A site without its own datum falls back to its zone's datum.
				datumRecord = siteRecord.Datum != null ? siteRecord.Datum : siteRecord.Zone.Datum;
				// The site's geoid is used only when it has one and is not flagged to take the
				// zone's. Otherwise the zone's geoid is reported.
				geoidRecord = (siteRecord.Geoid != null && !siteRecord.GetGeoidFromZone) ? siteRecord.Geoid : siteRecord.Zone.Geoid;
			}
			else
			{
				// Zone
				CSDLib.IZoneRecord zoneRecord = csibRecord as CSDLib.IZoneRecord;
				if (zoneRecord != null)
				{
					systemName = ((CSDLib.IZoneGroupRecord)zoneRecord.Group).Name;
					zoneName = zoneRecord.Name;
					AddRequiredSupportFilesForRecord(zoneRecord, ref requiredSupportFiles);

					datumRecord = zoneRecord.Datum;
					geoidRecord = zoneRecord.Geoid;
				}
			}

			// datum and geoid parameters
			if (datumRecord != null)
			{
				datumName = datumRecord.Name;
                AddRequiredSupportFilesForRecord(datumRecord, ref requiredSupportFiles);
			}
			if (geoidRecord != null)
			{
				geoidName = geoidRecord.Name;
                AddRequiredSupportFilesForRecord(geoidRecord, ref requiredSupportFiles);
			}

			// unit parameters
			CSDLib.IAZIParameters aziParameters = ((CSDLib.IAZIParameters)csibRecord);
			// A unit in the block that has no entry in the maps throws ArgumentOutOfRangeException
			// from here.
			angularCoordinateUnits = CsdAngleUnitsToAngleUnits(aziParameters.AngleUnits);
			coordinateUnits = CsdLengthUnitsToDistanceUnits(aziParameters.HorizontalUnits);
			altitudeUnits = CsdLengthUnitsToDistanceUnits(aziParameters.VerticalUnits);
			// usesGeoid reflects only HeightMode, independent of whether a geoid name was found.
			usesGeoid = aziParameters.HeightMode == CSDLib.csdHeightMode.csdHeightModeGeoid;

			// release resources
			Marshal.ReleaseComObject(csib);
		}

        private void AddRequiredSupportFilesForRecord(CSDLib.IRecord record, ref List<string> requiredSupportFiles)
        {
            if (record != null)
            {
                CSDLib.IRequiredSupportFiles supportFilesSource = (CSDLib.IRequiredSupportFiles)record;
                if (supportFilesSource != null)
                {
                    string path;
                    // Returned file names are joined to the folder reported in path. A null list
                    // adds nothing.
                    string[] files = (string[])supportFilesSource.GetRequiredSupportFiles(true, false, out path);
                    if (files != null)
                    {
                        foreach (string file in files)
                        {
                            requiredSupportFiles.Add(Path.Combine(path, file));
                        }
                    }
                }
            }
        }
        #endregion

		#region cached retrieved objects
		public string[] GetSites()
		{
			return GetNames(_database.Sites);
		}
		public string[] GetZoneGroups()
		{
			return GetNames(_database.ZoneGroups);
		}
		public string[] GetZones(string zoneGroupName)
		{
			if (!IsValid()) throw new Exception("Coordinate System is invalid");
			CSDLib.IZoneGroupRecord zoneGroupRecord = null;
			CSDLib.IRecordCollection zoneRecords = null;
			// Only the last zone group is cached. An unknown group name leaves the cache
			// unchanged, and zoneRecords stays null, so the result is an empty array.
			if (null == _lastZoneGroupRecord || _lastZoneGroupRecord.Name != zoneGroupName)
			{
				try
				{
					zoneGroupRecord = (CSDLib.IZoneGroupRecord)_database.ZoneGroups.Item(zoneGroupName);
				}
				catch (Exception) { }
				if (zoneGroupRecord != null)
				{
					_lastZoneGroupRecord = zoneGroupRecord;
					zoneRecords = _lastZoneGroupRecord.Zones;
					_lastZoneRecord = null;	// clear the zone record
				}
			}
			else
			{
				zoneRecords = _lastZoneGroupRecord.Zones;
			}
			return GetNames(zoneRecords);
		}
		public string[] GetDatums()
		{
			return GetNames(_database.Datums);
		}
		public string[] GetGeoids()
		{
            List<string> geoidCollection = new List<string>();
            string geoidGridFolder = GetGeoDataFolder();
            if (!string.IsNullOrEmpty(geoidGridFolder))
            {
                // Only grid geoids whose grid file exists in the data folder are listed. Other
                // geoid record types are never listed, and a missing folder gives an empty array.
                foreach (CSDLib.IRecord record in GetRecords(_database.Geoids))
                {
                    CSDLib.IGridGeoidRecord gridGeoidRecord = record as CSDLib.IGridGeoidRecord;
                    if (gridGeoidRecord != null)
                    {
                        string gridFileName = System.IO.Path.Combine(geoidGridFolder, gridGeoidRecord.GridFileName);
                        if (System.IO.File.Exists(gridFileName))
                            geoidCollection.Add(record.Name);
                    }
                }
            }
			return geoidCollection.ToArray();
		}
		private List<CSDLib.IRecord> GetRecords(CSDLib.IRecordCollection recordCollection)
		{
			List<CSDLib.IRecord> items = new List<CSDLib.IRecord>();
			if (recordCollection != null)
			{
				// The record collection is indexed from 1 to Count inclusive. Hidden records are
				// skipped, and a null collection gives an empty list.
				for (int i = 1; i <= recordCollection.Count; i++)
				{
					CSDLib.IRecord item = recordCollection.Item(i);
					if (!item.Hidden)
						items.Add(item);
				}
			}
			return items;
		}
		private string[] GetNames(CSDLib.IRecordCollection recordCollection)
		{
			List<string> names = new List<string>();
			foreach (CSDLib.IRecord item in GetRecords(recordCollection))
				names.Add(item.Name);
			return names.ToArray();
		}

		public string GetDefinedDatumForZone(string zoneGroupName, string zoneName)
		{
			// An empty string means the zone could not be loaded or has no datum.
			string datumName = "";
			if(LoadZone(zoneGroupName, zoneName))
				if(_lastZoneRecord.Datum != null) datumName = _lastZoneRecord.Datum.Name;
			return datumName;
		}

		public string GetDefinedGeoidForZone(string zoneGroupName, string zoneName)
		{
			string geoidName = "";
			if(LoadZone(zoneGroupName, zoneName))
				if(_lastZoneRecord.Geoid != null) geoidName = _lastZoneRecord.Geoid.Name;
			return geoidName;
		}

		public DistanceUnits GetCoordinateUnitsForZone(string zoneGroupName, string zoneName)
		{
			CSDLib.IAZIParameters aziParameters = null;
			if(LoadZone(zoneGroupName, zoneName))
				aziParameters = (CSDLib.IAZIParameters)_lastZoneRecord;
			return aziParameters != null ? CsdLengthUnitsToDistanceUnits(aziParameters.HorizontalUnits) : DistanceUnits.Meters;
		}

		public DistanceUnits GetAltitudeUnitsForZone(string zoneGroupName, string zoneName)
		{
			CSDLib.IAZIParameters aziParameters = null;
			if(LoadZone(zoneGroupName, zoneName))
				aziParameters = (CSDLib.IAZIParameters)_lastZoneRecord;
			return aziParameters != null ? CsdLengthUnitsToDistanceUnits(aziParameters.VerticalUnits) : DistanceUnits.Meters;
		}

		public string GetDefinedZoneGroupForSite(string siteName)
		{
			string zoneGroupName = "";
			if (LoadSite(siteName))
				if (_lastSiteRecord.Zone != null) zoneGroupName = ((CSDLib.IZoneGroupRecord)_lastSiteRecord.Zone.Group).Name;
			return zoneGroupName;
		}

		public string GetDefinedZoneForSite(string siteName)
		{
			string zoneName = "";
			if (LoadSite(siteName))
				if (_lastSiteRecord.Zone != null) zoneName = _lastSiteRecord.Zone.Name;
			return zoneName;
		}

		public string GetDefinedDatumForSite(string siteName)
		{
			string datumName = "";
			// The site's own datum wins. Otherwise the zone's datum is used, and an empty string
			// is returned if neither exists.
			if (LoadSite(siteName))
				if (_lastSiteRecord.Datum != null)
					datumName = _lastSiteRecord.Datum.Name;
				else if (_lastSiteRecord.Zone != null && _lastSiteRecord.Zone.Datum != null)
					datumName = _lastSiteRecord.Zone.Datum.Name;
			return datumName;
		}

		public string GetDefinedGeoidForSite(string siteName)
		{
			string geoidName = "";
			if (LoadSite(siteName))
				if (_lastSiteRecord.Geoid != null && !_lastSiteRecord.GetGeoidFromZone)
					geoidName = _lastSiteRecord.Geoid.Name;
				else if(_lastSiteRecord.Zone != null && _lastSiteRecord.Zone.Geoid != null)
					geoidName = _lastSiteRecord.Zone.Geoid.Name;
			return geoidName;
		}
		private bool LoadZone(string zoneGroupName, string zoneName)
		{
			if (!IsValid()) throw new Exception("Coordinate System is invalid");
			CSDLib.IZoneGroupRecord zoneGroupRecord = null;
			CSDLib.IRecordCollection zoneRecords = null;
			if (null == _lastZoneGroupRecord || _lastZoneGroupRecord.Name != zoneGroupName)
			{
				try
				{
					zoneGroupRecord = (CSDLib.IZoneGroupRecord)_database.ZoneGroups.Item(zoneGroupName);
				}
				catch (Exception) { }
				if (zoneGroupRecord != null)
				{
					_lastZoneGroupRecord = zoneGroupRecord;
					zoneRecords = _lastZoneGroupRecord.Zones;
					// Zone names can repeat across groups, so after switching groups a cached zone
					// with the same name must not be reused. Clearing it forces a fresh lookup
					// below.
					_lastZoneRecord = null;	// clear the zone record
				}
				else
					_lastZoneRecord = null;
			}
			else
			{
				zoneRecords = _lastZoneGroupRecord.Zones;
			}
			CSDLib.IZoneRecord zoneRecord = null;
			if (null == _lastZoneRecord || _lastZoneRecord.Name != zoneName)
			{
				if (zoneRecords != null)
				{
					try
					{
						zoneRecord = (CSDLib.IZoneRecord)(zoneRecords.Item(zoneName));
					}
					catch (Exception) { }
					if (zoneRecord != null)
					{
						_lastZoneRecord = zoneRecord;
					}
				}
			}
			else
			{
				zoneRecord = _lastZoneRecord;
			}
			return zoneRecord != null;
		}
		private bool LoadSite(string siteName)
		{
			if (!IsValid()) throw new Exception("Coordinate System is invalid");
			CSDLib.IZoneBasedSiteRecord siteRecord = null;
			// The last site is cached by name. A failed lookup keeps the previous cache and
			// returns false.
			if (null == _lastSiteRecord || _lastSiteRecord.Name != siteName)
			{
				try
				{
					siteRecord = (CSDLib.IZoneBasedSiteRecord)(_database.Sites.Item(siteName));
				}
				catch (Exception) { }

				if (siteRecord != null)
				{
					_lastSiteRecord = siteRecord;
				}
			}
			else
			{
				siteRecord = _lastSiteRecord;
			}
			return siteRecord != null;
		}

		#endregion

		#region coordinate unit map

		private static Dictionary<AngleUnits, CSDLib.csdAngleUnits> _angularCoordinateUnitsMap = new Dictionary<AngleUnits, CSDLib.csdAngleUnits>
		{
			{AngleUnits.Degrees, CSDLib.csdAngleUnits.csdAngleUnitsDegrees},
			{AngleUnits.Radians, CSDLib.csdAngleUnits.csdAngleUnitsRadians},
		};

		private static Dictionary<DistanceUnits, CSDLib.csdLengthUnits> _coordinateUnitsMap = new Dictionary<DistanceUnits, CSDLib.csdLengthUnits>
		{
			{ DistanceUnits.Meters, CSDLib.csdLengthUnits.csdLengthUnitsMeters },
			{ DistanceUnits.Feet, CSDLib.csdLengthUnits.csdLengthUnitsIntFeet },
			{ DistanceUnits.Inches, CSDLib.csdLengthUnits.csdLengthUnitsIntInches },
			{ DistanceUnits.Yards, CSDLib.csdLengthUnits.csdLengthUnitsYards },
			{ DistanceUnits.Kilometers, CSDLib.csdLengthUnits.csdLengthUnitsKilometers },
			{ DistanceUnits.Miles, CSDLib.csdLengthUnits.csdLengthUnitsMiles },
			{ DistanceUnits.NauticalMiles, CSDLib.csdLengthUnits.csdLengthUnitsNauticalMiles },
			{ DistanceUnits.USSurveyFeet, CSDLib.csdLengthUnits.csdLengthUnitsUsFeet },
			{ DistanceUnits.Millimeters, CSDLib.csdLengthUnits.csdLengthUnitsMillimeters },
			{ DistanceUnits.NamibianMeters, CSDLib.csdLengthUnits.csdLengthUnitsNamibMeters },
			{ DistanceUnits.Chains, CSDLib.csdLengthUnits.csdLengthUnitsChains },
			{ DistanceUnits.Links, CSDLib.csdLengthUnits.csdLengthUnitsLinks },
			{ DistanceUnits.Centimeters, CSDLib.csdLengthUnits.csdLengthUnitsCenitmeters },
		};

		/// <summary>
		/// Returns an array of AngleUnits.
		/// </summary>
		public static AngleUnits[] AngularCoordinateDistanceUnits()
		{
			// The arrays list exactly the units the maps can convert. Adding a unit to a map makes
			// it available here.
			AngleUnits[] angleUnitArray = new AngleUnits[_angularCoordinateUnitsMap.Keys.Count];
			_angularCoordinateUnitsMap.Keys.CopyTo(angleUnitArray, 0);

			return angleUnitArray;
		}

		/// <summary>
		/// Returns an array of DistanceUnits.
		/// </summary>
		public static DistanceUnits[] CoordinateDistanceUnits()
		{
			DistanceUnits[] distanceUnitArray = new DistanceUnits[_coordinateUnitsMap.Keys.Count];
			_coordinateUnitsMap.Keys.CopyTo(distanceUnitArray, 0);

			return distanceUnitArray;
		}

		private CSDLib.csdAngleUnits AngleUnitsToCsdAngleUnits(AngleUnits angleUnit)
		{
			// The indexer throws KeyNotFoundException for an unmapped unit. Inside GetCSIB this
			// becomes a null result.
			return _angularCoordinateUnitsMap[angleUnit];
		}

		private CSDLib.csdLengthUnits DistanceUnitsToCsdLengthUnits(DistanceUnits distanceUnit)
		{
			return _coordinateUnitsMap[distanceUnit];
		}

		private AngleUnits CsdAngleUnitsToAngleUnits(CSDLib.csdAngleUnits csdAngleUnit)
		{			
			//Note, currently the translation does not have to be two-way
			foreach (AngleUnits angleUnit in _angularCoordinateUnitsMap.Keys)
			{
				if (_angularCoordinateUnitsMap[angleUnit] == csdAngleUnit)
					return angleUnit;
			}

			throw new ArgumentOutOfRangeException();
		}

		private DistanceUnits CsdLengthUnitsToDistanceUnits(CSDLib.csdLengthUnits csdLengthUnit)
		{
			//Note, currently the translation does not have to be two-way
			foreach (DistanceUnits distanceUnit in _coordinateUnitsMap.Keys)
			{
				if (_coordinateUnitsMap[distanceUnit] == csdLengthUnit)
					return distanceUnit;
			}

			throw new ArgumentOutOfRangeException();
		}
		#endregion coordinate unit map
	}
}
