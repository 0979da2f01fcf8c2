/*
 * Tracks the form elements whose values are filled automatically while a feature is captured or
 * edited, and keeps them read-only until the feature is saved. AddAutoField routes each element by
 * its auto-field type. Some get a value at once (device, user, current time), some go to one of
 * six GNSS-driven handlers, and geometry length, area and creation time are queued for Save.
 * Initialize subscribes to capture and geometry-collector events, and each event is fanned out to
 * the GNSS handlers. Save computes the queued values from the final geometry, unlocks every
 * tracked element, clears the lists and resets the handlers; Cancel clears the same state and also
 * unsubscribes, while after Save the subscriptions stay until ClearEventHandlers is called.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Brimeto.MGISSDK.Data.FieldActions;
using Brimeto.MGISSDK.DataCapture;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.Resources;
using Element = Brimeto.OBVANEX.Elements.Element;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    // A class to manage to lifetime of fields being filled automatically
	public class AutoFieldHandler
	{
        #region Members

        /// <summary>
        /// The six GNSS-driven handlers in the order the constructor builds them; every forwarded
        /// event and every Reset reaches them in that order.
        /// </summary>
        List<GnssAutoFieldHandler> _gnssAutoFieldHandlers;
        private readonly ApplicationController _applicationController = ApplicationController.Instance;
	    private readonly GnssCorrectionStatusAutoFieldHandler _gnssCorrectionStatusAutoFieldHandler = new GnssCorrectionStatusAutoFieldHandler();
        private readonly RealtimeCorrectionSourceAutoFieldHandler _realtimeCorrectionSourceAutoFieldHandler = new RealtimeCorrectionSourceAutoFieldHandler();
        private readonly EstimatedAccuracyAutoFieldHandler _estimatedAccuracyAutoFieldHandler = new EstimatedAccuracyAutoFieldHandler();
        private readonly GeometryCaptureAutoFieldHandler _geometryCaptureAutoFieldHandler = new GeometryCaptureAutoFieldHandler();
        private readonly PdopAutoFieldHandler _pdopAutoFieldHandler = new PdopAutoFieldHandler();
        private readonly HdopAutoFieldHandler _hdopAutoFieldHandler = new HdopAutoFieldHandler();
        /// <summary>
        /// Every element passed through AddElement, kept so Save can make them editable and visible
        /// again afterwards.
        /// </summary>
        private readonly List<Element> _autoFieldElements = new List<Element>();

        /// <summary>
        /// Pairs an element with its auto-field type, because Save picks what to compute from the
        /// type rather than from the element.
        /// </summary>
        private class AutoFieldTypeAndElement
        {
            public AutoFieldType AutoFieldType { get; set; }
            public Element Element { get; set; }
        }

        /// <summary>
        /// Entries whose values are computed only in Save: geometry length and area always,
        /// creation times only while the feature is being created.
        /// </summary>
        private List<AutoFieldTypeAndElement> _updateOnSaveElements = new List<AutoFieldTypeAndElement>();

        #endregion

        /// <summary>
        /// Each handler is also held in its own field so AddAutoField can route an element to one
        /// specific handler, while this list lets events reach all of them.
        /// </summary>
        public AutoFieldHandler ()
		{
            _gnssAutoFieldHandlers = new List<GnssAutoFieldHandler>
            {
                _gnssCorrectionStatusAutoFieldHandler,
                _realtimeCorrectionSourceAutoFieldHandler,
                _estimatedAccuracyAutoFieldHandler,
                _geometryCaptureAutoFieldHandler,
                _pdopAutoFieldHandler,
                _hdopAutoFieldHandler
            };
		}

        /// <summary>
        /// Subscribes to events of the shared ApplicationController; calling this twice without
        /// ClearEventHandlers attaches each handler twice, so every event would be forwarded twice.
        /// </summary>
        public void Initialize()
        {
            _applicationController.CaptureManager.PositionLoggedPosition += CaptureManager_PositionLoggedPosition;
            _applicationController.GeometryCollector.PointDigitized += GeometryCollector_PointDigitized;
            _applicationController.GeometryCollector.OffsetApplied += GeometryCollector_OffsetApplied;
            _applicationController.GeometryCollector.GeometryChanged += GeometryCollector_GeometryChanged;
            _applicationController.GeometryCollector.GeometryCheckPointSet += GeometryCollector_GeometryCheckPointSet;
            _applicationController.GeometryCollector.GeometryCheckPointReverted += GeometryCollector_GeometryCheckPointReverted;
        }

        /// <summary>
        /// Casts the element to EntryElement or DateTimeElement according to its type, so an
        /// element of another class throws InvalidCastException here.
        /// </summary>
        public void AddAutoField(AutoFieldType autoFieldType, Element element, MGISSDK.Data.Field.Entity entity, bool isCreating)
        {
            switch (autoFieldType)
            {
                case AutoFieldType.RealtimeCorrectionSource:
                    _realtimeCorrectionSourceAutoFieldHandler.AddElement((EntryElement)AddElement(element));
                    _realtimeCorrectionSourceAutoFieldHandler.GeometryType = entity.Definition.GeometryType;
                    break;
                case AutoFieldType.GNSSCorrectionStatus:
                    _gnssCorrectionStatusAutoFieldHandler.AddElement((EntryElement)AddElement(element));
                    _gnssCorrectionStatusAutoFieldHandler.GeometryType = entity.Definition.GeometryType;
                    break;
                case AutoFieldType.DateTimeSystemCurrentLocal:
                case AutoFieldType.DateTimeSystemCurrentUTC:
                    DateTimeElement dateTimeElement = (DateTimeElement)AddElement(element);
                    // Only an empty field gets the current local or UTC time, so reopening an
                    // existing feature keeps its stored value.
                    if (!dateTimeElement.DateTimeValue.HasValue)
                    {
                        dateTimeElement.DateTimeValue = (autoFieldType == AutoFieldType.DateTimeSystemCurrentLocal) ? DateTime.Now : DateTime.UtcNow;
                    }
                    break;

                case AutoFieldType.DeviceId:
                    var idElement = (EntryElement) AddElement(element);
                    idElement.StringValue = DeviceId;
                    break;

                case AutoFieldType.DeviceType:
                    string deviceType = DeviceType;
                    // The as-cast yields null for any other kind of position source, and then the
                    // plain device type is used; with a connected receiver the result reads like
                    // "Brand - Model \ receiver-id".
                    var positionSource = _applicationController.PositionSource as BranelorPositionSource;
                    if ((positionSource != null) && (positionSource.IsConnected))
                    {
                        deviceType = $"{deviceType} \\ {positionSource.ReceiverIdentification}";
                    }
                    var deviceTypeElement = (EntryElement)AddElement(element);
                    deviceTypeElement.StringValue = deviceType;
                    break;

                case AutoFieldType.EstimatedAverageAccuracy5cm:
                case AutoFieldType.EstimatedAverageAccuracy10cm:
                case AutoFieldType.EstimatedAverageAccuracy20cm:
                case AutoFieldType.EstimatedAverageAccuracy30cm:
                    DistanceUnits accuracyUnits = EstimatedAccuracyAutoFieldTypeToDistanceUnits(autoFieldType);
                    var avgAccuracyElement = (EntryElement)AddElement(element);
                    // The hint shows the unit label after a leading space, and the entry accepts
                    // decimal numbers.
                    avgAccuracyElement.Hint = " " + DistanceConverter.FormatUnits(accuracyUnits);
                    avgAccuracyElement.NumberType = EntryElement.NumericFormat.Decimal;
                    // Units and element are added to the handler together; it is then seeded with
                    // the entity's stored average and worst horizontal accuracy.
                    _estimatedAccuracyAutoFieldHandler.AddDistanceUnits(accuracyUnits);
                    _estimatedAccuracyAutoFieldHandler.AddElement(avgAccuracyElement);
                    _estimatedAccuracyAutoFieldHandler.GeometryType = entity.Definition.GeometryType;
                    _estimatedAccuracyAutoFieldHandler.SetEstimatedAccuracy(entity.EstimatedAccuracy.AverageHorizontal, entity.EstimatedAccuracy.WorstHorizontal);
                    break;

                case AutoFieldType.GeometryLengthMetric:
                case AutoFieldType.GeometryLengthMetricCenti:
                case AutoFieldType.GeometryLengthUSSurvey:
                case AutoFieldType.GeometryLengthUSFoot:
                    DistanceUnits units = GeometryLengthAutoFieldTypeToDistanceUnits(autoFieldType);
                    var geoLength = (EntryElement)AddElement(element);
                    geoLength.Hint = " " + DistanceConverter.FormatUnits(units);
                    geoLength.NumberType = EntryElement.NumericFormat.Decimal;
                    // Two decimal places in the chosen unit; the length itself is only written in
                    // Save.
                    geoLength.NumericDetails = new DistanceDetails { Units = units, DecimalPlaces = 2 };
                    AddUpdateOnSaveElement(autoFieldType, element);
                    break;

                case AutoFieldType.GeometryAreaMetric:
			    case AutoFieldType.GeometryAreaMetricSquareMeter:
                case AutoFieldType.GeometryAreaMetricSquareKilometers:
                case AutoFieldType.GeometryAreaUSSurvey:
                    AreaUnits areaUnits = GeometryAreaAutoFieldTypeToAreaUnits(autoFieldType);
                    var geoArea = (EntryElement)AddElement(element);
                    geoArea.Hint = " " + AreaConverter.FormatUnits(areaUnits);
                    geoArea.NumberType = EntryElement.NumericFormat.Decimal;
                    geoArea.NumericDetails = new AreaDetails {Units = areaUnits, DecimalPlaces = 2 };
                    AddUpdateOnSaveElement(autoFieldType, element);
                    break;

                case AutoFieldType.LastEnteredUser:
                    var userElement = (EntryElement)AddElement(element);
                    userElement.StringValue = SettingsManager.Instance.LastEnteredUserName;
                    break;

                case AutoFieldType.GeometryCapture:
                    _geometryCaptureAutoFieldHandler.AddElement((EntryElement)AddElement(element));
                    _geometryCaptureAutoFieldHandler.GeometryType = entity.Definition.GeometryType;
                    break;

                case AutoFieldType.CreatedDateTimeLocal:
                    // The element is tracked even when not creating, so it is locked here and
                    // unlocked by Save like the others.
                    AddElement(element);
                    // While creating, the time is set in Save; an existing feature keeps its
                    // stored creation time.
                    if (isCreating)
                    {
                        AddUpdateOnSaveElement(autoFieldType, element);
                    }

                    break;

                case AutoFieldType.CreatedDateTimeUtc:
                    AddElement(element);
                    if (isCreating)
                    {
                        AddUpdateOnSaveElement(autoFieldType, element);
                    }

                    break;

                case AutoFieldType.PDOP:
                    var pdopElement = (EntryElement)AddElement(element);
                    _pdopAutoFieldHandler.AddElement(pdopElement);
                    _pdopAutoFieldHandler.GeometryType = entity.Definition.GeometryType;
                    // A DOP value already stored in the element is handed to the handler;
                    // float.Parse uses the current culture and throws FormatException on text that
                    // is not a number.
                    if (!string.IsNullOrEmpty(pdopElement.StringValue))
                    {
                        _pdopAutoFieldHandler.SetDopValue(float.Parse(pdopElement.StringValue));
                    }
                    break;

                case AutoFieldType.HDOP:
                    var hdopElement = (EntryElement)AddElement(element);
                    _hdopAutoFieldHandler.AddElement((EntryElement)AddElement(element));
                    _hdopAutoFieldHandler.GeometryType = entity.Definition.GeometryType;
                    if (!string.IsNullOrEmpty(hdopElement.StringValue))
                    {
                        _hdopAutoFieldHandler.SetDopValue(float.Parse(hdopElement.StringValue));
                    }
                    break;
            }

            // Every element ends read-only, including one whose type has no case above; only
            // elements recorded through AddElement are unlocked again by Save.
            element.ReadOnly = true;
        }

        /// <summary>
        /// Each of the four accuracy types maps to its own display unit, and the hint and the
        /// handler both use the unit returned here.
        /// </summary>
        private DistanceUnits EstimatedAccuracyAutoFieldTypeToDistanceUnits(AutoFieldType autoFieldType)
        {
            switch (autoFieldType)
            {
                case AutoFieldType.EstimatedAverageAccuracy5cm: return DistanceUnits.Inches;
                case AutoFieldType.EstimatedAverageAccuracy30cm: return DistanceUnits.USSurveyFoot;
                case AutoFieldType.EstimatedAverageAccuracy20cm: return DistanceUnits.Feet;
                case AutoFieldType.EstimatedAverageAccuracy10cm: return DistanceUnits.Centimeters;
            }

            // Types not listed fall back to meters.
            return DistanceUnits.Meters;
        }

        private void AddUpdateOnSaveElement(AutoFieldType autoFieldType, Element element)
        {
            _updateOnSaveElements.Add(new AutoFieldTypeAndElement() { AutoFieldType = autoFieldType, Element = element });
        }

        /// <summary>
        /// Any type other than the four length types falls back to meters, the same unit as
        /// GeometryLengthMetric.
        /// </summary>
        private DistanceUnits GeometryLengthAutoFieldTypeToDistanceUnits(AutoFieldType autoFieldType)
        {
            switch (autoFieldType)
            {
                case AutoFieldType.GeometryLengthMetric: return DistanceUnits.Meters;
                case AutoFieldType.GeometryLengthMetricCenti: return DistanceUnits.Centimeters;
                case AutoFieldType.GeometryLengthUSSurvey: return DistanceUnits.USSurveyFoot;
                case AutoFieldType.GeometryLengthUSFoot: return DistanceUnits.USFoot;
            }

            return DistanceUnits.Meters;
        }

        /// <summary>
        /// GeometryAreaMetric maps to AreaUnits.Default, which is a separate value from
        /// SquareMeters; any unlisted type falls back to SquareMeters.
        /// </summary>
        private AreaUnits GeometryAreaAutoFieldTypeToAreaUnits(AutoFieldType autoFieldType)
        {
            switch (autoFieldType)
            {
                case AutoFieldType.GeometryAreaMetricSquareMeter: return AreaUnits.SquareMeters;
                case AutoFieldType.GeometryAreaMetricSquareKilometers: return AreaUnits.SquareKilometers;
                case AutoFieldType.GeometryAreaUSSurvey: return AreaUnits.SquareMiles;
                case AutoFieldType.GeometryAreaMetric: return AreaUnits.Default;
            }

            return AreaUnits.SquareMeters;
        }

        /// <summary>
        /// Each logged GNSS position is passed to all six handlers.
        /// </summary>
        private void CaptureManager_PositionLoggedPosition(GnssPosition gnssPosition)
        {
            _gnssAutoFieldHandlers.ForEach(h => h.OnGnssPosition(gnssPosition));
        }

        private void GeometryCollector_PointDigitized(object sender, EventArgs e)
        {
            // A digitized point carries no position, so the handlers are only told that one
            // occurred.
            _gnssAutoFieldHandlers.ForEach(h => h.OnDigitizedPosition());
        }

        private void GeometryCollector_OffsetApplied(object sender, EventArgs e)
        {
            // Only the geometry-capture handler is told about applied offsets; the other handlers
            // ignore them.
            _geometryCaptureAutoFieldHandler.OnOffsetApplied();
        }

        private void GeometryCollector_GeometryChanged(CollectedGeometry collectedGeometry, bool incremental)
        {
            // A geometry with neither a line nor a point counts as cleared; the incremental flag
            // is not consulted, and other changes are not forwarded.
            bool cleared = (collectedGeometry.Line == null) && (collectedGeometry.Point == null);
            if (cleared)
            {
                _gnssAutoFieldHandlers.ForEach(h => h.GeometryCleared());
            }
        }

        private void GeometryCollector_GeometryCheckPointSet(object sender, EventArgs e)
        {
            // Forwarded to all handlers, paired with the revert event below.
            _gnssAutoFieldHandlers.ForEach(h => h.GeometryCheckPointSet());
        }

        private void GeometryCollector_GeometryCheckPointReverted(object sender, EventArgs e)
        {
            _gnssAutoFieldHandlers.ForEach(h => h.GeometryCheckPointReverted());
        }

        /// <summary>
        /// Returns its argument unchanged so callers can record and cast the element in one
        /// expression.
        /// </summary>
        private Element AddElement(Element element)
        {
            _autoFieldElements.Add(element);
            return element;
        }

        /// <summary>
        /// Must run before Clear, since it reads the queued entries; geometry may be null, which
        /// blanks the length and area fields.
        /// </summary>
        public  void Save(Geometry geometry)
        {
            // Update auto fields tracking geometry measurements
            foreach (AutoFieldTypeAndElement updatedOnSaveElement in _updateOnSaveElements)
            {
                Element element = updatedOnSaveElement.Element;

                switch (updatedOnSaveElement.AutoFieldType)
                {
                    case AutoFieldType.CreatedDateTimeLocal:
                        ((DateTimeElement)element).DateTimeValue = DateTime.Now;
                        break;

                    case AutoFieldType.CreatedDateTimeUtc:
                        ((DateTimeElement)element).DateTimeValue = DateTime.UtcNow;
                        break;

                    case AutoFieldType.GeometryLengthMetric:
                    case AutoFieldType.GeometryLengthMetricCenti:
                    case AutoFieldType.GeometryLengthUSSurvey:
                    case AutoFieldType.GeometryLengthUSFoot:
                        EntryElement lengthElement = (EntryElement)element;
                        // Length is blanked for a missing geometry, one with no coordinates, or a
                        // point; lines and polygons are measured with ApproximateGeometryLength.
                        if (geometry == null || geometry.GetCoordinates().Count == 0 || geometry.GeometryType == GeometryType.Point)
                        {
                            lengthElement.Value = null;
                        }
                        else
                        {
                            // Geometry length
                            var length = DistanceAreaCalculator.ApproximateGeometryLength(geometry);
                            FormViewModel.UpdateNumericEntryValue(lengthElement, length);
                        }
                        break;

                    case AutoFieldType.GeometryAreaMetric:
                    case AutoFieldType.GeometryAreaMetricSquareMeter:
                    case AutoFieldType.GeometryAreaMetricSquareKilometers:
                    case AutoFieldType.GeometryAreaUSSurvey:
                        EntryElement areaElement = (EntryElement)element;
                        // Area is kept only for polygons, so a line gets a blank area while still
                        // getting a length; the check also makes the PolygonGeometry cast below
                        // valid.
                        if (geometry == null || geometry.GetCoordinates().Count == 0 || geometry.GeometryType != GeometryType.Polygon)
                        {
                            areaElement.Value = null;
                        }
                        else
                        {
                            // Geometry area
                            var area = DistanceAreaCalculator.ApproximatePolygonArea((PolygonGeometry)geometry);
                            FormViewModel.UpdateNumericEntryValue(areaElement, area);
                        }
                        break;
                }
            }

            // Runs after the values are written, so the fields become editable only once their
            // final values are in place.
            _autoFieldElements.ForEach(e =>
            {
                e.ReadOnly = false;
                e.Visible = true;
            });
            // Clears the lists and resets the handlers, but event subscriptions made by Initialize
            // stay attached.
            Clear();
        }

        /// <summary>
        /// Discards everything without computing the queued values, and detaches from the capture
        /// and geometry events.
        /// </summary>
        public void Cancel()
        {
            ClearEventHandlers();
            Clear();
        }

        public void ClearEventHandlers()
        {
            // Removing a handler that was never added leaves the event unchanged, so this is
            // harmless before Initialize or when called twice.
            _applicationController.CaptureManager.PositionLoggedPosition -= CaptureManager_PositionLoggedPosition;
            _applicationController.GeometryCollector.PointDigitized -= GeometryCollector_PointDigitized;
            _applicationController.GeometryCollector.OffsetApplied -= GeometryCollector_OffsetApplied;
            _applicationController.GeometryCollector.GeometryChanged -= GeometryCollector_GeometryChanged;
            _applicationController.GeometryCollector.GeometryCheckPointSet -= GeometryCollector_GeometryCheckPointSet;
            _applicationController.GeometryCollector.GeometryCheckPointReverted -= GeometryCollector_GeometryCheckPointReverted;
        }

        /// <summary>
        /// Each handler is reset so the next feature starts without values carried over from this
        /// one.
        /// </summary>
        private void Clear()
        {
            _autoFieldElements.Clear();
            _updateOnSaveElements.Clear();
            _gnssAutoFieldHandlers.ForEach(h => h.Reset());
        }

        /// <summary>
        /// Case-insensitive check avoids repeating the brand: brand "abc" with model "ABC 5" gives
        /// "ABC 5", while model "Z5" gives "abc - Z5".
        /// </summary>
        public static string DeviceType
        {
            get
            {
                string manufacturer = Build.Brand;
                string model = Build.Model;
                if (model.ToLower().Contains(manufacturer.ToLower()))
                {
                    return model;
                }

                return $"{manufacturer} - {model}";
            }
        }
        
        /// <summary>
        /// Read from Android's Build.Serial and written as the element's string value for DeviceId
        /// fields.
        /// </summary>
        private static string DeviceId
        {
            get { return Build.Serial; }
        }
    }
}
