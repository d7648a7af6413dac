/*
 * Holds the parsed header of one protocol message, including its MsgID and checksum, as public
 * fields.
 */
namespace Briteren.Protocol
{
    public class Header
    {
        public byte cmd;
        public byte key;
        public byte length;
        public MsgID msg_id;
        public byte check_sum;

    }
}
