// Stand-in for the interop types of the coordinate system database component (CSDLib): the interfaces and enums its callers use.
using System.Runtime.InteropServices;

namespace CSDLib
{
	public enum csdRecordTypes
	{
		csdRecordTypeCoordinateSystem,
		csdRecordTypeDatum,
		csdRecordTypeSite,
		csdRecordTypeZone,
		csdRecordTypeZoneGroup,
		csdRecordTypeEllipsoid,
	}

	public enum csdAngleUnits
	{
		csdAngleUnitsDegrees,
		csdAngleUnitsRadians,
	}

	public enum csdHeightMode
	{
		csdHeightModeEllipsoid,
		csdHeightModeGeoid,
	}

	public enum csdLengthUnits
	{
		csdLengthUnitsMeters,
		csdLengthUnitsIntFeet,
		csdLengthUnitsUsFeet,
		csdLengthUnitsIntInches,
		csdLengthUnitsYards,
		csdLengthUnitsMiles,
		csdLengthUnitsNauticalMiles,
		csdLengthUnitsKilometers,
		csdLengthUnitsCenitmeters,
		csdLengthUnitsMillimeters,
		csdLengthUnitsNamibMeters,
		csdLengthUnitsChains,
		csdLengthUnitsLinks,
	}

	public enum csdEllipsoidParameterizationTypes
	{
		/// <summary>Semi-major and semi-minor axis.</summary>
		csdEllipParamTypeAA,
	}

	// Byte blocks travel as IUnknown: client and server are both managed here, so the array
	// itself comes back on the other side.

	[ComImport, Guid("1942532B-7C5F-4214-B823-4B6227A1F223"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IRecord
	{
		string Name { get; set; }
		csdRecordTypes Type { get; }
		bool Hidden { get; }
	}

	[ComImport, Guid("FDF38DBB-15CD-435F-95E3-D3CD338CADEE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IRecordCollection
	{
		int Count { get; }
		/// <summary>The record at a 1-based index.</summary>
		IRecord Item(int index);
		IRecord Item(string name);
		IRecord Get(string name, csdRecordTypes type);
	}

	[ComImport, Guid("BA2DEDAA-C30B-4612-8624-B2043E84F6C5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ICoordinateSystemRecord : IRecord
	{
		IDatumRecord Datum { get; set; }
		IGeoidRecord Geoid { get; set; }
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object Clone();
	}

	[ComImport, Guid("431B6C49-7B82-4656-B30D-E4FDD0A42A1B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDatumRecord : IRecord
	{
		EllipsoidRecord Ellipsoid { get; set; }
	}

	[ComImport, Guid("14F82A1F-3E16-4467-AD4B-709A58D61C9C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface EllipsoidRecord : IRecord
	{
		void SetParameters(double parameter1, csdEllipsoidParameterizationTypes type, double parameter2);
	}

	[ComImport, Guid("C115CCBA-F228-40BF-8759-8B8380163E5C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IGeoidRecord : IRecord
	{
	}

	[ComImport, Guid("AB688579-7505-4C01-B3B5-0C0A4BD7534F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IGridGeoidRecord
	{
		string GridFileName { get; }
	}

	[ComImport, Guid("B6731CEB-A3D5-4764-AE1C-19A26DC76F8E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IZoneRecord : ICoordinateSystemRecord
	{
		/// <summary>The zone group (an IZoneGroupRecord) the zone belongs to.</summary>
		IRecord Group { get; }
	}

	[ComImport, Guid("F5A78CEF-CCFC-4C5A-B99D-DF7BADCD4477"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IZoneBasedSiteRecord : ICoordinateSystemRecord
	{
		IZoneRecord Zone { get; }
		bool GetGeoidFromZone { get; }
	}

	[ComImport, Guid("CBD3C84E-75C4-4183-915D-C624089E4849"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IZoneGroupRecord : IRecord
	{
		IRecordCollection Zones { get; }
	}

	[ComImport, Guid("642D558F-5827-42B5-962E-CE906403B009"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAZIParameters
	{
		csdAngleUnits AngleUnits { get; set; }
		csdHeightMode HeightMode { get; set; }
		csdLengthUnits HorizontalUnits { get; set; }
		csdLengthUnits VerticalUnits { get; set; }
	}

	[ComImport, Guid("CEE403FB-673F-4B94-A1A3-D18679A8E844"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IRequiredSupportFiles
	{
		/// <summary>The names (a string array) of the files the record needs, and the folder they are in.</summary>
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object GetRequiredSupportFiles(bool required, bool optional, out string folder);
	}

	[ComImport, Guid("6576E20E-56B7-474F-BDEA-DC2055925D4C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ICSIB
	{
		/// <summary>The record a coordinate system block (a byte array) describes.</summary>
		IRecord Read([MarshalAs(UnmanagedType.IUnknown)] object csib);
		/// <summary>The coordinate system block (a byte array) of a record, with the datum and geoid given in place of its own.</summary>
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object Write(ICoordinateSystemRecord record, IDatumRecord datum, IGeoidRecord geoid);
	}

	[ComImport, Guid("35BBEB23-089F-4837-BF0F-9BB02B2FF203"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface Database
	{
		IRecordCollection Sites { get; }
		IRecordCollection ZoneGroups { get; }
		IRecordCollection Datums { get; }
		IRecordCollection Geoids { get; }
	}

	[ComImport, Guid("0CE17E64-8FEB-410A-B7BB-3DEB3D7268D6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface WorkAreaDatabase
	{
	}

	[ComImport, Guid("5DDBAEB0-1A27-444F-83D7-BE8133A68CC6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDatabaseReader
	{
		Database Read(string fileName);
	}

	// The stand-in's own interfaces, for what its classes ask of each other through COM.

	[ComImport, Guid("63E7907E-74DA-4F2B-9929-409A31968557"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEllipsoidParameters
	{
		double SemiMajorAxis { get; }
		double SemiMinorAxis { get; }
	}

	[ComImport, Guid("54CAEE2F-78A6-4F76-AFFD-341FBC817104"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDatabaseFile
	{
		void Load(string fileName);
	}
}
