// Stand-in for the record classes of the coordinate system database component (CSDLib).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CSDLib
{
	public abstract class RecordBase : IRecord, IRequiredSupportFiles
	{
		private readonly csdRecordTypes _type;

		protected RecordBase(csdRecordTypes type)
		{
			_type = type;
		}

		public string Name { get; set; }
		public csdRecordTypes Type { get { return _type; } }
		public bool Hidden { get; set; }

		/// <summary>
		/// The stand-in's database holds no grid-based records, so no record needs a support file.
		/// </summary>
		public object GetRequiredSupportFiles(bool required, bool optional, out string folder)
		{
			folder = string.Empty;
			return new string[0];
		}
	}

	public class RecordCollectionClass : IRecordCollection
	{
		private readonly List<IRecord> _records = new List<IRecord>();

		internal void Add(IRecord record)
		{
			_records.Add(record);
		}

		public int Count { get { return _records.Count; } }

		public IRecord Item(int index)
		{
			if (index < 1 || index > _records.Count)
				throw new ArgumentOutOfRangeException("index");
			return _records[index - 1];
		}

		public IRecord Item(string name)
		{
			foreach (IRecord record in _records)
				if (record.Name == name)
					return record;
			throw new ArgumentException("No record named " + name, "name");
		}

		public IRecord Get(string name, csdRecordTypes type)
		{
			foreach (IRecord record in _records)
				if (record.Name == name && record.Type == type)
					return record;
			throw new ArgumentException("No " + type + " record named " + name, "name");
		}
	}

	public abstract class CoordinateSystemRecordBase : RecordBase, ICoordinateSystemRecord, IAZIParameters
	{
		protected CoordinateSystemRecordBase(csdRecordTypes type) : base(type)
		{
			AngleUnits = csdAngleUnits.csdAngleUnitsDegrees;
			HeightMode = csdHeightMode.csdHeightModeEllipsoid;
			HorizontalUnits = csdLengthUnits.csdLengthUnitsMeters;
			VerticalUnits = csdLengthUnits.csdLengthUnitsMeters;
		}

		public IDatumRecord Datum { get; set; }
		public IGeoidRecord Geoid { get; set; }
		public csdAngleUnits AngleUnits { get; set; }
		public csdHeightMode HeightMode { get; set; }
		public csdLengthUnits HorizontalUnits { get; set; }
		public csdLengthUnits VerticalUnits { get; set; }

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[Guid("1EBEA163-0F1B-4CE4-B89E-F895CA9DB60A")]
	public class LatLongCoordinateSystemClass : CoordinateSystemRecordBase
	{
		public LatLongCoordinateSystemClass() : base(csdRecordTypes.csdRecordTypeCoordinateSystem)
		{
		}
	}

	/// <summary>
	/// A Transverse Mercator zone: angles in degrees, false origin in meters.
	/// </summary>
	public class ZoneRecordClass : CoordinateSystemRecordBase, IZoneRecord
	{
		public ZoneRecordClass() : base(csdRecordTypes.csdRecordTypeZone)
		{
		}

		public IRecord Group { get; set; }
		public double OriginLatitude { get; set; }
		public double CentralMeridian { get; set; }
		public double ScaleFactor { get; set; }
		public double FalseEasting { get; set; }
		public double FalseNorthing { get; set; }
	}

	/// <summary>
	/// A site on a zone, with the zone's datum and geoid.
	/// </summary>
	public class ZoneBasedSiteRecordClass : CoordinateSystemRecordBase, IZoneBasedSiteRecord
	{
		public ZoneBasedSiteRecordClass() : base(csdRecordTypes.csdRecordTypeSite)
		{
			GetGeoidFromZone = true;
		}

		public IZoneRecord Zone { get; set; }
		public bool GetGeoidFromZone { get; set; }
	}

	public class ZoneGroupRecordClass : RecordBase, IZoneGroupRecord
	{
		private readonly RecordCollectionClass _zones = new RecordCollectionClass();

		public ZoneGroupRecordClass() : base(csdRecordTypes.csdRecordTypeZoneGroup)
		{
		}

		public IRecordCollection Zones { get { return _zones; } }

		internal void AddZone(ZoneRecordClass zone)
		{
			zone.Group = this;
			_zones.Add(zone);
		}
	}

	public class DatumRecordClass : RecordBase, IDatumRecord
	{
		public DatumRecordClass() : base(csdRecordTypes.csdRecordTypeDatum)
		{
		}

		public EllipsoidRecord Ellipsoid { get; set; }
	}

	/// <summary>
	/// The WGS 1984 datum; its ellipsoid is set by the caller.
	/// </summary>
	[Guid("D7A1DEDE-8397-44F8-A158-38A1CA31FA06")]
	public class WGS84DatumRecordClass : DatumRecordClass
	{
		public WGS84DatumRecordClass()
		{
			Name = "WGS 1984";
		}
	}

	[Guid("4B32DE9F-F292-48CF-82FB-FFE69308CB1F")]
	public class EllipsoidRecordClass : RecordBase, EllipsoidRecord, IEllipsoidParameters
	{
		public EllipsoidRecordClass() : base(csdRecordTypes.csdRecordTypeEllipsoid)
		{
		}

		public double SemiMajorAxis { get; private set; }
		public double SemiMinorAxis { get; private set; }

		public void SetParameters(double parameter1, csdEllipsoidParameterizationTypes type, double parameter2)
		{
			if (type != csdEllipsoidParameterizationTypes.csdEllipParamTypeAA)
				throw new ArgumentOutOfRangeException("type");
			if (!(parameter1 > 0) || !(parameter2 > 0) || parameter2 > parameter1)
				throw new ArgumentException("The axes must be positive, the semi-minor no longer than the semi-major.");
			SemiMajorAxis = parameter1;
			SemiMinorAxis = parameter2;
		}
	}
}
