using SQLite;
using System;

namespace Briteren.Protocol
{
    /// <summary>
    /// The bound watch: its name, device ID and the GATT service ID used to reconnect.
    /// </summary>
    public class BtInfo
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public String Name { get; set; }
        public String Guid { get; set; }
        public String ServiceID { get; set; }
    }
}
