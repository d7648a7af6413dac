// Stand-in for the watch (a device): one GATT service 0000ae3a with the write characteristic 0000ae3b and
// the notify characteristic 0000ae3c. It keeps every byte array the app writes and never answers by
// itself: a run plays the watch with Notify, and may answer what the app writes through Wrote.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Robotics.Mobile.Core.Bluetooth.LE
{
    public class StandInWatch : IDevice
    {
        public static readonly Guid ServiceId = new Guid("0000ae3a-0000-1000-8000-00805f9b34fb");
        public static readonly Guid WriteId = new Guid("0000ae3b-0000-1000-8000-00805f9b34fb");
        public static readonly Guid NotifyId = new Guid("0000ae3c-0000-1000-8000-00805f9b34fb");

        StandInCharacteristic write, notify;
        StandInService service;

        public StandInWatch(string name, Guid id)
        {
            Name = name;
            ID = id;
        }

        /// <summary>Each connection discovers its own service and characteristics, as a new GATT session does.</summary>
        internal void NewSession()
        {
            write = new StandInCharacteristic(WriteId, CharacteristicPropertyType.WriteWithoutResponse, Written, f => Wrote?.Invoke(f));
            notify = new StandInCharacteristic(NotifyId, CharacteristicPropertyType.Notify | CharacteristicPropertyType.Read, null, null);
            service = new StandInService(ServiceId, new ICharacteristic[] { write, notify });
            Services.Clear();
        }

        public event EventHandler ServicesDiscovered;
        public Guid ID { get; }
        public string Name { get; }
        public IList<IService> Services { get; } = new List<IService>();
        public bool IsConnected { get; internal set; }
        /// <summary>Counts the links that ended; each starts a new spell of advertising.</summary>
        internal int Spell;
        internal Action Disconnected;

        /// <summary>Every byte array the app wrote, in order.</summary>
        public readonly List<byte[]> Written = new List<byte[]>();
        /// <summary>Raised with each byte array the app writes, once it is kept in Written.</summary>
        public event Action<byte[]> Wrote;

        /// <summary>A frame as the watch sends it: cmd, key, total length, payload, 0xFF ^ every earlier byte.</summary>
        public static byte[] Frame(byte cmd, byte key, params byte[] payload)
        {
            var f = new byte[payload.Length + 4];
            f[0] = cmd; f[1] = key; f[2] = (byte)f.Length;
            payload.CopyTo(f, 3);
            f[f.Length - 1] = (byte)f.Take(f.Length - 1).Aggregate(0xFF, (x, b) => x ^ b);
            return f;
        }

        public void DiscoverServices()
        {
            Task.Run(() =>
            {
                if (Services.Count == 0)
                    Services.Add(service);
                ServicesDiscovered?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>Sends bytes to the app on the notify characteristic, once it listens.</summary>
        public void Notify(byte[] value)
        {
            notify?.Notify(value);
        }

        /// <summary>Ends the link as a watch going out of range does.</summary>
        public void Drop()
        {
            IsConnected = false;
            Spell++;
            Disconnected?.Invoke();
        }
    }

    class StandInService : IService
    {
        public StandInService(Guid id, IList<ICharacteristic> characteristics)
        {
            ID = id;
            all = characteristics;
        }

        readonly IList<ICharacteristic> all;
        public event EventHandler CharacteristicsDiscovered;
        public Guid ID { get; }
        public IList<ICharacteristic> Characteristics { get; } = new List<ICharacteristic>();

        public void DiscoverCharacteristics()
        {
            Task.Run(() =>
            {
                if (Characteristics.Count == 0)
                    foreach (var c in all)
                        Characteristics.Add(c);
                CharacteristicsDiscovered?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    class StandInCharacteristic : ICharacteristic
    {
        public StandInCharacteristic(Guid id, CharacteristicPropertyType properties, List<byte[]> written, Action<byte[]> wrote)
        {
            ID = id;
            Properties = properties;
            Written = written;
            this.wrote = wrote;
        }

        bool updating;
        readonly List<byte[]> Written;
        readonly Action<byte[]> wrote;
        public event EventHandler<CharacteristicReadEventArgs> ValueUpdated;
        public Guid ID { get; }
        public CharacteristicPropertyType Properties { get; }
        public bool CanRead => (Properties & CharacteristicPropertyType.Read) != 0;
        public bool CanWrite => (Properties & (CharacteristicPropertyType.WriteWithoutResponse | CharacteristicPropertyType.AppleWriteWithoutResponse)) != 0;
        public byte[] Value { get; private set; }

        public void Write(byte[] data)
        {
            lock (Written)
                Written.Add((byte[])data.Clone());
            wrote?.Invoke((byte[])data.Clone());
        }

        public void StartUpdates()
        {
            updating = true;
        }

        public void Notify(byte[] value)
        {
            if (!updating)
                return;
            Value = value;
            ValueUpdated?.Invoke(this, new CharacteristicReadEventArgs { Characteristic = this });
        }
    }
}
