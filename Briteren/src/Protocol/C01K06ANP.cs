/*
 * Selector row whose value picks which C01K07ANPPara field applies.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K06ANP
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Set { get; set; } // 0 Mode 1 Rssi
    }
}
