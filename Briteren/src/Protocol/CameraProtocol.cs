/*
 * Holds one byte field, opt, set to 0x10 in each new instance.
 */
namespace Briteren.Protocol
{
    public class CameraProtocol
    {
        public byte opt = 0x10;
    }
}
