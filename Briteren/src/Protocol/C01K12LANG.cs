/*
 * Stores the selected language code as one byte in a SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K12LANG
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Lang { get; set; }
    }
}
