/*
 * Fills entry elements with GNSS quality figures while a geometry is being captured. The PDOP/HDOP
 * handlers write the dilution value, and the accuracy handler writes horizontal accuracy formatted
 * in each element's distance unit. For points, each new reading overwrites the text; for lines and
 * areas only the worst (largest) reading seen so far is shown. Once OnDigitizedPosition is called,
 * GNSS readings are ignored and the elements get DigitizedValue until the geometry is cleared or
 * reset. Checkpoint set and revert snapshot and restore both the element texts and the worst
 * value, so an undone vertex also undoes its reading.
 */
using System.Collections.Generic;

using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Elements;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// GnssAutoFieldHandler must be inherited to handle automatic tie downs editing.
    /// </summary>
    public class GnssAutoFieldHandler
    {
        /// <summary>
        /// The elements associated with this tie down.
        /// </summary>
        protected readonly List<EntryElement> Elements = new List<EntryElement>();

        /// <summary>
        /// Element texts captured at the last checkpoint, index-aligned with Elements.
        /// </summary>
        private readonly List<string> _lastStringValues = new List<string>();

        /// <summary>
        /// When non-null, this is written to every element on a digitized position; the base class
        /// leaves it null, so it writes nothing then.
        /// </summary>
        protected string DigitizedValue { get; set; }
        public GeometryType GeometryType { get; set; }

        public void AddElement(EntryElement element)
        {
            Elements.Add(element);
        }

        /// <summary>
        /// Also drops the elements, so callers must add them again after a reset; GeometryType and
        /// DigitizedValue are kept.
        /// </summary>
        public virtual void Reset()
        {
            Elements.Clear();
            _lastStringValues.Clear();
            DigitizedPositionReceived = false;
        }

        public virtual void OnGnssPosition(GnssPosition gnssPosition)
        {
        }

        /// <summary>
        /// Set by OnDigitizedPosition and cleared only by Reset and GeometryCleared; the subclasses
        /// skip GNSS positions while it is true.
        /// </summary>
        protected bool DigitizedPositionReceived;
        public virtual void OnDigitizedPosition()
        {
            DigitizedPositionReceived = true;
            if (DigitizedValue != null)
            {
                Elements.ForEach(e => e.StringValue = DigitizedValue);
            }
        }

        public virtual void GeometryCleared()
        {
            DigitizedPositionReceived = false;
            Elements.ForEach(e => e.StringValue = "");
        }

        public virtual void GeometryCheckPointSet()
        {
            _lastStringValues.Clear();
            Elements.ForEach(e => _lastStringValues.Add(e.StringValue));
        }

        public virtual void GeometryCheckPointReverted()
        {
            // Restores by position only as many elements as were captured; elements added after
            // the checkpoint keep their current text.
            for (var i = 0; i < _lastStringValues.Count; i++)
            {
                Elements[i].StringValue = _lastStringValues[i];
            }
        }
    }


    /// <summary>
    /// DopAutoFieldHandler must be inherited to handle automatic tie downs editing.
    /// </summary>
    public class DopAutoFieldHandler : GnssAutoFieldHandler
    {
        /// <summary>
        /// Specifies whether PDOP should be updated. If false, then the HDOP will be updated.
        /// </summary>
        protected bool IsPdop { get; set; }

        /// <summary>
        /// Largest DOP written so far, used only to filter line and area readings; _lastWorstDop
        /// holds its value at the last checkpoint.
        /// </summary>
        private float? _worstDop;
        private float? _lastWorstDop;

        protected DopAutoFieldHandler()
        {
            // An empty string, so a digitized position blanks the elements instead of leaving a
            // stale DOP.
            DigitizedValue = "";
        }

        public override void Reset()
        {
            base.Reset();
            
            _worstDop = null;
        }

        public override void GeometryCleared()
        {
            base.GeometryCleared();
            _worstDop = null;
        }

        public override void GeometryCheckPointSet()
        {
            base.GeometryCheckPointSet();
            _lastWorstDop = _worstDop;
        }

        public override void GeometryCheckPointReverted()
        {
            base.GeometryCheckPointReverted();
            _worstDop = _lastWorstDop;
        }

        public override void OnGnssPosition(GnssPosition gnssPosition)
        {
            if (DigitizedPositionReceived)
            {
                return;
            }
            // IsPdop, set by the concrete subclass constructor, selects which reading is tracked.
            SetDopValue(IsPdop ? gnssPosition.PDOP : gnssPosition.HDOP);
        }

        public void SetDopValue(float? dop)
        {
            // If there is no value, or we are taking the worst value and the value is not worse than the worst DOP, exit
            if (!dop.HasValue || ((GeometryType == GeometryType.Line || GeometryType == GeometryType.Area) && _worstDop.HasValue && dop <= _worstDop))
            {
                return;
            }
            // Point and other geometry types store and write every non-null reading; lines and
            // areas reach here only with a strictly larger value. For example, with a worst of
            // 2.3, a reading of 1.8 is ignored and 3.1 is written as "3.1".
            _worstDop = dop;
            // A DOP of exactly zero is shown as an empty field; other values get one decimal, e.g.
            // 2.34 gives "2.3".
            var value = !dop.HasValue || dop.Value.Equals(0f) ? "" : $"{dop.Value:0.0}";
            Elements.ForEach(e => e.StringValue = value);
        }
    }

    /// <summary>
    /// PdopAutoFieldHandler is responsible for automatically updating an EntryElement with changing PDOP values.
    /// </summary>
    public class PdopAutoFieldHandler : DopAutoFieldHandler
    {        
        public PdopAutoFieldHandler()
        {
            IsPdop = true;
        }
    }

    /// <summary>
    /// HdopAutoFieldHandler is responsible for automatically updating an EntryElement with changing HDOP values.
    /// </summary>
    public class HdopAutoFieldHandler : DopAutoFieldHandler
    {        
        public HdopAutoFieldHandler()
        {
            IsPdop = false;
        }
    }

    /// <summary>
    /// EstimatedAccuracyAutoFieldHandler is responsible for automatically updating an EntryElement with changing GNSS horizontal accuracy values.
    /// </summary>
    public class EstimatedAccuracyAutoFieldHandler : GnssAutoFieldHandler
    {
        private double? _lastWorstHorizontalAccuracy;
        private double? _worstHorizontalAccuracy;
        /// <summary>
        /// Index-aligned with Elements, so AddDistanceUnits must be called once per element in the
        /// same order, or the formatting loop indexes past the end.
        /// </summary>
        private readonly List<DistanceUnits> _distanceUnits = new List<DistanceUnits>();

        public EstimatedAccuracyAutoFieldHandler()
        {
            DigitizedValue = "";
        }

        public void AddDistanceUnits(DistanceUnits distanceUnits)
        {
            _distanceUnits.Add(distanceUnits);
        }

        public override void Reset()
        {
            base.Reset();
            {
                _lastWorstHorizontalAccuracy = null;
                _worstHorizontalAccuracy = null;
                _distanceUnits.Clear();
            }
        }

        public override void OnGnssPosition(GnssPosition gnssPosition)
        {
            if (DigitizedPositionReceived)
            {
                return;
            }
            if (Elements.Count == 0)
            {
                return;
            }
            // The same horizontal accuracy serves as both the point figure and the line/area
            // figure.
            SetEstimatedAccuracy(gnssPosition.HorizontalAccuracy, gnssPosition.HorizontalAccuracy);
        }

        public override void GeometryCleared()
        {
            base.GeometryCleared();
            _worstHorizontalAccuracy = null;
        }

        public override void GeometryCheckPointSet()
        {
            base.GeometryCheckPointSet();
            _lastWorstHorizontalAccuracy = _worstHorizontalAccuracy;
        }

        public override void GeometryCheckPointReverted()
        {
            base.GeometryCheckPointReverted();
            _worstHorizontalAccuracy = _lastWorstHorizontalAccuracy;
        }

        public void SetEstimatedAccuracy(double? pointAccuracy, double? lineAccuracy)
        {
            // For a geometry type other than point, line or area, value stays null and every
            // element is blanked.
            double? value = null;
            switch (GeometryType)
            {
                case GeometryType.Point:
                    value = pointAccuracy;
                    break;
                case GeometryType.Line:
                case GeometryType.Area:
                    // Unlike the DOP handler, an equal value passes and is rewritten; a null
                    // accuracy keeps the worst value.
                    if (!lineAccuracy.HasValue || (_worstHorizontalAccuracy.HasValue && lineAccuracy < _worstHorizontalAccuracy))
                        return;
                      // For example, with a worst of 0.8, a reading of 0.5 is dropped, while 0.8
                      // or 1.1 is stored and shown.
                      _worstHorizontalAccuracy = lineAccuracy;
                      value = lineAccuracy;
                    break;
            }
            for (var i = 0; i < Elements.Count; i++)
            {
                var element = Elements[i];
                if (!value.HasValue || value.Value.Equals(0.0))
                {
                    element.StringValue = "";
                }
                else
                {
                    // Each element uses its own unit and the decimals chosen for it, so one
                    // reading can appear in several units side by side.
                    element.StringValue = DistanceConverter.Format(value.Value, _distanceUnits[i], DecimalPlacesFromDistanceUnits(_distanceUnits[i]), false, false);
                }
            }
        }

        /// <summary>
        /// Centimeters and US millimeters get one decimal place; every other unit gets two.
        /// </summary>
        private int DecimalPlacesFromDistanceUnits(DistanceUnits distanceUnits)
        {
            switch (distanceUnits)
            {
                case DistanceUnits.Centimeters:
                case DistanceUnits.MillimetersUS:
                    return 1;
                default:
                    return 2;
            }
        }
    }
}
