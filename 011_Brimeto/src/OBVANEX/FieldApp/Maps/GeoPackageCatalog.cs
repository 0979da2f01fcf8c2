/*
 * Keeps a set of open GeoPackage readers matching the current project's visible map caches and
 * serves map tiles from them. Update must be called for readers to exist: it reuses readers whose
 * file is still wanted, closes the rest and opens any missing downloaded files. GetTile then
 * searches the open readers, and CloseAll releases them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Maps.GeoPackage;

namespace Brimeto.OBVANEX.FieldApp.Maps
{
	public class GeoPackageCatalog
	{
		List<GeoPackageReader> _geoPackageReaders;
		ApplicationController _applicationController;

		readonly DataManager _dataManager = OBVANEX.FieldApp.Common.ApplicationController.Instance.DataManager;
		readonly SettingsManager _settingsManager = SettingsManager.Instance;

		public GeoPackageCatalog ()
		{
			_geoPackageReaders = new List<GeoPackageReader> ();
			_applicationController = OBVANEX.FieldApp.Common.ApplicationController.Instance;
		}

		public List<GeoPackageReader> GeoPackageReaders
		{
			get{ return _geoPackageReaders; }
		}

		public void Update()
		{
			List<GeoPackageReader> newReaders = new List<GeoPackageReader> ();

			MapCacheFilter filter = _settingsManager.MapCacheFilter;

			// Get map caches
			IEnumerable<MapCache> mapCaches = _dataManager.CurrentProject == null
			  ? new List<MapCache>()
				: _dataManager.CurrentProject.MapCaches.Where (mapCache => filter.VisibleMapCacheIds.Contains (mapCache.GlobalId));

			// Close the current readers that are not needed
			foreach (GeoPackageReader reader in _geoPackageReaders)
			{
				// Readers are matched to caches by file name only; mapCaches is a lazy query, so
				// the visibility filter runs again for each reader checked.
				if (mapCaches.Any (mapCache => mapCache.LocalFileName == reader.FileName))
					newReaders.Add (reader);
				else
					reader.Close ();
			}

			// Open the needed readers that are not already open
			foreach (MapCache mapCache in mapCaches)
			{
				string fileName = mapCache.LocalFileName;
				// Checking newReaders means two caches sharing one file get a single reader.
				if (!newReaders.Any (reader => reader.FileName == mapCache.LocalFileName))
				{
					// Caches not yet downloaded, or whose file is gone, are skipped without error.
					if (mapCache.Downloaded && System.IO.File.Exists (fileName))
					{
						GeoPackageReader reader = new GeoPackageReader ();
						reader.Open (fileName);
						newReaders.Add (reader);
					}
				}
			}

			// The list is replaced, so a list taken earlier from GeoPackageReaders may still hold
			// closed readers.
			_geoPackageReaders = newReaders;
		}

		public void CloseAll()
		{
			foreach (GeoPackageReader reader in _geoPackageReaders)
			{
				reader.Close ();
			}
			_geoPackageReaders.Clear ();
		}

		/// <summary>
		/// Returns the first non-null tile found, in reader order and then tile-package order, or
		/// null if none has it.
		/// </summary>
		public Tile GetTile(int zoomLevel, int tileColumn, int tileRow)
		{
			foreach (GeoPackageReader reader in _geoPackageReaders)
			{
				foreach (TilePackage tilePackage in reader.TilePackages)
				{
					Tile tile = reader.GetTile (tilePackage, zoomLevel, tileColumn, tileRow);
					if (tile != null)
						return tile;
				}
			}

			return null;
		}
	}
}
