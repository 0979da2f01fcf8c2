/*
 * Builds a minimal GeoPackage file with raw SQL, opens it with GeoPackageReader and checks that
 * tiles come back by zoom, column and row. The file lists one tile table and one feature table,
 * and the single TilePackage found shows that feature tables are left out. The SQLite connection
 * is disposed before the reader opens the file. The finally block closes the reader and deletes
 * the file even when an assert fails.
 */
using System.IO;
using Brimeto.MGISSDK.Maps.GeoPackage;
using Mono.Data.Sqlite;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class GeoPackageReaderTests
    {
        [Fact]
        public void TilesAreReadBackByZoomColumnAndRow()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "tiles-" + Path.GetRandomFileName() + ".gpkg");
            using (var connection = new SqliteConnection("Data Source=" + fileName))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // The tile table name contains a space, so it must be quoted in SQL. The x''
                    // blob literals are the byte arrays compared below, and gpkg_tile_matrix gives
                    // zoom 3 an 8 by 8 grid and zoom 4 a 16 by 16 grid.
                    command.CommandText =
                        "CREATE TABLE gpkg_contents (table_name TEXT PRIMARY KEY, data_type TEXT NOT NULL);" +
                        "CREATE TABLE gpkg_tile_matrix (table_name TEXT, zoom_level INTEGER, matrix_width INTEGER, matrix_height INTEGER);" +
                        "CREATE TABLE \"base map\" (id INTEGER PRIMARY KEY, zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB);" +
                        "CREATE TABLE roads (id INTEGER PRIMARY KEY);" +
                        "INSERT INTO gpkg_contents VALUES ('base map', 'tiles'), ('roads', 'features');" +
                        "INSERT INTO gpkg_tile_matrix VALUES ('base map', 3, 8, 8), ('base map', 4, 16, 16);" +
                        "INSERT INTO \"base map\" (zoom_level, tile_column, tile_row, tile_data) VALUES (3, 4, 2, x'0102'), (4, 9, 5, x'0A0B0C');";
                    command.ExecuteNonQuery();
                }
            }

            var reader = new GeoPackageReader();
            reader.Open(fileName);
            try
            {
                Assert.Equal(fileName, reader.FileName);
                TilePackage package = Assert.Single(reader.TilePackages);
                Assert.Equal(new byte[] { 1, 2 }, reader.GetTile(package, 3, 4, 2).Data);
                Assert.Equal(new byte[] { 10, 11, 12 }, reader.GetTile(package, 4, 9, 5).Data);
                // Column and row swapped: no tile there.
                Assert.Null(reader.GetTile(package, 3, 2, 4));
            }
            finally
            {
                reader.Close();
                File.Delete(fileName);
            }
            // After Close the reader no longer reports a file name.
            Assert.Null(reader.FileName);
        }
    }
}
