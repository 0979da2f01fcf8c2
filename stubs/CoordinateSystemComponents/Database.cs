// Stand-in for the database classes of the coordinate system database component (CSDLib): reads the plain text database described in CoordinateSystemDatabase.txt.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using CoordinateSystemComponents;

namespace CSDLib
{
	[Guid("6FDC28D6-F70A-4127-9031-3FEE2183A281")]
	public class WorkAreaDatabaseClass : WorkAreaDatabase, IDatabaseReader
	{
		public Database Read(string fileName)
		{
			// Made through COM, as the component makes its objects, so the caller holds a COM object.
			Database database = (Database)ClassObjects.CreateInstance(typeof(DatabaseClass).GUID);
			((IDatabaseFile)database).Load(fileName);
			return database;
		}
	}

	[Guid("464FD34B-6D85-4745-BF65-E8BF00EAA6C9")]
	public class DatabaseClass : Database, IDatabaseFile
	{
		private readonly RecordCollectionClass _sites = new RecordCollectionClass();
		private readonly RecordCollectionClass _zoneGroups = new RecordCollectionClass();
		private readonly RecordCollectionClass _datums = new RecordCollectionClass();
		private readonly RecordCollectionClass _geoids = new RecordCollectionClass();

		public IRecordCollection Sites { get { return _sites; } }
		public IRecordCollection ZoneGroups { get { return _zoneGroups; } }
		public IRecordCollection Datums { get { return _datums; } }
		public IRecordCollection Geoids { get { return _geoids; } }

		/// <summary>
		/// Reads one record a line, fields separated by tabs; blank lines and lines starting
		/// with # are skipped. A record refers only to records on lines above it.
		/// </summary>
		public void Load(string fileName)
		{
			int lineNumber = 0;
			foreach (string line in File.ReadAllLines(fileName))
			{
				lineNumber++;
				if (line.Trim().Length == 0 || line.StartsWith("#"))
					continue;
				string[] fields = line.Split('\t');
				try
				{
					AddRecord(fields);
				}
				catch (Exception ex)
				{
					throw new FormatException(string.Format("{0}({1}): {2}", fileName, lineNumber, ex.Message), ex);
				}
			}
		}

		private void AddRecord(string[] fields)
		{
			switch (fields[0])
			{
				case "datum":
					// datum, name, ellipsoid name, semi-major axis, semi-minor axis
					CheckFieldCount(fields, 5);
					EllipsoidRecordClass ellipsoid = new EllipsoidRecordClass { Name = fields[2] };
					ellipsoid.SetParameters(ParseDouble(fields[3]), csdEllipsoidParameterizationTypes.csdEllipParamTypeAA, ParseDouble(fields[4]));
					_datums.Add(new DatumRecordClass { Name = fields[1], Ellipsoid = ellipsoid });
					break;
				case "zonegroup":
					// zonegroup, name
					CheckFieldCount(fields, 2);
					_zoneGroups.Add(new ZoneGroupRecordClass { Name = fields[1] });
					break;
				case "zone":
					// zone, zone group, name, datum, projection, origin latitude, central meridian,
					// scale factor, false easting, false northing
					CheckFieldCount(fields, 10);
					if (fields[4] != "TransverseMercator")
						throw new FormatException("Unknown projection " + fields[4]);
					ZoneRecordClass zone = new ZoneRecordClass
					{
						Name = fields[2],
						Datum = (IDatumRecord)_datums.Get(fields[3], csdRecordTypes.csdRecordTypeDatum),
						OriginLatitude = ParseDouble(fields[5]),
						CentralMeridian = ParseDouble(fields[6]),
						ScaleFactor = ParseDouble(fields[7]),
						FalseEasting = ParseDouble(fields[8]),
						FalseNorthing = ParseDouble(fields[9]),
					};
					((ZoneGroupRecordClass)_zoneGroups.Item(fields[1])).AddZone(zone);
					break;
				case "site":
					// site, name, zone group, zone
					CheckFieldCount(fields, 4);
					IZoneGroupRecord group = (IZoneGroupRecord)_zoneGroups.Item(fields[2]);
					_sites.Add(new ZoneBasedSiteRecordClass { Name = fields[1], Zone = (IZoneRecord)group.Zones.Item(fields[3]) });
					break;
				default:
					throw new FormatException("Unknown record " + fields[0]);
			}
		}

		private static void CheckFieldCount(string[] fields, int count)
		{
			if (fields.Length != count)
				throw new FormatException(string.Format("A {0} record has {1} fields, not {2}", fields[0], fields.Length, count));
		}

		private static double ParseDouble(string text)
		{
			return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
