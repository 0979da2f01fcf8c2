// Stand-in for the coordinate system block class of the coordinate system database component (CSDLib): a block is the UTF-8 text of name=value lines, one self-contained system.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace CSDLib
{
	[Guid("F38D5723-75D1-4ED8-A1F7-FF31ED3BD538")]
	public class CSIBClass : ICSIB
	{
		public object Write(ICoordinateSystemRecord record, IDatumRecord datum, IGeoidRecord geoid)
		{
			if (record == null)
				throw new ArgumentNullException("record");
			if (geoid != null || record.Geoid != null)
				throw new NotSupportedException("The stand-in has no geoid models.");

			CsibBlock block = new CsibBlock();
			block["type"] = record.Type.ToString();
			block["name"] = record.Name;
			IZoneRecord zone = null;
			if (record.Type == csdRecordTypes.csdRecordTypeSite)
			{
				IZoneBasedSiteRecord site = (IZoneBasedSiteRecord)record;
				zone = site.Zone;
				datum = datum ?? site.Datum ?? zone.Datum;
			}
			else if (record.Type == csdRecordTypes.csdRecordTypeZone)
			{
				zone = (IZoneRecord)record;
			}
			datum = datum ?? record.Datum;
			if (zone != null)
			{
				ZoneRecordClass tm = (ZoneRecordClass)zone;
				block["group"] = tm.Group.Name;
				block["zone"] = tm.Name;
				block.SetDouble("originlatitude", tm.OriginLatitude);
				block.SetDouble("centralmeridian", tm.CentralMeridian);
				block.SetDouble("scalefactor", tm.ScaleFactor);
				block.SetDouble("falseeasting", tm.FalseEasting);
				block.SetDouble("falsenorthing", tm.FalseNorthing);
			}
			if (datum == null || datum.Ellipsoid == null)
				throw new ArgumentException("The system has no datum with an ellipsoid.");
			IEllipsoidParameters axes = (IEllipsoidParameters)datum.Ellipsoid;
			block["datum"] = datum.Name;
			block["ellipsoid"] = datum.Ellipsoid.Name;
			block.SetDouble("semimajoraxis", axes.SemiMajorAxis);
			block.SetDouble("semiminoraxis", axes.SemiMinorAxis);

			IAZIParameters units = (IAZIParameters)record;
			block["angleunits"] = units.AngleUnits.ToString();
			block["horizontalunits"] = units.HorizontalUnits.ToString();
			block["verticalunits"] = units.VerticalUnits.ToString();
			block["heightmode"] = units.HeightMode.ToString();
			return block.ToBytes();
		}

		public IRecord Read(object csib)
		{
			CsibBlock block = CsibBlock.FromBytes((byte[])csib);
			EllipsoidRecordClass ellipsoid = new EllipsoidRecordClass { Name = block["ellipsoid"] };
			ellipsoid.SetParameters(block.GetDouble("semimajoraxis"), csdEllipsoidParameterizationTypes.csdEllipParamTypeAA, block.GetDouble("semiminoraxis"));
			DatumRecordClass datum = new DatumRecordClass { Name = block["datum"], Ellipsoid = ellipsoid };

			CoordinateSystemRecordBase record;
			csdRecordTypes type = block.GetEnum<csdRecordTypes>("type");
			if (type == csdRecordTypes.csdRecordTypeCoordinateSystem)
			{
				record = new LatLongCoordinateSystemClass { Datum = datum };
			}
			else
			{
				ZoneGroupRecordClass group = new ZoneGroupRecordClass { Name = block["group"] };
				ZoneRecordClass zone = new ZoneRecordClass
				{
					Name = block["zone"],
					Datum = datum,
					OriginLatitude = block.GetDouble("originlatitude"),
					CentralMeridian = block.GetDouble("centralmeridian"),
					ScaleFactor = block.GetDouble("scalefactor"),
					FalseEasting = block.GetDouble("falseeasting"),
					FalseNorthing = block.GetDouble("falsenorthing"),
				};
				group.AddZone(zone);
				if (type == csdRecordTypes.csdRecordTypeSite)
					record = new ZoneBasedSiteRecordClass { Zone = zone };
				else if (type == csdRecordTypes.csdRecordTypeZone)
					record = zone;
				else
					throw new FormatException("A block does not describe a " + type);
			}
			record.Name = block["name"];
			record.AngleUnits = block.GetEnum<csdAngleUnits>("angleunits");
			record.HorizontalUnits = block.GetEnum<csdLengthUnits>("horizontalunits");
			record.VerticalUnits = block.GetEnum<csdLengthUnits>("verticalunits");
			record.HeightMode = block.GetEnum<csdHeightMode>("heightmode");
			return record;
		}
	}

	/// <summary>
	/// The name=value lines of a coordinate system block.
	/// </summary>
	internal class CsibBlock
	{
		private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public string this[string name]
		{
			get
			{
				string value;
				if (!_values.TryGetValue(name, out value))
					throw new FormatException("The block has no " + name);
				return value;
			}
			set { _values[name] = value ?? string.Empty; }
		}

		public double GetDouble(string name)
		{
			return double.Parse(this[name], NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public void SetDouble(string name, double value)
		{
			this[name] = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public T GetEnum<T>(string name)
		{
			return (T)Enum.Parse(typeof(T), this[name]);
		}

		public byte[] ToBytes()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> value in _values)
				text.Append(value.Key).Append('=').Append(value.Value.Replace("\n", " ")).Append('\n');
			return Encoding.UTF8.GetBytes(text.ToString());
		}

		/// <summary>
		/// The values of a block; an empty block stands for WGS 1984 latitude and longitude.
		/// </summary>
		public static CsibBlock FromBytes(byte[] bytes)
		{
			CsibBlock block = new CsibBlock();
			if (bytes.Length == 0)
			{
				block["type"] = csdRecordTypes.csdRecordTypeCoordinateSystem.ToString();
				block["name"] = string.Empty;
				block["datum"] = "WGS 1984";
				block["ellipsoid"] = "World Geodetic System 1984";
				block.SetDouble("semimajoraxis", 6378137.0);
				block.SetDouble("semiminoraxis", 6356752.314245);
				block["angleunits"] = csdAngleUnits.csdAngleUnitsDegrees.ToString();
				block["horizontalunits"] = csdLengthUnits.csdLengthUnitsMeters.ToString();
				block["verticalunits"] = csdLengthUnits.csdLengthUnitsMeters.ToString();
				block["heightmode"] = csdHeightMode.csdHeightModeEllipsoid.ToString();
				return block;
			}
			foreach (string line in Encoding.UTF8.GetString(bytes).Split('\n'))
			{
				if (line.Length == 0)
					continue;
				int equals = line.IndexOf('=');
				if (equals <= 0)
					throw new FormatException("Not a coordinate system block.");
				block._values[line.Substring(0, equals)] = line.Substring(equals + 1);
			}
			return block;
		}
	}
}
