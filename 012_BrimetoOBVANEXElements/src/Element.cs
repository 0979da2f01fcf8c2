using System;
using Brimeto.Penmap.Core.Utils;

namespace Brimeto.OBVANEX.Elements
{
    public class Element : IDisposable
    {
        #region Member Variables

        private bool _active;
        private string _caption;
        private bool _collapsed;
        private bool _inerror;
        private bool _readOnly;
        private bool _required;
        /// <summary>
        /// Elements start visible while every other state flag starts false, so a new element shows
        /// without setting Visible.
        /// </summary>
        private bool _visible = true;
        private int _pageNumber;
        private int _pageIndex;
        private int _rank;
        private int _sourceIndex;
        private bool _isGisInfo;

        #endregion

        /// <summary>
        /// Initializes a new instance of the Element class
        /// </summary>
        /// <param name="caption"></param>
        public Element(string caption)
        {
            // The constructor writes the field directly, so CaptionChanged is never raised for the
            // initial caption.
            _caption = caption;
            // -1 marks each position and rank as not yet assigned, so a real index of 0 can be
            // told apart from an unset one.
            SourceIndex = -1;
            PageNumber = -1;
            PageIndex = -1;
            Rank = -1;
        }

        public int PageNumber
        {
            get => _pageNumber;
            set => _pageNumber = value;
        }

        public int PageIndex
        {
            get => _pageIndex;
            set => _pageIndex = value;
        }

        public int Rank
        {
            get => _rank;
            set => _rank = value;
        }

        public int SourceIndex
        {
            get => _sourceIndex;
            set => _sourceIndex = value;
        }

                
        public bool IsGisInformation
        {
            get => _isGisInfo;
            set => _isGisInfo = value;
        }

        #region Events

        public event EventHandler ActiveChanged;

        public event EventHandler Activated;

        public event EventHandler Deactivated;

        public event EventHandler CaptionChanged;

        public event EventHandler Clicked;

        public event EventHandler CollapsedChanged;

        public event EventHandler InErrorChanged;

        public event EventHandler ReadOnlyChanged;

        public event EventHandler RequiredChanged;

        public event EventHandler ValueChanged;

        public event EventHandler PredictionChanged;

        public event EventHandler VisibleChanged;

        public event EventHandler ScrollIntoView;

        #endregion

        #region Public Properties

        /// <summary>
        /// This flag tells you whether the Value on the element is a measurement and if
        /// it should be handled using a measurement conversion service
        /// </summary>
        public bool IsMeasurement { get; set; }

        /// <summary>
        /// Gets your reference to the containing Element
        /// </summary>
        public Element ParentElement { get; set; }

        /// <summary>
        /// Optional user defined data reference
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Optional column name that is suggested if this element is added to a database column
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Property to allow the control to indicate that its state has been altered
        /// </summary>
        public virtual object Value
        {
            // The base element holds no value: reads always return null and writes are discarded,
            // and overriding types supply real storage.
            get => null;
            set { }
        }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// True if this element is active
        /// </summary>
        public bool Active
        {
            get => _active;
            // The event delegate is read at the time of the set and passed in, so a handler added
            // during this raise is not called until the next change. Activated or Deactivated
            // follows ActiveChanged, only when the state really changes.
            set
            {
                if (_active == value)
                    return;
                SetValue(ActiveChanged, ref _active, value);
                RaiseEvent(value ? Activated : Deactivated);
            }
        }

        /// <summary>
        /// Caption this element has, is used as a headings title if the element is a heading, else label for
        /// the input element
        /// </summary>
        public virtual string Caption
        {
            get => _caption;
            set => SetValue(CaptionChanged, ref _caption, value);
        }

        /// <summary>
        /// True if the elements group has been collapsed
        /// </summary>
        public bool Collapsed
        {
            get => _collapsed;
            set => SetValue(CollapsedChanged, ref _collapsed, value);
        }

        /// <summary>
        /// True if the elements Value is in error
        /// </summary>
        public bool InError
        {
            get => _inerror;
            set => SetValue(InErrorChanged, ref _inerror, value);
        }

        /// <summary>
        /// True if this element should be read only
        /// </summary>
        public bool ReadOnly
        {
            get => _readOnly;
            set => SetValue(ReadOnlyChanged, ref _readOnly, value);
        }

        /// <summary>
        /// True if this element requires a valid input value
        /// </summary>
        public bool Required
        {
            get => _required;
            set => SetValue(RequiredChanged, ref _required, value);
        }

        #endregion

        /// <summary>
        /// True if the element should be visible
        /// </summary>
        public bool Visible
        {
            get => _visible;
            set => SetValue(VisibleChanged, ref _visible, value);
        }

        /// <summary>
        /// Virtual so derived elements can react to a click before or instead of notifying Clicked
        /// subscribers.
        /// </summary>
        public virtual void RaiseClick()
        {
            RaiseEvent(Clicked);
        }

        /// <summary>
        /// ValueChanged is never raised by the Value setter here, so callers must invoke this after
        /// changing a value.
        /// </summary>
        public void RaiseValueChanged()
        {
            RaiseEvent(ValueChanged);
        }

        public void RaisePredictionChanged()
        {
            RaiseEvent(PredictionChanged);
        }

        /// <summary>
        /// Only notifies listeners; scrolling is left to whichever view handles the event.
        /// </summary>
        public void ScrollElementIntoView()
        {
            RaiseEvent( ScrollIntoView);
        }

        /// <summary>
        /// Elements hold no resources; EntryElement stops a pending prediction lookup.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #region Private Methods

        /// <summary>
        /// Assigns and notifies only when the value really differs, so setting a state to its
        /// current value raises no event. Equals(object, object) boxes value types and treats two
        /// nulls as equal, so clearing an already null Caption stays silent.
        /// </summary>
        private void SetValue<T>(EventHandler handler, ref T field, T value)
        {
            if (Equals(value, field))
                return;

            field = value;

            // The field is written before the event fires, so handlers that read the property back
            // see the new value.
            RaiseEvent(handler);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises the given event handler if it has subscribers
        /// </summary>
        /// <param name="handler">The Event Handler</param>
        protected void RaiseEvent(EventHandler handler)
        {
            // A null delegate means no subscribers; invoking it without this check would throw
            // NullReferenceException.
            if (handler == null)
                return;

            // notify subscribers of the changes
            handler(this, EventArgs.Empty);
        }

        #endregion

    }
}
