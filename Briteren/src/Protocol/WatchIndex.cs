/*
 * Holds a pair of signed 16-bit values, start and end.
 */
namespace Briteren.Protocol
{
    public class WatchIndex
    {
        public short start;
        public short end;
    }
}
