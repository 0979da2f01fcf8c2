/*
 * Tracks one navigation target and turns position-source events into NavigationInfo values that
 * carry distance, bearing and turn. The constructor attaches to the application controller's
 * current position source and follows it when that source is replaced, and Dispose removes those
 * handlers. A new position recomputes everything through UpdateNavigationInfo. A new heading
 * recomputes only bearing and turn and keeps the stored distance. Losing reception republishes the
 * last info marked invalid. Each result goes through OnNewNavigationInfo, which stores it as the
 * current state before raising NavigationInfoChanged.
 */
using System;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class NavigationController : IDisposable
    {
        private ApplicationController _applicationController;
        /// <summary>
        /// This is the source the handlers are attached to. It is swapped when the application
        /// controller reports a new source, so the handlers stay on one source at a time.
        /// </summary>
        private IPositionSource _positionSource;
        private NavigationTarget _navigationTarget;
        /// <summary>
        /// Starts with a NaN distance. Several checks read a NaN distance as meaning that no usable
        /// distance has been published.
        /// </summary>
        private NavigationInfo _navigationInfo;

        public NavigationTargetEventHandler NavigationTargetChanged;
        public NavigationInfoEventHandler NavigationInfoChanged;

        public NavigationController()
        {
            // The singleton and its current position source are dereferenced here, so both must
            // exist when the controller is constructed.
            _applicationController = ApplicationController.Instance;
            _applicationController.PositionSourceChanged += applicationController_PositionSourceChanged;
            _positionSource = _applicationController.PositionSource;
            _positionSource.NewPosition += positionSource_NewPosition;
            _positionSource.NewHeading += positionSource_NewHeading;
            _positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;
            _navigationInfo = new NavigationInfo();
        }

        #region IDisposable Members

        public void Dispose()
        {
            _applicationController.PositionSourceChanged -= applicationController_PositionSourceChanged;

            _positionSource.NewPosition -= positionSource_NewPosition;
            _positionSource.NewHeading -= positionSource_NewHeading;
            _positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;

            // Listeners should have detached before disposal. The application controller is asked
            // to check both outgoing delegates.
            _applicationController.CheckEventHasNoSubscribers(NavigationTargetChanged);
            _applicationController.CheckEventHasNoSubscribers(NavigationInfoChanged);
        }

        #endregion

        public NavigationTarget NavigationTarget
        {
            get { return _navigationTarget; }
            // Setting a target, including null, first notifies target listeners and then
            // recomputes info. The latest position is used only while the source is receiving;
            // otherwise a null position clears any distance being shown.
            set
            {
                _navigationTarget = value;
                if (NavigationTargetChanged != null)
                {
                    NavigationTargetChanged(_navigationTarget);
                }

                GnssPosition mostRecentPosition = (_positionSource.ReceivingPositions) ? _positionSource.MostRecentPosition : null;
                UpdateNavigationInfo(mostRecentPosition);
            }
        }

        public NavigationInfo NavigationInfo
        {
            get { return _navigationInfo; }
        }

        /// <summary>
        /// A point returns its own coordinate. Any other valid geometry is treated as a
        /// multi-coordinate geometry, and the vertex nearest to currentCoord wins, with the first
        /// vertex winning ties because the comparison is strict. For example, with vertices 100 m
        /// and 40 m away, the 40 m vertex is chosen. Only vertices are compared, not points along
        /// segments. An invalid geometry, or one with no vertices, yields Coordinate.Null.
        /// </summary>
        public static Coordinate GetNavigationTargetCoordinate(Geometry geometry, Coordinate currentCoord)
        {
            Coordinate targetCoordinate = Coordinate.Null;

            if (geometry.IsValid)
            {
                if (geometry.GeometryType == GeometryType.Point)
                {
                    return ((PointGeometry)geometry).Coordinate;
                }
                else
                {
                    MultiCoordinateGeometry multiCoordinateGeometry = (MultiCoordinateGeometry)geometry;
                    Coordinate nearestVertex = Coordinate.Null;
                    double nearestDistance = double.MaxValue;
                    double coordinateDistance;
                    foreach (Coordinate vertex in multiCoordinateGeometry.Coordinates)
                    {
                        coordinateDistance = AngleUtilities.ApproximateDistanceBetween(vertex.Y, vertex.X, currentCoord.Y, currentCoord.X);
                        if (coordinateDistance < nearestDistance)
                        {
                            nearestVertex = vertex;
                            nearestDistance = coordinateDistance;
                        }
                    }

                    targetCoordinate = nearestVertex;
                }
            }

            return targetCoordinate;
        }

        /// <summary>
        /// Moves the three handlers from the old source to the new one. The current info stays
        /// unchanged until the new source raises an event.
        /// </summary>
        private void applicationController_PositionSourceChanged(object sender, EventArgs e)
        {
            _positionSource.NewPosition -= positionSource_NewPosition;
            _positionSource.NewHeading -= positionSource_NewHeading;
            _positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;

            _positionSource = _applicationController.PositionSource;
            _positionSource.NewPosition += positionSource_NewPosition;
            _positionSource.NewHeading += positionSource_NewHeading;
            _positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;
        }

        private void positionSource_NewPosition(GnssPosition position)
        {
            UpdateNavigationInfo(position);
        }

        private void positionSource_NewHeading(double heading)
        {
            GnssPosition mostRecentPosition = _positionSource.MostRecentPosition;

            // Only valid to update heading if the position source is receiving positions and the current distance is valid
            if(mostRecentPosition != null && _positionSource.ReceivingPositions &&
               NavigationTarget != null && NavigationTarget.TargetCoordinate != Coordinate.Null &&
               !Double.IsNaN(_navigationInfo.Distance))
            {
                Coordinate target = NavigationTarget.TargetCoordinate;
                Coordinate coord = new Coordinate(mostRecentPosition.Longitude, mostRecentPosition.Latitude, mostRecentPosition.AntennaAdjustedAltitude);
                
                // Bearing is recomputed from the latest fix toward the cached target coordinate.
                // Distance is copied unchanged from the last published info.
                double bearing = DistanceAreaCalculator.SphericalApproximateBearingBetween(coord.Y, coord.X, target.Y, target.X);
                double turn = AngleUtilities.NormalizeAngle(bearing - heading);

                // Unlike the position path, the result here is always marked valid and not
                // heading-locked.
                NavigationInfo info = new NavigationInfo()
                                          {
                                              Distance = _navigationInfo.Distance,
                                              Bearing = bearing,
                                              Turn = turn,
                                              Color = NavigationTarget.Color,
                                              IsHeadingLocked = false,
                                              IsValid = true
                                          };
                OnNewNavigationInfo(info);
            }
        }

        private void positionSource_ReceivingPositionsChanged(bool receivingPositions)
        {
            // Publishes only while the current info is valid, so a repeated loss of reception
            // raises nothing. A copy is changed so that the object already handed to listeners is
            // not mutated.
            if(!receivingPositions && _navigationInfo.IsValid)
            {
                NavigationInfo newInfo = new NavigationInfo(_navigationInfo);
                newInfo.IsValid = false;
                OnNewNavigationInfo(newInfo);
            }
        }

        private void UpdateNavigationInfo(GnssPosition position)
        {
            // A missing position, target or valid geometry clears the info. This happens only when
            // a distance is currently shown, which avoids repeated empty notifications.
            if (position == null || NavigationTarget == null || 
                NavigationTarget.TargetGeometry == null || !NavigationTarget.TargetGeometry.IsValid)
            {
                if(!Double.IsNaN(_navigationInfo.Distance))
                {
                    OnNewNavigationInfo(new NavigationInfo());
                }
            }
            else
            {
                Coordinate currentCoord = new Coordinate(position.Longitude, position.Latitude, position.AntennaAdjustedAltitude);
                Coordinate target = NavigationTarget.TargetCoordinate;
                // The target coordinate is resolved once, from the first usable position, and
                // cached on the target. Later positions keep steering to that vertex even if
                // another one becomes closer.
                if(target == Coordinate.Null)
                {
                    target = GetNavigationTargetCoordinate(NavigationTarget.TargetGeometry, currentCoord);
                    NavigationTarget.TargetCoordinate = target;
                }

                double distance = DistanceAreaCalculator.ApproximateDistanceBetween(currentCoord, target);
                double bearing =
                    DistanceAreaCalculator.SphericalApproximateBearingBetween(currentCoord.Y, currentCoord.X, target.Y, target.X);

                double turn = double.NaN;
                bool isHeadingValid = false;
                if (position.HasHeading)
                {
                    // For example, with a bearing of 0.5 rad and a heading of 6.0 rad, -5.5
                    // normalizes to about 0.78 rad, within the [0, 2π) range documented for Turn.
                    turn = AngleUtilities.NormalizeAngle(bearing - position.Heading);
                    isHeadingValid = true;
                }

                // IsValid reflects only whether this fix carried a heading. A fix without a
                // heading still publishes distance and bearing but marks the info invalid.
                NavigationInfo info = new NavigationInfo()
                                          {
                                              Distance = distance, 
                                              Bearing = bearing, 
                                              Turn = turn,
                                              Color = NavigationTarget.Color,
                                              IsHeadingLocked = position.IsHeadingLocked,
                                              IsValid = isHeadingValid
                                          };
                OnNewNavigationInfo(info);
            }
        }

        /// <summary>
        /// This is the single place that replaces _navigationInfo. Storing before raising lets
        /// handlers that read NavigationInfo see the new value.
        /// </summary>
        private void OnNewNavigationInfo(NavigationInfo navigationInfo)
        {
            _navigationInfo = navigationInfo;
            if(NavigationInfoChanged != null)
            {
                NavigationInfoChanged(_navigationInfo);
            }
        }
    }
}
