// Stand-in for the Robotics BLE library's interfaces (the package is not served here): the members Briteren calls.
using System;
using System.Collections.Generic;

namespace Robotics.Mobile.Core.Bluetooth.LE
{
    public interface IAdapter
    {
        event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        event EventHandler<DeviceConnectionEventArgs> DeviceConnected;
        event EventHandler<DeviceConnectionEventArgs> DeviceDisconnected;
        event EventHandler ScanTimeoutElapsed;
        bool IsScanning { get; }
        void StartScanningForDevices(Guid serviceUuid);
        void StopScanningForDevices();
        void ConnectToDevice(IDevice device);
        void DisconnectDevice(IDevice device);
        /// <summary>
        /// Reports, through DeviceDiscovered, the devices the phone is already connected to whose
        /// name contains one of the given parts.
        /// </summary>
        void CheckAlreadyConnectedDevices(List<string> names);
    }

    public interface IDevice
    {
        event EventHandler ServicesDiscovered;
        Guid ID { get; }
        string Name { get; }
        IList<IService> Services { get; }
        void DiscoverServices();
    }

    public interface IService
    {
        event EventHandler CharacteristicsDiscovered;
        Guid ID { get; }
        IList<ICharacteristic> Characteristics { get; }
        void DiscoverCharacteristics();
    }

    public interface ICharacteristic
    {
        event EventHandler<CharacteristicReadEventArgs> ValueUpdated;
        Guid ID { get; }
        CharacteristicPropertyType Properties { get; }
        bool CanRead { get; }
        bool CanWrite { get; }
        byte[] Value { get; }
        void Write(byte[] data);
        void StartUpdates();
    }

    [Flags]
    public enum CharacteristicPropertyType
    {
        Broadcast = 1,
        Read = 2,
        AppleWriteWithoutResponse = 4,
        WriteWithoutResponse = 8,
        Notify = 16,
        Indicate = 32,
        AuthenticatedSignedWrites = 64,
        ExtendedProperties = 128,
        NotifyEncryptionRequired = 256,
        IndicateEncryptionRequired = 512,
    }

    public class DeviceDiscoveredEventArgs : EventArgs
    {
        public IDevice Device;
    }

    public class DeviceConnectionEventArgs : EventArgs
    {
        public IDevice Device;
        public string ErrorMessage;
    }

    public class CharacteristicReadEventArgs : EventArgs
    {
        public ICharacteristic Characteristic { get; set; }
    }
}
