/*
 * Opens a GeoPackage SQLite file read-only, lists its tile tables with their zoom levels, and
 * fetches single tile blobs. Open closes any earlier file first, so a reader holds at most one
 * file. Until Open succeeds, after Close, or after a failed Open, the connection is null and
 * GetTile returns null.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Brimeto.MGISSDK.Maps.GeoPackage
{
    /// <summary>
    /// Reads map tiles from a GeoPackage file (SQLite): its tile tables from gpkg_contents and
    /// gpkg_tile_matrix, a tile by zoom level, column and row (row 0 at the top).
    /// </summary>
    public class GeoPackageReader
    {
        /// <summary>
        /// Null while no file is open; it is set only after Open has read every tile table.
        /// </summary>
        private SqliteConnection _connection;

        public string FileName { get; private set; }

        public List<TilePackage> TilePackages { get; private set; }

        public GeoPackageReader()
        {
            TilePackages = new List<TilePackage>();
        }

        /// <summary>
        /// Opens the file read-only and lists its tile tables.
        /// </summary>
        public void Open(string fileName)
        {
            Close();
            var connection = new SqliteConnection("Data Source=" + fileName + ";Read Only=True;FailIfMissing=True");
            connection.Open();
            try
            {
                var packages = new List<TilePackage>();
                foreach (string tableName in ReadStrings(connection, "SELECT table_name FROM gpkg_contents WHERE data_type = 'tiles'", null))
                {
                    var zoomLevels = new List<int>();
                    // Zoom levels come back as strings from ReadStrings and are parsed again; a
                    // value int.Parse rejects throws and aborts the whole Open.
                    foreach (string zoom in ReadStrings(connection, "SELECT zoom_level FROM gpkg_tile_matrix WHERE table_name = @table", tableName))
                        zoomLevels.Add(int.Parse(zoom));
                    packages.Add(new TilePackage(tableName, zoomLevels));
                }
                // TilePackages is replaced only once every table has been read, so a failure
                // leaves the empty list that Close set.
                TilePackages = packages;
            }
            catch
            {
                // On any failure, the new connection is disposed and the exception rethrown;
                // _connection and FileName stay null.
                connection.Dispose();
                throw;
            }
            _connection = connection;
            FileName = fileName;
        }

        public void Close()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
            FileName = null;
            // A new empty list rather than null, so callers can enumerate TilePackages at any
            // time.
            TilePackages = new List<TilePackage>();
        }

        /// <summary>
        /// Gets the tile at the zoom level, column and row of the package, or null when the
        /// package holds none there.
        /// </summary>
        public Tile GetTile(TilePackage package, int zoom, int x, int y)
        {
            // Zoom levels not listed in gpkg_tile_matrix for the package are rejected without a
            // query.
            if (_connection == null || !package.ZoomLevels.Contains(zoom))
                return null;
            using (var command = _connection.CreateCommand())
            {
                // A table name cannot be a SQL parameter, so it is quoted as an identifier with
                // embedded double quotes doubled: a table named a"b becomes "a""b".
                command.CommandText = "SELECT tile_data FROM \"" + package.TableName.Replace("\"", "\"\"") +
                    "\" WHERE zoom_level = @zoom AND tile_column = @column AND tile_row = @row";
                command.Parameters.AddWithValue("@zoom", zoom);
                command.Parameters.AddWithValue("@column", x);
                command.Parameters.AddWithValue("@row", y);
                // ExecuteScalar gives null when no row matches, and the as cast also turns a
                // non-blob value into null, so both return no tile.
                byte[] data = command.ExecuteScalar() as byte[];
                return data != null ? new Tile(data) : null;
            }
        }

        private static List<string> ReadStrings(SqliteConnection connection, string sql, string table)
        {
            var values = new List<string>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (table != null)
                    command.Parameters.AddWithValue("@table", table);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        values.Add(Convert.ToString(reader.GetValue(0)));
                }
            }
            return values;
        }
    }
}
