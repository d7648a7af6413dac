/*
 * Tracks a sync transfer by keeping expected totals, success counts and the block currently being
 * filled, in a buffer of blockSize bytes.
 */
using System;

namespace Briteren.Protocol
{
    public class SyncData
    {
        static public ushort blockSize = 1024;


        //方便快速查找需要同步的包服务
        public ushort total_record = 0;
        public UInt32 total_packs = 0;
        public UInt32 total_bytes = 0;

        public ushort succ_record = 0;
        public UInt32 succ_packs = 0;
        public UInt32 succ_bytes = 0;

        //分块
        public ushort curr_index = 0;
        public ushort curr_bytes = 0;
        /// <summary>
        /// The buffer's length is fixed when each instance is built, so changing the static
        /// blockSize afterwards leaves existing buffers at their old size.
        /// </summary>
        public byte[] block = new byte[blockSize];

        public byte cmd = 0;
        public byte key = 0;

        public void clean_block_para()
        {
            curr_index = 0;
            curr_bytes = 0;
        }

        /// <summary>
        /// Zeroes every counter but leaves cmd, key and the block's bytes untouched.
        /// </summary>
        public void reset()
        {
            total_record = 0;
            total_packs = 0;
            total_bytes = 0;
            succ_record = 0;
            succ_packs = 0;
            succ_bytes = 0;            
            curr_index = 0;
            curr_bytes = 0;
        }
    }
}
