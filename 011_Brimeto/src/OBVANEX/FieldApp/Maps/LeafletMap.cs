using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Web;

using Brimeto.MGISSDK.Utilities;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Graphics;
using Brimeto.MGISSDK.Maps.GeoPackage;

using Brimeto.OBVANEX.FieldApp.Views;
using Brimeto.OBVANEX.FieldApp.Common;

namespace Brimeto.OBVANEX.FieldApp.Maps
{
    /// <summary>
    /// This class provides interfaces for the Leaflet map. 
    /// </summary>
    public class LeafletMap : IDisposable
    {
        #region private members
        /// <summary>
        /// Bridge to the web page: every script goes out through its InvokeScript, and every page
        /// event comes back through its Callback event.
        /// </summary>
        IJavaScriptHost _javaScriptHost;
        /// <summary>
        /// Set only by OnMapReady and never cleared; InvokeScript and the model handlers that call
        /// IsMapReady check it before touching the page.
        /// </summary>
        bool _mapReady = false;

        /// <summary>
        /// Guards the invisible-marker workaround so it is drawn at most once per instance, even if
        /// the page reports mapReady again.
        /// </summary>
        bool _invisibleMarkerAdded = false;
        /// <summary>
        /// Source of layers, features, saved view state and base-map settings; the handlers wired
        /// in the constructor hold this instance in the model's events until Dispose runs.
        /// </summary>
        MapModel _mapModel = null;

        /// <summary>
        /// Last values given to the SatelliteIcon and TowerIcon setters, used only so that turning
        /// one icon on can turn the other off.
        /// </summary>
        bool _satelliteIconVisible = false;
        bool _towerIconVisible = false;
        #endregion private members

        #region public properties

        /// <summary>
        /// True only after the page has sent its mapReady callback; before that, scripts are
        /// discarded rather than queued.
        /// </summary>
        public bool IsMapReady
        {
            get { return _mapReady; }
        }

        public bool GoogleNotReady { get; set; }

        #endregion public properties

        #region private properties

        private MapModel MapModel
        {
            get { return _mapModel; }
        }

        #endregion private properties

        #region constructors

        /// <summary>
        /// Wires two event sources: the host's callback, which carries page-to-app messages, and
        /// the model's change events, which carry app-to-page updates. FeatureChanged and
        /// ExistingFeatureChanged both go to model_UpdateExistingFeature, so both kinds of change
        /// push the same refresh script.
        /// </summary>
        public LeafletMap(IJavaScriptHost javaScriptHost, MapModel mapModel)
        {
            // Capture the JavaScript host
            _javaScriptHost = javaScriptHost;
            // Subscribed first so the mapReady callback, which starts all map setup, can be
            // received.
            _javaScriptHost.Callback += new JavaScriptCallbackEventHandler(javaScriptHost_Callback);

            // Process entities
            _mapModel = mapModel;

            // Any subscription added here needs a matching removal in Dispose, or the model keeps
            // this map alive and keeps driving a disposed page.
            _mapModel.BaseMapChanged += new EventHandler(model_BaseMapChanged);
            _mapModel.AllDataChanged += new EventHandler(model_AllDataChanged);
            _mapModel.FeatureAdded += new MapModel.MapFeatureEventHandler(model_FeatureAdded);
            _mapModel.FeatureChanged += new MapModel.MapFeatureEventHandler(model_UpdateExistingFeature);
            _mapModel.FeatureClick += new MapModel.MapFeatureClickEventHandler(model_FeatureClick);
            _mapModel.LayerCleared += new MapModel.MapLayerEventHandler(model_LayerCleared);
            _mapModel.NavigationInfoChanged += new MapModel.NavigationInfoEventHandler(model_NavigationInfoChanged);
            _mapModel.ZoomTo += new MapModel.ZoomToEventHandler(model_ZoomTo);
            _mapModel.FeaturesHideExclusive += new MapModel.MapFeaturesEventHandler(ExclusivelyHideFeatures);
            _mapModel.LocationChanged += new MapModel.CoordinateHeadingEventHandler(model_LocationChanged);
            _mapModel.ExistingFeatureChanged += new MapModel.MapFeatureEventHandler(model_UpdateExistingFeature);
            _mapModel.FeaturesDeselected += new MapModel.MapEventHandler(model_DeselectFeature);
            _mapModel.FeatureSelect += new MapModel.MapFeatureSelectEventHandler(model_SelectMapFeature);
            _mapModel.ZoomToExtents += new EventHandler(model_ZoomToExtents);
            _mapModel.PanTo += new MapModel.CoordinateEventHandler(model_PanTo);
        }
        #endregion Constructors

        #region IDisposable

        /// <summary>
        /// Removes every handler added by the constructor. Each removal builds a new delegate,
        /// which still matches the one added because delegates compare equal by target and method.
        /// </summary>
        public void Dispose()
        {
            // Once this is gone, page callbacks, including SyncCallbackDequeue acknowledgements,
            // are no longer handled by this instance.
            _javaScriptHost.Callback -= new JavaScriptCallbackEventHandler(javaScriptHost_Callback);
            _mapModel.BaseMapChanged -= new EventHandler(model_BaseMapChanged);
            _mapModel.AllDataChanged -= new EventHandler(model_AllDataChanged);
            _mapModel.FeatureAdded -= new MapModel.MapFeatureEventHandler(model_FeatureAdded);
            _mapModel.FeatureClick -= new MapModel.MapFeatureClickEventHandler(model_FeatureClick);
            _mapModel.LayerCleared -= new MapModel.MapLayerEventHandler(model_LayerCleared);
            _mapModel.LocationChanged -= new MapModel.CoordinateHeadingEventHandler(model_LocationChanged);
            _mapModel.ZoomToExtents -= new EventHandler(model_ZoomToExtents);
            _mapModel.NavigationInfoChanged -= new MapModel.NavigationInfoEventHandler(model_NavigationInfoChanged);
            _mapModel.ZoomTo -= new MapModel.ZoomToEventHandler(model_ZoomTo);
            _mapModel.FeaturesHideExclusive -= new MapModel.MapFeaturesEventHandler(ExclusivelyHideFeatures);
            _mapModel.FeatureChanged -= new MapModel.MapFeatureEventHandler(model_UpdateExistingFeature);
            _mapModel.ExistingFeatureChanged -= new MapModel.MapFeatureEventHandler(model_UpdateExistingFeature);
            _mapModel.FeaturesDeselected -= new MapModel.MapEventHandler(model_DeselectFeature);
            _mapModel.FeatureSelect -= new MapModel.MapFeatureSelectEventHandler(model_SelectMapFeature);
            _mapModel.PanTo -= new MapModel.CoordinateEventHandler(model_PanTo);
        }

        #endregion IDisposable

        #region proper logic
        #region initialisation
        /// <summary>
        /// Runs once the page signals readiness. It sets _mapReady first, because every following
        /// step sends scripts through InvokeScript, which does nothing while the flag is false. The
        /// order matters: the map is shown and configured, the view and base map are set, the
        /// location cursor exists before positions are pushed, and only then is all model data
        /// drawn.
        /// </summary>
        void OnMapReady()
        {
            // Must come before any script call in this method, or all of them would be dropped
            // silently.
            _mapReady = true;
            // Passes the Android display density to the page so it can scale its drawing, for
            // example 2.0 on a typical high-density screen.
            Android.Util.DisplayMetrics metrics = Android.App.Application.Context.Resources.DisplayMetrics;
            SetScreenDensity(metrics.Density);

                // Show the map
            ShowMap();

            // Localise strings
            LocaliseStrings();

            // Set my location button
            SetMyLocationButton();

            // Establish initial visible area
            SetInitialMapExtents();

            // Set base map
            SetBaseMap();

            // Set location cursor
            SetLocationCursor();

            // Add an invisible marker !! This is a workaround for an issue in Leaflet.js
                // 1. map bounds does not update correctly when it is initialised without any markers
                // 2. when the map object is created without any markers the bounds is incorrect and the spinner doesn't appear
            
            if (!_invisibleMarkerAdded)
            {
                // Set before the script runs so a second mapReady callback does not add a second
                // invisible marker.
                _invisibleMarkerAdded = true;
                Log.Instance.Debug("Drawing an invisible marker");
                InvokeScript("javascript:drawInvisibleMarker()");
            }

            // The model is told the map is ready before LoadAllData, so model state it sets up in
            // response is in place when all layers are redrawn.
            this.MapModel.OnMapReady();

            // Throw out all the existing data
            LoadAllData();

            // Called last so appearance logic in the model runs against a fully populated map.
            this.MapModel.OnMapWillAppear();
        }

        /// <summary>
        /// Lets the hosting view notify the map on reappearance; before the first mapReady it does
        /// nothing. Layers are re-sorted afterwards so z-order stays right.
        /// </summary>
        public void OnMapWillAppear()
        {
            if (_mapReady)
            {
                this.MapModel.OnMapWillAppear();
                this.ReorderLayers();
            }
        }

        #endregion initialisation
        #region Map model event handlers
        /// <summary>
        /// Rebuilds the whole map from the model: it clears the page, creates every layer with its
        /// symbol, then draws all features grouped by geometry across all layers, so the drawing
        /// order depends on geometry type and not on layer order.
        /// </summary>
        void LoadAllData()
        {
            // Features are collected across layers first so each geometry group can be drawn in
            // one pass once all layers exist on the page.
            List<MapFeature> pointFeatures = new List<MapFeature>();
            List<MapFeature> polylineFeatures = new List<MapFeature>();
            List<MapFeature> polygonFeatures = new List<MapFeature>();

            // Clear out the existing map
            ClearMap();

            // Create the layers, and sort data for drawing later
            foreach (MapLayer layer in this.MapModel.Layers.Values)
            {
                // Create the new layer
                this.AddLayer(layer.Name, layer.ZOrder, layer.GeometryType, layer.Symbol);

                // Sort features by geometry type for rendering later
                switch (layer.GeometryType)
                {
                    // Each layer holds a single geometry type, so its whole feature list goes into
                    // one bucket.
                    case GeometryType.EnumPoint:
                        pointFeatures.AddRange(layer.Features);
                        break;
                    case GeometryType.EnumPolyline:
                        polylineFeatures.AddRange(layer.Features);
                        break;
                    case GeometryType.EnumPolygon:
                        polygonFeatures.AddRange(layer.Features);
                        break;
                    default:
                        // A layer of any other geometry type stops the rebuild here; layers
                        // already added stay on the page and no features are drawn.
                        throw new ArgumentException("Unexpected geometry type");
                }
            }

            // Render polygons first, then polylines, then points on top
            polygonFeatures.ForEach(AddFeature);
            // Drawing order polygons, then polylines, then points leaves markers on top of lines
            // and fills.
            polylineFeatures.ForEach(AddFeature);
            pointFeatures.ForEach(AddFeature);
        }

        /// <summary>
        /// Sends the feature's visibility as an option string, for example "visibility:false" for a
        /// hidden feature. The id is passed as formatted by Format, without quotes.
        /// </summary>
        void model_FeatureOptionsChanged(MapFeature feature)
        {
            string options = "visibility:" + GetBoolString(feature.Visible);

            InvokeScript(string.Format("javascript:FeatureOptions({0},'{1}');", feature.FeatureId, options));
        }

        /// <summary>
        /// A bulk model change triggers a full clear-and-redraw rather than incremental updates.
        /// </summary>
        private void model_AllDataChanged(object sender, EventArgs e)
        {
            LoadAllData();
        }

        private void model_BaseMapChanged(object sender, EventArgs e)
        {
            SetBaseMap();
        }

        void model_ZoomToExtents(object sender, EventArgs e)
        {
            ZoomToExtents();
        }

        /// <summary>
        /// Model pan requests recentre the view immediately by calling SetCenter (setCenter) rather
        /// than PanTo (panTo).
        /// </summary>
        void model_PanTo(Coordinate coord)
        {
            SetCenter(coord);
        }

        private void model_FeatureAdded(MapFeature feature)
        {
            AddFeature(feature);
        }

        /// <summary>
        /// A click on a feature without geometry cannot be highlighted, so it clears any current
        /// selection instead.
        /// </summary>
        private void model_FeatureClick(MapFeature feature)
        {
            if (feature.Geometry == null)
            {
                model_DeselectFeature();

                return;
            }

            SelectFeature(feature);
        }

        /// <summary>
        /// Guid.Empty is treated as "no feature" and sends nothing; otherwise the id is sent
        /// quoted, in its default hyphenated Guid form.
        /// </summary>
        public void model_SelectMapFeature(Guid featureId)
        {
            if (featureId != Guid.Empty)
            {
                InvokeScript("javascript:selectFeature('" + featureId + "')");
            }
        }

        void model_DeselectFeature()
        {
            InvokeScript("javascript:deselectFeature()");
        }

        /// <summary>
        /// Clears only the features of the named layer; the layer itself stays on the page.
        /// </summary>
        private void model_LayerCleared(MapLayer layer)
        {
            RemoveFeatures(layer.Name);
        }

        /// <summary>
        /// The model supplies the heading in radians and the page expects degrees, so it is
        /// converted here, for example pi/2 becomes 90.
        /// </summary>
        void model_LocationChanged(Coordinate latLng, double heading, bool showHeading)
        {
            if (IsMapReady)
            {
                ShowLocationHeading(latLng, AngleConverter.FromRadians(heading, AngleUnits.Degrees), showHeading);
            }
        }
        /// <summary>
        /// NaN means no bearing, and setFeatureBearing is called with no argument; otherwise the
        /// radians are converted to degrees and written with invariant culture so the decimal point
        /// is always '.'.
        /// </summary>
        void model_NavigationInfoChanged(double bearing)
        {
            if (IsMapReady)
            {
                if (double.IsNaN(bearing))
                {
                    InvokeScript("javascript:setFeatureBearing()");
                }
                else
                {
                    // For example a bearing of pi radians is sent as setFeatureBearing(180).
                    InvokeScript("javascript:setFeatureBearing(" + AngleConverter.FromRadians(bearing, AngleUnits.Degrees).ToString(CultureInfo.InvariantCulture) + ")");
                }
            }
        }

        /// <summary>
        /// Zoom requests always animate the fit.
        /// </summary>
        private void model_ZoomTo(WorldRectangle rect)
        {
            SetVisibleExtents(rect, true);
        }

        /// <summary>
        /// Refreshes one feature already on the page. A feature is shown only if it is visible and
        /// not being edited, so an edited feature is hidden while its editing happens elsewhere. A
        /// null feature is ignored.
        /// </summary>
        public void model_UpdateExistingFeature(MapFeature feature)
        {
            if (feature != null)
            {
                // Only update existing map features if they need updating
                bool featureVisible = feature.Visible && !feature.BeingEdited;

                // Without geometry only the visibility is updated and null is sent for the
                // coordinates.
                if (feature.Geometry == null)
                {
                    var script = @"javascript:UpdateExistingFeature('" + feature.FeatureId + @"'," + GetBoolString(featureVisible) + @", null)";
                    InvokeScript(script);
                }
                else
                {
                    string jsonCoordString = GetJsonCoordArrayString(feature.Geometry.GetCoordinates());
                    // The JSON text uses single quotes inside, so it is wrapped in double quotes
                    // to form one JavaScript string argument.
                    var script = @"javascript:UpdateExistingFeature('" + feature.FeatureId + @"'," + GetBoolString(featureVisible) + @", """ + jsonCoordString + @""")";
                    InvokeScript(script);
                }
            }
        }

        /// <summary>
        /// Single exit point for all scripts. Before mapReady it returns an empty string without
        /// calling the host, so anything sent earlier is lost rather than queued; callers that need
        /// early setup rely on OnMapReady to resend it.
        /// </summary>
        public string InvokeScript(string script)
        {
            if (_mapReady)
            {
                return _javaScriptHost.InvokeScript(script);
            }

            return "";
        }

        #endregion Map model event handlers
        #region JavaScript callback handler
        void javaScriptHost_Callback(string callback)
        {
            // Split before any check, so each branch that uses arguments can check the part count
            // for its own format.
            String[] commands = callback.Split(new char[] { '/' });

            // OnMapReady sets _mapReady, so the SyncCallbackDequeue sent at the end of this method
            // is actually delivered for this callback.
            if (callback.StartsWith("callback://mapReady", true, CultureInfo.CurrentCulture))
            {
                OnMapReady();
            }
            else
            {
                // A tile request carries row, column and zoom at indexes 3 to 5. int.Parse throws
                // on missing or non-numeric parts, so a malformed request raises an exception
                // instead of being acknowledged.
                if (callback.StartsWith("callback://requestTile", true, CultureInfo.CurrentCulture))
                {
                    int tileRow = int.Parse(commands[3], CultureInfo.InvariantCulture);
                    int tileColumn = int.Parse(commands[4], CultureInfo.InvariantCulture);
                    int zoom = int.Parse(commands[5], CultureInfo.InvariantCulture);

                    // The catalog takes zoom, column, row.
                    Tile tile = _mapModel.GeoPackageCatalog.GetTile(zoom, tileColumn, tileRow);
                    // When the GeoPackage has the tile, its bytes go back as a Base64 string
                    // inside the dequeue call; a missing tile gets an empty dequeue so the page is
                    // not left waiting.
                    if (tile != null)
                    {
                        string tileBase64 = Convert.ToBase64String(tile.Data);
                        InvokeScript("javascript:SyncCallbackDequeue('" + tileBase64 + "');");
                        // Returns early so the page gets exactly one dequeue for this request, not
                        // a second one from the end of the method.
                        return;
                    }

                    InvokeScript("javascript:SyncCallbackDequeue();");
                    return;
                }
                else if (callback.StartsWith("callback://mapClick", true, CultureInfo.CurrentCulture))
                {
                    // Exactly five parts are needed; otherwise the click is dropped. TryParse
                    // leaves 0 for an unparsable value, so a bad number is reported as 0 instead
                    // of raising an exception.
                    if (commands != null && commands.Length == 5)
                    {
                        double lat;
                        double.TryParse(commands[3], NumberStyles.Number, CultureInfo.InvariantCulture, out lat);

                        double lon;
                        double.TryParse(commands[4], NumberStyles.Number, CultureInfo.InvariantCulture, out lon);
                        // Pass it up to the model not the view. It will provide the notification.
                        this.MapModel.OnMapClick(lat, lon);
                    }
                }
                else if (callback.StartsWith("callback://infoWindowClick", true, CultureInfo.CurrentCulture))
                {
                    // Guid.Parse throws if the fourth part is not a Guid; the count check only
                    // guards against a missing part.
                    if (commands != null && commands.Length == 4)
                    {
                        Guid uuid = Guid.Parse(commands[3]);
                        // Pass it up to the model not the view. It will provide the notification.
                        this.MapModel.OnInfoWindowClick(uuid);
                    }
                }
                else if (callback.StartsWith("callback://markerDragEnd", true, CultureInfo.CurrentCulture))
                {
                    // Same format and parsing rules as mapClick: the lat and lon of the dragged
                    // marker's drop position, with 0 for any unparsable value.
                    if (commands != null && commands.Length == 5)
                    {
                        double lat;
                        double.TryParse(commands[3], NumberStyles.Number, CultureInfo.InvariantCulture, out lat);

                        double lon;
                        double.TryParse(commands[4], NumberStyles.Number, CultureInfo.InvariantCulture, out lon);
                        // Pass it up to the model not the view. It will provide the notification.
                        this.MapModel.OnMarkerDragEnd(lat, lon);
                    }
                }
                else if (callback.StartsWith("callback://mapMoveStart", true, CultureInfo.CurrentCulture))
                {
                    // Pass it up to the model not the view. It will provide the notification.
                    this.MapModel.OnMapMoveStart();
                }
                else if (callback.StartsWith("callback://mapMoveEnd", true, CultureInfo.CurrentCulture))
                {
                    // Ten parts are expected: centre lat and lon, zoom, south-east corner lat and
                    // lon, and north-west corner lat and lon, at indexes 3 to 9. Any other count
                    // drops the event.
                    if (commands != null && commands.Length == 10)
                    {
                        double centerLat;
                        double.TryParse(commands[3], NumberStyles.Number, CultureInfo.InvariantCulture, out centerLat);

                        double centerLon;
                        double.TryParse(commands[4], NumberStyles.Number, CultureInfo.InvariantCulture, out centerLon);

                        float zoom;
                        // Zoom uses NumberStyles.Float because the page may report fractional zoom
                        // levels.
                        float.TryParse(commands[5], NumberStyles.Float, CultureInfo.InvariantCulture, out zoom);

                        double southEastLat;
                        double.TryParse(commands[6], NumberStyles.Number, CultureInfo.InvariantCulture, out southEastLat);

                        double southEastLon;
                        double.TryParse(commands[7], NumberStyles.Number, CultureInfo.InvariantCulture, out southEastLon);

                        double northWestLat;
                        double.TryParse(commands[8], NumberStyles.Number, CultureInfo.InvariantCulture, out northWestLat);

                        double northWestLon;
                        double.TryParse(commands[9], NumberStyles.Number, CultureInfo.InvariantCulture, out northWestLon);

                        // Pass it up to the model not the view. It will provide the notification.
                        // The model takes the west, south, east and north edges.
                        this.MapModel.OnMapMoveEnd(centerLat, centerLon, zoom, northWestLon, southEastLat, southEastLon, northWestLat);
                    }
                }
                else if (callback.StartsWith("callback://mylocation", true, CultureInfo.CurrentCulture))
                {
                    // The remaining commands carry no arguments and only forward the event or set
                    // a flag.
                    this.MapModel.OnMyLocationClick();
                }
                else if (callback.StartsWith("callback://gnssStatusClick", true, CultureInfo.CurrentCulture))
                {
                    this.MapModel.OnGnssStatusClick();
                }
                else if (callback.StartsWith("callback://googlenotready", true, CultureInfo.CurrentCulture))
                {
                    GoogleNotReady = true;
                }
                else if (callback.StartsWith("callback://debug", true, CultureInfo.CurrentCulture))
                {
                }
            }

            // Reached by every callback except requestTile, including unrecognised and debug ones,
            // so the page's callback queue keeps draining.
            InvokeScript("javascript:SyncCallbackDequeue();");
        }
        #endregion JavaScript callback handler
        #endregion proper logic
        #region helper functions
        /// <summary>
        /// Passes the unit abbreviations to the page as an object literal; the doubled braces are
        /// string.Format escapes that produce a literal '{' and '}'.
        /// </summary>
        public void LocaliseStrings()
        {
            var script = string.Format("javascript:LocaliseStrings({{"
                + "'MeterAbbrev': '{0}'"
                + " ,'KilometerAbbrev': '{1}'"
                + " ,'FootGenericAbbrev': '{2}'"
                + " ,'MileAbbrev': '{3}'"
                + "}})"
                , Punctuation.MetersSymbol, Punctuation.KilometersSymbol, Punctuation.FeetSymbol, Punctuation.MilesSymbol);

            InvokeScript(script);
        }

        /// <summary>
        /// Invariant culture keeps the decimal point as '.', for example 1.5 and not 1,5, which
        /// would break the call's argument list.
        /// </summary>
        public void SetScreenDensity(double density)
        {
            InvokeScript("javascript:setScreenDensity(" + density.ToString(CultureInfo.InvariantCulture) + ")");
        }

        public void ShowMap()
        {
            InvokeScript("javascript:ShowMap();");
        }

        public void ClearMap()
        {
            InvokeScript("javascript:clearMap()");
        }

        public void ReorderLayers()
        {
            InvokeScript("javascript:ReorderLayers()");
        }

        public void RedrawMap()
        {
            InvokeScript("javascript:redrawMap()");
        }

        /// <summary>
        /// Recentres at once; PanTo below asks the page to move the view instead.
        /// </summary>
        public void SetCenter(Coordinate latLng)
        {
            InvokeScript("javascript:setCenter(" + GetLatLongCoordString(latLng) + ")");
        }

        public void PanTo(Coordinate latLng)
        {
            InvokeScript("javascript:panTo(" + GetLatLongCoordString(latLng) + ")");
        }

        /// <summary>
        /// Shifts the view by x and y, passed as whole numbers, optionally animated.
        /// </summary>
        public void PanBy(int x, int y, bool animate)
        {
            var script = string.Format("javascript:panBy({0},{1},{2});", x, y, GetBoolString(animate));
            InvokeScript(script);
        }

        public void PanToScreenLocation(Point screenLocation)
        {
            InvokeScript("javascript:panToScreenLocation(" + screenLocation.X + ", " + screenLocation.Y + ")");
        }

        public void SetZoom(int level)
        {
            InvokeScript("javascript:setZoom(" + level + ")");
        }

        /// <summary>
        /// Fits the model's overall extents with animation; if that rectangle is not set,
        /// SetVisibleExtents sends nothing.
        /// </summary>
        public void ZoomToExtents()
        {
            SetVisibleExtents(this.MapModel.ZoomToExtentsRect, true);
        }

        /// <summary>
        /// Picks the first view in priority order: a one-time selected bounds from the model, then
        /// a saved centre and zoom, then the data extents. A saved latitude of exactly 0 is treated
        /// as no saved centre.
        /// </summary>
        private void SetInitialMapExtents()
        {
            WorldRectangle selectedBounds = this.MapModel.SelectedBounds;

            if (selectedBounds.IsSet)
            {
                SetVisibleExtents(selectedBounds, true);
                // The selected bounds is replaced with a new WorldRectangle after use so later
                // map-ready events do not jump back to it.
                this.MapModel.SelectedBounds = new WorldRectangle();
            }
            else
            {
                if (this.MapModel.MapCentreLat != 0)
                {
                    // Coordinate takes longitude first, matching X as longitude elsewhere. The
                    // zoom is truncated by the cast, for example 14.7 becomes 14, and the view is
                    // set without animation.
                    SetVisibleExtents(new Coordinate(this.MapModel.MapCentreLong, this.MapModel.MapCentreLat), (int)this.MapModel.MapZoom, false);
                }
                else
                {
                    this.ZoomToExtents();
                }
            }
        }

        /// <summary>
        /// Centres on a point at a given integer zoom.
        /// </summary>
        public void SetVisibleExtents(Coordinate latLng, int zoom, bool animate)
        {
            InvokeScript("javascript:setView(" + GetLatLongCoordString(latLng) + ", " + zoom + ", " + GetBoolString(animate) + ")");
        }

        /// <summary>
        /// Sends south, west, north and east edges, MinY, MinX, MaxY and MaxX, as four separate
        /// numbers with 7 decimals; an unset rectangle sends nothing.
        /// </summary>
        public void SetVisibleExtents(WorldRectangle worldRectangle, bool animate)
        {
            if (worldRectangle.IsSet)
            {
                InvokeScript("javascript:fitBounds(" + GetLatLongCoordString(worldRectangle.MinY) + ", "
                    + GetLatLongCoordString(worldRectangle.MinX) + ", "
                    + GetLatLongCoordString(worldRectangle.MaxY) + ", "
                    + GetLatLongCoordString(worldRectangle.MaxX) + ", "
                    + GetBoolString(animate) + ")");
            }
        }

        /// <summary>
        /// Distance and units are inserted verbatim between single quotes, so they must not contain
        /// a quote themselves.
        /// </summary>
        public void SetGnssStatusControlInfo(string distance, string units)
        {
            InvokeScript("javascript:SetGnssStatusInfo('" + distance + "','" + units + "');");
        }

        /// <summary>
        /// Write-only properties: each assignment sends its flag straight to the page and nothing
        /// is stored, except for the two icon properties below.
        /// </summary>
        public bool GnssStatusAlert
        {
            set
            {
                InvokeScript("javascript:SetGnssStatusAlert(" + GetBoolString(value) + ");");
            }
        }

        public bool IconPanelVisible
        {
            set
            {
                InvokeScript("javascript:SetIconPanelVisibility(" + GetBoolString(value) + ");");
            }
        }

        public bool GnssAccuracyAlert
        {
            set
            {
                InvokeScript("javascript:SetGnssAccuracyAlert(" + GetBoolString(value) + ");");
            }
        }

        public bool SatelliteIconDelta
        {
            set
            {
                InvokeScript("javascript:SetDeltaIconVisibility(" + GetBoolString(value) + ");");
            }
        }

        /// <summary>
        /// Satellite and tower icons are mutually exclusive: showing one while the other is shown
        /// hides the other first. The nested setter call cannot loop back, because it receives
        /// false.
        /// </summary>
        public bool SatelliteIcon
        {
            set
            {
                _satelliteIconVisible = value;

                if (value && _towerIconVisible)
                {
                    TowerIcon = false;
                }

                InvokeScript("javascript:SetSatelliteIconVisibility(" + GetBoolString(value) + ");");
            }
        }

        /// <summary>
        /// Mirror of SatelliteIcon: turning the tower icon on while the satellite icon is shown
        /// hides the satellite icon first.
        /// </summary>
        public bool TowerIcon
        {
            set
            {
                _towerIconVisible = value;

                if (value && _satelliteIconVisible)
                {
                    SatelliteIcon = false;
                }

                InvokeScript("javascript:SetTowerIconVisibility(" + GetBoolString(value) + ");");
            }
        }

        /// <summary>
        /// Only the Google provider also sends its map type; other providers pass just the provider
        /// name.
        /// </summary>
        void SetBaseMap()
        {
            if (this.MapModel.BaseMapProvider == BaseMapProvider.Google)
            {
                InvokeScript(string.Format("javascript:UseMapProvider('{0}','{1}')", this.MapModel.BaseMapProvider.ToString(), this.MapModel.GoogleMapType.ToString()));
            }
            else
            {
                InvokeScript(string.Format("javascript:UseMapProvider('{0}')", this.MapModel.BaseMapProvider.ToString()));
            }
        }

        /// <summary>
        /// Routes to the layer builder for the geometry type; each builder reads a different symbol
        /// subclass.
        /// </summary>
        public void AddLayer(string name, int zOrder, Brimeto.MGISSDK.Geometries.GeometryType geometryType, Brimeto.MGISSDK.Geometries.Symbol symbol)
        {
            switch (geometryType)
            {
                case GeometryType.EnumPoint:
                    AddPointLayer(name, zOrder, symbol);
                    break;
                case GeometryType.EnumPolyline:
                    AddPolylineLayer(name, zOrder, symbol);
                    break;
                case GeometryType.EnumPolygon:
                    AddPolygonLayer(name, zOrder, symbol);
                    break;
                default:
                    throw new ArgumentException("Unexpected geometry type");
            }
        }

        /// <summary>
        /// The layer name is HTML-encoded before being placed in single quotes, and the marker
        /// colour comes from GetMarkerColor with a leading '#'.
        /// </summary>
        public void AddPointLayer(string name, int zOrder, Symbol symbol)
        {
            var script = "javascript:addPointLayer('"
                + HttpUtility.HtmlEncode(name) + "', "
                + zOrder + ", '"
                + GetMarkerColor(symbol, true)
                + "');";

            InvokeScript(script);
        }

        /// <summary>
        /// Expects a LineSymbol; with any other symbol the cast yields null and reading LineWidth
        /// throws. Widths below 2 are raised to 2, so a width of 1 draws as 2.
        /// </summary>
        public void AddPolylineLayer(string name, int zOrder, Symbol symbol)
        {
            LineSymbol lineSymbol = symbol as LineSymbol;
            int lineWidth = Math.Max(2, lineSymbol.LineWidth);

            var script = "javascript:addPolylineLayer('"
                + HttpUtility.HtmlEncode(name) + "', "
                + zOrder + ", '"
                + GetHexColorString(lineSymbol.LineColor, true) + "', "
                + lineWidth
                + ");";

            InvokeScript(script);
        }

        /// <summary>
        /// Expects a PolygonSymbol; fill colour, outline width and outline colour are sent in that
        /// order.
        /// </summary>
        public void AddPolygonLayer(string name, int zOrder, Symbol symbol)
        {
            PolygonSymbol polygonSymbol = symbol as PolygonSymbol;

            var script = "javascript:addPolygonLayer('"
                + HttpUtility.HtmlEncode(name) + "', "
                + zOrder + ", '"
                + GetHexColorString(polygonSymbol.FillColor, true) + "', "
                + polygonSymbol.OutlineWidth + ", '"
                + GetHexColorString(polygonSymbol.OutlineColor, true)
                + "');";

            InvokeScript(script);
        }

        /// <summary>
        /// Sends the ids of the features to hide as a JavaScript array of quoted strings, for
        /// example ['a','b']; an empty list sends an empty array. Does nothing before the map is
        /// ready.
        /// </summary>
        public void ExclusivelyHideFeatures(List<MapFeature> features)
        {
            if (this.IsMapReady)
            {
                // Aggregate throws on an empty sequence, which is why the empty case is handled
                // separately and turned into an empty string.
                string formattedFeatures = features.Count > 0 ? features.ToList().Select(i => "'" + i.FeatureId.ToString() + "'").Aggregate((a,b) => a + "," + b) : String.Empty;

                var script = "javascript:exclusivelyHideFeatures([" + formattedFeatures + "]);";

                InvokeScript(script);
            }
        }

        public void FeatureIdRevertToDefaultOptions(Guid featureId)
        {
            string script = string.Format("javascript:FeatureIdRevertToDefaultOptions('{0}')", featureId);
            InvokeScript(script);
        }

        /// <summary>
        /// The layer name is HTML-encoded here just as in the add methods, so the page receives the
        /// name in the same encoded form.
        /// </summary>
        public void RemoveFeatures(string layerName)
        {
            InvokeScript("javascript:removeFeatures('" + HttpUtility.HtmlEncode(layerName) + "')");
        }

        /// <summary>
        /// Sends new coordinates and a marker flag for one feature; isMarker is 1 for points and 0
        /// otherwise, passed as a quoted string. Without geometry both values are null.
        /// </summary>
        public void UpdateFeature(MapFeature feature)
        {
            string script;

            if (feature.Geometry != null)
            {
                int isMarker = feature.Geometry.GeometryType == GeometryType.EnumPoint ? 1 : 0;

                script = @"javascript:UpdateFeature('" + feature.FeatureId + @"', '" + isMarker + @"', """ + GetJsonCoordArrayString(feature.Geometry.GetCoordinates()) + @""")";
            }
            else
            {
                script = @"javascript:UpdateFeature('" + feature.FeatureId + @"', null, null)";
            }

            InvokeScript(script);
        }

        /// <summary>
        /// Needs a non-null Geometry; all three supported types select by id in the same way, and
        /// any other type throws.
        /// </summary>
        public void SelectFeature(MapFeature feature)
        {
            switch (feature.Geometry.GeometryType)
            {
                case GeometryType.EnumPoint:

                    model_SelectMapFeature(feature.FeatureId);
                    break;
                case GeometryType.EnumPolyline:

                    model_SelectMapFeature(feature.FeatureId);
                    break;
                case GeometryType.EnumPolygon:

                    model_SelectMapFeature(feature.FeatureId);
                    break;
                default:
                    throw new ArgumentException("Unexpected geometry type");
            }
        }

        public void RemoveFeature(Guid featureId)
        {
            InvokeScript("javascript:removeFeature('" + featureId.ToString() + "');");
        }

        /// <summary>
        /// Features on the "Collected Point" layer are drawn as an image marker from their first
        /// coordinate, with no null check on the geometry. Other features without geometry are
        /// skipped. The clickable flag is always false here.
        /// </summary>
        public void AddFeature(MapFeature feature)
        {
            bool clickable = false;

            if (feature.LayerName == "Collected Point")
            {
                AddCollectedPointMarker(feature.Geometry.GetCoordinates()[0], feature.Draggable);
            }
            else
            {

                if (feature.Geometry != null)
                {
                    switch (feature.Geometry.GeometryType)
                    {
                        case GeometryType.EnumPoint:
                            AddPointFeature(feature.LayerName, feature.Geometry, feature.FeatureId, clickable, feature.Draggable, feature.Visible);
                            break;
                        case GeometryType.EnumPolyline:
                            AddPolylineFeature(feature.LayerName, feature.Geometry, feature.FeatureId, clickable, feature.Draggable, feature.Visible);
                            break;
                        case GeometryType.EnumPolygon:
                            AddPolygonFeature(feature.LayerName, feature.Geometry, feature.FeatureId, clickable, feature.Draggable, feature.Visible);
                            break;
                        default:
                            throw new ArgumentException("Unexpected geometry type");
                    }
                }
            }
        }

        /// <summary>
        /// Draws a point from its first coordinate as "lat, lng". The draggable parameter is
        /// accepted but not sent to the page.
        /// </summary>
        public void AddPointFeature(string layerName, Geometry geometry, Guid featureId, bool clickable, bool draggable, bool visible)
        {
            var script = "javascript:addPointFeature('"
                + HttpUtility.HtmlEncode(layerName) + "', "
                + GetLatLongCoordString(geometry.GetCoordinates()[0]) + ", '"
                + featureId.ToString() + "', "
                + GetBoolString(clickable) + ", "
                + GetBoolString(visible)
                + ");";

            InvokeScript(script);
        }

        /// <summary>
        /// The coordinates travel as a JSON-like string with single-quoted keys, wrapped in double
        /// quotes. Draggable is accepted but not sent.
        /// </summary>
        public void AddPolylineFeature(string layerName, Geometry geometry, Guid featureId, bool clickable, bool draggable, bool visible)
        {
            var coordinatesString = GetJsonCoordArrayString(geometry.GetCoordinates());

            var script = "javascript:addPolylineFeature('"
                + HttpUtility.HtmlEncode(layerName) + "', \""
                + coordinatesString + "\", '"
                + featureId.ToString() + "', "
                + GetBoolString(clickable) + ", "
                + GetBoolString(visible)
                + ");";

            InvokeScript(script);
        }

        /// <summary>
        /// Same argument layout as AddPolylineFeature, but calls the page's polygon builder.
        /// </summary>
        public void AddPolygonFeature(string layerName, Geometry geometry, Guid featureId, bool clickable, bool draggable, bool visible)
        {
            var coordinatesString = GetJsonCoordArrayString(geometry.GetCoordinates());

            var script = "javascript:addPolygonFeature('"
                + HttpUtility.HtmlEncode(layerName) + "', \""
                + coordinatesString + "\", '"
                + featureId.ToString() + "', "
                + GetBoolString(clickable) + ", "
                + GetBoolString(visible)
                + ");";

            InvokeScript(script);
        }

        // Collected Point Marker requires anchoring at the foot of the marker as it suits the overall
        // collected point process. 
        public void AddCollectedPointMarker(Coordinate coord, bool draggable)
        {
            // Set-up collected point ...

            // Define icon to use for collected point marker of the map
            string pointMarkerIcon;
            // Get the  marker size
            Size pointMarkerSize = new Size(24, 40);
            
            // Set the Anchor so the bottom of the marker is at the lat/long
            // So, the Anchor is the centre of the width and the height of the  marker.
            Point pointMarkerAnchor;

            // Check what type of collected Point Marker we'll need
            if (draggable)
            {
                // Editable (touch and drag) Collected Point Marker
                pointMarkerIcon = "Images/ic_collected_point_movable.png";
            }
            else
            {
                // Non-editable Collected Point Marker
                pointMarkerIcon = "Images/ic_collected_point.png";
            }

            // With the 24 by 40 size this gives an anchor of (12, 38): horizontally centred and 2
            // pixels above the bottom edge.
            pointMarkerAnchor = new Point(pointMarkerSize.Width / 2, pointMarkerSize.Height - 2);

            // Coordinate Y is latitude and X is longitude, so they are passed in that order.
            AddPointImageMarker("Collected Point",
                                coord.Y,
                                coord.X,
                                pointMarkerIcon,
                                pointMarkerAnchor.X,
                                pointMarkerAnchor.Y,
                                pointMarkerSize.Width,
                                pointMarkerSize.Height,
                                draggable);
        }

        /// <summary>
        /// Unlike the other add methods, the layer name and resource path are inserted without
        /// HTML-encoding, inside single quotes.
        /// </summary>
        public void AddPointImageMarker(string layerName, double latitudeDegrees, double longitudeDegrees, string resourcePath, int anchorX, int anchorY, int scaledSizeX, int scaledSizeY, bool draggable)
        {
            var script = "javascript:addPointImageMarker('"
                + layerName + "', "
                + GetLatLongCoordString(latitudeDegrees) + ", "
                + GetLatLongCoordString(longitudeDegrees) + ", '"
                + resourcePath + "', "
                + anchorX + ", "
                + anchorY + ", "
                + scaledSizeX + ", "
                + scaledSizeY + ", "
                + GetBoolString(draggable)
                + ")";

            InvokeScript(script);
        }

        public void ToggleDirectionalCursor()
        {
            InvokeScript("javascript:ToggleDirectionalCursor();");
        }

        public void CreateLocationCursor()
        {
            InvokeScript("javascript:createLocationCursor()");
        }

        /// <summary>
        /// With showHeading false the heading is sent as null. The heading is written with
        /// invariant culture, so a NaN heading reaches the page as NaN.
        /// </summary>
        public void ShowLocationHeading(Coordinate latLng, double heading, bool showHeading)
        {
            if (IsMapReady)
            {
                if (showHeading)
                {
                    InvokeScript("javascript:showLocation(" + GetLatLongCoordString(latLng) + "," + heading.ToString(CultureInfo.InvariantCulture) + ")");
                }
                else
                {
                    InvokeScript("javascript:showLocation(" + GetLatLongCoordString(latLng) + ", null)");
                }
            }
        }

        /// <summary>
        /// Creates the cursor, then places it if the model already has a location. It passes NaN
        /// with showHeading true, so the page gets showLocation(lat, lng,NaN).
        /// </summary>
        public void SetLocationCursor()
        {
            CreateLocationCursor();

            Coordinate currentLocation = this.MapModel.CurrentLocation;

            // Coordinate.Null marks "no location yet", and in that case the cursor is created
            // without being placed.
            if (currentLocation != Coordinate.Null)
            {
                if (IsMapReady)
                {
                    ShowLocationHeading(currentLocation, double.NaN, true);
                }
            }
        }

        public void SetMyLocationButton()
        {
            InvokeScript("javascript:SetupMyLocationButton()");
        }

        public void SetMarginTopControls(float margin)
        {
            // Invariant format keeps a fractional margin such as 12.5 valid in the script.
            InvokeScript(string.Format(CultureInfo.InvariantCulture, "javascript:setMarginTopControls({0})", margin));
        }

        public void SetMarginBottomControls(int margin)
        {
            InvokeScript(string.Format("javascript:setMarginBottomControls({0})", margin));
        }
        /// <summary>
        /// FontSymbol is checked first and uses its fore colour, then MarkerSymbol uses its colour;
        /// any other symbol falls back to blue, "#0000FF" with the hash.
        /// </summary>
        static string GetMarkerColor(Brimeto.MGISSDK.Geometries.Symbol symbol, bool includeHash)
        {
            if (symbol is FontSymbol)
            {
                return GetHexColorString((symbol as FontSymbol).ForeColor, includeHash);
            }
            else if (symbol is MarkerSymbol)
            {
                return GetHexColorString((symbol as MarkerSymbol).Color, includeHash);
            }

            return GetHexColorString(Color.Blue, includeHash);
        }

        /// <summary>
        /// Builds a single-quoted JSON-like object of lat and lng pairs. Each pair ends with a
        /// comma and the last comma is removed. For one coordinate with X 2 and Y 1: "{ 'coords': [
        /// { 'lat':1.0000000, 'lng':2.0000000 } ] }". With no coordinates the removal takes the
        /// trailing space instead, giving "{ 'coords': [ ] }".
        /// </summary>
        static string GetJsonCoordArrayString(ICollection<Coordinate> coords)
        {
            StringBuilder sb = new StringBuilder("{ 'coords': [ ");

            foreach (Coordinate coord in coords)
            {
                sb.AppendFormat(" {{ 'lat':{0}, 'lng':{1} }},", GetLatLongCoordString(coord.Y), GetLatLongCoordString(coord.X));
            }

            sb.Remove(sb.Length - 1, 1);

            sb.Append(" ] }");

            return sb.ToString();
        }

        /// <summary>
        /// The prefix is argument 3 but comes first in the format. R 255, G 0, B 128 becomes
        /// "#FF0080", or "FF0080" without the hash.
        /// </summary>
        static string GetHexColorString(Color color, bool includeHash)
        {
            return string.Format("{3}{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B, includeHash ? "#" : string.Empty);
        }

        /// <summary>
        /// Latitude (Y) first, then longitude (X), each rounded to 7 decimals, for example
        /// "51.5000000, -0.1200000". Each value goes to text with the current culture and is parsed
        /// back by the string overload.
        /// </summary>
        static string GetLatLongCoordString(Coordinate latLng)
        {
            return GetLatLongCoordString(latLng.Y.ToString()) + ", " + GetLatLongCoordString(latLng.X.ToString());
        }

        /// <summary>
        /// Seven decimal places in invariant culture, so 51.5 becomes "51.5000000" and never uses a
        /// comma separator.
        /// </summary>
        static string GetLatLongCoordString(double latLongCoord)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.0000000}", latLongCoord);
        }

        /// <summary>
        /// Parses with the current culture, which matches the current-culture ToString used by the
        /// Coordinate overload.
        /// </summary>
        static string GetLatLongCoordString(string latLongCoord)
        {
            return GetLatLongCoordString(double.Parse(latLongCoord));
        }

        /// <summary>
        /// Lower-case literals as JavaScript expects; Boolean.ToString would produce "True" and
        /// "False".
        /// </summary>
        static string GetBoolString(bool value)
        {
            return value ? "true" : "false";
        }
        #endregion helper functions
    }
}
