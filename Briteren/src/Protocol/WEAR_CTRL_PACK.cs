/*
 * Holds a length, an index and a 127-byte data buffer created with each instance.
 */
namespace Briteren.Protocol
{
    public class WEAR_CTRL_PACK
    {
        public int len;
        public int addIndex;
        public byte[] data = new byte[127];
    }

}
