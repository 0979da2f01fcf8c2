namespace Brimeto.MGISSDK.Geometries {
    #region SymbolType

    /// <summary>
    /// Defines the type of symbol rendering
    /// </summary>
    public enum SymbolType
    {
            /// <summary>
            /// Symbol is rendered by drawing an image.
            /// </summary>
            Image,

            /// <summary>
            /// Symbol is rendered using a font glyph.
            /// </summary>
            Font,

            /// <summary>
            /// Symbol is rendered using a generic marker.
            /// </summary>
            Marker,

            /// <summary>
            /// Symbol is rendered using a line rendering method.
            /// </summary>
            Line,

            /// <summary>
            /// Symbol is rendered using a polygon rendering method.
            /// </summary>
            Polygon,

            /// <summary>
            /// Symbol is rendered using two or more symbols.
            /// </summary>
            Multi
    }

    #endregion SymbolType
}
