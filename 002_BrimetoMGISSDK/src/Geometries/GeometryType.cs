namespace Brimeto.MGISSDK.Geometries {
    #region GeometryType

    /// <summary>
    /// Defines integral identifiers for known geometry types.
    /// </summary>
    public enum GeometryType
    {
            /// <summary>
            /// Unknown geometry type.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Point geometry type.
            /// </summary>
            Point = 1,

            /// <summary>
            /// Line geometry type.
            /// </summary>
            Line = 2,

            /// <summary>
            /// Polygon geometry type.
            /// </summary>
            Polygon = 3,

            /// <summary>
            /// Multi point geometry type.
            /// </summary>
            MultiPoint = 4,

            /// <summary>
            /// Empty geometry.
            /// </summary>
            Null = 99,

            Area = Polygon,

            EnumPoint = Point,

            EnumPolyline = Line,

            EnumPolygon = Polygon,
    }

    #endregion GeometryType
}
