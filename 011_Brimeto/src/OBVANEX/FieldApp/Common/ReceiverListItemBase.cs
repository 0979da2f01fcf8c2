/*
 * Row types for the receiver selection list. The base row holds the owning ReceiverListViewModel
 * and a bindable IsSelected flag, and its Select does nothing. The internal, BlueBottle and device
 * rows override Select to switch the position source through the IPositionSourceSelector service.
 * They also expose a DeviceConnectionStatus text, which the view model refreshes by calling
 * RaiseDeviceConnectionStatusChanged. Heading rows can start discovery, and static rows only carry
 * a message.
 */
using GalaSoft.MvvmLight;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public class ReceiverListItemBase : ObservableObject
  {
    #region Private Fields

    private bool _isSelected;
    #endregion

    /// <summary>
    /// Owning view model; heading rows use it to start a new discovery.
    /// </summary>
    protected ReceiverListViewModel Model { get; set; }

    public ReceiverListItemBase(ReceiverListViewModel model)
    {
      Model = model;
    }

    /// <summary>
    /// Stays a no-op for rows that do not override it, such as static message rows.
    /// </summary>
    public virtual void Select()
    {
    }

    public bool IsSelected
    {
      get { return _isSelected; }
      set { Set(() => IsSelected, ref _isSelected, value); }
    }
  }

  public class ReceiverListItemInternal : ReceiverListItemBase
  {
    #region Private Fields

    private string _name;
    #endregion

    public ReceiverListItemInternal(ReceiverListViewModel model)
      : base (model)
    {
      _name = SettingsManager.InternalReceiverDisplayName;
    }

    public string Name
    {
      get { return _name; }
    }

    public override void Select()
    {
      PositionSourceSelector.SelectInternalPositionSource();
    }

    public void RaiseDeviceConnectionStatusChanged()
    {
      RaisePropertyChanged("DeviceConnectionStatus");
    }

    public string DeviceConnectionStatus
    {
      get
      {
        // Reading the status also syncs IsSelected with whether the internal source is in use, so
        // raising a change for the status refreshes the selection mark as well.
        IsSelected = PositionSourceSelector.IsUsingInternal;

        if (PositionSourceSelector.IsUsingInternal)
        {
          return OBVANEX.Resources.TerraFlexStrings.Connected;
        }

        return "";
      }
    }

    /// <summary>
    /// Resolved from the service locator on every access rather than held in a field.
    /// </summary>
    private IPositionSourceSelector PositionSourceSelector
    {
      get
      {
        return Services.Get<IPositionSourceSelector>();
      }
    }
  }

  public class ReceiverListItemBlueBottle : ReceiverListItemBase
  {
    #region Private Fields

    private string _name;
    #endregion

    public ReceiverListItemBlueBottle(ReceiverListViewModel model)
      : base (model)
    {
      _name = SettingsManager.BlueBottleName;
    }

    public string Name
    {
      get { return _name; }
    }

    public override void Select()
    {
      PositionSourceSelector.SelectSsiPositionSourceBlueBottle();
    }

    public void RaiseDeviceConnectionStatusChanged()
    {
      RaisePropertyChanged("DeviceConnectionStatus");
    }

    /// <summary>
    /// Always empty, so this row never shows a connection state.
    /// </summary>
    public string DeviceConnectionStatus
    {
      get
      {
        return string.Empty;
      }
    }
    
    private IPositionSourceSelector PositionSourceSelector
    {
      get
      {
        return Services.Get<IPositionSourceSelector>();
      }
    }
  }

  public class ReceiverListHeading : ReceiverListItemBase
  {
    #region Private Fields

    private bool _isAnimating;
    #endregion

    /// <summary>
    /// hasAnimation marks the heading that starts discovery when tapped and whose IsAnimating flag
    /// shows that a scan is running.
    /// </summary>
    public ReceiverListHeading(string headingName, ReceiverListViewModel model, bool hasAnimation)
      : base (model)
    {
      HeadingName = headingName;
      HasAnimation = hasAnimation;
    }

    public string HeadingName { get; private set; }

    public bool HasAnimation { get; private set; }

    public override void Select()
    {
      if (HasAnimation) Model.StartDiscovery();
    }

    public bool IsAnimating
    {
      get { return _isAnimating; }
      set { Set(() => IsAnimating, ref _isAnimating, value); }
    }
  }

  public class ReceiverListStatic : ReceiverListItemBase
  {
    public ReceiverListStatic(string message, ReceiverListViewModel model)
      : base (model)
    {
      Message = message;
    }

    public string Message { get; private set; }
  }

  public class ReceiverListItem : ReceiverListItemBase
  {
    #region Private Fields

    private DeviceInfo _deviceInfo;
    private SettingsManager _settingsManager = SettingsManager.Instance;
    private ApplicationController _applicationController = ApplicationController.Instance;
    #endregion

    public ReceiverListItem(DeviceInfo device, ReceiverListViewModel model)
      : base (model)
    {
      _deviceInfo = device;
    }

    public string DeviceName
    {
      get { return _deviceInfo.Name; }
    }

    public DeviceInfo DeviceInfo
    {
      get { return _deviceInfo; }
    }
    public string DeviceIdentifier
    {
      get { return _deviceInfo.Identifier; }
    }

    public string DeviceModel
    {
      get
      { 
        // The PG200 model type is displayed as R1/PG200; every other model type is passed through
        // unchanged.
        if (_deviceInfo.ModelType == "PG200")
          return "R1/PG200";
        else
          return _deviceInfo.ModelType;
      }
    }
   
    public override void Select()
    {
      Log.Instance.Debug("Connect to device : " + this.DeviceInfo.Identifier);
      // Every device row connects through the Branelor position source, using its own DeviceInfo.
      Services.Get<IPositionSourceSelector>().SelectBranelorPositionSource(this.DeviceInfo);
    }

    public void RaiseDeviceConnectionStatusChanged()
    {
      RaisePropertyChanged("DeviceConnectionStatus");
    }

    /// <summary>
    /// Reports the state of whichever source is active, whether or not that source uses this row's
    /// device.
    /// </summary>
    public ConnectionState CurrentConnectionState
    {
      get
      {
        var ssiPositionSource = _applicationController.PositionSource as SsiPositionSource;
        if (ssiPositionSource != null)
        {
          return ssiPositionSource.ConnectionState;
        }
        var branelorPositionSource = _applicationController.PositionSource as BranelorPositionSource;
        if (branelorPositionSource != null)
        {
          return branelorPositionSource.ConnectionState;
        }

        // No SSI or BRANELOR source is reported as Failed.
        return ConnectionState.Failed;
      }
    }

    public string DeviceConnectionStatus
    {
      get
      {
        string deviceId = string.Empty;
        ConnectionState state = ConnectionState.Failed;
        string prefix = string.Empty;

        // The status text appears only on the row whose identifier matches the device of the
        // active source. An SSI source contributes its Bluetooth DeviceID with an SSI prefix, and
        // a Branelor source its device identifier with no prefix. For example, an SSI source
        // connecting to device X shows the SSI prefix plus the connecting text on X's row and an
        // empty string on every other row.
        var ssiPositionSource = _applicationController.PositionSource as SsiPositionSource;
        // An SSI source without a communicator goes to the else branch, which matches only a
        // Branelor source, so deviceId stays empty and nothing is shown.
        if (ssiPositionSource != null && ssiPositionSource.BluetoothCommunicator != null)
        {
          // A communicator that reports an empty ID also leaves the status blank.
          var id = (ssiPositionSource.BluetoothCommunicator as IBluetoothIdentification).DeviceID;
          if (!string.IsNullOrEmpty(id))
          {
            deviceId = id;
            state = ssiPositionSource.ConnectionState;
            prefix = "SSI ";
          }
        }
        else
        {
          var branelorPositionSource = _applicationController.PositionSource as BranelorPositionSource;
          if (branelorPositionSource != null)
          {
            deviceId = branelorPositionSource.Device.Identifier;
            state = branelorPositionSource.ConnectionState;
            prefix = "";
          }
        }

        // Selection follows the device saved in settings, not the live connection, so a remembered
        // receiver stays marked even while it is disconnected.
        IsSelected = _settingsManager.PositionSourceDeviceInfo != null && DeviceIdentifier == _settingsManager.PositionSourceDeviceInfo.Identifier;

        if (deviceId != string.Empty && deviceId == DeviceIdentifier)
        {
          // Any state not listed here falls through to the empty string.
          switch (state)
          {
            case ConnectionState.Connecting:
            case ConnectionState.Synchronizing:
              return prefix + OBVANEX.Resources.TerraFlexStrings.ConnectingEllipsis;
            case ConnectionState.Disconnected:
              return prefix + OBVANEX.Resources.TerraFlexStrings.Disconnected;
            case ConnectionState.Failed:
              return prefix + OBVANEX.Resources.TerraFlexStrings.Failed;
            case ConnectionState.Connected:
              return prefix + OBVANEX.Resources.TerraFlexStrings.Connected;
          }
        }
        
        return "";
      }
    }
  }
}
