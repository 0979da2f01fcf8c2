/*
 * View model for the receivers screen. It builds an observable list of rows: the internal
 * receiver, a recently connected section taken from settings, and an available devices section
 * filled by Bluetooth discovery. Discovery runs through the assigned BluetoothReceiver, which
 * calls back into AddDevice and IsDiscovering. Initialize resolves the device catalog, subscribes
 * to position source events and builds the list. Cleanup saves the recent list, unsubscribes and
 * cancels discovery. When a row the user tapped reaches Connected, that device moves to the front
 * of the recent list and the view navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public class ReceiverListViewModel : ViewModelBaseEx, IBluetoothDeviceDiscovery
  {
    #region Private Fields

    private readonly ApplicationController _applicationController = ApplicationController.Instance;
    private SettingsManager _settingsManager = SettingsManager.Instance;
    private IPositionSource _positionSource = ApplicationController.Instance.PositionSource;
    /// <summary>
    /// Loaded from settings when the view model is created; changes are written back in Cleanup and
    /// ClearRecentList.
    /// </summary>
    private List<DeviceInfo> _recentDevices = SettingsManager.Instance.RecentDevicesList;
    /// <summary>
    /// Devices found since the last discovery started, kept so that LoadReceiverList can add them
    /// again after the rows are rebuilt.
    /// </summary>
    private readonly List<DeviceInfo> _discoveredDevices = new List<DeviceInfo>();

    private readonly ObservableCollection<ReceiverListItemBase> _receiverList = new ObservableCollection<ReceiverListItemBase>();

    private bool _isListItemSelected;
    private bool _isDiscovering;
    private ReceiverListItemInternal _internalItem;
    private ReceiverListItemBlueBottle _blueBottleItem;
    private ReceiverListHeading _animatedHeading;
    private BRANELOR.GalneNix.CoralReef.DeviceCatalog.IDeviceCatalog _catalog;

    private RelayCommand<ReceiverListItemBase> _itemSelectedCommand;
    public BluetoothReceiver BluetoothReceiver { get; set; }

    /// <summary>
    /// Maps a catalog device onto a DeviceInfo, carrying Model into ModelType.
    /// </summary>
    public DeviceInfo DeviceInfoConvert(ISupportedDevice iSupportedDevice)
    {
      return new DeviceInfo() { Name = iSupportedDevice.Name, Identifier = iSupportedDevice.Identifier, ModelType = iSupportedDevice.Model };
    }
    #endregion

    public ReceiverListViewModel()
      : base ("ReceiversView")
    {
    }

    public override void Initialize(object data)
    {
      _catalog = Services.Get<BRANELOR.GalneNix.CoralReef.DeviceCatalog.IDeviceCatalog>();
      _positionSource.ConnectionStateChanged += positionSource_ConnectionStateChanged;
      _applicationController.PositionSourceChanged += applicationController_PositionSourceChanged;

      // UpdateDevicesStatus uses the internal and BlueBottle rows that LoadReceiverList creates,
      // so the list has to be loaded first.
      LoadReceiverList();
      UpdateDevicesStatus();
    }

    public override void Cleanup()
    {
      _settingsManager.RecentDevicesList = _recentDevices;
      _positionSource.ConnectionStateChanged -= positionSource_ConnectionStateChanged;
      _applicationController.PositionSourceChanged -= applicationController_PositionSourceChanged;

      CancelDiscovery();
      _catalog = null;

      base.Cleanup();
    }

    private void applicationController_PositionSourceChanged(object sender, EventArgs e)
    {
      // Moves the handler from the old source to the new one, so only one source is observed and
      // Cleanup detaches the current one.
      _positionSource.ConnectionStateChanged -= positionSource_ConnectionStateChanged;
      _positionSource = _applicationController.PositionSource;
      _positionSource.ConnectionStateChanged += positionSource_ConnectionStateChanged;
    }

    private void positionSource_ConnectionStateChanged(ConnectionState connectionState)
    {
      UpdateDevicesStatus();
      switch (connectionState)
      {
        case ConnectionState.Connected:
          // Connected events that arrive before any row has been tapped are ignored.
          if (_isListItemSelected)
          {
            AddCurrentDeviceInfo();
            ViewNavigator.GoBack();
          }
          break;
      }
    }

    private void UpdateDevicesStatus()
    {
      _internalItem.RaiseDeviceConnectionStatusChanged();
      _blueBottleItem.RaiseDeviceConnectionStatusChanged();
      foreach (var receiverItem in _receiverList.Where(x => x is ReceiverListItem).ToList())
      {
        ((ReceiverListItem)receiverItem).RaiseDeviceConnectionStatusChanged();
      }
    }

    private void AddCurrentDeviceInfo()
    {
      var currentDevice = GetCurrentDeviceInfo();
      if (currentDevice != null)
      {
        // Removing and then inserting at index 0 moves the device to the front without a
        // duplicate. For example, recent [A, B, C] with B connected becomes [B, A, C].
        _recentDevices.Remove(currentDevice);
        _recentDevices.Insert(0, currentDevice);
      }
    }

    private DeviceInfo GetCurrentDeviceInfo()
    {
      if (_applicationController.PositionSource is SsiPositionSource)
      {
        var ssiPositionSource = _applicationController.PositionSource as SsiPositionSource;

        var bluetoothIdentification = ssiPositionSource.BluetoothCommunicator as IBluetoothIdentification;
        if (bluetoothIdentification != null)
        {
          // Reuses the recent entry with the same identifier, or builds a new entry with an empty
          // model type; SingleOrDefault throws if two entries share that identifier.
          return _recentDevices.SingleOrDefault(d => d.Identifier == bluetoothIdentification.DeviceID)
            ?? new DeviceInfo(bluetoothIdentification.DeviceName, bluetoothIdentification.DeviceID, "", DateTime.Now);
        }
      }
      else if (_applicationController.PositionSource is BranelorPositionSource)
      {
        var device = (_applicationController.PositionSource as BranelorPositionSource).Device;
        return _recentDevices.SingleOrDefault(d => d.Identifier == device.Identifier) ?? new DeviceInfo(device.Name, device.Identifier, device.Model, DateTime.Now);
      }
      return null;
    }

    public bool IsDiscovering
    {
      get { return _isDiscovering; }
      set
      {
        // The field changes without a change notification, so the view sees discovery state only
        // through the animated heading, which LoadReceiverList must already have created.
        if (_isDiscovering != value)
        {
          _isDiscovering = value;
        }

        if (_animatedHeading.IsAnimating != value)
          _animatedHeading.IsAnimating = value;
      }
    }

    private void OnDeviceDiscovered(BRANELOR.GalneNix.CoralReef.DeviceCatalog.DeviceEventArgs param)
    {
      var device = DeviceInfoConvert(param.Device);
      // Catalog events are passed to the main thread before the list is touched.
      Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() => AddDevice(device));
    }

    public void AddDevice(DeviceInfo device)
    {
      // A device whose identifier is already listed, either as a recent device or from an earlier
      // find, is ignored.
      if (!ContainsDevice(device))
      {
        _discoveredDevices.Add(device);
        AddAvailableDevice(device);
      }
    }

    private void OnDiscoveryComplete(EventArgs param)
    {
      Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() => IsDiscovering = false);
    }

    public void StartDiscovery()
    {
      try
      {
        // Cancels any running scan, rebuilds the list without earlier finds, then starts again; a
        // missing adapter shows an enable-Bluetooth alert instead.
        BluetoothReceiver.CancelDiscovery();
        _receiverList.Clear();
        _discoveredDevices.Clear();
        LoadReceiverList();
        BluetoothReceiver.StartDiscovery();
      }
      catch (AdapterNotAvailableException)
      {
        AlertService.Show(OBVANEX.Resources.TerraFlexStrings.FailedToConnect, OBVANEX.Resources.TerraFlexStrings.PleaseEnableBluetooth);
      }
    }

    private void CancelDiscovery()
    {
      BluetoothReceiver.CancelDiscovery();
    }

    public ObservableCollection<ReceiverListItemBase> ReceiverList
    {
      get { return _receiverList; }
    }

    public RelayCommand<ReceiverListItemBase> ItemSelectedCommand
    {
      get
      {
        _itemSelectedCommand = _itemSelectedCommand ?? new RelayCommand<ReceiverListItemBase>(DoItemSelected);
        return _itemSelectedCommand;
      }
    }

    private void DoItemSelected(ReceiverListItemBase receiverListItem)
    {
      // Records that the user chose a row, which arms the navigation back on the next Connected
      // event.
      _isListItemSelected = true;
      receiverListItem.Select();
      UpdateDevicesStatus();
    }

    public bool ContainsDevice(DeviceInfo deviceReceiver)
    {
      // Only device rows are compared, and only by identifier.
      return _receiverList.Any(x => x is ReceiverListItem && ((ReceiverListItem)x).DeviceIdentifier == deviceReceiver.Identifier);
    }

    private void AddAvailableDevice(DeviceInfo deviceReceiver)
    {
      _receiverList.Add(new ReceiverListItem(deviceReceiver, this));
    }

    public void AddRecentDevice(DeviceInfo deviceReceiver, string name, string model)
    {
      _receiverList.Add(new ReceiverListItem(deviceReceiver, this));
    }
    public void ClearRecentList()
    {
      _recentDevices.Clear();
      // After clearing, the connected device, if any, remains as the only recent entry; it is
      // saved and the list is rebuilt.
      AddCurrentDeviceInfo();
      _settingsManager.RecentDevicesList = _recentDevices;
      LoadReceiverList();
    }

    public void AddNoReceiverItem()
    {
      {
        _receiverList.Add(new ReceiverListStatic(OBVANEX.Resources.TerraFlexStrings.PleaseConnectToBluetoothReceiver, this));
      }
    }

    public void LoadReceiverList()
    {
      // Rows are rebuilt in this order: internal row, recent heading only when recent devices
      // exist, recent devices the catalog recognizes, the available heading, then discovered
      // devices not already listed. The BlueBottle row is created so status refreshes can reach
      // it, but it is not added to the list.
      _receiverList.Clear();

      _internalItem = new ReceiverListItemInternal(this);
      _blueBottleItem = new ReceiverListItemBlueBottle(this);

      _receiverList.Add(_internalItem);

      if (_recentDevices.Count != 0)
      {
        var recentHeading = new ReceiverListHeading(OBVANEX.Resources.TerraFlexStrings.RecentlyConnected, this, false);
        _receiverList.Add(recentHeading);
      }

      foreach (var device in _recentDevices)
      {
        // Recent devices that the catalog cannot create are hidden from the list but stay in the
        // recent list.
        var supportedDevice = _catalog.Create(device.Identifier);

        if (supportedDevice != null && !ContainsDevice(device))
          AddRecentDevice(device, device.Name, device.ModelType);
      }

      _animatedHeading = new ReceiverListHeading(OBVANEX.Resources.TerraFlexStrings.AvailableDevices, this, true);
      _receiverList.Add(_animatedHeading);

      foreach (var d in _discoveredDevices)
      {
        if (!this.ContainsDevice(d))
        {
          this.AddAvailableDevice(d);
        }
      }
    }
  }
}
