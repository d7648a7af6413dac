/*
 * Scans for Bluetooth LE devices through the adapter passed to the constructor. It lists only
 * devices whose name contains one of the needPairedName entries, ignoring case. Each time the page
 * appears, the list is cleared and a scan starts. A scan timeout stops scanning and shows an alert
 * if nothing matched. Selecting a device stops scanning, hands the device to
 * DoSportPage.Instance.connectToDevice and pops the page. The adapter and Instance are static, so
 * each new page replaces them for all users.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Robotics.Mobile.Core.Bluetooth.LE;
using Briteren.Protocol;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Briteren
{
    public partial class DeviceList : ContentPage
    {
        public static IAdapter adapter = null;
        public static IDevice connecedDevice = null;
        private IDevice selectDevice;
        private ObservableCollection<IDevice> devices;
        public static DeviceList Instance = null;
        public static List<string> needPairedName = new List<string>() { "idongwear", "allarel", "watch", "casio", "sumsung" };

        public bool isAppear = false;
        public BtInfo btInfo = null;

        public DeviceList(IAdapter adapter)
        {
            InitializeComponent();
            DeviceList.adapter = adapter;

            devices = new ObservableCollection<IDevice>();
            listView.ItemsSource = devices;

            Instance = this;

            // With no adapter, the event handlers are never attached, and StartScanning returns
            // before scanning.
            if (DeviceList.adapter == null)
                return;

            this.defaultActivityIndicator.IsRunning = true;
            // Discovery events may arrive off the UI thread, so the collection bound to listView
            // is only changed on the main thread.
            adapter.DeviceDiscovered += (sender, e) => {
                Device.BeginInvokeOnMainThread(() => {

                    foreach(var p in needPairedName)
                    {
                        // A null name never matches. The break adds a name such as "Casio Watch"
                        // once, even though it contains two entries.
                        if(e.Device.Name != null && e.Device.Name.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            defaultActivityIndicator.IsEnabled = false;
                            devices.Add(e.Device);
                            break;
                        }
                    }                
                });
            };
                
            // Only the alert is sent to the main thread here; the indicator changes run on
            // whatever thread raises the event.
            adapter.ScanTimeoutElapsed += (object sender, EventArgs e) =>
			{
                this.defaultActivityIndicator.IsRunning = false;
				defaultActivityIndicator.IsEnabled = false;
				adapter.StopScanningForDevices();
                if (devices.Count == 0)
                    Device.BeginInvokeOnMainThread(() => DisplayAlert(Briteren.Resources.Resource.Timeout, null, Briteren.Resources.Resource.OK));
			};

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            isAppear = true;

            try
            {
                // This page is registered as the protocol's active page, and any find-phone
                // vibration is cancelled. Exceptions are swallowed so that scanning still starts.
                Briteren.Protocol.JHProtocol.Current().activePage = this;
                if (Briteren.Protocol.JHProtocol.Current().isFindPhoneVib)
                {
                    Vibration.Cancel();
                    Briteren.Protocol.JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (Exception)
            {
            }

            StartScanning();

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so that event is ignored.
            if (((ListView)sender).SelectedItem == null)
                return;

            Briteren.Protocol.JHProtocol.Current().isUnbindRsp = false;
            StopScanning();
            this.selectDevice = e.SelectedItem as IDevice;


            DoSportPage.Instance.connectToDevice(selectDevice);
            this.Navigation.PopAsync();
        }

        void StartScanning()
        {
            StartScanning(Guid.Empty);
        }

        void StartScanning(Guid forService)
        {
            // Clearing first keeps devices from an earlier scan out of the new list; without an
            // adapter the list stays empty.
            devices.Clear();
            if (adapter == null)
                return;
            adapter.StartScanningForDevices(forService);
        }

        void StopScanning()
        {
            // The stop runs on a background task that is not awaited, so connecting and popping go
            // ahead at once.
            new Task(() =>
            {
                if(adapter.IsScanning)
                {
                    adapter.StopScanningForDevices();
                }
                
            }).Start();
        }
    }
}
