using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.DataCapture;
using Brimeto.MGISSDK.Styling;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Class to handle geometry collection
	/// </summary>
	public class GeometryCollector
	{
		/// <summary>
		/// Event fired when geometries change
		/// </summary>
		public event GeometryChangedEventHandler GeometryChanged;
		/// <summary>
		/// Event fired when collection state changes
		/// </summary>
		public event EventHandler StateChanged;
		/// <summary>
		/// Event fired when information text changes
		/// </summary>
		public event EventHandler InfoChanged;
		/// <summary>
		/// Event fired when geometry type changes
		/// </summary>
		public event EventHandler GeometryTypeChanged;
		/// <summary>
		/// Event fired when a point has been digitized
		/// </summary>
		public event EventHandler PointDigitized;
		/// <summary>
		/// Event fired when the location offset is successfully applied
		/// </summary>
		public event EventHandler OffsetApplied;
		/// <summary>
		/// Event fired when a geometry check point is set
		/// </summary>
		public event EventHandler GeometryCheckPointSet;
		/// <summary>
		/// Event fired when a geometry is reverted to last check point
		/// </summary>
		public event EventHandler GeometryCheckPointReverted;

		private ApplicationController _applicationController;
		private EntityDefinition _entityDefinition;
		private CaptureManager _captureManager;
		private SettingsManager _settingsManager;
		private IPositionSource _positionSource;
		private CaptureGeometry _captureGeometry;
		private CollectedGeometry _collectedGeometry;
		private GeometryCaptureState _state;
		private bool _geometryHasChanged;
		private bool _geometryHasChangedDueToUserAction;
		private System.Threading.Timer _transientInfoTimer;
		private string _infoText;
		private string _baseInfoText;
		private bool _infoTextIsError;
		private bool _baseInfoTextIsError;
		private bool _requiredAccuracyExceeded;
		private bool _replacingDigitizedPoint;
		private bool _geometryIsRequired;

		/// <summary>
		/// Initializes a new instance of GeometryCollector
		/// </summary>
		public GeometryCollector()
		{
			_applicationController = ApplicationController.Instance;
			_captureManager = _applicationController.CaptureManager;
			_positionSource = _applicationController.PositionSource;
			_settingsManager = SettingsManager.Instance;

			_applicationController.PositionSourceChanged += applicationController_PositionSourceChanged;

			_collectedGeometry = new CollectedGeometry();
			_transientInfoTimer = new System.Threading.Timer(transientInfoTimer_Tick, null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Initializes geometry collection - must be called to start capturing geometry
		/// </summary>
		/// <param name="existingGeometry">If editing, the original geometry</param>
		/// <param name="entityDefinition">The definition of the entity being created or edited</param>
		/// <param name="estimatedAccuracy">The accuracy estimated for the existing geometry</param>
		public void StartGeometryCollection(Geometry existingGeometry, EntityDefinition entityDefinition, EstimatedAccuracy estimatedAccuracy)
		{
			_geometryHasChanged = false;
			_geometryHasChangedDueToUserAction = false;
			// This local flag tracks only an auto-added point, so changes raised by loading
			// existing geometry are not kept.
			bool geometryHasChanged = false;

			_entityDefinition = entityDefinition;
			GeometryType geometryType = entityDefinition.GeometryType;

			_geometryIsRequired = entityDefinition.GeometryCollectionRequired;

			_captureManager.RequiredAccuracy = _entityDefinition.HorizontalRealTimeAccuracy;
			_captureManager.AccuracyType = AccuracyType.RealTime;

			_captureGeometry = _captureManager.StartGeometryCapture(geometryType);
			// Subscriptions made here are removed only in Clear, so End or Cancel must follow each
			// start or handlers pile up.
			_captureGeometry.Changed += captureGeometry_Changed;

			_positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;
			_positionSource.NewPosition += positionSource_NewPosition;

			if (existingGeometry != null && existingGeometry.IsValid == true)
			{
				List<Wgs84Position> geometryPositions = ConvertToWgs84Positions(existingGeometry);

				if (geometryType == GeometryType.Point)
				{
					// Both accuracies are set only when a horizontal average exists; the vertical
					// average may still be null.
					if (estimatedAccuracy.AverageHorizontal != null)
					{
						// There's no overall accuracy for individual geometries, so just apply the average accuracy to all positions
						geometryPositions[0].HorizontalAccuracy = estimatedAccuracy.AverageHorizontal;
						geometryPositions[0].VerticalAccuracy = estimatedAccuracy.AverageVertical;
					}

					_captureGeometry.SetGISCoordinate(geometryPositions[0]);
				}
				else
				{
					if (estimatedAccuracy.AverageHorizontal != null)
					{
						// For lines and areas estimatedAccuracy will have been calculated such that the first position should have the worst accuracy
						geometryPositions[0].HorizontalAccuracy = estimatedAccuracy.WorstHorizontal;
						// With a single position the first one takes the worst value alone, and
						// the count minus one below would be zero.
						if (geometryPositions.Count > 1)
						{
							// Apply an accuracy to the other positions that means the average of all positions is preserved
							double? totalHorizontal = estimatedAccuracy.AverageHorizontal * geometryPositions.Count;
							double? totalHorizontalExceptFirst = totalHorizontal - estimatedAccuracy.WorstHorizontal;
							double? averageHorizontalExceptFirst = totalHorizontalExceptFirst / (geometryPositions.Count - 1);
							for (int i = 1; i < geometryPositions.Count; i++)
							{
								geometryPositions[i].HorizontalAccuracy = averageHorizontalExceptFirst;
							}
						}
					}
					if (estimatedAccuracy.AverageVertical != null)
					{
						geometryPositions[0].VerticalAccuracy = estimatedAccuracy.WorstVertical;
						if (geometryPositions.Count > 1)
						{
							// Same scheme as the horizontal case. Example: 3 positions, average
							// 1.5, worst 2.5 gives total 4.5, minus 2.5 leaves 2.0, over 2
							// positions each gets 1.0.
							double? totalVertical = estimatedAccuracy.AverageVertical * geometryPositions.Count;
							double? totalVerticalExceptFirst = totalVertical - estimatedAccuracy.WorstVertical;
							double? averageVerticalExceptFirst = totalVerticalExceptFirst / (geometryPositions.Count - 1);
							for (int i = 1; i < geometryPositions.Count; i++)
							{
								geometryPositions[i].VerticalAccuracy = averageVerticalExceptFirst;
							}
						}
					}

					_captureGeometry.InsertGISCoordinates(geometryPositions);
				}
			}
			else
			{
				if (geometryType == GeometryType.Point)
				{
					// Add current position as point if present
					AddPointResult result = _captureGeometry.AddSinglePoint();
					if (result == AddPointResult.Success)
					{
						geometryHasChanged = true;
						_settingsManager.KeepMyLocationInView = true;
					}
				}
			}

			// The check point is taken after loading, so a revert returns to the original or
			// auto-added geometry rather than to an empty one.
			SetCheckPoint();

			// These are set again after loading because the Changed handler fires during loading
			// and sets both flags. Only an auto-collected point counts as a change here, and
			// loading is never treated as a user action.
			_geometryHasChanged = geometryHasChanged;
			_geometryHasChangedDueToUserAction = false;

			OnGeometryTypeChanged();
		}

		/// <summary>
		/// The current state
		/// </summary>
		public GeometryCaptureState State
		{
			get { return _state; }
		}

		/// <summary>
		/// Text for display in the info panel
		/// </summary>
		public string InfoText
		{
			get { return _infoText; }
		}

		/// <summary>
		/// Whether the info text is an error
		/// </summary>
		public bool InfoTextIsError
		{
			get { return _infoTextIsError; }
		}

		/// <summary>
		/// The entity definition
		/// </summary>
		public EntityDefinition EntityDefinition
		{
			get { return _entityDefinition; }
		}

		/// <summary>
		/// The collected geometry
		/// </summary>
		public Geometry Geometry
		{
			get { return (_captureGeometry != null) ? _captureGeometry.Geometry : null; }
		}

		/// <summary>
		/// The collection geometry type
		/// </summary>
		public GeometryType GeometryType
		{
			get { return (_captureGeometry != null) ? _captureGeometry.GeometryType : GeometryType.Unknown; }
		}

		/// <summary>
		/// The number of points in the geometry
		/// </summary>
		public int GeometryPointCount
		{
			get { return (Geometry != null) ? Geometry.GetCoordinates().Count : 0; }
		}

		/// <summary>
		/// Whether the geometry is required to be collected
		/// </summary>
		public bool GeometryIsRequired
		{
			get { return _geometryIsRequired; }
		}

		/// <summary>
		/// Whether the geometry has been collected or changed
		/// </summary>
		public bool GeometryHasChanged
		{
			get { return _geometryHasChanged; }
		}

		/// <summary>
		/// Whether the geometry has been collected or changed by the user directly (not initial loading)
		/// </summary>
		public bool GeometryHasChangedDueToUserAction
		{
			get { return _geometryHasChangedDueToUserAction; }
		}

		/// <summary>
		/// The collected geometry
		/// </summary>
		public CollectedGeometry CollectedGeometry
		{
			get { return _collectedGeometry; }
		}

		/// <summary>
		/// Whether the collected geometry is valid
		/// </summary>
		public bool GeometryIsValid
		{
			get { return Geometry != null && Geometry.IsValid; }
		}

		/// <summary>
		/// The required accuracy
		/// </summary>
		public double? RequiredAccuracy
		{
			get { return _captureManager.RequiredAccuracy; }
		}

		/// <summary>
		/// Whether the required accuracy is exceeded
		/// </summary>
		public bool RequiredAccuracyExceeded
		{
			get { return _requiredAccuracyExceeded; }
		}

		/// <summary>
		/// Whether it is permitted to override the required accuracy
		/// </summary>
		public bool AllowOverrideForRequiredAccuracy
		{
			get { return (_entityDefinition != null) ? _entityDefinition.AllowOverrideForAccuracyLimit : false; }
		}

		/// <summary>
		/// Sets a check point to revert to when point(s) are changed and left in a bad state when editing the geometry
		/// </summary>
		public void SetCheckPoint()
		{
			if (_captureGeometry != null)
			{
				_captureGeometry.SetCheckPoint();
				if (GeometryCheckPointSet != null)
				{
					GeometryCheckPointSet(this, EventArgs.Empty);
				}
			}
		}

		public bool ChangedSinceLastCheckPoint
		{
			get { return _captureGeometry.ChangedSinceLastCheckPoint; }
		}

		/// <summary>
		/// Reverts the geometry to the last check point
		/// </summary>
		public void RevertToLastCheckPoint()
		{
			_captureGeometry.RevertToLastCheckPoint();
			if (GeometryCheckPointReverted != null)
			{
				GeometryCheckPointReverted(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Ends geometry capture
		/// </summary>
		public Geometry End(out EstimatedAccuracy estimatedAccuracy)
		{
			_captureGeometry.End();

			// An invalid geometry, such as a line with one point, is returned as null, while the
			// accuracy is still passed out.
			Geometry geometry = GeometryIsValid ? Geometry : null;
			estimatedAccuracy = _captureGeometry.FeatureAccuracy;
			Clear();

			return geometry;
		}

		/// <summary>
		/// Cancels geometry capture without saving
		/// </summary>
		public void Cancel()
		{
			_captureGeometry.Cancel();
			Clear();
		}

		/// <summary>
		/// Returns an error message notifying the user that an accuracy was exceeded
		/// </summary>
		public string AccuracyError()
		{
			// Throws if no horizontal accuracy limit is set; callers use this only after an
			// accuracy test has failed.
			double requiredAccuracy = _entityDefinition.HorizontalRealTimeAccuracy.Value;
			return TerraFlexStrings.AccuracyExceedsFormat(FormatAccuracy(requiredAccuracy));
		}

		/// <summary>
		/// Returns collected accuracy text at end of collection
		/// </summary>
		public string CollectedAccuracyText()
		{
			double? accuracy = _captureGeometry.FeatureAccuracy.WorstHorizontal;
			// Zero or null is treated as no accuracy, for example for digitized points, and gives
			// an empty string.
			if (accuracy == null || accuracy == 0.0)
			{
				return string.Empty;
			}

			return TerraFlexStrings.AccuracyValueFormat(FormatAccuracy(accuracy.Value));
		}

		/// <summary>
		/// Formats a number of meters formatted as a string in the selected unit system
		/// </summary>
		/// <param name="accuracy">A number of meters horizontal or vertical</param>
		public string FormatAccuracy(double accuracy)
		{
			return DistanceConverter.Format(accuracy, SettingsManager.Instance.UnitSystem);
		}

		/// <summary>
		/// Gets a message to present to the user when canceling geometry capture
		/// </summary>
		public string GetCancelConfirmationMessage()
		{
			switch (GeometryType)
			{
				case GeometryType.Point: return TerraFlexStrings.DiscardCollectedPosition;
				case GeometryType.Line:
				case GeometryType.Polygon: return TerraFlexStrings.DiscardCollectedPositions;
				// Reached with Unknown when no capture is active.
				default: throw new ArgumentException("Invalid geometry type");
			}
		}

		/// <summary>
		/// Validates a geometry and returns a string describing invalidation reasons if invalid
		/// </summary>
		/// <param name="errorMessage">An output string describing invalidation reasons if the geometry is invalid</param>
		/// <returns>Whether the geometry is valid</returns>
		public bool ValidateGeometry(out string errorMessage)
		{
			errorMessage = string.Empty;
			bool geometryIsValid = true;

			int pointCount = GeometryPointCount;
			// An empty geometry passes this check; whether a geometry is required is handled
			// separately through GeometryIsRequired.
			if (pointCount > 0)
			{
				switch (_captureGeometry.GeometryType)
				{
					case GeometryType.Polygon:
						if (pointCount < 3)
						{
							errorMessage = TerraFlexStrings.AreasMustContainAtLeast3Points;
							geometryIsValid = false;
						}
						break;
					case GeometryType.Line:
						if (pointCount < 2)
						{
							errorMessage = TerraFlexStrings.LinesMustContainAtLeast2Points;
							geometryIsValid = false;
						}
						break;
				}
			}

			return geometryIsValid;
		}

		/// <summary>
		/// Starts geometry tracking
		/// </summary>
		public void StartTrack()
		{
			_captureGeometry.StartTrack();
			SetState(GeometryCaptureState.Tracking);
			_settingsManager.KeepMyLocationInView = true;
		}

		/// <summary>
		/// Stops geometry tracking
		/// </summary>
		public void EndTrack()
		{
			_captureGeometry.EndTrack();
			SetState(GeometryCaptureState.None);
		}

		/// <summary>
		/// Ends the current collection state, stopping tracking if active
		/// </summary>
		public void EndState()
		{
			if (_state == GeometryCaptureState.Tracking)
			{
				EndTrack();
			}
			else
			{
				SetState(GeometryCaptureState.None);
			}
		}

		/// <summary>
		/// Whether Terraflex is logging a track
		/// </summary>
		public bool IsLoggingTrack
		{
			get { return (_captureManager.CurrentGnssConstruction is TrackConstruction); }
		}

		/// <summary>
		/// Collects the current position
		/// </summary>
		public void CollectPoint()
		{
			AddPointResult result = _captureGeometry.AddSinglePoint();

			switch (result)
			{
				case AddPointResult.Success:
					SetTransientInfo(TerraFlexStrings.CurrentPositionCollected);
					break;
				case AddPointResult.NoPosition:
					SetTransientInfo(TerraFlexStrings.NoPosition, true);
					break;
				case AddPointResult.FailedAccuracyTest:
					SetTransientInfo(AccuracyError(), true);
					break;
			}

			_settingsManager.KeepMyLocationInView = true;
		}

		/// <summary>
		/// Collects a vertex of the geometry
		/// </summary>
		public void CollectVertex()
		{
			AddPointResult result = _captureGeometry.AddSinglePoint();

			switch (result)
			{
				case AddPointResult.Success:
					SetTransientInfo(TerraFlexStrings.CurrentPositionAddedFormat(GeometryPointCount));
					break;
				case AddPointResult.NoPosition:
					SetTransientInfo(TerraFlexStrings.NoPosition, true);
					break;
				case AddPointResult.FailedAccuracyTest:
					SetTransientInfo(AccuracyError(), true);
					break;
			}

			_settingsManager.KeepMyLocationInView = true;
		}

		/// <summary>
		/// Starts digitizing points
		/// </summary>
		public void StartDigitizing()
		{
			SetState(GeometryCaptureState.Digitizing);
		}

		/// <summary>
		/// Digitizes a geometry point
		/// </summary>
		public void DigitizePoint(Coordinate digitizeCoord)
		{
			// Map coordinates hold longitude in X and latitude in Y. The altitude is set to 0
			// because a map tap has no height.
			Wgs84Position position = new Wgs84Position(digitizeCoord.Y, digitizeCoord.X, 0);
			if (_captureGeometry.GeometryType == GeometryType.Point)
			{
				_captureGeometry.SetGISCoordinate(position);
			}
			else
			{
				_captureGeometry.AddGISCoordinate(position);
			}

			if (PointDigitized != null)
			{
				PointDigitized(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Moves the last geometry point
		/// </summary>
		/// <param name="digitizeCoord">Point to move to</param>
		public void ReplaceDigitizedPoint(Coordinate digitizeCoord)
		{
			// This flag makes the Changed handler skip the "point added" message while a point is
			// being dragged. It is reset afterwards, so the capture call must not throw in
			// between.
			_replacingDigitizedPoint = true;

			Wgs84Position position = new Wgs84Position(digitizeCoord.Y, digitizeCoord.X, 0);
			if (_captureGeometry.GeometryType == GeometryType.Point)
			{
				_captureGeometry.SetGISCoordinate(position);
			}
			else
			{
				_captureGeometry.ReplaceLastGISCoordinate(position);
			}

			_replacingDigitizedPoint = false;
		}

		/// <summary>
		/// Sets and applies point offset
		/// </summary>
		/// <param name="bearing">Bearing</param>
		/// <param name="bearingAccuracy">Bearing Accuracy</param>
		/// <param name="horizontalDistance">Horizontal distance</param>
		/// <param name="horizontalAccuracy">Horizontal accuracy</param>
		/// <param name="verticalDistance">Vertical distance</param>
		/// <param name="verticalAccuracy">Vertical accuracy</param>
		public void SetPointOffset(double bearing, double bearingAccuracy, double horizontalDistance, double horizontalAccuracy, double verticalDistance, double verticalAccuracy)
		{
			_captureGeometry.SetPointOffset(bearing, bearingAccuracy, horizontalDistance, horizontalAccuracy, verticalDistance, verticalAccuracy);

			if (OffsetApplied != null)
			{
				OffsetApplied(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Whether a Coordinate in degrees is within reasonable lat/long bounds
		/// </summary>
		/// <param name="coord">A coordinate in decimal degrees</param>
		/// <returns>Whether the coordinate is within reasonable lat/long bounds</returns>
		public bool IsValidCoordinateInDegrees(Coordinate coord)
		{
			// The longitude range allows up to ±360 rather than ±180, so values that wrap past the
			// date line are accepted.
			return coord.X >= -360 && coord.X <= 360 && coord.Y >= -90 && coord.Y <= 90;
		}

		/// <summary>
		/// Removes the accuracy limit assigned in relation to an entity definition to allow the collection to proceed outside the limit
		/// </summary>
		public void OverrideRequiredAccuracy()
		{
			// The limit is cleared until Clear runs; StartGeometryCollection sets it again from
			// the entity definition.
			_captureManager.RequiredAccuracy = null;
		}

		/// <summary>
		/// Handles application controller position source changing events
		/// </summary>
		void applicationController_PositionSourceChanged(object sender, EventArgs e)
		{
			// Shouldn't really get here since we only support changing position source
			// outside of data entry screens
			if (_captureGeometry != null) throw new Exception("Position source changed during geometry capture");

			_positionSource = _applicationController.PositionSource;
		}

		/// <summary>
		/// Handles digitized geometry changes
		/// </summary>
		private void captureGeometry_Changed(object sender, bool incremental)
		{
			_geometryHasChanged = true;
			_geometryHasChangedDueToUserAction = true;
			// Any change resets the flag so that the next out-of-limit position raises the
			// accuracy message again.
			_requiredAccuracyExceeded = false;

			if (_state == GeometryCaptureState.Tracking)
			{
				SetInfo(TerraFlexStrings.RecordingTrackFormat(GeometryPointCount));
			}
			else if (_state == GeometryCaptureState.Digitizing && !_replacingDigitizedPoint)
			{
				if (GeometryType == GeometryType.Point)
				{
					SetTransientInfo(TerraFlexStrings.MapPointCollected);
				}
				else
				{
					SetTransientInfo(TerraFlexStrings.MapPointAddedFormat(GeometryPointCount));
				}
			}

			UpdateCollectedGeometry(incremental);
		}

		/// <summary>
		/// Handles receiving positions property changed events
		/// </summary>
		private void positionSource_ReceivingPositionsChanged(bool receivingPositions)
		{
			if (!receivingPositions && _state == GeometryCaptureState.Tracking)
			{
				SetInfo(TerraFlexStrings.NoPosition, true);
			}
		}

		/// <summary>
		/// Handles new position events
		/// </summary>
		private void positionSource_NewPosition(GnssPosition position)
		{
			if (_state == GeometryCaptureState.Tracking)
			{
				// GNSS Positions set within CaptureManager so this is safe to call here 
				// and will return the position that was set within CaptureManager -- so we know
				// that we don't have a position based only on orientation (at least for now)
				if (_captureManager.RequiredAccuracy != null)
				{
					// The flag makes the error show once per run of bad positions rather than on
					// every position; it is reset by a geometry change or a state change.
					if (position.HorizontalAccuracy > _captureManager.RequiredAccuracy && !_requiredAccuracyExceeded)
					{
						_requiredAccuracyExceeded = true;
						SetInfo(AccuracyError(), true);
					}
				}
			}
		}

		/// <summary>
		/// Handles timer events for transient info messages
		/// </summary>
		private void transientInfoTimer_Tick(object state)
		{
			// The timer callback runs on a pool thread, so the info update is sent to the main
			// thread for UI listeners.
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
			{
				// Restores the persistent message that the transient message covered.
				SetInfo(_baseInfoText, _baseInfoTextIsError);
			});
		}

		/// <summary>
		/// Ends geometry collection without saving geometry
		/// </summary>
		private void Clear()
		{
			// The capture geometry is set to null further down, so it must be unsubscribed here
			// first.
			_captureGeometry.Changed -= captureGeometry_Changed;

			_positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;
			_positionSource.NewPosition -= positionSource_NewPosition;

			_entityDefinition = null;
			_captureManager.RequiredAccuracy = null;

			_geometryHasChanged = false;
			_geometryHasChangedDueToUserAction = false;
			_requiredAccuracyExceeded = false;

			_captureGeometry = null;

			_collectedGeometry.Clear();

			_transientInfoTimer.Change(Timeout.Infinite, Timeout.Infinite);

			SetState(GeometryCaptureState.None);
			OnGeometryChanged(false);
			OnGeometryTypeChanged();
		}

		/// <summary>
		/// Updates the collected geometry based on new digitized information
		/// </summary>
		private void UpdateCollectedGeometry(bool incremental)
		{
			Geometry geometry = _captureGeometry.Geometry;
			List<Coordinate> coords = geometry.GetCoordinates();
			// A line needs at least two coordinates; with fewer the line is dropped and only the
			// point marker below may show.
			if (coords.Count > 1)
			{
				if (_collectedGeometry.Line == null)
				{
					_collectedGeometry.Line = new LineGeometry();
					// A line that has just been created has no earlier coordinates, so it has to
					// be filled in full.
					incremental = false;
				}
				if (incremental)
				{
					// An incremental change means only one coordinate was appended at the end.
					_collectedGeometry.Line.Coordinates.Add(coords[coords.Count - 1]);
				}
				else
				{
					_collectedGeometry.Line.Coordinates.Clear();
					_collectedGeometry.Line.Coordinates.AddRange(coords);
				}
			}
			else
			{
				_collectedGeometry.Line = null;
			}

			List<Construction> constructions = _captureGeometry.Constructions;
			Construction lastConstruction = (constructions.Count > 0) ? constructions[constructions.Count - 1] : null;
			// The last coordinate is shown as a marker only when the last construction was a
			// single position, such as a tap or a collected point, and not a track.
			if (lastConstruction != null && lastConstruction.IsSinglePosition && coords.Count > 0)
			{
				_collectedGeometry.Point = new PointGeometry(coords[coords.Count - 1]);
				// Only map-tapped points can be dragged, which then feeds ReplaceDigitizedPoint.
				_collectedGeometry.PointIsDraggable = (_state == GeometryCaptureState.Digitizing);
			}
			else
			{
				_collectedGeometry.Point = null;
				_collectedGeometry.PointIsDraggable = false;
			}

			OnGeometryChanged(incremental);
		}

		/// <summary>
		/// Clears a geometry collection
		/// </summary>
		public void ClearGeometryCollection()
		{
			if (_state == GeometryCaptureState.Tracking)
			{
				EndTrack();
			}
			_collectedGeometry.Clear();
			// Raised with no null check, so it throws when nothing is subscribed to
			// GeometryChanged.
			GeometryChanged(_collectedGeometry, false);
			// ClearGeometry is called only when there are coordinates, which avoids a Changed
			// event on an already empty geometry.
			if (_captureGeometry.Geometry.GetCoordinates().Count() > 0)
			{
				_captureGeometry.ClearGeometry();
				Log.Instance.Info("CaptureGeometry.ClearGeometry() called");
			}
		}

		/// <summary>
		/// Sets the collection state and notifies listeners
		/// </summary>
		private void SetState(GeometryCaptureState state)
		{
			_state = state;
			// Each state starts with no accuracy warning, so a warning from an earlier run does
			// not suppress the next one.
			_requiredAccuracyExceeded = false;

			OnStateChanged();

			if (state == GeometryCaptureState.None)
			{
				SetInfo("");
			}
			else if (state == GeometryCaptureState.Digitizing)
			{
				if (GeometryType == GeometryType.Point)
				{
					SetInfo(TerraFlexStrings.TapOnMapToCollectPoint);
				}
				else
				{
					SetInfo(TerraFlexStrings.TapOnMapToAddPoints);
				}
			}
			else if (state == GeometryCaptureState.Tracking)
			{
				if (_positionSource.ReceivingPositions)
				{
					SetInfo(TerraFlexStrings.RecordingTrackFormat((GeometryPointCount)));
				}
				else
				{
					SetInfo(TerraFlexStrings.NoPosition, true);
				}
			}

			// Leaving Digitizing stops the marker from being dragged even though the geometry
			// itself is unchanged.
			if (state != GeometryCaptureState.Digitizing && _collectedGeometry.PointIsDraggable)
			{
				_collectedGeometry.PointIsDraggable = false;
				OnGeometryChanged(false); // Don't care about incremental - we just want the draggable state updated in the UI
			}
		}

		/// <summary>
		/// Sets persistent information text and notifies listeners
		/// </summary>
		private void SetInfo(string infoText)
		{
			SetInfo(infoText, false);
		}

		/// <summary>
		/// Sets persistent information text and notifies listeners
		/// </summary>
		private void SetInfo(string infoText, bool infoTextIsError)
		{
			_infoText = infoText;
			// A persistent message also becomes the base that transient messages fall back to, and
			// stopping the timer prevents an older transient message from overwriting it.
			_baseInfoText = infoText;
			_infoTextIsError = infoTextIsError;
			_baseInfoTextIsError = infoTextIsError;
			_transientInfoTimer.Change(Timeout.Infinite, Timeout.Infinite);
			OnInfoChanged();
		}

		/// <summary>
		/// Sets transient information text and notifies listeners
		/// </summary>
		private void SetTransientInfo(string infoText)
		{
			SetTransientInfo(infoText, false);
		}

		/// <summary>
		/// Sets transient information text and notifies listeners
		/// </summary>
		private void SetTransientInfo(string infoText, bool infoTextIsError)
		{
			// The message lasts 2000 ms, then the timer restores the base text. The base is left
			// untouched, and a new transient message restarts the countdown.
			_transientInfoTimer.Change(2000, Timeout.Infinite);
			_infoText = infoText;
			_infoTextIsError = infoTextIsError;
			OnInfoChanged();
		}

		/// <summary>
		/// Notifies geometry change listeners
		/// </summary>
		private void OnGeometryChanged(bool incremental)
		{
			if (GeometryChanged != null)
			{
				GeometryChanged(_collectedGeometry, incremental);
			}
		}

		/// <summary>
		/// Notifies collection state listeners
		/// </summary>
		private void OnStateChanged()
		{
			if (StateChanged != null)
			{
				StateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Notifies information text listeners
		/// </summary>
		private void OnInfoChanged()
		{
			if (InfoChanged != null)
			{
				InfoChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Notifies geometry type change listeners
		/// </summary>
		private void OnGeometryTypeChanged()
		{
			if (GeometryTypeChanged != null)
			{
				GeometryTypeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Converts a geometry into a list of WGS84Position objects with no accuracies set
		/// </summary>
		private List<Wgs84Position> ConvertToWgs84Positions(Geometry geometry)
		{
			List<Coordinate> coords = geometry.GetCoordinates();
			List<Wgs84Position> positions = new List<Wgs84Position>(coords.Count);
			foreach (Coordinate coord in coords)
			{
				double latitude = coord.Y;
				double longitude = coord.X;
				// Coordinates without Z are given an altitude of 0. Accuracies are left unset here
				// for the caller to fill in.
				double altitude = coord.HasZ ? coord.Z : 0;
				positions.Add(new Wgs84Position(latitude, longitude, altitude));
			}
			return positions;
		}
	}
}
