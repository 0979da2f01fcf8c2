using System;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.DataCapture;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Maps;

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
        /// The GeoPackages of the current project's downloaded map caches that are shown; opened
        /// anew for each project.
        /// </summary>
        public GeoPackageCatalog GeoPackageCatalog
        {
            get
            {
                if (_geoPackageCatalog == null)
                {
                    _geoPackageCatalog = new GeoPackageCatalog();
                    _geoPackageCatalog.Update();
                    ProjectOpened += (sender, e) => _geoPackageCatalog.Update();
                }
                return _geoPackageCatalog;
            }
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
        /// A map cache just downloaded shows on the map: it joins the visible ones, which the map
        /// model's catalog opens.
        /// </summary>
        private void MapCacheDownloader_MapCacheDownloadCompleted(MapCache mapCache)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                MapCacheFilter filter = SettingsManager.Instance.MapCacheFilter;
                if (!filter.VisibleMapCacheIds.Contains(mapCache.GlobalId))
                {
                    filter.VisibleMapCacheIds.Add(mapCache.GlobalId);
                    SettingsManager.Instance.MapCacheFilter = filter;
                }
            });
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
