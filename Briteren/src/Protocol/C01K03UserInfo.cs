/*
 * Stores user body data as one SQLite row; each value is a byte, so it is limited to 0 to 255.
 */
using SQLite;

namespace Briteren.Protocol
{
    public class C01K03UserInfo
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Height { get; set; }
        public byte Weight { get; set; }
        public byte Sex { get; set; }
        public byte Age { get; set; }
    }
}
