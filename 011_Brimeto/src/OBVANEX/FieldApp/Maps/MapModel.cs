using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Maps;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.FieldApp.Common.Utilities;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Maps
{
	public class MapModel
	{
		private static MapModel _instance;

		#region Events

		public delegate void NavigationInfoEventHandler(double bearing);
		public delegate void FeatureItemSelected(FeatureListItem item);
		public delegate void MapFeatureEventHandler(MapFeature feature);
		public delegate void MapFeatureClickEventHandler(MapFeature feature);
		public delegate void MapFeatureSelectEventHandler(Guid featureId);
		public delegate void MapFeaturesEventHandler(List<MapFeature> features);
		public delegate void MapLayerEventHandler(MapLayer layer);
		public delegate void MapEventHandler();
		public delegate void CoordinateHeadingEventHandler(Coordinate coord, double heading, bool showHeading);
		public delegate void CoordinateEventHandler(Coordinate coord);
		public delegate void ZoomToEventHandler(WorldRectangle rect);

		/// <summary>
		/// Occurs when the navigation bearing changes
		/// </summary>
		public event NavigationInfoEventHandler NavigationInfoChanged;
		public event FeatureItemSelected FeatureSelected;
		/// <summary>
		/// Occurs when after a collection of features has been loaded into MapModel.
		/// </summary>
		public event EventHandler AllDataChanged;
		/// <summary>
		/// Occurs when a feature is added
		/// </summary>
		public event MapFeatureEventHandler FeatureAdded;
		/// <summary>
		/// Occurs when the geometry of a digitized point or line is changed
		/// </summary>
		public event MapFeatureEventHandler FeatureChanged;

		/// <summary>
		/// Occurs when the information about the feature being edited changes (geometry, symbology, visibility, etc.)
		/// </summary>
		public event MapFeatureEventHandler ExistingFeatureChanged;

		/// <summary>
		/// Occurs when a feature is removed from the model
		/// </summary>
		public event MapFeatureEventHandler FeatureRemoved;
		/// <summary>
		/// Occurs when all map features need to be unselected
		/// </summary>
		public event MapEventHandler FeaturesDeselected;

		/// <summary>
		/// Occurs when a feature on the map is tapped
		/// </summary>
		public event MapFeatureClickEventHandler FeatureClick;
		/// <summary>
		/// Occurs when a feature should be selected on the map
		/// </summary>
		public event MapFeatureSelectEventHandler FeatureSelect;
		/// <summary>
		/// Occurs when a collection of features needs to be hidden and all others shown
		/// </summary>
		public event MapFeaturesEventHandler FeaturesHideExclusive;

		/// <summary>
		/// Occurs when all features are removed from a map layer
		/// </summary>
		public event MapLayerEventHandler LayerCleared;

		/// <summary>
		/// Occurs when our position or heading changes
		/// </summary>
		public event CoordinateHeadingEventHandler LocationChanged;

		/// <summary>
		/// Occurs when the map should zoom to fit all extents
		/// </summary>
		public event EventHandler ZoomToExtents;

		/// <summary>
		/// Occurs when the map should recenter itself on a given point
		/// </summary>
		public event CoordinateEventHandler PanTo;

		/// <summary>
		/// Occurs when the current accuracy changes and the Accuracy widget should be updated
		/// </summary>
		public event EventHandler PositionStatusChanged;
		/// <summary>
		/// Occurs when the map control should change its zoom level to do a smooth rect zoom
		/// </summary>
		public event ZoomToEventHandler ZoomTo;

		/// <summary>
		/// Occurs when the map's mode has changed.
		/// </summary>
		public event EventHandler ModeChanged;
		/// <summary>
		/// Occurs when the base map should be refreshed
		/// </summary>
		public event EventHandler BaseMapChanged;
		/// <summary>
		/// Occurs after the map control has been displayed and is ready to be used
		/// </summary>
		public event EventHandler MapReady;
		/// <summary>
		/// Occurs when the map control should be refreshed with cached data
		/// </summary>
		public event EventHandler MapRedraw;

		#endregion

		#region Private fields

		private readonly ApplicationController _applicationController;
		private readonly SettingsManager _settingsManager;
		private readonly DataManager _dataManager;
		private readonly NavigationController _navigationController;
		private readonly KeepInViewHelper _keepInViewHelper = new KeepInViewHelper();
		private IPositionSource _positionSource;
		private readonly GeometryCollector _geometryCollector;
		private readonly GeoPackageCatalog _geoPackageCatalog;
		private bool _bulkDataUpdate;
		private MapLayer _collectedLineLayer;
		private MapLayer _collectedPointLayer;
		private Dictionary<string, MapLayer> _layers = new Dictionary<string, MapLayer>();
		private readonly CollectedGeometry _collectedGeometry = new CollectedGeometry();
		private List<MapLayer> _jobLayers = new List<MapLayer>();
		private MapMode _mapMode;
		private GnssPosition _mostRecentPosition;
		private PositionStatus _positionStatus = new PositionStatus();
		private bool _mapIsMoving;
		private SpatialFrame _spatialFrame;
		private Coordinate _currentLocation = Coordinate.Null;
		private int _mapClickTolerance;
		private int _maxZOrder;
		private double _mapCentreLat;
		private double _mapCentreLong;
		private float _mapZoom = 16;
		private readonly FilterOptions _filterOptions = new FilterOptions();
		private string _mapType;
		private WorldRectangle _selectedBounds = new WorldRectangle();

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public MapModel()
		{
			_applicationController = ApplicationController.Instance;
			_settingsManager = SettingsManager.Instance;
			_dataManager = _applicationController.DataManager;
			_navigationController = _applicationController.NavigationController;
			_positionSource = _applicationController.PositionSource;
			_geometryCollector = _applicationController.GeometryCollector;
			_geoPackageCatalog = _applicationController.GeoPackageCatalog;

			_applicationController.JobOpened += applicationController_JobOpened;
			_applicationController.JobClosed += applicationController_JobClosed;
			_applicationController.EntityEditStarted += applicationController_EntityEditStarted;
			_applicationController.EntityAdded += applicationController_EntityAdded;
			_applicationController.EntityChanged += applicationController_EntityChanged;
			_applicationController.EntityCancelled += applicationController_EntityCancelled;
			_applicationController.PositionSourceChanged += applicationController_PositionSourceChanged;
			_applicationController.SelectedEntityChanged += applicationController_SelectedEntityChanged;

			_navigationController.NavigationInfoChanged += navigationController_InfoChanged;

			_settingsManager.SettingsChanged += settingsManager_SettingsChanged;

			_geometryCollector.StateChanged += geometryCollector_StateChanged;
			_geometryCollector.GeometryTypeChanged += geometryCollector_GeometryTypeChanged;
			_geometryCollector.GeometryChanged += geometryCollector_GeometryChanged;

			_positionSource.NewPosition += positionSource_NewPosition;
			_positionSource.NewHeading += positionSource_NewHeading;
			_positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;

			_keepInViewHelper.KeepMyLocationInView = _settingsManager.KeepMyLocationInView;

			_spatialFrame = new SpatialFrame();
			_spatialFrame.WorldUnits = new WorldUnits(AngleUnits.Degrees);

			// Hidden IDs are loaded before any layer exists, so features added later are filtered
			// correctly.
			EntityFilter.LoadFeatureLayerHiddenIds();

			CreatePermanentLayers();

			// The instance is published only after all subscriptions and layers are set up.
			_instance = this;
		}

		/// <summary>
		/// Unsubscribes everything subscribed in the constructor, then checks that this model's own
		/// events have no listeners left.
		/// </summary>
		public void Dispose()
		{
			_applicationController.JobOpened -= applicationController_JobOpened;
			_applicationController.JobClosed -= applicationController_JobClosed;
			_applicationController.EntityEditStarted -= applicationController_EntityEditStarted;
			_applicationController.EntityAdded -= applicationController_EntityAdded;
			_applicationController.EntityChanged -= applicationController_EntityChanged;
			_applicationController.EntityCancelled -= applicationController_EntityCancelled;
			_applicationController.PositionSourceChanged -= applicationController_PositionSourceChanged;
			_applicationController.SelectedEntityChanged -= applicationController_SelectedEntityChanged;

			_navigationController.NavigationInfoChanged -= navigationController_InfoChanged;

			_settingsManager.SettingsChanged -= settingsManager_SettingsChanged;

			_geometryCollector.StateChanged -= geometryCollector_StateChanged;
			_geometryCollector.GeometryTypeChanged -= geometryCollector_GeometryTypeChanged;
			_geometryCollector.GeometryChanged -= geometryCollector_GeometryChanged;

			_positionSource.NewPosition -= positionSource_NewPosition;
			_positionSource.NewHeading -= positionSource_NewHeading;
			_positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;

			_applicationController.CheckEventHasNoSubscribers(NavigationInfoChanged);
			_applicationController.CheckEventHasNoSubscribers(FeatureSelected);
			_applicationController.CheckEventHasNoSubscribers(AllDataChanged);
			_applicationController.CheckEventHasNoSubscribers(FeatureAdded);
			_applicationController.CheckEventHasNoSubscribers(FeatureChanged);
			_applicationController.CheckEventHasNoSubscribers(ExistingFeatureChanged);
			_applicationController.CheckEventHasNoSubscribers(FeatureRemoved);
			_applicationController.CheckEventHasNoSubscribers(FeaturesDeselected);
			_applicationController.CheckEventHasNoSubscribers(FeatureClick);
			_applicationController.CheckEventHasNoSubscribers(FeatureSelect);
			_applicationController.CheckEventHasNoSubscribers(FeaturesHideExclusive);
			_applicationController.CheckEventHasNoSubscribers(LayerCleared);
			_applicationController.CheckEventHasNoSubscribers(LocationChanged);
			_applicationController.CheckEventHasNoSubscribers(ZoomToExtents);
			_applicationController.CheckEventHasNoSubscribers(PanTo);
			_applicationController.CheckEventHasNoSubscribers(PositionStatusChanged);
			_applicationController.CheckEventHasNoSubscribers(ZoomTo);
			_applicationController.CheckEventHasNoSubscribers(ModeChanged);
			_applicationController.CheckEventHasNoSubscribers(BaseMapChanged);
			_applicationController.CheckEventHasNoSubscribers(MapReady);
		}

		/// <summary>
		/// Every appearance reapplies the selection state and the filter, so changes made while the
		/// map was hidden show up.
		/// </summary>
		public void OnMapWillAppear()
		{
			// only raise select event if we're visible
			if (Mode == MapMode.View)
			{
				RaiseSelectFeature();
			}
			else
			{
				RaiseFeaturesDeselected();
			}

			// this updates the filter ratio (the FilterWidget) and updates the layers once
			FilterMap();
		}

		/// <summary>
		/// The status and filter are set before MapReady, so subscribers see the current values.
		/// </summary>
		public void OnMapReady()
		{
			UpdatePositionStatus();

			FilterMap();

			RaiseMapReady();
		}

		public EntityFilter EntityFilter
		{
			get { return _filterOptions.EntityFilter; }
		}

		/// <summary>
		/// Selects by ID only when there is both a selection and a listener. In any other case it
		/// deselects.
		/// </summary>
		public void RaiseSelectFeature()
		{
			if (FeatureSelect != null && _applicationController.SelectedEntity != null)
			{
				FeatureSelect(_applicationController.SelectedEntity.ID);
			}
			else
			{
				RaiseFeaturesDeselected();
			}
		}

		private void navigationController_InfoChanged(NavigationInfo navigationInfo)
		{
			// get the information we need to update the compass widget and then raise the InfoChanged event
			if (NavigationInfoChanged != null)
			{
				NavigationInfoChanged(navigationInfo.Bearing);
			}
		}

		public void ClearGeometryCollection()
		{
			_geometryCollector.ClearGeometryCollection();
		}

		#region Public members

		/// <summary>
		/// The most recently constructed model. The constructor sets it last, and Dispose leaves it
		/// set.
		/// </summary>
		public static MapModel Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Gets a dictionary that contains the map layers.
		/// </summary>
		public Dictionary<string, MapLayer> Layers
		{
			get { return _layers; }
		}

		/// <summary>
		/// Gets a value that when rendered will draw all layers populated from the data 
		/// source, and has the highest Z-Order other than those layers showing point 
		/// collection or line collection results
		/// </summary>
		public int MaxZOrder
		{
			get { return _maxZOrder; }
		}

		/// <summary>
		/// Gets or sets which map provider should be used to get background map data.
		/// </summary>
		public BaseMapProvider BaseMapProvider
		{
			get { return _settingsManager.BaseMapProvider; }
			set { _settingsManager.BaseMapProvider = value; }
		}

		/// <summary>
		/// Gets or sets which Google map type should be displayed (roadmap, hybrid, etc.)
		/// </summary>
		public GoogleMapType GoogleMapType
		{
			get { return _settingsManager.GoogleMapType; }
			set { _settingsManager.GoogleMapType = value; }
		}

		/// <summary>
		/// Gets or sets what mode the map is operating in (viewing, capturing a point, capturing a line, or capturing a polygon).
		/// </summary>
		public MapMode Mode
		{
			get { return _mapMode; }
			set
			{
				if (_mapMode != value)
				{
					_mapMode = value;
					if (ModeChanged != null)
					{
						ModeChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		public GeoPackageCatalog GeoPackageCatalog
		{
			get { return _geoPackageCatalog; }
		}

		/// <summary>
		/// Gets the current position status (accuracy, etc.)
		/// </summary>
		public PositionStatus PositionStatus
		{
			get { return _positionStatus; }
		}

		/// <summary>
		/// Gets or sets which Google map type should be displayed
		/// </summary>
		public string MapType
		{
			get { return _mapType; }
			set { _mapType = value; }
		}

		public WorldRectangle SelectedBounds
		{
			get { return _selectedBounds; }
			set { _selectedBounds = value; }
		}

		/// <summary>
		/// Sets the inside borders for the map view so the keep-in-view logic can exclude your location when it's 
		/// obscurd by widgets overlaid on top of the map.
		/// </summary>
		/// <param name="leftMargin">Remove this many pixels from the left of the map rectangle to find the clipping rectangle.</param>
		/// <param name="topMargin">Remove this many pixels from the top of the map rectangle to find the clipping rectangle.</param>
		/// <param name="rightMargin">Remove this many pixels from the right of the map rectangle to find the clipping rectangle.</param>
		/// <param name="bottomMargin">Remove this many pixels from the bottom of the map rectangle to find the clipping rectangle.</param>
		public void SetMapMargins(int leftMargin, int topMargin, int rightMargin, int bottomMargin)
		{
			_keepInViewHelper.SetMapMargins(leftMargin, topMargin, rightMargin, bottomMargin);
		}

		/// <summary>
		/// The frame and the keep-in-view helper must both know the device size before any
		/// world-to-screen conversion works.
		/// </summary>
		public Size MapSize
		{
			set
			{
				_spatialFrame.DeviceSize = value;
				_keepInViewHelper.SetMapSize(value.Width, value.Height);
			}
		}

		public int MapClickTolerance
		{
			set { _mapClickTolerance = value; }
		}

		/// <summary>
		/// Call when the My Location button has been clicked
		/// </summary>
		public void OnMyLocationClick()
		{
			if (_mostRecentPosition != null)
			{
				RaisePanTo(TransformToMapProjection(_mostRecentPosition));
			}

			// The setting change comes back through settingsManager_SettingsChanged, which updates
			// _keepInViewHelper.
			_settingsManager.KeepMyLocationInView = true;
		}

		/// <summary>
		/// Call when the user clicks on the GNSS Status widget
		/// </summary>
		public void OnGnssStatusClick()
		{
			ViewNavigator.ShowGnssStatus(TerraFlexStrings.Map);
		}

		/// <summary>
		/// Call when the map receives a map click event (a single tap/click on the map)
		/// </summary>
		public void OnMapClick(double latitude, double longitude)
		{
			// While digitizing, taps become vertices in radians, longitude first, as the collector
			// expects. Otherwise, taps select features only in View mode.
			if (_geometryCollector.State == GeometryCaptureState.Digitizing)
			{
				Coordinate digitizedPoint = new Coordinate(longitude * MathHelper.DegreesToRadians, latitude * MathHelper.DegreesToRadians);
				_geometryCollector.DigitizePoint(digitizedPoint);
			}
			else if (FeaturesAreSelectable)
			{
				CheckForFeatureClick(new Coordinate(longitude, latitude));
			}
		}

		/// <summary>
		/// Call when the user clicks on the info window for a feature on the map
		/// </summary>
		/// <param name="featureId"></param>
		public void OnInfoWindowClick(Guid featureId)
		{
			ViewNavigator.ShowFIInspectionList(featureId);
		}

		/// <summary>
		/// Call when the map has started moving (the map is changing size/center in response to user input)
		/// </summary>
		public void OnMapMoveStart()
		{
			_mapIsMoving = true;
		}

		/// <summary>
		/// Call when the map change has completed
		/// </summary>
		/// <param name="centerLatitude">Current latitude of the map center point, in decimal degrees.</param>
		/// <param name="centerLongitude">Current longitude of the map center point, in decimal degrees.</param>
		/// <param name="zoom">Current zoom level.</param>
		/// <param name="minX">Minimum X value of the visible portion of the map; the left edge in longitude degrees.</param>
		/// <param name="minY">Minimum Y value of the visible portion of the map; the bottom edge in latitude degrees.</param>
		/// <param name="maxX">Maximum X value of the visible portion of the map; the right edge in longitude degrees</param>
		/// <param name="maxY">Maximum Y value of the visible portion of the map; the top edge in latitude degrees.</param>
		public void OnMapMoveEnd(double centerLatitude, double centerLongitude, float zoom, double minX, double minY, double maxX, double maxY)
		{
			_mapIsMoving = false;

			MapCentreLat = centerLatitude;
			MapCentreLong = centerLongitude;
			MapZoom = zoom;

			_spatialFrame.SetVisibleExtents(new WorldRectangle(minX, minY, maxX, maxY));

			// If the user's own pan or zoom pushes our position out of the kept-in-view area,
			// keep-in-view is switched off. The map then stops fighting the user.
			if (_mostRecentPosition != null && _spatialFrame.IsValid)
			{
				try
				{
					Point screenLocation = _spatialFrame.WorldToDevice(TransformToMapProjection(_mostRecentPosition));
					if (_keepInViewHelper.IsAutoPanRequired(screenLocation))
					{
						_settingsManager.KeepMyLocationInView = false;
					}
				}
				catch (Exception)
				{
					// avoid crashing due to SpatialFrame WorldToDevice.fails sometimes for an unknown reason
				}
			}
		}

		/// <summary>
		/// Call when the user drags a feature marker (when digitizing point mode) and lets go
		/// </summary>
		public void OnMarkerDragEnd(double latitude, double longitude)
		{
			// pass this through to the Geometry Collector
			if (_geometryCollector.State == GeometryCaptureState.Digitizing)
			{
				// Converts degrees to radians, longitude first, the same as OnMapClick.
				Coordinate movedLocation = new Coordinate(longitude * MathHelper.DegreesToRadians, latitude * MathHelper.DegreesToRadians);
				_geometryCollector.ReplaceDigitizedPoint(movedLocation);
			}
		}

		/// <summary>
		/// Gets and sets the latitude of the map's center.
		/// </summary>
		public double MapCentreLat
		{
			get
			{
				return _mapCentreLat;
			}
			set
			{
				_mapCentreLat = value;
			}
		}

		/// <summary>
		/// Gets and sets the longitude of the map's center.
		/// </summary>
		public double MapCentreLong
		{
			get
			{
				return _mapCentreLong;
			}
			set
			{
				_mapCentreLong = value;
			}
		}

		/// <summary>
		/// Gets and sets the map's zoom level.
		/// </summary>
		public float MapZoom
		{
			get
			{
				return _mapZoom;
			}
			set
			{
				_mapZoom = value;
			}
		}

		/// <summary>
		/// Throws for any mode outside the four known values.
		/// </summary>
		public string MapTitle { get { 
			switch (_mapMode)
			{
				case MapMode.View:
					return TerraFlexStrings.Map;
				case MapMode.PointCapture:
					return TerraFlexStrings.CollectPoint;
				case MapMode.LineCapture:
					return TerraFlexStrings.CollectLine;
				case MapMode.PolygonCapture:
					return TerraFlexStrings.CollectArea;
				default:
					throw new Exception("Unexpected map mode");
			} }
		}

		public bool FeaturesAreSelectable
		{
			get { return Mode == MapMode.View; }
		}

		/// <summary>
		/// Returns null with no open job. First requires the ID to exist in the job's entities.
		/// </summary>
		public Entity GetEntity(Guid featureId)
		{
			return _dataManager.CurrentJob != null ? _dataManager.CurrentJob.Entities.First(x => x.ID == featureId) : null;
		}

		/// <summary>
		/// Union of every layer's feature boxes, the collected line and point, and our current
		/// position. It is all in decimal degrees and stays unset when nothing is present.
		/// </summary>
		public WorldRectangle Extents
		{
			get
			{
				var extents = new WorldRectangle();

				foreach (var layer in _layers.Values)
				{
					foreach (var feature in layer.Features)
					{
						if (feature.Geometry != null)
						{
							extents.Union(feature.Geometry.BoundingBox);
						}
					}
				}
				if (_collectedGeometry.Line != null)
				{
					extents.Union(_collectedGeometry.Line.BoundingBox);
				}
				if (_collectedGeometry.Point != null)
				{
					extents.Union(_collectedGeometry.Point.BoundingBox);
				}
				var currentLocation = CurrentLocation;
				if (currentLocation != Coordinate.Null)
				{
					extents.AddPoint(currentLocation);
				}
				return extents;
			}
		}

		public WorldRectangle ZoomToExtentsRect
		{
			get
			{
				var extents = Extents;
				// With no features, no collected geometry and no position, a fixed wide rectangle
				// in degrees is used instead.
				if (!extents.IsSet)
				{
					extents = new WorldRectangle(-120, -60, 120, 60);
				}
				else if (extents.Height == 0 || extents.Width == 0)
				{
					// Raw value is 180 meters in decimal degrees
					extents.AddMargin(0.0035931197357753917);
				}

				// if we are in keep in view mode, possibly change the extents to ensure
				// that the user's location would fit on the map when zoomed in this close
				if (_keepInViewHelper.KeepMyLocationInView && _currentLocation != Coordinate.Null)
				{
					_keepInViewHelper.ExpandExtentsToPreventAutoPan(_currentLocation, extents);
				}

				return extents;
			}
		}

		#endregion

		#region Application Controller Event Handlers

		private void applicationController_JobOpened(object sender, ObjectEventArgs e)
		{
			LoadJobData();
		}

		private void applicationController_JobClosed(object sender, EventArgs e)
		{
			UnloadJobData();
		}

		private void applicationController_EntityAdded(Entity entity)
		{
			AddFeature(entity);
		}

		/// <summary>
		/// A feature being edited is hidden on the map, and FilterMap keeps it hidden through
		/// BeingEdited until the edit ends.
		/// </summary>
		private void applicationController_EntityEditStarted(Entity entity, bool isNew)
		{
			// hide it on the map
			var layerName = entity.Definition.Name;
			// Entities whose definition has no layer are ignored here.
			if (_layers.ContainsKey(layerName))
			{
				var feature = _layers[layerName].Features.Find(f => f.FeatureId == entity.ID);
				if (feature != null)
				{
					feature.BeingEdited = true;
					feature.Visible = false;
					RaiseExistingFeatureChanged(feature);
				}
			}
		}

		private void applicationController_EntityCancelled(Entity entity, bool isNew)
		{
			// find the entity in the correct layer and restore it
			if (!_layers.ContainsKey(entity.Definition.Name))
			{
				return;
			}
			MapFeature feature = _layers[entity.Definition.Name].Features.Find(f => f.FeatureId == entity.ID);

			if (feature != null)
			{
				feature.BeingEdited = false;
				feature.Visible = EntityFilter.ShouldBeVisible(feature.Entity);
			}

			RaiseExistingFeatureChanged(feature);
		}

		private void applicationController_EntityChanged(Entity entity)
		{
			// find the entity in the correct layer and update it
			if (!_layers.ContainsKey(entity.Definition.Name))
			{
				return;
			}
			MapFeature feature = _layers[entity.Definition.Name].Features.Find(f => f.FeatureId == entity.ID);
			// An entity that gains geometry during the edit has no feature yet, so one is added.
			if (feature == null && entity.Geometry != null)
			{
				AddFeature(entity);
			}
			else if (feature != null)
			{
				// Clearing the geometry keeps the feature but sets its geometry to null, which
				// FilterMap then treats as not shown.
				feature.Geometry = entity.Geometry != null ? TransformToMapProjection(entity.Geometry) : null;
				feature.BeingEdited = false;
				feature.Visible = EntityFilter.ShouldBeVisible(feature.Entity);
			}

			RaiseExistingFeatureChanged(feature);
		}

		private void applicationController_SelectedEntityChanged(Entity entity, object requester)
		{
			// clear any selection changes
			SelectedBounds = new WorldRectangle();

			// Selections raised by this model, such as map taps and filter deselection, are
			// already shown on the map. Only selections from elsewhere pan or zoom the map and
			// highlight the feature.
			if (requester != this)
			{
				RaiseFeaturesDeselected();

				if (entity != null && entity.Geometry != null && entity.Geometry.IsValid)
				{
					WorldRectangle uiRectangle = new WorldRectangle();
					var mapGeometry = TransformToMapProjection(entity.Geometry);
					if (CurrentLocation == Coordinate.Null)
					{
						// if we don't know our position, fly to the center of whatever is selected
						RaisePanTo(mapGeometry.BoundingBox.Center);
					}
					else
					{
						// show enough geometry onscreen that both the selected geometry and our own position are visible
						uiRectangle.Union(mapGeometry.BoundingBox);
						uiRectangle.AddPoint(CurrentLocation);
						// A rectangle with zero width or height, such as a point at exactly our
						// position, would make a degenerate zoom request, so nothing is raised.
						if (uiRectangle.Width > 0 && uiRectangle.Height > 0)
						{
							// expand the requested display rectangle a bit so we don't zoom in all the way and make the user
							// have to zoom back out when they try to select something new
							uiRectangle.Resize(1.2);

							// raise the zoom event if we need to. the view will decide whether to pan/zoom if we can already see
							// both our position and the selected feature.
							if (_spatialFrame.IsValid && !_spatialFrame.VisibleExtents.Contains(uiRectangle))
							{
								SelectedBounds = uiRectangle;
								RaiseZoomTo(SelectedBounds);
							}
						}
					}

					// select the feature on the map
					RaiseFeatureClick(new MapFeature("",mapGeometry,entity));
				}
			}
		}

		/// <summary>
		/// Handlers move from the old source to the new one, so positions from the old source stop
		/// reaching this model.
		/// </summary>
		private void applicationController_PositionSourceChanged(object sender, EventArgs e)
		{
			_positionSource.NewPosition -= positionSource_NewPosition;
			_positionSource.NewHeading -= positionSource_NewHeading;
			_positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;

			// The status is refreshed because accuracy and receiving state come from the new
			// source.
			_positionSource = _applicationController.PositionSource;

			_positionSource.NewPosition += positionSource_NewPosition;
			_positionSource.NewHeading += positionSource_NewHeading;
			_positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;

			UpdatePositionStatus();
		}

		#endregion

		#region Geometry Collector Event Handlers

		private void geometryCollector_GeometryChanged(CollectedGeometry collectedGeometry, bool incremental)
		{
			UpdateCollectedGeometry(collectedGeometry, incremental);
		}

		private void geometryCollector_StateChanged(object sender, EventArgs e)
		{
		}

		private void geometryCollector_GeometryTypeChanged(object sender, EventArgs e)
		{
			SetMapMode();
		}

		#endregion

		#region Position Source Event Handlers

		private void positionSource_NewPosition(GnssPosition position)
		{
			// This must be read before _mostRecentPosition is overwritten. The initial zoom to
			// extents happens only once, on the very first fix.
			var isInitialPosition = _mostRecentPosition == null;
			_mostRecentPosition = position;

			UpdatePositionStatus();

			_currentLocation = TransformToMapProjection(position);
			// A heading that the source reports as locked is passed on but marked not to be drawn.
			bool isHeadingValid = position.HasHeading && !position.IsHeadingLocked;
			RaiseLocationChanged(_currentLocation, position.Heading, isHeadingValid);

			if (isInitialPosition)
			{
				// first position received, let's zoom to it or to the extents
				RaiseZoomToExtents();
			}

			// This runs after the zoom so the keep-in-view check uses the latest position.
			AutoPanIfRequired();
		}

		private void positionSource_NewHeading(double heading)
		{
			if (_currentLocation != Coordinate.Null)
			{
				RaiseLocationChanged(_currentLocation, heading, true);
			}
		}

		#endregion

		#region Position Source Event Handlers

		private void positionSource_ReceivingPositionsChanged(bool receivingPositions)
		{
			UpdatePositionStatus();
		}

		#endregion

		#region FilterChanged event

		public event RatioEventHandler<int> FilteredRatioChanged;

		private void RaiseFilterRatioChanged(Ratio<int> ratio)
		{
			if (FilteredRatioChanged != null)
			{
				FilteredRatioChanged(ratio);
			}
		}

		#endregion

		public FilterOptions FilterOptions
		{
			get { return _filterOptions; }
		}

		public void UpdateFilter(OptionGroupList optionList)
		{
			_filterOptions.ApplyOptions(optionList);
		}

		/// <summary>
		/// Every job feature is first made visible and counted. Features that the filter rejects,
		/// that are being edited, or that have no geometry are then hidden. Hiding them together in
		/// one FeaturesHideExclusive call tells the view to show all the others.
		/// </summary>
		public void FilterMap()
		{
			var permLayers = new List<MapLayer>
				{
					_collectedLineLayer,
					_collectedPointLayer
				};
			// hidden and notShown are lazy Concat chains that are evaluated later. Both are read
			// only after all Visible flags have been reset to true.
			IEnumerable<MapFeature> hidden = new List<MapFeature>();
			IEnumerable<MapFeature> notShown = new List<MapFeature>();
			var featureCount = 0;

			// reloads the filter hidden id's (if needed) and notifies the map a new rendering is needed
			EntityFilter.LoadFeatureLayerHiddenIds();

			// if we a have selected an entity, make sure it's visible.  If it's not visible, then deselect it.
			if (_applicationController.SelectedEntity != null && !EntityFilter.ShouldBeVisible(_applicationController.SelectedEntity))
			{
				RaiseFeaturesDeselected();
				_applicationController.SetSelectedEntity(null, this);
			}

			foreach (var layer in _layers)
			{
				// The collected layers are never filtered or counted.
				if (!permLayers.Contains(layer.Value))
				{
					layer.Value.Features.ForEach(x => { x.Visible = true; featureCount += 1; });
					// Filter out the features on the map if
					// a) It should not be visible according to the filter or 
					// b) it is being edited or the entity geometry is empty (this happens when it is being created)  
					hidden = hidden.Concat(layer.Value.Features.Where(x => !EntityFilter.ShouldBeVisible(x.Entity)));
					notShown = notShown.Concat(layer.Value.Features.Where(x => x.BeingEdited || x.Geometry == null));
				}
			}

			// Find any features that should be hidden.
			var hide = hidden.Concat(notShown).ToList();

			hide.ForEach(x => x.Visible = false);
			RaiseFeaturesHideExclusive(hide);

			// Tell the status bar about the hidden count ratio
			RaiseFilterRatioChanged(new Ratio<int>(featureCount - hidden.Count(), featureCount));
		}

		private void settingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
		{
			// Either base-map key triggers a single BaseMapChanged.
			if (e.ChangedKeys.Contains("BaseMapProvider") || e.ChangedKeys.Contains("GoogleMapType"))
			{
				if (BaseMapChanged != null)
				{
					BaseMapChanged(this, EventArgs.Empty);
				}
			}
			if (e.ChangedKeys.Contains("KeepMyLocationInView"))
			{
				_keepInViewHelper.KeepMyLocationInView = _settingsManager.KeepMyLocationInView;
			}
			if (e.ChangedKeys.Contains("ProjectFilterList") || e.ChangedKeys.Contains("FeatureStatusFilter"))
			{
				FilterMap();
			}
			// The catalog is updated before the redraw so the view draws the refreshed cache.
			if (e.ChangedKeys.Contains("MapCacheFilter"))
			{
				_geoPackageCatalog.Update();
				RaiseMapRedraw();
			}
		}

		#region Private methods

		/// <summary>
		/// Created once in the constructor. The two layers stay in _layers for the model's life,
		/// outside job loading and unloading.
		/// </summary>
		private void CreatePermanentLayers()
		{
			_collectedLineLayer = new MapLayer(CollectedLineLayerName, GeometryType.Line, new LineSymbol(Color.DarkRed, 3));
			_layers[CollectedLineLayerName] = _collectedLineLayer;

			_collectedPointLayer = new MapLayer(CollectedPointLayerName, GeometryType.Point, new MarkerSymbol(MarkerType.NotDefined, 20, Color.DarkRed));
			_layers[CollectedPointLayerName] = _collectedPointLayer;
		}

		/// <summary>
		/// Any geometry type other than point, line or area returns the map to View mode.
		/// </summary>
		private void SetMapMode()
		{
			switch (_geometryCollector.GeometryType)
			{
				case GeometryType.Point:
					Mode = MapMode.PointCapture;
					break;
				case GeometryType.Line:
					Mode = MapMode.LineCapture;
					break;
				case GeometryType.Area:
					Mode = MapMode.PolygonCapture;
					break;
				default:
					Mode = MapMode.View;
					break;
			}
		}

		private void ClearData()
		{
			_layers = new Dictionary<string, MapLayer>();
		}

		private void ClearLayer(string layerName)
		{
			MapLayer layer = _layers[layerName];
			layer.Features.Clear();
			RaiseLayerCleared(layer);
		}

		private void LoadJobData()
		{
			Project project = _dataManager.CurrentProject;
			Job job = _dataManager.CurrentJob;
			if (project != null && job != null)
			{
				Log.Instance.Info(string.Format("MapModel: Loading job data for job: {0}", job.Name));

				// We will update the filter hidden id's when the map is visible (from MapView.OnMapReady()
				_bulkDataUpdate = true;
				AddLayersForCurrentProject();
				AddFeaturesForCurrentJob();
				_bulkDataUpdate = false;
				RaiseDataChanged();
				if (job.Entities.Count > 0)
				{
					RaiseZoomToExtents();
				}
			}
		}

		/// <summary>
		/// Removes only the layers the job added. The permanent collected point and line layers
		/// stay in _layers.
		/// </summary>
		private void UnloadJobData()
		{
			Log.Instance.Info("MapModel: Unloading job data");

			foreach (MapLayer layer in _jobLayers)
			{
				_layers.Remove(layer.Name);
			}
			_jobLayers.Clear();
			RaiseDataChanged();
		}

		/// <summary>
		/// Rebuilds _maxZOrder from the project definitions. With no project it stays 0, so the
		/// collected layers get ZOrder 1.
		/// </summary>
		private void AddLayersForCurrentProject()
		{
			Project project = _dataManager.CurrentProject;
			_maxZOrder = 0;
			if (project != null)
			{
				foreach (EntityDefinition definition in project.EntityDefinitions)
				{
					var layer = new MapLayer(definition.Name, definition.GeometryType, definition.Symbol)
						{
							ZOrder = definition.ZOrder
						};
					_maxZOrder = Math.Max(_maxZOrder, layer.ZOrder);

					// if you define entities with duplicate names, you get whatever is last.
					_layers[layer.Name] = layer;
					_jobLayers.Add(layer);
				}
			}
			// keep the collected point and line layers above all project layers
			_collectedLineLayer.ZOrder = _maxZOrder + 1;
			_collectedPointLayer.ZOrder = _maxZOrder + 1;
		}

		private void AddFeaturesForCurrentJob()
		{
			Job job = _dataManager.CurrentJob;
			if (job != null)
			{
				foreach (Entity entity in job.Entities)
				{
					AddFeature(entity);
				}
			}
		}

		private void AddFeature(Entity entity)
		{
			if (entity.Geometry != null)
			{
				var layerName = entity.Definition.Name;
				Geometry geometry = TransformToMapProjection(entity.Geometry);

				RaiseFeaturesDeselected();
				AddFeature(new MapFeature(layerName, geometry, entity));
			}
		}

		/// <summary>
		/// The target layer must already exist in _layers, or the dictionary lookup throws.
		/// </summary>
		private void AddFeature(MapFeature feature)
		{
			// Collected-layer features have no entity, so the filter is never asked about them.
			if (feature.IsCollectedLayer)
			{
				// Never hide the collected layer point and lines
				feature.Visible = true;
			}
			else
			{
				feature.Visible = EntityFilter.ShouldBeVisible(feature.Entity);
			}

			_layers[feature.LayerName].Features.Add(feature);
			// During a bulk load the per-feature events are suppressed. Views pick up the whole
			// set from AllDataChanged instead.
			if (!_bulkDataUpdate)
			{
				RaiseFeatureAdded(feature);
			}
		}

		/// <summary>
		/// Matches by FeatureId, then moves the match to the end of the list. If no match is found
		/// the list is left unchanged, but FeatureChanged is still raised.
		/// </summary>
		private void ChangeFeature(MapFeature feature)
		{
			List<MapFeature> features = _layers[feature.LayerName].Features;
			int featureIndex = 0;
			bool featureFound = false;
			foreach (MapFeature mapFeature in features)
			{
				if (mapFeature.FeatureId == feature.FeatureId)
				{
					featureFound = true;
					break;
				}
				featureIndex++;
			}

			if (featureFound)
			{
				features.RemoveAt(featureIndex);
				features.Add(feature);
			}
			RaiseFeatureChanged(feature);
		}

		/// <summary>
		/// The status is replaced, not updated in place, so callers holding the old PositionStatus
		/// object keep the old values.
		/// </summary>
		private void UpdatePositionStatus()
		{
			var hasMobileConfiguration = _settingsManager.MobileConfigurationID.HasValue;
			_positionStatus = PositionStatus.GetPositionStatus(_positionSource, _geometryCollector.RequiredAccuracy, _settingsManager.UnitSystem, hasMobileConfiguration);

			if (PositionStatusChanged != null)
			{
				PositionStatusChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Mirrors the collector's geometry into map units. An incremental update converts and
		/// appends only the newest line vertex. Any other update converts the whole line again.
		/// </summary>
		private void UpdateCollectedGeometry(CollectedGeometry collectedGeometry, bool incremental)
		{
			if (collectedGeometry.Line != null && collectedGeometry.Line.IsValid)
			{
				if (_collectedGeometry.Line == null)
				{
					_collectedGeometry.Line = new LineGeometry();
					// The first valid line has no earlier vertices to append to, so a full
					// conversion is forced.
					incremental = false;
				}
				if (incremental)
				{
					CoordinateCollection coordinates = collectedGeometry.Line.Coordinates;
					Coordinate coordinate = coordinates[coordinates.Count - 1];
					_collectedGeometry.Line.Coordinates.Add(TransformToMapProjection(coordinate));
				}
				else
				{
					_collectedGeometry.Line = TransformToMapProjection(collectedGeometry.Line) as LineGeometry;
				}
			}
			else
			{
				_collectedGeometry.Line = null;
			}
			_collectedGeometry.Point = TransformToMapProjection(collectedGeometry.Point) as PointGeometry;
			_collectedGeometry.PointIsDraggable = collectedGeometry.PointIsDraggable;

			// An incremental change replaces the existing collected-line feature in place. A full
			// update clears the layer and adds the line again, so the view rebuilds it.
			if (_collectedGeometry.Line != null && _collectedGeometry.Line.IsValid)
			{
				if (incremental)
				{
					ChangeFeature(new MapFeature(CollectedLineLayerName, _collectedGeometry.Line, null));
				}
				else
				{
					ClearLayer(CollectedLineLayerName);
					AddFeature(new MapFeature(CollectedLineLayerName, _collectedGeometry.Line, null) { IsCollectedLayer = true });
				}
			}
			else
			{
				ClearLayer(CollectedLineLayerName);
			}

			// The point layer is always cleared and refilled, so at most one collected point
			// feature exists at a time.
			ClearLayer(CollectedPointLayerName);

			if (_collectedGeometry.Point != null && _collectedGeometry.Point.IsValid)
			{
				AddFeature(new MapFeature(CollectedPointLayerName, _collectedGeometry.Point, null, _collectedGeometry.PointIsDraggable) { IsCollectedLayer = true });
			}
		}

		/// <summary>
		/// Decimal degrees, or Coordinate.Null before any position has been received.
		/// </summary>
		public Coordinate CurrentLocation
		{
			get { return _mostRecentPosition != null ? TransformToMapProjection(_mostRecentPosition) : Coordinate.Null; }
		}

		/// <summary>
		/// Transforms a geometry (point, line, or polygon) from radians to the decimal degrees used by Bing and Google (WGS84)
		/// </summary>
		/// <param name="geometry">geometry in radians</param>
		/// <returns>geometry in WGS84 decimal degrees</returns>
		private Geometry TransformToMapProjection(Geometry geometry)
		{
			if (geometry == null)
				return null;

			Geometry newGeometry = Geometry.Create(geometry.GeometryType);
			if (geometry.GeometryType == GeometryType.Point)
			{
				Coordinate coord = ((PointGeometry)geometry).Coordinate;
				((PointGeometry)newGeometry).Coordinate = TransformToMapProjection(coord);
			}
			else
			{
				List<Coordinate> coords = geometry.GetCoordinates();
				var mapCoords = new List<Coordinate>(coords.Count);
				foreach (Coordinate coord in coords)
				{
					mapCoords.Add(TransformToMapProjection(coord));
				}
				newGeometry.SetCoordinates(mapCoords);
			}
			return newGeometry;
		}

		/// <summary>
		/// Transforms a coordinate (lat/long) from radians to the decimal degrees used by Bing and Google (WGS84)
		/// </summary>
		/// <param name="coord">Position in radians</param>
		/// <returns>Position in WGS84 decimal degrees</returns>
		private Coordinate TransformToMapProjection(Coordinate coord)
		{
			// Z is copied unchanged. Only X and Y are converted from radians to degrees.
			if (coord.HasZ)
			{
				return new Coordinate(
					coord.X * MathHelper.RadiansToDegrees,
					coord.Y * MathHelper.RadiansToDegrees,
					coord.Z);
			}
			return new Coordinate(
				coord.X * MathHelper.RadiansToDegrees,
				coord.Y * MathHelper.RadiansToDegrees);
		}

		/// <summary>
		/// Transforms a position (lat/long) from radians to the decimal degrees used by Bing and Google (WGS84)
		/// </summary>
		/// <param name="pos">Position in radians</param>
		/// <returns>Position in WGS84 decimal degrees</returns>
		private Coordinate TransformToMapProjection(GnssPosition pos)
		{
			// The antenna-adjusted altitude becomes Z. Longitude becomes X and latitude becomes Y.
			if (pos.HasAltitude)
			{
				return new Coordinate(
					pos.Longitude * MathHelper.RadiansToDegrees,
					pos.Latitude * MathHelper.RadiansToDegrees,
					pos.AntennaAdjustedAltitude);
			}
			return new Coordinate(pos.Longitude * MathHelper.RadiansToDegrees, pos.Latitude * MathHelper.RadiansToDegrees);
		}
		/// <summary>
		/// Auto-pan is skipped while the user is moving the map, and when the frame has no size or
		/// extents yet. Projection failures are ignored so that a position update cannot fail.
		/// </summary>
		private void AutoPanIfRequired()
		{
			if (_mostRecentPosition != null)
			{
				try
				{
					if (!_mapIsMoving && _spatialFrame.IsValid)
					{
						// convert the position to the WGS84/Web Mercator forms used by Bing and Google Maps
						var mapLocation = TransformToMapProjection(_mostRecentPosition);

						// determine where the location marker is on the screen and whether we need to pan the map.
						var screenLocation = _spatialFrame.WorldToDevice(mapLocation);
						Point newScreenLocation;
						if (_keepInViewHelper.IsAutoPanRequired(screenLocation, out newScreenLocation))
						{
							CenterOnScreenLocation(newScreenLocation);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private void CenterOnScreenLocation(Point screenLocation)
		{
			Coordinate worldLocation = _spatialFrame.DeviceToWorld(screenLocation);
			RaisePanTo(worldLocation);
		}

		/// <summary>
		/// worldPoint is in decimal degrees, longitude first. Digitizing taps, by contrast, are
		/// converted to radians before they reach the collector.
		/// </summary>
		private void CheckForFeatureClick(Coordinate worldPoint)
		{
			var candidateFeatures = new List<MapFeature>();
			// first convert the point to a rectangle that defines a 'slop' field
			Point screenPoint = _spatialFrame.WorldToDevice(worldPoint);
			// Builds a square of ±_mapClickTolerance pixels around the tap, converted back to
			// world units. Screen Y grows downward, so Y + tolerance gives the bottom edge. For
			// example, a tolerance of 10 at screen (200, 300) spans device X 190..210 and Y
			// 290..310.
			var slopRect = new WorldRectangle(
				_spatialFrame.DeviceToWorldX(screenPoint.X - _mapClickTolerance),
				_spatialFrame.DeviceToWorldY(screenPoint.Y + _mapClickTolerance),
				_spatialFrame.DeviceToWorldX(screenPoint.X + _mapClickTolerance),
				_spatialFrame.DeviceToWorldY(screenPoint.Y - _mapClickTolerance));

			foreach (MapLayer layer in _layers.Values)
			{
				if (layer.IsVisible && layer.IsSelectable)
				{
					// Areas are hit only when the tap falls inside them. Points and lines are hit
					// when they intersect the tolerance square.
					if (layer.GeometryType == GeometryType.Area)
					{
						layer.FindAllFeaturesThatContain(worldPoint, candidateFeatures);
					}
					else
					{
						layer.FindAllFeaturesThatIntersectWith(slopRect, candidateFeatures);
					}
				}
			}

			MapFeature feature = FindBestSelectionCandidate(candidateFeatures, slopRect.Center);
			if (feature != null)
			{
				if (feature.Geometry is PointGeometry)
				{
					worldPoint = ((PointGeometry)feature.Geometry).Coordinate;
				}
				// Update the selected feature if one is encountered.
				_applicationController.SetSelectedEntity(GetEntity(feature.FeatureId), this);

				// Select the feature when found on the map.
				RaiseFeatureClick(feature);
			}
			else
			{
				// None found, clear the selection
				_applicationController.SetSelectedEntity(null, this);
				RaiseFeaturesDeselected();
			}
		}

		/// <summary>
		/// Picks one feature from everything under the tap. Points outrank multipoints, which
		/// outrank lines, which outrank areas. Returns null when the candidate list is empty.
		/// </summary>
		private MapFeature FindBestSelectionCandidate(List<MapFeature> candidateFeatures, Coordinate selectionWorldCoord)
		{
			// do a first pass to find the best candidate: points take priority, then lines, then areas. 
			// if there are multiple points, select the one nearest to our search point. if there are
			// multiple lines/areas, select the one with the smallest bounding box area

			// lower is more important
			MapFeature bestCandidate = null;
			int bestPriority = Int32.MaxValue;
			double bestDistSquared = Double.MaxValue;
			double bestArea = Double.MaxValue;

			foreach (MapFeature mapFeature in candidateFeatures)
			{
				Geometry geom = mapFeature.Geometry;

				// Any geometry type outside the four cases keeps Int32.MaxValue, so it ranks below
				// everything else.
				int thisPriority = Int32.MaxValue;
				double thisDistSquared = Double.MaxValue;
				double thisArea = Double.MaxValue;

				switch (geom.GeometryType)
				{
					case GeometryType.Point:
						thisPriority = 0;
						break;
					case GeometryType.MultiPoint:
						thisPriority = 1;
						break;
					case GeometryType.Line:
						thisPriority = 2;
						break;
					case GeometryType.Area:
						thisPriority = 3;
						break;
				}

				if (geom.GeometryType == GeometryType.Point)
				{
					Coordinate pointCoord = ((PointGeometry)mapFeature.Geometry).Coordinate;
					double xdist = pointCoord.X - selectionWorldCoord.X;
					double ydist = pointCoord.Y - selectionWorldCoord.Y;
					thisDistSquared = xdist * xdist + ydist * ydist;
				}
				else
				{
					WorldRectangle bounds = geom.BoundingBox;
					thisArea = bounds.Width * bounds.Height;
				}

				// A later candidate replaces the current best when it has a lower priority. At
				// equal priority it wins when it is closer, which only points measure, or smaller
				// in bounding-box area, which only non-points measure. Unmeasured values stay at
				// Double.MaxValue, so they never win that comparison.
				if (bestCandidate == null || thisPriority < bestPriority || (thisPriority == bestPriority && (thisDistSquared < bestDistSquared || thisArea < bestArea)))
				{
					bestCandidate = mapFeature;
					bestPriority = thisPriority;
					bestDistSquared = thisDistSquared;
					bestArea = thisArea;
				}
			}

			return bestCandidate;
		}

		private void RaiseFeatureRemoved(MapFeature feature)
		{
			if (FeatureRemoved != null)
			{
				FeatureRemoved(feature);
			}
		}

		/// <summary>
		/// Raise the data change event - query from the curren state of MapModel
		/// </summary>
		private void RaiseDataChanged()
		{
			if (AllDataChanged != null)
			{
				AllDataChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raise the feature added event - a feature has been added to the model
		/// </summary>
		/// <param name="feature">Feature being added.</param>
		private void RaiseFeatureAdded(MapFeature feature)
		{
			if (FeatureAdded != null)
			{
				FeatureAdded(feature);
			}
		}

		/// <summary>
		/// Raise the feature changed event - a point/line in the digitized geometry has changed
		/// </summary>
		/// <param name="feature">Feature being changed.</param>
		private void RaiseFeatureChanged(MapFeature feature)
		{
			if (FeatureChanged != null)
			{
				FeatureChanged(feature);
			}
		}

		public void RaiseExistingFeatureChanged(MapFeature feature)
		{
			if (ExistingFeatureChanged != null)
			{
				ExistingFeatureChanged(feature);
			}
		}

		private void RaiseLayerCleared(MapLayer layer)
		{
			if (LayerCleared != null)
			{
				LayerCleared(layer);
			}
		}

		private void RaiseLocationChanged(Coordinate coord, double heading, bool showHeading)
		{
			if (LocationChanged != null)
			{
				LocationChanged(coord, heading, showHeading);
			}
		}

		private void RaiseZoomToExtents()
		{
			if (ZoomToExtents != null)
			{
				ZoomToExtents(this, EventArgs.Empty);
			}
		}

		private void RaisePanTo(Coordinate coord)
		{
			if (PanTo != null)
			{
				PanTo(coord);
			}
		}

		private void RaiseFeatureClick(MapFeature feature)
		{
			if (FeatureClick != null)
			{
				FeatureClick(feature);
			}
		}

		private void RaiseFeaturesDeselected()
		{
			if (FeaturesDeselected != null)
			{
				FeaturesDeselected();
			}
		}

		public void RaiseFeatureSelected(FeatureListItem item)
		{
			if (FeatureSelected != null)
			{
				FeatureSelected(item);
			}
		}

		public void RaiseFeaturesHideExclusive(List<MapFeature> features)
		{
			if (FeaturesHideExclusive != null)
			{
				FeaturesHideExclusive(features);
			}
		}

		private void RaiseZoomTo(WorldRectangle boundingBox)
		{
			if (ZoomTo != null)
			{
				ZoomTo(boundingBox);
			}
		}

		private void RaiseMapReady()
		{
			if (MapReady != null)
			{
				MapReady(this, EventArgs.Empty);
			}
		}

		private void RaiseMapRedraw()
		{
			if (MapRedraw != null)
			{
				MapRedraw(this, EventArgs.Empty);
			}
		}

		#endregion

		/// <summary>
		/// Permanent layer keys. A project definition with the same name would replace the matching
		/// entry in _layers.
		/// </summary>
		static string CollectedPointLayerName = "Collected Point";
		static string CollectedLineLayerName = "Collected Line";
	}
}
