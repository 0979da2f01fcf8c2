/*
 * Drives a screen for entering an RTX subscription code and viewing the active subscription, built
 * from a fixed list of Elements. Initialize casts the application's position source to the
 * interfaces it needs, then creates and orders the elements and wires element and receiver events.
 * It also replays the current connection state and RTX status so the screen starts in sync;
 * Cleanup detaches these handlers and disposes any disposable elements. Connection changes drive
 * visibility, typed text flows into SubscriptionKey, and submitting installs the key through the
 * configuration manager. Status reports update the dates and type, clear the entered code once a
 * sent code changes the type, and show or hide the date rows.
 */
using System;
using System.Collections.Generic;

using GalaSoft.MvvmLight;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.GenericUtility;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class RtxSubscriptionViewModel : ViewModelBaseEx
	{
		private readonly List<Element> _elements = new List<Element>();
		private IPositionSource _positionSource;
		private IRealtimeStatusProvider _realtimeProvider;
		private IRealtimeConfigurationManager _realtimeConfigManager;
		private DateElement _subEndDateElement;
		private DateElement _subStartDateElement;
		private EntryElement _subKeyEntryElement;
		private EntryElement _subTypeElement;
		private ButtonElement _subKeySubmitElement;
		private StringElement _receiverNotConnected;
		private bool _codeSent;
		private bool _subIsNoneorUnknown;

		public RtxSubscriptionViewModel()
			: base("RtxSubscriptionView")
		{
			Log.Instance.Info("Creating RtxSubscriptionViewModel");
		}

		public override void Initialize(object data)
		{
			// The direct cast throws if the source is non-null but lacks IPositionSource, whereas
			// the two as casts just leave their fields null when an interface is absent, and the
			// null checks below allow for that.
			_positionSource = (IPositionSource)ApplicationController.Instance.PositionSource;
			_realtimeProvider = ApplicationController.Instance.PositionSource as IRealtimeStatusProvider;
			_realtimeConfigManager = ApplicationController.Instance.PositionSource as IRealtimeConfigurationManager;

			_receiverNotConnected = new StringElement(TerraFlexStrings.ReceiverNotConnected);
			_subEndDateElement = new DateElement(TerraFlexStrings.EndDate, null);
			_subStartDateElement = new DateElement(TerraFlexStrings.StartDate, null);
			_subKeyEntryElement = new EntryElement(TerraFlexStrings.SubscriptionCode);
			_subTypeElement = new EntryElement(null, TerraFlexStrings.RtxSubscription, TerraFlexStrings.None);
			_subKeySubmitElement = new ButtonElement(TerraFlexStrings.SubmitCode, (param, e) => this.SubmitSubscription(),
				_bgColor, _textColor, ButtonElement.Alignment.Center);

			_receiverNotConnected.ReadOnly = true;
			_subEndDateElement.ReadOnly = true;
			_subStartDateElement.ReadOnly = true;
			_subTypeElement.ReadOnly = true;

			// The order of Add sets the display order: status line, code entry, submit button,
			// type, start date, end date.
			_elements.Add(_receiverNotConnected);
			_elements.Add(_subKeyEntryElement);
			_elements.Add(_subKeySubmitElement);
			_elements.Add(_subTypeElement);
			_elements.Add(_subStartDateElement);
			_elements.Add(_subEndDateElement);

			_subKeyEntryElement.ValueChanged += SubKeyEntryElement_ValueChanged;

			if (_positionSource != null)
			{
				_positionSource.HardwareStateChanged += GnssEngineOnHardwareStatusReceived;
				_positionSource.ConnectionStateChanged += PositionSource_ConnectionStateChanged;
				// Called once by hand so visibility matches the present connection before any
				// change event arrives.
				PositionSource_ConnectionStateChanged(_positionSource.ConnectionState);
			}

			if (_realtimeProvider != null)
			{
				_realtimeProvider.RealtimeStatusRtxReceived += PositionSource_OnRtxSubscriptionStatusReceived;
				// Replays the last known status; a null status resets both dates and sets the type
				// to None.
				PositionSource_OnRtxSubscriptionStatusReceived(_realtimeProvider.RealtimeStatusRtx);
			}
		}

		public override void Cleanup()
		{
			_subKeyEntryElement.ValueChanged -= SubKeyEntryElement_ValueChanged;

			if (_positionSource != null)
			{
				_positionSource.HardwareStateChanged -= GnssEngineOnHardwareStatusReceived;
				_positionSource.ConnectionStateChanged -= PositionSource_ConnectionStateChanged;
			}

			if (_realtimeProvider != null)
			{
				_realtimeProvider.RealtimeStatusRtxReceived -= PositionSource_OnRtxSubscriptionStatusReceived;
			}

			// Only elements that implement IDisposable are disposed; the list is then emptied, so
			// Elements is empty after Cleanup.
			foreach (Element element in Elements)
			{
				IDisposable elementAsDisposable = element as IDisposable;
				if (elementAsDisposable != null)
					elementAsDisposable.Dispose();
			}

			_elements.Clear();

			base.Cleanup();
		}

		void PositionSource_ConnectionStateChanged(ConnectionState connectionState)
		{
			IsReceiverConnected = connectionState == ConnectionState.Connected;
			SetElementVisibility();
			// The status line shows the enum name of the connection state.
			_receiverNotConnected.Value = connectionState.ToString();
		}

		public bool IsKeyValid
		{
			get { return !string.IsNullOrEmpty(_subscriptionKey); }
		}

		public string SubscriptionKey
		{
			get 
			{ 
				return _subscriptionKey; 
			}
			set
			{
				// Null becomes empty and any other input is trimmed, so "  ABC " is stored as
				// "ABC" and an entry of only spaces fails IsKeyValid.
				if (value == null)
				{
					_subscriptionKey = string.Empty;
				}
				else
				{
					_subscriptionKey = value.Trim();
				}

				RaisePropertyChanged(() => SubscriptionKey);
				// IsKeyValid is derived from the key, so its change notice is raised by hand here.
				RaisePropertyChanged(() => IsKeyValid);
			}
		}

		private string _subscriptionKey;

		public bool IsReceiverConnected
		{
			get { return _isReceiverConnected; }
			set
			{
				Set(() => IsReceiverConnected, ref _isReceiverConnected, value);
			}
		}

		public RtxSubscriptionType SubscriptionType
		{
			get { return _subscriptionType; }
			set
			{
				Set(() => SubscriptionType, ref _subscriptionType, value);
			}
		}

		public string SubscriptionTypeFriendlyName
		{
			get
			{
				// An end date already earlier than UTC now takes precedence over the type and
				// reports an expired subscription.
				if (_subscriptionEndDate != null && _subscriptionEndDate < DateTime.UtcNow)
				{
					return TerraFlexStrings.ExpiredSubscription;
				}

				// Values outside the four named cases fall through to Unknown.
				switch (_subscriptionType)
				{
					case RtxSubscriptionType.Standard:
						return TerraFlexStrings.CenterPoint;
					case RtxSubscriptionType.Lite:
						return TerraFlexStrings.RangePoint;
					case RtxSubscriptionType.LiteL1:
						return TerraFlexStrings.ViewPoint;
					case RtxSubscriptionType.None:
						return TerraFlexStrings.NoSubscription;
					default:
						return TerraFlexStrings.Unknown;
				}
			}
		}

		public DateTime? SubscriptionStartDate
		{
			get { return _subscriptionStartDate; }
			set
			{
				Set(() => SubscriptionStartDate, ref _subscriptionStartDate, value);
			}
		}

		public DateTime? SubscriptionEndDate
		{
			get { return _subscriptionEndDate; }
			set
			{
				Set(() => SubscriptionEndDate, ref _subscriptionEndDate, value);
			}
		}


		public List<Element> Elements
		{
			get { return _elements; }
		}

		public delegate void VisibilityUpdatedEventHandler();
		public event VisibilityUpdatedEventHandler VisibilityUpdated;

		/// <summary>
		/// Checks run in order, first for a missing key and then for a disconnected receiver, and
		/// each failure shows an alert and returns; with no configuration manager the call does
		/// nothing and _codeSent is left unchanged.
		/// </summary>
		public void SubmitSubscription()
		{
			if (!IsKeyValid)
			{
				AlertService.Show("", TerraFlexStrings.NoSubscriptionCodeEntered);
				return;
			}

			if (!IsReceiverConnected)
			{
				AlertService.Show("", TerraFlexStrings.CodeCannotBeSentReceiverNotConnected);
				return;
			}

			if (_realtimeConfigManager != null)
			{
				// The flag is set before installing, so the next status report with a changed type
				// clears the entered code.
				_codeSent = true;
				Log.Instance.Info("Submitting subscription code");
				_realtimeConfigManager.InstallOption(SubscriptionKey);
			}
		}

		private uint _bgColor = 0xFF1E6EAA;
		private uint _textColor = 0xFFFFFFFF;
		private bool _isReceiverConnected;
		private RtxSubscriptionType _subscriptionType;
		private DateTime? _subscriptionStartDate;
		private DateTime? _subscriptionEndDate;

		private void UpdateElements()
		{
			// Copies the current property values into the display elements, so the status fields
			// have to be set first.
			_subStartDateElement.Value = SubscriptionStartDate;
			_subEndDateElement.Value = SubscriptionEndDate;
			_subTypeElement.Value = SubscriptionTypeFriendlyName;
		}

		public void SetElementVisibility()
		{
			// When disconnected, only the status line shows; when connected, the entry, button and
			// type show, plus both dates unless _subIsNoneorUnknown is set.
			bool isRcvrConnected = IsReceiverConnected;

			_receiverNotConnected.Visible = !isRcvrConnected;
			_subEndDateElement.Visible = isRcvrConnected && !_subIsNoneorUnknown;
			_subStartDateElement.Visible = isRcvrConnected && !_subIsNoneorUnknown;
			_subKeyEntryElement.Visible = isRcvrConnected;
			_subTypeElement.Visible = isRcvrConnected;
			_subKeySubmitElement.Visible = isRcvrConnected;

			// Raised after every visibility change so the view can redraw its rows.
			if (VisibilityUpdated != null)
			{
				VisibilityUpdated();
			}
		}

		void GnssEngineOnHardwareStatusReceived(HardwareState param)
		{
		}

		private void SubKeyEntryElement_ValueChanged(object sender, EventArgs e)
		{
			if (_subKeyEntryElement != null)
			{
				// Goes through the SubscriptionKey setter, which trims the text and raises
				// IsKeyValid.
				SubscriptionKey = _subKeyEntryElement.StringValue;
			}
		}

		private void PositionSource_OnRtxSubscriptionStatusReceived(RealtimeStatusRtx status)
		{
			// The null case sets the properties on the calling thread, while a real status is
			// applied through the main-thread invoker.
			if (status == null)
			{
				SubscriptionStartDate = null;
				SubscriptionEndDate = null;
				SubscriptionType = RtxSubscriptionType.None;
			}
			else
			{
				// Queues the updates onto the main thread through the registered
				// IMainThreadInvoker.
				Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
				{
					SubscriptionStartDate = status.StartDate;
					SubscriptionEndDate = status.EndDate;

					RtxSubscriptionType originalSubscriptionType = SubscriptionType;

					SubscriptionType = status.ActiveRTXSubscription;

					// Clears the entered code only when a submitted code is followed by a type
					// change; a report with an unchanged type leaves both the code and the flag as
					// they are.
					if (originalSubscriptionType != SubscriptionType && _codeSent)
					{
						_codeSent = false;
						SubscriptionKey = string.Empty;
						_subKeyEntryElement.Value = string.Empty;
					}

					bool initialsubsciptiontypeisnone = _subIsNoneorUnknown;

					// True only for type None with no end date or an end date not yet passed; None
					// with a past end date gives false, which keeps the date rows visible next to
					// the expired label.
					_subIsNoneorUnknown = _subscriptionType == RtxSubscriptionType.None
						&& (status.EndDate == null || !(status.EndDate.Value < DateTime.UtcNow));

					UpdateElements();

					// Visibility is recomputed here only when that flag flips; connection changes
					// recompute it through their own handler.
					if (initialsubsciptiontypeisnone != _subIsNoneorUnknown)
					{
						SetElementVisibility();
					}
				});
			}
		}
	}
}
