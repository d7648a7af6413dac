using SQLite;

namespace Briteren.Protocol
{    
    /// <summary>
    /// Anti-loss parameters; Mode and Rssi pair with the choice in C01K06ANP.
    /// </summary>
    public class C01K07ANPPara
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Mode { get; set; }
        public byte Rssi { get; set; }
        public byte Delay { get; set; }
        public byte IsDisconnectDelay { get; set; }
        public byte Repeate { get; set; }
    }
}
