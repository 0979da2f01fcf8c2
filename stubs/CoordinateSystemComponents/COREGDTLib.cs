// Stand-in for the geodetic component (COREGDTLib): its interop types and the coordinate transformer, whose geodesy ProjNET does.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CSDLib;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace COREGDTLib
{
	public enum CSIBErrorCodes
	{
		CSIB_ERROR_OK,
		CSIB_ERROR_INVALID,
	}

	public enum TransformationErrorCodes
	{
		examsNoError,
		examsTransformationFailed,
	}

	/// <summary>
	/// Kinds of coordinates, each given as (first, second, height): GeoCentric is WGS 1984
	/// latitude and longitude; Angular latitude and longitude on the system's datum; Grid north
	/// and east on the system's projection; ECEF and Wgs84ECEF are earth-centred X, Y and Z in
	/// meters on the system's datum and on WGS 1984. Angles and lengths are in the system's units.
	/// </summary>
	public enum CoordinateTypes
	{
		cttGeoCentric,
		cttAngular,
		cttGrid,
		cttECEF,
		cttWgs84ECEF,
	}

	[ComImport, Guid("BF8B2DBD-A434-4AA8-AEE9-91C597E76089"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ICoordinateTransformer
	{
		/// <summary>Loads a coordinate system block (a byte array); on failure the errors come back as a string.</summary>
		CSIBErrorCodes LoadCSIB([MarshalAs(UnmanagedType.IUnknown)] object csib, [MarshalAs(UnmanagedType.IUnknown)] out object errors);
		TransformationErrorCodes Transform(CoordinateTypes fromType, double x, double y, double z, CoordinateTypes toType,
			out double newX, out double newY, out double newZ);
	}

	/// <summary>
	/// Transforms between the coordinate types of one loaded system. The system's datum is taken
	/// to coincide with WGS 1984 up to its ellipsoid (no shift).
	/// </summary>
	[Guid("5D9BA833-BEE9-4891-8790-BCC47F9A7EB2")]
	public class CoordinateTransformerClass : ICoordinateTransformer
	{
		private static readonly Dictionary<csdLengthUnits, double> MetersPerUnit = new Dictionary<csdLengthUnits, double>
		{
			{ csdLengthUnits.csdLengthUnitsMeters, 1.0 },
			{ csdLengthUnits.csdLengthUnitsIntFeet, 0.3048 },
			{ csdLengthUnits.csdLengthUnitsUsFeet, 1200.0 / 3937.0 },
			{ csdLengthUnits.csdLengthUnitsIntInches, 0.0254 },
			{ csdLengthUnits.csdLengthUnitsYards, 0.9144 },
			{ csdLengthUnits.csdLengthUnitsMiles, 1609.344 },
			{ csdLengthUnits.csdLengthUnitsNauticalMiles, 1852.0 },
			{ csdLengthUnits.csdLengthUnitsKilometers, 1000.0 },
			{ csdLengthUnits.csdLengthUnitsCenitmeters, 0.01 },
			{ csdLengthUnits.csdLengthUnitsMillimeters, 0.001 },
			{ csdLengthUnits.csdLengthUnitsNamibMeters, 1.0000135965 },
			{ csdLengthUnits.csdLengthUnitsChains, 20.1168 },
			{ csdLengthUnits.csdLengthUnitsLinks, 0.201168 },
		};

		private readonly CoordinateTransformationFactory _transformations = new CoordinateTransformationFactory();
		private GeographicCoordinateSystem _angular;
		private GeocentricCoordinateSystem _ecef;
		private ProjectedCoordinateSystem _grid;
		private bool _onWgs84Ellipsoid;
		private double _degreesPerAngleUnit;
		private double _metersPerHorizontalUnit;
		private double _metersPerVerticalUnit;

		public CSIBErrorCodes LoadCSIB(object csib, out object errors)
		{
			errors = null;
			try
			{
				CsibBlock block = CsibBlock.FromBytes((byte[])csib);
				CoordinateSystemFactory factory = new CoordinateSystemFactory();
				double a = block.GetDouble("semimajoraxis");
				double b = block.GetDouble("semiminoraxis");
				Ellipsoid ellipsoid = factory.CreateFlattenedSphere(block["ellipsoid"], a, a == b ? double.PositiveInfinity : a / (a - b), LinearUnit.Metre);
				HorizontalDatum datum = factory.CreateHorizontalDatum(block["datum"], DatumType.HD_Geocentric, ellipsoid, new Wgs84ConversionInfo());
				GeographicCoordinateSystem angular = factory.CreateGeographicCoordinateSystem(block["datum"], AngularUnit.Degrees, datum, PrimeMeridian.Greenwich,
					new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
				ProjectedCoordinateSystem grid = null;
				if (block.GetEnum<csdRecordTypes>("type") != csdRecordTypes.csdRecordTypeCoordinateSystem)
				{
					List<ProjectionParameter> parameters = new List<ProjectionParameter>
					{
						new ProjectionParameter("latitude_of_origin", block.GetDouble("originlatitude")),
						new ProjectionParameter("central_meridian", block.GetDouble("centralmeridian")),
						new ProjectionParameter("scale_factor", block.GetDouble("scalefactor")),
						new ProjectionParameter("false_easting", block.GetDouble("falseeasting")),
						new ProjectionParameter("false_northing", block.GetDouble("falsenorthing")),
					};
					IProjection projection = factory.CreateProjection(block["zone"], "Transverse_Mercator", parameters);
					grid = factory.CreateProjectedCoordinateSystem(block["zone"], angular, projection, LinearUnit.Metre,
						new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
				}
				_angular = angular;
				_ecef = factory.CreateGeocentricCoordinateSystem(block["datum"], datum, LinearUnit.Metre, PrimeMeridian.Greenwich);
				_grid = grid;
				_onWgs84Ellipsoid = a == Ellipsoid.WGS84.SemiMajorAxis && Math.Abs(b - Ellipsoid.WGS84.SemiMinorAxis) < 1e-4;
				_degreesPerAngleUnit = block.GetEnum<csdAngleUnits>("angleunits") == csdAngleUnits.csdAngleUnitsRadians ? 180.0 / Math.PI : 1.0;
				_metersPerHorizontalUnit = MetersPerUnit[block.GetEnum<csdLengthUnits>("horizontalunits")];
				_metersPerVerticalUnit = MetersPerUnit[block.GetEnum<csdLengthUnits>("verticalunits")];
				return CSIBErrorCodes.CSIB_ERROR_OK;
			}
			catch (Exception ex)
			{
				errors = ex.Message;
				return CSIBErrorCodes.CSIB_ERROR_INVALID;
			}
		}

		public TransformationErrorCodes Transform(CoordinateTypes fromType, double x, double y, double z, CoordinateTypes toType,
			out double newX, out double newY, out double newZ)
		{
			newX = newY = newZ = 0.0;
			try
			{
				if (_angular == null)
					throw new InvalidOperationException("No coordinate system is loaded.");
				double[] result = FromWgs84(toType, ToWgs84(fromType, x, y, z));
				foreach (double value in result)
					if (double.IsNaN(value) || double.IsInfinity(value))
						return TransformationErrorCodes.examsTransformationFailed;
				newX = result[0];
				newY = result[1];
				newZ = result[2];
				return TransformationErrorCodes.examsNoError;
			}
			catch (Exception)
			{
				return TransformationErrorCodes.examsTransformationFailed;
			}
		}

		/// <summary>
		/// The point as WGS 1984 longitude, latitude (degrees) and height (meters).
		/// </summary>
		private double[] ToWgs84(CoordinateTypes type, double x, double y, double z)
		{
			switch (type)
			{
				case CoordinateTypes.cttGeoCentric:
					return new[] { y * _degreesPerAngleUnit, x * _degreesPerAngleUnit, z * _metersPerVerticalUnit };
				case CoordinateTypes.cttAngular:
					return AngularToWgs84(new[] { y * _degreesPerAngleUnit, x * _degreesPerAngleUnit, z * _metersPerVerticalUnit });
				case CoordinateTypes.cttGrid:
					double[] angular = Apply(Grid, _angular, y * _metersPerHorizontalUnit, x * _metersPerHorizontalUnit);
					return AngularToWgs84(new[] { angular[0], angular[1], z * _metersPerVerticalUnit });
				case CoordinateTypes.cttECEF:
				case CoordinateTypes.cttWgs84ECEF:
					return Apply(GeocentricCoordinateSystem.WGS84, GeographicCoordinateSystem.WGS84, x, y, z);
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}

		private double[] FromWgs84(CoordinateTypes type, double[] wgs84)
		{
			switch (type)
			{
				case CoordinateTypes.cttGeoCentric:
					return new[] { wgs84[1] / _degreesPerAngleUnit, wgs84[0] / _degreesPerAngleUnit, wgs84[2] / _metersPerVerticalUnit };
				case CoordinateTypes.cttAngular:
					double[] angular = Wgs84ToAngular(wgs84);
					return new[] { angular[1] / _degreesPerAngleUnit, angular[0] / _degreesPerAngleUnit, angular[2] / _metersPerVerticalUnit };
				case CoordinateTypes.cttGrid:
					double[] local = Wgs84ToAngular(wgs84);
					double[] grid = Apply(_angular, Grid, local[0], local[1]);
					return new[] { grid[1] / _metersPerHorizontalUnit, grid[0] / _metersPerHorizontalUnit, local[2] / _metersPerVerticalUnit };
				case CoordinateTypes.cttECEF:
				case CoordinateTypes.cttWgs84ECEF:
					return Apply(GeographicCoordinateSystem.WGS84, GeocentricCoordinateSystem.WGS84, wgs84);
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}

		// The datum has no shift from WGS 1984: latitude, longitude and height on it are those of
		// WGS 1984 unless its ellipsoid differs, and then they meet in earth-centred coordinates.
		private double[] AngularToWgs84(double[] angular)
		{
			if (_onWgs84Ellipsoid)
				return angular;
			return Apply(GeocentricCoordinateSystem.WGS84, GeographicCoordinateSystem.WGS84, Apply(_angular, _ecef, angular));
		}

		private double[] Wgs84ToAngular(double[] wgs84)
		{
			if (_onWgs84Ellipsoid)
				return wgs84;
			return Apply(_ecef, _angular, Apply(GeographicCoordinateSystem.WGS84, GeocentricCoordinateSystem.WGS84, wgs84));
		}

		private ProjectedCoordinateSystem Grid
		{
			get
			{
				if (_grid == null)
					throw new InvalidOperationException("A latitude/longitude system has no grid.");
				return _grid;
			}
		}

		private double[] Apply(CoordinateSystem from, CoordinateSystem to, params double[] point)
		{
			return _transformations.CreateFromCoordinateSystems(from, to).MathTransform.Transform(point);
		}
	}
}
