/*
 * Runs the sport page and the Bluetooth LE link to the bound watch that feeds it. The constructor
 * hooks the shared adapter's connect and disconnect events and calls autoConnect. autoConnect
 * scans for the stored device, and AdapterDeviceDiscovered hands a match to connectToDevice. The
 * connected handler then discovers the matching service and its read and write characteristics,
 * hands them to the JHProtocol singleton and marks it connected. From then on, notified values go
 * to CharacteristicValueUpdated and on into the protocol. OnAppearing and OnDisappearing start
 * 10-second timers that turn live data on or off, and the static adapter, the static device and
 * the isConnecting and isSelfDisconnected flags are shared across all of these steps.
 */
using System;
using Robotics.Mobile.Core.Bluetooth.LE;
using Microcharts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Http;
using System.Threading.Tasks;
using Briteren.Protocol;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoSportPage : ContentPage
    {
        /// <summary>
        /// The last constructed page.
        /// </summary>
        public static DoSportPage Instance = null;

        SyncData syncData = new SyncData();

        public int longStartSecs = 0;
        /// <summary>
        /// True between OnAppearing and OnDisappearing; each tick of the polling timers reads it to
        /// decide whether to keep running.
        /// </summary>
        public bool isAppear = false;
        // Counts appearing and disappearing; a polling timer ends once it has changed.
        int visibleChanges = 0;

        /// <summary>
        /// While true, the connect handler, both discovery callbacks and autoConnect return early,
        /// so no new link is built.
        /// </summary>
        public bool isSelfDisconnected = false;

        /// <summary>
        /// Keeps connectToDevice from starting a second attempt. It is cleared on disconnect, when
        /// no matching service is found, and at the end of each characteristic discovery pass.
        /// </summary>
        public bool isConnecting = false;
        /// <summary>
        /// Reset for each new connection and set once the matching service is found, so the service
        /// loop and later discovery rounds stop searching.
        /// </summary>
        public bool isFindService = false;
        
        /// <summary>
        /// The stored binding record (Name, Guid, ServiceID), reloaded from SqliteUtil by most
        /// entry points before use.
        /// </summary>
        BtInfo btInfo = null;
        // The services handler of the latest connection, so it can be detached again.
        EventHandler onServicesDiscovered = null;
        /// <summary>
        /// Static, so every page instance and the static device reference share one adapter.
        /// </summary>
        public static IAdapter adapter = null;
        public static IDevice connecedDevice = null;

        public DoSportPage()
        {
            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against the shared view model from the start.
            BindingContext = Mvvmicro.Container.Default.Get<DoSportViewModel>();
            InitializeComponent();
            Instance = this;

            adapter = App.GetAdapter();

            isSelfDisconnected = false;

            // Each header joins a label and its unit, for example the Time and Minute resources
            // give "Time(Minute)" in the current language.
            labelTime.Text = Briteren.Resources.Resource.Time + "(" + Briteren.Resources.Resource.Minute + ")";
            labelDistance.Text = Briteren.Resources.Resource.Distance + "(" + Briteren.Resources.Resource.Metre + ")";
            labelSpeed.Text = Briteren.Resources.Resource.Speed + "(" + Briteren.Resources.Resource.SpeedUnit + ")";

            // The handlers are attached before autoConnect so a connection it starts is seen by
            // this page.
            adapter.DeviceConnected += AdapterDeviceConnected;
            adapter.DeviceDisconnected += AdapterDeviceDisconnected;

            autoConnect();
        }

        /// <summary>
        /// Tells any open send page that its last send failed, marshalled to the UI thread, then
        /// resets the protocol link. It also detaches the stored services handler so a later
        /// reconnect does not run the old one.
        /// </summary>
        void AdapterDeviceDisconnected(object sender, DeviceConnectionEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
            {
                if(CuteImagePage.Instance != null)
                    CuteImagePage.Instance.UpdateSendResult(false);
                if (MediaPage.Instance != null)
                    MediaPage.Instance.UpdateSendResult(false);
                if (ClockOperator.Instance != null)
                    ClockOperator.Instance.UpdateSendResult(false);
            });
            
            JHProtocol.Current().disconnect();
            isConnecting = false;

            if (connecedDevice != null)
                connecedDevice.ServicesDiscovered -= onServicesDiscovered;
        }

        /// <summary>
        /// Runs when the adapter reports a connection. It installs a chain of handlers: services
        /// discovered, then characteristics discovered, then protocol start. Any exception is only
        /// logged.
        /// </summary>
        void AdapterDeviceConnected(object sender, DeviceConnectionEventArgs e)
        {
            try
            {
                if (isSelfDisconnected)
                    return;

                connecedDevice = e.Device;

                // If the device list page is showing, it is popped so the user lands back on this
                // page once the watch connects.
                if(DeviceList.Instance != null && DeviceList.Instance.isAppear)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopAsync();
                    });
                }

                isFindService = false;

                // The handler is kept in a field so the disconnect handler and the later branches
                // can remove exactly this delegate.
                connecedDevice.ServicesDiscovered += onServicesDiscovered = (object se, EventArgs ea) =>
                {
                    if(isSelfDisconnected)
                    {
                        return;
                    }

                    // A protocol link already exists, so the handler removes itself instead of
                    // setting up the characteristics a second time.
                    if(JHProtocol.Current().btConnect)
                    {
                        connecedDevice.ServicesDiscovered -= onServicesDiscovered;
                        return;
                    }

                    try
                    {
                        
                        foreach (var service in connecedDevice.Services)
                        {
                            if(isFindService)
                            {
                                break;
                            }

                            String id = service.ID.ToString();

                            // Only the first service whose ID string contains this fragment is
                            // used; the break below ends the loop after it.
                            if (id.Contains("0000ae3a"))
                            {
                                isFindService = true;

                                // The service ID is saved so that later autoConnect calls can scan
                                // filtered by it, using new Guid(btInfo.ServiceID).
                                btInfo.ServiceID = id;
                                SqliteUtil.Current.UpdateBtInfo(btInfo);

                                connecedDevice.ServicesDiscovered -= onServicesDiscovered;

                                // Declared before assignment so the lambda can unsubscribe itself
                                // once setup completes.
                                EventHandler onCharacteristicsDiscovered = null;
                                service.CharacteristicsDiscovered += onCharacteristicsDiscovered = (object sender1, EventArgs e1) => {
                                    if(isSelfDisconnected)
                                    {
                                        return;
                                    }

                                    if(JHProtocol.Current().btConnect)
                                    {
                                        service.CharacteristicsDiscovered -= onCharacteristicsDiscovered;
                                        return;
                                    }

                                    // Reset on every discovery pass; both must be set in the same
                                    // pass for the link to count as up.
                                    bool isFindWriteCharc = false;
                                    bool isFindReadCharc = false;

                                    if(JHProtocol.Current().btConnect)
                                        return;

                                    foreach (var item in service.Characteristics)
                                    {
                                        var c = item.ID.ToString();

                                        // Each property bit is tested with a bitwise AND and
                                        // written to the console for diagnostics only; this does
                                        // not affect which characteristic is chosen.
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.Broadcast)) != 0)
                                        {
                                            System.Console.Write(",Broadcast");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.Read)) != 0)
                                        {
                                            System.Console.Write(",Read");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.AppleWriteWithoutResponse)) != 0)
                                        {
                                            System.Console.Write(",AppleWriteWithoutResponse");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.WriteWithoutResponse)) != 0)
                                        {
                                            System.Console.Write(",WriteWithoutResponse");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.Indicate)) != 0)
                                        {
                                            System.Console.Write(",Indicate");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.Notify)) != 0)
                                        {
                                            System.Console.Write(",Nofiry");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.AuthenticatedSignedWrites)) != 0)
                                        {
                                            System.Console.Write(",AuthenticatedSignedWrites");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.ExtendedProperties)) != 0)
                                        {
                                            System.Console.Write(",ExtendedProperties");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.NotifyEncryptionRequired)) != 0)
                                        {
                                            System.Console.Write(",NotifyEncryptionRequired");
                                        }
                                        if (((int)item.Properties & (int)(CharacteristicPropertyType.IndicateEncryptionRequired)) != 0)
                                        {
                                            System.Console.Write(",IndicateEncryptionRequired");
                                        }
                                        if (item.CanRead)
                                        {
                                            System.Console.Write(",CanRead");
                                        }
                                        System.Console.WriteLine("..");

                                        // The first matching characteristic is the receive
                                        // channel. Removing the handler before adding it keeps a
                                        // repeated pass from subscribing twice.
                                        if (c.Contains("0000ae3c") && !isFindReadCharc)
                                        {
                                            item.StartUpdates();
                                            item.ValueUpdated -= CharacteristicValueUpdated;
                                            item.ValueUpdated += CharacteristicValueUpdated;

                                            JHProtocol.Current().chrct_ctrl_r = item;
                                            isFindReadCharc = true;
                                        }
                                        // The first matching characteristic becomes the channel
                                        // the protocol writes commands to.
                                        if (c.Contains("0000ae3b") && !isFindWriteCharc)
                                        {
                                            JHProtocol.Current().chrct_ctrl_w = item;
                                            isFindWriteCharc = true;
                                        }
                                    }

                                    // With both channels set, the protocol state is reset, marked
                                    // connected, its send-failure count zeroed and the time sent.
                                    // The handler then detaches so further discovery events do
                                    // nothing.
                                    if(isFindWriteCharc && isFindReadCharc)
                                    {
                                        JHProtocol.Current().reset();
                                        JHProtocol.Current().btConnect = true;
                                        JHProtocol.Current().sendWatchFails = 0;
                                        JHProtocol.Current().sendC01K00Time();
                                        service.CharacteristicsDiscovered -= onCharacteristicsDiscovered;

                                        if (MineViewModel.Instance != null)
                                        {
                                            JHProtocol.Current().btName = btInfo.Name;
                                            // If the name from this connection is empty, the name
                                            // stored in the database is used instead for display.
                                            if (JHProtocol.Current().btName.Equals(""))
                                            {
                                                JHProtocol.Current().btName = SqliteUtil.Current.QueryBtInfo().Name;
                                            }
                                            MineViewModel.Instance.btName = JHProtocol.Current().btName;
                                        }
                                    }
                                    else
                                    {
                                        // A service without both characteristics cannot carry the
                                        // protocol, so the device is dropped.
                                        System.Console.WriteLine("AdapterDeviceConnected disconnect");
                                        disconnectDevice();
                                    }

                                    isConnecting = false;
                                };
                                // Triggers the handler above once the platform reports the
                                // characteristics.
                                service.DiscoverCharacteristics();

                                break;
                            }
                        }

                        // No matching service on this device, so a new connection attempt is
                        // allowed again.
                        if(!isFindService)
                        {
                            isConnecting = false;
                        }
                    }
                    catch (Exception ex2)
                    {
                        System.Console.WriteLine("Device.ServicesDiscovered ex: " + ex2.Message);
                    }
                };
                // Starts the service discovery whose result is handled by the lambda above.
                connecedDevice.DiscoverServices();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("AdapterDeviceConnected ex: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles each notification from the read characteristic. Values are ignored unless the
        /// protocol is connected and the value is non-null.
        /// </summary>
        void CharacteristicValueUpdated(object sender, CharacteristicReadEventArgs e)
        {
            string msg = string.Empty;

            if (!JHProtocol.Current().btConnect)
                return;

            if (e.Characteristic.Value == null)
            {
                return;
            }

            // Hex text for the log, for example bytes 0x01 0xAB become "01-AB".
            msg = BitConverter.ToString(e.Characteristic.Value, 0, e.Characteristic.Value.Length);

            // The log page is UI, so the append is posted to the main thread; the protocol call
            // below runs on the calling thread without waiting for it.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
            {
                if(Log.Instance != null)
                    Log.Instance.addLog(DateTime.Now.ToString("HH:mm:ss") + "<=" + msg);
            });
            
            if(!JHProtocol.Current().btConnect && !isSelfDisconnected)
            {
                btInfo = SqliteUtil.Current.QueryBtInfo();
                JHProtocol.Current().btName = btInfo.Name;
                MineViewModel.Instance.btName = JHProtocol.Current().btName;

                JHProtocol.Current().reset();
                JHProtocol.Current().btConnect = true;
                JHProtocol.Current().sendWatchFails = 0;
                JHProtocol.Current().sendC01K00Time();
            }

            // Fills an empty displayed name from the stored record; a null name is left as it is.
            if (MineViewModel.Instance != null && MineViewModel.Instance.btName != null && MineViewModel.Instance.btName.Equals(""))
            {
                MineViewModel.Instance.btName = btInfo.Name;
            }

            // The raw bytes, not the hex text, are what the protocol parses.
            JHProtocol.Current().on_recv(e.Characteristic.Value);
        }

        /// <summary>
        /// The adapter is asked to disconnect the held device, also when the protocol link never
        /// came up. The device reference is cleared, scanning is stopped and the protocol is reset.
        /// </summary>
        public void disconnectDevice()
        {
            isConnecting = false;

            System.Console.WriteLine("disconnectDevice");

            if (connecedDevice != null)
            {
                adapter.DisconnectDevice(connecedDevice);
                connecedDevice = null;
            }
            
            // StopScanning runs on a background task, so scanning may still be stopping when this
            // method returns.
            StopScanning();

            JHProtocol.Current().disconnect();
        }

        /// <summary>
        /// Clears the device identity in the stored record. With Guid null, autoConnect no longer
        /// scans for any device.
        /// </summary>
        public void unbindDevice()
        {
            btInfo = SqliteUtil.Current.QueryBtInfo();
            btInfo.Name = null;
            btInfo.Guid = null;
            btInfo.ServiceID = null;

            SqliteUtil.Current.UpdateBtInfo(btInfo);
        }

        /// <summary>
        /// Starts one connection attempt. The protocol state is reset and btInfo gets the device
        /// name and ID; these are persisted later, together with ServiceID, once the service is
        /// found.
        /// </summary>
        public void connectToDevice(IDevice device)
        {
            if (isConnecting)
                return;

            isConnecting = true;

            btInfo = SqliteUtil.Current.QueryBtInfo();

            JHProtocol.Current().btConnect = false;
            JHProtocol.Current().sendWatchFails = 0;
            JHProtocol.Current().btName = device.Name;
            JHProtocol.Current().reset();

            connecedDevice = device;
            btInfo.Name = device.Name;
            btInfo.Guid = device.ID.ToString();
            adapter.ConnectToDevice(device);
            // The timer fires once after 30 seconds (returning false stops it) and only logs if
            // the protocol link is not up; it does not cancel the attempt.
            Xamarin.Forms.Device.StartTimer(new TimeSpan(0, 0, 30), () =>
            {
                if (!JHProtocol.Current().btConnect)
                {
                    System.Console.WriteLine("connectToDevice timeout");
                }
                return false;
            });
        }

        private void StartScanning()
        {
            StartScanning(Guid.Empty);
        }

        /// <summary>
        /// Unless the protocol has seen an unbind response, the adapter first checks for already
        /// connected devices by the expected paired name. A scan is started only if none is
        /// running.
        /// </summary>
        private void StartScanning(Guid forService)
        {
            if (!JHProtocol.Current().isUnbindRsp)
                adapter.CheckAlreadyConnectedDevices(DeviceList.needPairedName);

            if (!adapter.IsScanning)
            {
                adapter.StartScanningForDevices(forService);
            }
        }

        /// <summary>
        /// The stop call is made on a started Task rather than on the calling thread.
        /// </summary>
        private void StopScanning()
        {
            Task task = new Task(() =>
            {
                if (adapter.IsScanning)
                {
                    adapter.StopScanningForDevices();
                }
            });
            task.Start();
        }
        
        /// <summary>
        /// Only when the current move uses GPS does this switch the map to live mode and start it
        /// at the current move's start time.
        /// </summary>
        private void gpsBtnClicked(object sender, System.EventArgs e)
        {
            if (JHProtocol.Current().moveStatus.UseGps == 1)
            {
                JHProtocol.Current().isMapForHistory = false;
                JHProtocol.Current().mapStartTime = JHProtocol.Current().CurrMoveStartTime;
            }
        }

        ~DoSportPage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;
            // The captured count ties the timer below to this appearance. For example, appearing
            // makes it 1 and disappearing makes it 2, so the old timer sees 1 != 2 and stops.
            int changes = ++visibleChanges;
            try
            {
                // The page registers itself as the protocol's active page. If a find-phone
                // vibration is running, it is cancelled, and any exception from this is swallowed.
                JHProtocol.Current().activePage = this;
                if(JHProtocol.Current().isFindPhoneVib)
                {
                    Vibration.Cancel();
                    JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch(FeatureNotSupportedException)
            {

            }  
            catch(Exception)
            {

            }

            // The GPS button is shown only for moves that use GPS.
            if (JHProtocol.Current().moveStatus.UseGps == 1)
            {
                gpsBtn.IsVisible = true;
            }
            else
            {
                gpsBtn.IsVisible = false;
            }

            // While the page is visible and connected, live data is requested at once and then
            // every 10 seconds. The timer stops by returning false when the page is hidden (also
            // when hidden and shown again since) or a blocking operation is running.
            if (JHProtocol.Current().btConnect && !JHProtocol.Current().isBlockRuning)
            {
                // The first live-data request goes out at once; the timer repeats it every 10
                // seconds.
                JHProtocol.Current().sendC03K09RealTimeData(1, 6, 10);
                Xamarin.Forms.Device.StartTimer(new TimeSpan(0, 0, 10), () =>
                {
                    if (isAppear && changes == visibleChanges && !JHProtocol.Current().isBlockRuning)
                    {
                        if (!JHProtocol.Current().isMoveStatusRsp)
                        {
                            // If the last move-status command got no response, it is sent again
                            // with the last requested status before the next data request.
                            JHProtocol.Current().sendC03K0CMoveStatus(JHProtocol.Current().lastOptStatus);
                        }

                        JHProtocol.Current().sendC03K09RealTimeData(1, 6, 10);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });

                JHProtocol.Current().sendC01K00Time();
            }
            else
            {
                // When not connected, showing the page retries the automatic connection; its
                // guards make this a no-op if an attempt is already running.
                autoConnect();
            }

            // The stored real-time move is reloaded and the view model refreshed on every
            // appearance, connected or not.
            JHProtocol.Current().realTimeMove = SqliteUtil.Current.QueryC06K06RealTimeMove();
            DoSportViewModel.Instacne.Update();
        }

        /// <summary>
        /// Starts a scan for the stored device unless the link is up, the user disconnected, or an
        /// attempt is running. Nothing happens when no device Guid is stored.
        /// </summary>
        public void autoConnect()
        {
            if (JHProtocol.Current().btConnect)
                return;

            if (isSelfDisconnected)
                return;

            if (isConnecting)
                return;

            btInfo = SqliteUtil.Current.QueryBtInfo();
            if (btInfo.Guid != null && !btInfo.Guid.Equals(""))
            {
                // Removing the handler before adding it keeps repeated calls from adding duplicate
                // subscriptions.
                adapter.DeviceDiscovered -= AdapterDeviceDiscovered;
                adapter.DeviceDiscovered += AdapterDeviceDiscovered;

                StartScanning(new Guid(btInfo.ServiceID));
            }
        }

        /// <summary>
        /// Compares each discovered device's ID text with the stored Guid on the main thread.
        /// Repeated matches are dropped by the isConnecting guard in connectToDevice.
        /// </summary>
        private void AdapterDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
            {
                if (e.Device.ID.ToString().Equals(btInfo.Guid))
                {
                    connectToDevice(e.Device);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
            // As in OnAppearing, the captured count lets a later appearance stop this timer.
            int changes = ++visibleChanges;

            if (JHProtocol.Current().btConnect == true)
            {
                // The first argument 0 here, against 1 when appearing, is the request sent when
                // the page is hidden.
                JHProtocol.Current().sendC03K09RealTimeData(0, 6, 10);

                // The request is re-sent every 10 seconds until the protocol reports a response,
                // or until the page appears again.
                Xamarin.Forms.Device.StartTimer(new TimeSpan(0, 0, 10), () =>
                {
                    if (!isAppear && changes == visibleChanges)
                    {
                        if(!JHProtocol.Current().isRealTimeDataRsp)
                        {
                            if(!JHProtocol.Current().isMoveStatusRsp)
                            {
                                JHProtocol.Current().sendC03K0CMoveStatus(JHProtocol.Current().lastOptStatus);
                            }

                            JHProtocol.Current().sendC03K09RealTimeData(0, 6, 10);
                            return true;
                        }

                        return false;
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// When connected and the move status is 0, it opens the sport parameter page. Otherwise it
        /// asks to stop and, if confirmed, sends status 0. When not connected, it shows an alert.
        /// </summary>
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            Console.WriteLine("Button_Clicked");
            if (JHProtocol.Current().btConnect)
            {
                if (JHProtocol.Current().moveStatus.Status == 0)
                {
                    SetSportParam page = new SetSportParam();
                    Navigation.PushAsync(page);
                }
                else
                {
                    bool answer = await DisplayAlert(Briteren.Resources.Resource.StopMove, null, Briteren.Resources.Resource.OK, Briteren.Resources.Resource.No);

                    if (answer)
                    {
                        JHProtocol.Current().sendC03K0CMoveStatus(0);
                    }
                }
            }
            else
            {
                DisplayAlert(Briteren.Resources.Resource.NoConnection, null, Briteren.Resources.Resource.OK);
            }
        }

        private void Button_Pressed(System.Object sender, System.EventArgs e)
        {
        }

        private void Button_Released(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Reads and writes the text of the operation button directly, so callers can change its
        /// label from outside the page.
        /// </summary>
        public string OptText
        {
            get { return OptBtn.Text; }
            set
            {
                OptBtn.Text = value;
            }
        }
    }
}
