using System;
using System.IO;
using System.Linq;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.DataCapture;
using Brimeto.OBVANEX.FieldApp.Maps;
using FenraLor.API.ResponseDTOs;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// The map side of the controller: the base maps on the device, the selected feature, the
    /// navigation to it and the capture of geometries from the position source. Each part is made
    /// on first use, once the session and the position source it rests on exist.
    /// </summary>
    public partial class ApplicationController
    {
        private GeoPackageCatalog _geoPackageCatalog;
        private CaptureManager _captureManager;
        private GeometryCollector _geometryCollector;
        private NavigationController _navigationController;
        private Entity _selectedEntity;

        /// <summary>
        /// Raised with the newly selected feature (or null) and the one that selected it.
        /// </summary>
        public event Action<Entity, object> SelectedEntityChanged;

        /// <summary>
        /// The GeoPackages of the current project's downloaded map caches.
        /// </summary>
        public GeoPackageCatalog GeoPackageCatalog
        {
            get { return _geoPackageCatalog ?? (_geoPackageCatalog = new GeoPackageCatalog()); }
        }

        /// <summary>
        /// Starts geometry captures; it takes the positions of the current position source.
        /// </summary>
        public CaptureManager CaptureManager
        {
            get
            {
                if (_captureManager == null)
                {
                    _captureManager = new CaptureManager { PositionSource = PositionSource };
                    PositionSourceChanged += (sender, e) => _captureManager.PositionSource = PositionSource;
                }
                return _captureManager;
            }
        }

        public GeometryCollector GeometryCollector
        {
            get { return _geometryCollector ?? (_geometryCollector = new GeometryCollector()); }
        }

        /// <summary>
        /// Distance, bearing and turn to the selected feature; needs a position source.
        /// </summary>
        public NavigationController NavigationController
        {
            get { return _navigationController ?? (_navigationController = new NavigationController()); }
        }

        /// <summary>
        /// The feature selected on the map or in the feature list.
        /// </summary>
        public Entity SelectedEntity
        {
            get { return _selectedEntity; }
        }

        /// <summary>
        /// Selects the feature (null: none) and makes it the navigation target; the requester is
        /// handed on so it can tell its own selections from others.
        /// </summary>
        public void SetSelectedEntity(Entity entity, object requester)
        {
            _selectedEntity = entity;
            if (PositionSource != null)
                NavigationController.NavigationTarget = entity == null || entity.Geometry == null ? null : new NavigationTarget(entity.Geometry, entity);
            if (SelectedEntityChanged != null)
                SelectedEntityChanged(entity, requester);
        }

        /// <summary>
        /// Called by the sync after it received the projects: each project takes the map caches the
        /// server lists for it (kept as they are when the list can't be had), a map cache seen for
        /// the first time is shown on the map, and the downloader fetches what is missing and
        /// deletes what is no longer listed.
        /// </summary>
        internal void ReceiveMapCaches(bool manualSync)
        {
            SettingsManager settings = SettingsManager.Instance;
            var api = new InSphereApi(settings.ServerPath) { Scheme = settings.ServerScheme, Port = settings.ServerPort };
            MapCacheFilter filter = settings.MapCacheFilter;
            foreach (Project project in DataManager.Projects.ToList())
            {
                GeoMapCaches mapCaches = api.GetMapCachesForProject(project.ID.ToString());
                if (mapCaches == null)
                    continue;
                project.MapCaches = mapCaches.Items.Select(geoMapCache => GeoConvert.ToModel(geoMapCache, string.Empty)).ToList();
                foreach (MapCache mapCache in project.MapCaches)
                {
                    string package = Path.Combine(MapCacheFolder, Path.GetFileNameWithoutExtension(mapCache.FileName) + ".gpkg");
                    mapCache.Downloaded = File.Exists(package);
                    mapCache.LocalFileName = mapCache.Downloaded ? package : Path.Combine(MapCacheFolder, mapCache.FileName);
                    if (!mapCache.Downloaded && !filter.VisibleMapCacheIds.Contains(mapCache.GlobalId))
                        filter.VisibleMapCacheIds.Add(mapCache.GlobalId);
                }
                DataManager.StoreProject(project);
            }
            settings.MapCacheFilter = filter;
            MapCacheDownloader.AssignmentsChanged(manualSync);
        }

        /// <summary>
        /// Readies geometry capture for a form: the capture manager and the collector take the
        /// current position source.
        /// </summary>
        public void PrepareForDataCollection()
        {
            CaptureManager.PositionSource = PositionSource;
            var unused = GeometryCollector;
        }
    }
}
