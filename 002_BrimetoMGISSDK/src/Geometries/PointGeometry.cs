namespace Brimeto.MGISSDK.Geometries {
    #region MarkerType

    /// <summary>
    /// specifies the type of marker to draw for a point geometry
    /// </summary>
    public enum MarkerType
    {
            /// <summary>
            /// Simple circle marker.
            /// </summary>
            Circle,

            /// <summary>
            /// Cross shaped marker.
            /// </summary>
            Cross,

            /// <summary>
            /// Plus shaped marker.
            /// </summary>
            Plus,

            NotDefined
    }

    #endregion MarkerType

    #region PointAlignment

    /// <summary>
    /// Defines how to align symbol with respect to rendered point.
    /// </summary>
    public enum PointAlignment
    {
            /// <summary>
            /// Symbol is centered on vertical and horizontal axis.
            /// </summary>
            Center,

            /// <summary>
            /// Symbol is centered on horizontal axis and 50% overlapping bottom edge.
            /// </summary>
            CenterBottom
    }

    #endregion PointAlignment
}
