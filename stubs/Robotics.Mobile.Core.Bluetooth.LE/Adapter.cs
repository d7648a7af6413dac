// Stand-in for the Robotics BLE library's Android Adapter (the radio is a device): it finds the stand-in
// watches a run puts in range (Adapter.InRange) and connects to them; a scan lasts ScanTimeout. Events come from a worker thread,
// as a radio's callbacks do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Robotics.Mobile.Core.Bluetooth.LE
{
    public class Adapter : IAdapter
    {
        /// <summary>The watches a scan can find.</summary>
        public static readonly List<StandInWatch> InRange = new List<StandInWatch>();

        public static TimeSpan ScanTimeout = TimeSpan.FromSeconds(10);

        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceConnectionEventArgs> DeviceConnected;
        public event EventHandler<DeviceConnectionEventArgs> DeviceDisconnected;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning { get; private set; }

        /// <summary>The phone has one radio: a new adapter (a new start of the app) ends the last one's scan.</summary>
        static Adapter live;

        public Adapter()
        {
            live?.StopScanningForDevices();
            live = this;
        }

        static StandInWatch[] Watches()
        {
            lock (InRange)
                return InRange.ToArray();
        }

        public void StartScanningForDevices(Guid serviceUuid)
        {
            IsScanning = true;
            Task.Run(async () =>
            {
                // A watch advertises while it is in range and not connected: it is found once for
                // each such spell, also when it comes in range or is let go while the scan runs.
                var seen = new Dictionary<StandInWatch, int>();
                var end = DateTime.UtcNow + ScanTimeout;
                while (IsScanning && DateTime.UtcNow < end)
                {
                    foreach (var watch in Watches())
                    {
                        int spell;
                        if (watch.IsConnected || (seen.TryGetValue(watch, out spell) && spell == watch.Spell))
                            continue;
                        seen[watch] = watch.Spell;
                        DeviceDiscovered?.Invoke(this, new DeviceDiscoveredEventArgs { Device = watch });
                    }
                    await Task.Delay(100);
                }
                if (IsScanning)
                {
                    IsScanning = false;
                    ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void StopScanningForDevices()
        {
            IsScanning = false;
        }

        public void CheckAlreadyConnectedDevices(List<string> names)
        {
            var found = Watches().Where(w => w.IsConnected && names.Any(n => w.Name.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0)).ToArray();
            Task.Run(() =>
            {
                foreach (var watch in found)
                    DeviceDiscovered?.Invoke(this, new DeviceDiscoveredEventArgs { Device = watch });
            });
        }

        public void ConnectToDevice(IDevice device)
        {
            var watch = device as StandInWatch;
            Task.Run(() =>
            {
                if (watch == null || !Watches().Contains(watch))
                {
                    DeviceDisconnected?.Invoke(this, new DeviceConnectionEventArgs { Device = device, ErrorMessage = "not in range" });
                    return;
                }
                watch.Disconnected = () => DeviceDisconnected?.Invoke(this, new DeviceConnectionEventArgs { Device = watch });
                watch.NewSession();
                watch.IsConnected = true;
                DeviceConnected?.Invoke(this, new DeviceConnectionEventArgs { Device = watch });
            });
        }

        public void DisconnectDevice(IDevice device)
        {
            var watch = device as StandInWatch;
            if (watch != null && watch.IsConnected)
                watch.Drop();
        }
    }
}
