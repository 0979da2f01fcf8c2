/*
 * Wraps one entity as a bindable list row that tracks its status, its labels and its distance from
 * the current position. The constructor sets the status from the work status of the entity's
 * destination related entities, and sets the labels and image filename through the label helper.
 * UpdateDistance reads the latest GNSS position, measures to a target coordinate stored on the
 * item and writes the formatted result to DistanceText. UpdateAll clears that stored target so the
 * next UpdateDistance picks it again, then sets the status and labels again.
 */
using System;
using System.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.OBVANEX.FieldApp.Common.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class FeatureListItem : GalaSoft.MvvmLight.ObservableObject
    {
        #region Private Fields

        private readonly Entity _entity;
        private readonly int _sequenceNumber;
        private readonly bool _showThumbnail;
        private bool _isSelected;
        private string _distanceText;
        private bool _distanceIsEnabled;
        private FeatureStatus _featureStatus;
        private FeatureImageData _featureImageData;
        private string _label1;
        private string _label2;
        private object _label1Value;
        private object _label2Value;
        private string _imageFilename;

        /// <summary>
        /// Coordinate.Null means no target has been picked yet; the first UpdateDistance with a
        /// position fills it, and later calls reuse it until UpdateAll resets it.
        /// </summary>
        private Coordinate _targetCoordinate = Coordinate.Null;

        /// <summary>
        /// MaxValue marks an unknown distance, which holds until a valid geometry and a position
        /// have both been seen.
        /// </summary>
        private double _distance = Double.MaxValue;

        #endregion

        public FeatureListItem(Entity entity, int sequenceNumber, bool showThumbnail)
        {
            _entity = entity;
            _featureImageData = new FeatureImageData(entity);
            _sequenceNumber = sequenceNumber;
            _showThumbnail = showThumbnail;
            // Only status and labels are set here; Distance stays MaxValue and DistanceText stays
            // null until UpdateDistance is first called.
            UpdateFeatureStatus();
            UpdateLabels();
        }

        #region Public Properties

        public Entity Entity
        {
            get { return _entity; }
        }

        public string Layer
        {
            get { return EntityLabelHelper.GetAliasName(_entity); }
        }

        public int SequenceNumber
        {
            get { return _sequenceNumber; }
        }

        public bool ShowThumbnail
        {
            get { return _showThumbnail; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(() => IsSelected, ref _isSelected, value); }
        }

        /// <summary>
        /// This property raises no change notification, so a view that should refresh when the
        /// distance changes has to bind to DistanceText.
        /// </summary>
        public double Distance
        {
            get { return _distance; }
        }

        public string DistanceText
        {
            get { return _distanceText; }
            set
            {
                // A notification is raised only on a real change, so repeated updates with the
                // same text do not make the view refresh.
                if (_distanceText != value)
                {
                    _distanceText = value;
                    RaisePropertyChanged("DistanceText");
                }
            }
        }

        public bool DistanceIsEnabled
        {
            get { return _distanceIsEnabled; }
            set
            {
                if (_distanceIsEnabled != value)
                {
                    _distanceIsEnabled = value;
                    RaisePropertyChanged("DistanceIsEnabled");
                }
            }
        }

        public FeatureStatus FeatureStatus
        {
            get { return _featureStatus; }
            set { Set(() => FeatureStatus, ref _featureStatus, value); }
        }

        public FeatureImageData FeatureImageData
        {
            get { return _featureImageData; }
            set { Set(() => FeatureImageData, ref _featureImageData, value); }
        }

        public string Label1
        {
            get { return _label1; }
            set { Set(() => Label1, ref _label1, value); }
        }

        public string Label2
        {
            get { return _label2; }
            set { Set(() => Label2, ref _label2, value); }
        }

        public object Label1Value
        {
            get { return _label1Value; }
        }

        public object Label2Value
        {
            get { return _label2Value; }
        }

        public string ImageFilename
        {
            get { return _imageFilename; }
            set { Set(() => ImageFilename, ref _imageFilename, value); }
        }

        #endregion

        #region Public Methods

        public void UpdateDistance(IPositionSource positionSource)
        {
            string distanceString = string.Empty;

            // With no usable geometry there is nothing to measure to, so the distance is reset and
            // the text ends up empty.
            if (Entity.Geometry == null || !Entity.Geometry.IsValid)
            {
                _distance = Double.MaxValue;
            }
            else
            {
                GnssPosition position = positionSource.MostRecentPosition;

                // With no position yet, _distance keeps its last value while DistanceText is still
                // cleared.
                if (position != null)
                {
                    Coordinate roverPosition = new Coordinate(position.Longitude, position.Latitude, position.AntennaAdjustedAltitude);

                    // The target point is chosen once, from the rover position at that moment, so
                    // later movement changes only the distance and not which point of the geometry
                    // is measured to.
                    if (_targetCoordinate == Coordinate.Null)
                    {
                        _targetCoordinate = NavigationController.GetNavigationTargetCoordinate(this.Entity.Geometry, roverPosition);
                    }

                    // Recalculate the distance to this feature                            
                    _distance = DistanceAreaCalculator.ApproximateDistanceBetween(roverPosition, _targetCoordinate);

                    // Update the display
                    distanceString = DistanceFormatter.FormatDistance(_distance);
                }
            }

            // Both displayed values are written on every call. DistanceIsEnabled follows the
            // receiving flag even when no distance text could be produced.
            DistanceText = distanceString;
            DistanceIsEnabled = positionSource.ReceivingPositions;
        }

        public void UpdateAll()
        {
            // Clearing the target makes the next UpdateDistance choose it again, so a geometry
            // that has since changed is measured to its new target point.
            _targetCoordinate = Coordinate.Null;
            UpdateFeatureStatus();
            UpdateLabels();
        }

        #endregion

        #region Private Methods

        private void UpdateFeatureStatus()
        {
            var destEntities = _entity.GetDestinationRelatedEntities();            
            // Example: related entities with the statuses New and Stored give 1 and 1, so
            // NotUpdated; Stored and Stored give 0 and 2, so Updated; no related entities give 0
            // and 0, so Collected. Any other work status is counted in neither number.
            int numNotUpdated = destEntities.Where(e => e.WorkStatus == WorkStatus.New || e.WorkStatus == WorkStatus.Edited).Count();
            int numUpdated    = destEntities.Where(e => e.WorkStatus == WorkStatus.Stored).Count();

            if (numNotUpdated > 0)
            {
                FeatureStatus = FeatureStatus.NotUpdated;
            }
            else if (numNotUpdated == 0 && numUpdated > 0)
            {
                FeatureStatus = FeatureStatus.Updated;
            }
            else
            {
                FeatureStatus = FeatureStatus.Collected;
            }
        }

        private void UpdateLabels()
        {
            string label1, label2, imageFilename;
            AttributeValue attrLabelValue1, attrLabelValue2;
            EntityLabelHelper.GetLabelsAndAttributeValues(_entity, out label1, out attrLabelValue1, out label2, out attrLabelValue2, out imageFilename);
            Label1 = label1;
            Label2 = label2;
            ImageFilename = imageFilename;
            // The unwrapped attribute values are stored without a change notification and are null
            // when the helper returns no attribute.
            _label1Value = attrLabelValue1 == null ? null : attrLabelValue1.GetSafeValue();
            _label2Value = attrLabelValue2 == null ? null : attrLabelValue2.GetSafeValue();
        }

        #endregion
    }
}
