/*
 * Runs the phone side of a framed byte protocol with a watch over Bluetooth LE, through one shared
 * instance returned by Current(). Outgoing commands are framed by send_ctrl as cmd, key, total
 * length, payload and an XOR checksum. add_ctrl_queue queues each frame, and timers write it to
 * the control characteristic. Incoming notifications go to on_recv, which drops quick repeats,
 * reassembles one frame in contentByte, checks its checksum and passes it to handlerRecv, which
 * dispatches on msg_id = cmd * 100 + key. The handlers update public fields, the database and
 * pages, and many reply with another frame. Flags such as isBlockRuning and isBlockTransfer decide
 * which frames send_ctrl lets through while an image or watch-face transfer runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
namespace Briteren.Protocol
{
    /// <summary>
    /// Current() builds the instance on its first call and returns the same one afterward, and
    /// handlers send their replies through Current(). Almost all state is in public fields that
    /// pages, receive handlers and timer callbacks read and write directly.
    /// </summary>
    public class JHProtocol
    {
        /// <summary>
        /// Holds the block-sync bookkeeping: the buffered block bytes with curr_bytes and
        /// curr_index, plus success and total counters. on_rsp_sync_data_device_block compares
        /// these counters to decide whether the last block has been received.
        /// </summary>
        public SyncData syncData = new SyncData();//同步数据
        /// <summary>
        /// Stays null until the first Current() call and then always holds that first instance.
        /// </summary>
        private static JHProtocol _instance = null;

        /// <summary>
        /// Start time of the current sport session, assembled little-endian from four reply bytes
        /// in on_rsp_ctrl_motion_mode_switch. For example, bytes 0x10, 0x27, 0x00, 0x00 give 10000.
        /// </summary>
        public uint CurrMoveStartTime = 0;
        public bool isMapForHistory = false;
        public uint mapStartTime = 0;
        public static IAdapter adapter = null;
        public static IDevice connecedDevice = null;
        /// <summary>
        /// Control characteristic: the queue timer writes framed commands to it, and both
        /// watch-data senders write raw image packs to it without going through the queue.
        /// </summary>
        public ICharacteristic chrct_ctrl_w { get; set; }
        /// <summary>
        /// Block characteristic: only send_block_continue writes to it, in chunks of up to max_pack
        /// bytes.
        /// </summary>
        public ICharacteristic chrct_block_w { get; set; }
        public ICharacteristic chrct_ctrl_r { get; set; }
        public ICharacteristic chrct_block_r { get; set; }
        /// <summary>
        /// A pool of queueSize packs allocated once in the constructor and reused. The live frames
        /// are ctrl_queue[0] up to ctrl_queue[queAddIndex - 1], with the next frame to send always
        /// at index 0.
        /// </summary>
        public List<WEAR_CTRL_PACK> ctrl_queue = null;
        byte _send_len = 0;


        /// <summary>
        /// Holds both the number of queued frames and the index of the next free slot. Setting it
        /// to 0 drops every queued frame without touching the slot buffers.
        /// </summary>
        public int queAddIndex = 0;
        /// <summary>
        /// Used as the capacity of ctrl_queue. When all slots are full, add_ctrl_queue discards the
        /// oldest frame to make room.
        /// </summary>
        public static int queueSize = 100;
        /// <summary>
        /// Sizes last_rcv_data, so on_recv compares repeats over at most this many bytes.
        /// </summary>
        public static int devicePackBuffLen = 64; //设备一包数据的长度

        /// <summary>
        /// on_rsp_device_ctrl_photo pushes the camera page onto this page's navigation, so it must
        /// be set before the watch asks for the camera.
        /// </summary>
        public ContentPage activePage { get; set; }//当前显示的界面，在接收处理回调里，可以直接更新当前界面

        /// <summary>
        /// With watchHearderlen 3, each watch-image pack carries 125 image bytes. A 10,000-byte
        /// image therefore needs 80 packs, and a 10,001-byte image needs 81.
        /// </summary>
        public int packLen = 128;
        /// <summary>
        /// The first three bytes of each image pack hold a 2-byte pack index and one check byte.
        /// </summary>
        public int watchHearderlen = 3;
        /// <summary>
        /// Notification text is sent in slices of this many bytes. sendC05K19Notify counts the
        /// packs with it, and sendC05K1ANotify cuts the slices with it.
        /// </summary>
        public int notifyPacklen = 120;
        /// <summary>
        /// Delay between image packs in the upload timers. sendC08K01Watch sets it back to 50
        /// before each upload.
        /// </summary>
        public int sendGap = 50;
        public int sendWaits = 0;
        /// <summary>
        /// Pack ranges that the latest clock-data reply asked for again. sendC08K02WatchDataByIndex
        /// sends them in order, one range at a time.
        /// </summary>
        public List<WatchIndex> watchIndexs = null;
        /// <summary>
        /// Progress shown on the three watch pages. It rises by one per streamed pack up to 20,
        /// then by 2 per resent range below 97, and it becomes 100 only when the success reply
        /// arrives.
        /// </summary>
        public int watchPercent = 0;

        public void resetSyncData()
        {
            syncData.clean_block_para();
        }
        public void resetQueue()
        {
            queAddIndex = 0;//清空发送队列
        }
        /// <summary>
        /// Clears the block-sync parameters and the queue, and clears isTimeRsp so that the next
        /// sendC01K00Time is not skipped.
        /// </summary>
        public void reset()
        {
            resetSyncData();
            resetQueue();
            isTimeRsp = false;
        }
        public C06K06RealTimeMove realTimeMove = new C06K06RealTimeMove();

        public C03K0CMoveStatus moveStatus = new C03K0CMoveStatus();

        public CameraProtocol camera = new CameraProtocol();
        public C01K00Device device = new C01K00Device();

        /// <summary>
        /// Seconds timestamp of the last calculateHealth run that went ahead. A call within one
        /// second of it returns without doing anything.
        /// </summary>
        public int lastCalHealthTimestamp = 0;

        public bool isWatchCustomPage = false;
        /// <summary>
        /// While this is set, send_ctrl drops every frame. send_block sets it when an image block
        /// starts.
        /// </summary>
        public bool isBlockTransfer = false; //开始拍照时传图片数据，拍照期间不发送任何数据

        public string buildmodel = "";
        /// <summary>
        /// send_ctrl, send_block and send_block_continue do nothing while this is false. disconnect
        /// clears it.
        /// </summary>
        public bool btConnect = false;
        public string btName = Resources.Resource.NoConnection;
        public byte[] picImg = null;
        public int recvCount = 0;

        /// <summary>
        /// Fills the pool with queueSize empty packs, so add_ctrl_queue can index any slot up to
        /// Capacity - 1. The heartbeat time starts at construction, so an age computed before any
        /// heartbeat reply is measured from then.
        /// </summary>
        public JHProtocol()
        {
            ctrl_queue = new List<WEAR_CTRL_PACK>(queueSize);
            for (int i = 0; i < queueSize; i++)
            {
                WEAR_CTRL_PACK pack = new WEAR_CTRL_PACK();
                ctrl_queue.Add(pack);
            }
            lastHeartBeatRspTime = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);
        }
        /// <summary>
        /// Builds the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static JHProtocol Current()
        {
            if (_instance == null)
            {
                _instance = new JHProtocol();
            }
            return _instance;
        }
        /// <summary>
        /// Header of the frame being received. It is set from the first packet of a frame and kept
        /// while later packets of the same frame arrive.
        /// </summary>
        Header rcv_header = new Header();
        /// <summary>
        /// Shared header that sendWatch passes to send_ctrl. send_ctrl writes msg_id and length
        /// into it.
        /// </summary>
        Header header = new Header();//接收、发送用，在处理函数回调时使用
        /// <summary>
        /// Reassembly buffer for one incoming frame. handlerRecv receives this array itself, and it
        /// is zeroed and refilled when the next frame starts.
        /// </summary>
        byte[] contentByte = new byte[1024];
        /// <summary>
        /// Bytes of the current frame received so far. 0 means the next packet is read as the start
        /// of a new frame.
        /// </summary>
        int one_pack_recved = 0;//已经接收到的数据
        /// <summary>
        /// Reads cmd, key and total frame length from bytes 0 to 2, and forms msg_id as cmd * 100 +
        /// key, so cmd 5 with key 25 gives 525. on_recv calls it only with three or more bytes. The
        /// checksum is known only if the whole frame fits in this packet. Otherwise it stays 0
        /// until reassembly finishes.
        /// </summary>
        void rcv_parse_head(byte[] content)
        {
            int pack_recv = content.Count();
            if (pack_recv == 0) return;

            rcv_header.cmd = content[0];
            rcv_header.key = content[1];
            rcv_header.length = content[2];
            rcv_header.msg_id = (MsgID)(content[0] * 100 + content[1]);
            // The checksum is the last byte of the frame, at index length - 1. A frame of length
            // 20 arriving in a 16-byte packet leaves it 0 here.
            if (rcv_header.length > 0 && pack_recv >= rcv_header.length)
            {
                rcv_header.check_sum = content[rcv_header.length - 1];
            }
            else
            {
                rcv_header.check_sum = 0;
            }
        }
        /// <summary>
        /// XORs bytes 0 to length - 2 of contentByte, starting from 0xFF, and compares the result
        /// with the checksum byte. For the frame 01 00 04 cs: 0xFF ^ 0x01 ^ 0x00 ^ 0x04 = 0xFA, so
        /// cs must be 0xFA. on_recv calls it only for lengths above 0.
        /// </summary>
        bool rcv_check()
        {
            uint i = 0;
            byte o_check = 0xFF;
            for (i = 0; i < rcv_header.length - 1; i++)
            {
                o_check ^= contentByte[i];//首部和主体
            }
            if (o_check == rcv_header.check_sum)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Applies the same rule rcv_check uses for incoming frames: XOR of the first len - 1
        /// bytes, seeded with 0xFF, stored in the last byte. Only the first byte of the short's
        /// BitConverter bytes is copied, and that byte is o_check on little-endian platforms.
        /// </summary>
        void add_check_sum(byte[] send_buffer, int len)
        {
            byte o_check = 0xFF;
            int i = 0;
            for (i = 0; i < len - 1; i++)
            {
                o_check ^= send_buffer[i];//要发送的数据
            }
            Buffer.BlockCopy(BitConverter.GetBytes((short)o_check), 0, send_buffer, len - 1, 1);
        }

        /// <summary>
        /// Unix time in milliseconds of the previous notification that on_recv handled or dropped
        /// as a repeat.
        /// </summary>
        public long milesecs_last = 0;
        public long milesecs_now = 0;
        /// <summary>
        /// The previous notification, zero-padded to 64 bytes, kept so an identical packet arriving
        /// within 50 ms can be recognised and dropped.
        /// </summary>
        public byte[] last_rcv_data = new byte[devicePackBuffLen];

        public void check_connection()
        {
        }

        /// <summary>
        /// Handles one notification from the characteristic. milesecs_now is Unix time in ms: .NET
        /// ticks minus the tick count at the Unix epoch (621355968000000000), divided by 10000
        /// ticks per millisecond.
        /// </summary>
        public void on_recv(byte[] rcv_data)//手环/手表->手机
        {
            bool isFinish = false;
            var timestamp = DateTime.Now;
            timestamp = timestamp.ToUniversalTime(); //transform current time to UTC
            milesecs_now = (timestamp.Ticks - 621355968000000000) / 10000;
            // A packet that arrives less than 50 ms after the previous one and matches its leading
            // bytes is dropped. The timestamp still advances, so in a run of identical packets 40
            // ms apart every packet after the first is dropped.
            if (milesecs_now - milesecs_last < 50)
            {
                // A packet longer than the saved 64 bytes never counts as a repeat. A shorter
                // packet counts as one if it matches the saved copy's prefix.
                bool isSame = rcv_data.Length <= last_rcv_data.Length;
                for (int i = 0; isSame && i < rcv_data.Length; i++)
                {
                    if (last_rcv_data[i] != rcv_data[i])
                    {
                        isSame = false;
                        break;
                    }
                }
                if (isSame)
                {
                    Console.WriteLine("milesecs_now - milesecs_last<50 && isSame");
                    milesecs_last = milesecs_now;
                    // Copies only the repeat's own length, so any longer tail from the earlier
                    // packet stays in the saved copy.
                    Buffer.BlockCopy(rcv_data, 0, last_rcv_data, 0, rcv_data.Length);
                    return;
                }
            }
            milesecs_last = milesecs_now;
            // A packet that was not dropped replaces the saved copy completely: the copy is zeroed
            // first, then filled with up to 64 bytes.
            for (int j = 0; j < last_rcv_data.Length; j++)
                last_rcv_data[j] = 0;
            Buffer.BlockCopy(rcv_data, 0, last_rcv_data, 0, Math.Min(rcv_data.Length, last_rcv_data.Length));
            int pack_recv = rcv_data.Count();
            // Only the first packet of a frame is parsed as a header. It needs at least 3 bytes,
            // or it is ignored and the next packet is again read as a header.
            if (one_pack_recved == 0)
            {
                if (pack_recv < 3) return;
                rcv_parse_head(rcv_data);//如果是首包，才读取头部
                // Rejects unknown message ids and frames longer than 64 bytes. one_pack_recved
                // stays 0, so nothing from such a frame is kept.
                if ((int)rcv_header.msg_id >= (int)MsgID.msg_id_max || rcv_header.length > 64)
                {
                    return;
                }
                for (int j = 0; j < contentByte.Length; j++)
                    contentByte[j] = 0;
                // The first packet is cut to fit the 1024-byte buffer.
                if (pack_recv > contentByte.Length)
                    pack_recv = contentByte.Length;
                Buffer.BlockCopy(rcv_data, 0, contentByte, 0, pack_recv);
                one_pack_recved = pack_recv;
            }
            else
            {
                // A continuation packet that would overflow the buffer discards the partial frame,
                // and the packet after it starts a new frame.
                if (one_pack_recved + pack_recv > contentByte.Length)
                {
                    one_pack_recved = 0;
                    return;
                }
                Buffer.BlockCopy(rcv_data, 0, contentByte, one_pack_recved, pack_recv);
                one_pack_recved += pack_recv;
            }
            // The frame is complete once the received count reaches the header length. For
            // example, a length of 20 is reached by packets of 16 and 4 bytes. Any surplus bytes
            // stay in the buffer but are not checked.
            if (one_pack_recved >= rcv_header.length)
                isFinish = true;
            Console.WriteLine("isFinish {0:D},pack_recved {1:D},head.length {2:D},check_sum {3:D}",
                isFinish, one_pack_recved, rcv_header.length, rcv_header.check_sum);
            if (isFinish == true)
            {
                if (rcv_header.length > 0)
                {
                    // A 0 here means the frame spanned several packets, so the checksum byte is
                    // read from the reassembled buffer. If the real checksum is 0, reading it
                    // again gives the same 0, so the result does not change.
                    if (rcv_header.check_sum == 0)
                    {
                        rcv_header.check_sum = contentByte[rcv_header.length - 1];
                    }
                    if (rcv_check())
                    {
                        // Dispatch happens only when the checksum matches. A frame that fails the
                        // check is logged and dropped, and it is not acknowledged.
                        handlerRecv(contentByte, rcv_header);
                    }
                    else
                    {
                        Console.WriteLine("check_sum fail");
                    }
                }
                // The count is reset after every completed frame, whether or not it passed the
                // check, so the next packet is read as a new header.
                one_pack_recved = 0;
            }
        }

        //发送命令数据帧，加入发送队列。
        public void add_ctrl_queue(byte[] data)
        {
            // Queues one already framed command and makes sure the queue is being drained. A
            // negative index is clamped to 0 first.
            if (queAddIndex < 0) queAddIndex = 0;
            // When the queue is full (all 100 slots in use), every frame moves one slot toward the
            // head. The frame at index 0, the oldest one, is discarded, and the new frame goes
            // into the last slot.
            if (queAddIndex >= ctrl_queue.Capacity)
            {
                for (int i = 0; i < ctrl_queue.Capacity - 1; i++)
                {
                    WEAR_CTRL_PACK slot = ctrl_queue[i];
                    WEAR_CTRL_PACK nextSlot = ctrl_queue[i + 1];
                    Buffer.BlockCopy(nextSlot.data, 0, slot.data, 0, nextSlot.len);
                    slot.len = nextSlot.len;
                }
                queAddIndex = ctrl_queue.Capacity - 1;

            }
            // The bytes are copied into the slot's own buffer, so the caller may reuse its array.
            // The slot's data array must be at least as long as the frame.
            WEAR_CTRL_PACK pack = ctrl_queue[queAddIndex];
            Buffer.BlockCopy(data, 0, pack.data, 0, data.Length);
            pack.len = data.Length;
            queAddIndex++;

            if (queAddIndex > 0)
            {
                // Each call starts another 30 ms repeating timer, and all of these timers drain
                // the same queue. A tick writes the head frame, moves the others one slot forward
                // and lowers the count. The timer repeats while frames remain.
                Device.StartTimer(TimeSpan.FromMilliseconds(30), () =>
                {
                    if (queAddIndex > 0)
                    {
                        WEAR_CTRL_PACK head = ctrl_queue[0];
                        byte[] sendbuf = new byte[head.len];
                        Buffer.BlockCopy(head.data, 0, sendbuf, 0, head.len);
                        // When the characteristic cannot be written, the head frame is still
                        // removed by the shift below, so it is dropped rather than sent later.
                        if (chrct_ctrl_w.CanWrite)
                        {
                            chrct_ctrl_w.Write(sendbuf);//发送ctrl
                            Console.Write(DateTime.Now.ToString() + "-send_ctrl:");
                            string s = string.Empty;
                            for (int i = 0; i < sendbuf.Length; i++)
                            {
                                s = s + sendbuf[i].ToString() + " ";
                            }
                            Console.WriteLine(s);
                        }
                        // Moves frames 1 to count - 1 one slot forward. With 3 frames queued, two
                        // copies are made and the count becomes 2.
                        for (int i = 0; i < queAddIndex - 1; i++) //队头无需处理
                        {
                            WEAR_CTRL_PACK slot = ctrl_queue[i];
                            WEAR_CTRL_PACK nextSlot = ctrl_queue[i + 1];
                            Buffer.BlockCopy(nextSlot.data, 0, slot.data, 0, nextSlot.len);
                            slot.len = nextSlot.len;
                        }
                        queAddIndex--;
                        if (queAddIndex < 0) queAddIndex = 0;//保证不出现负数
                        if (queAddIndex > 0)//队头数据仍然存在，继续发送
                            return true;
                    }
                    return false;
                });
            }
        }

        //发送指令数据帧，加头，加校验，加入队列
        public void send_ctrl(Header header, byte[] data)
        {
            // Frames a payload as cmd, key, total length (payload + 4), payload, checksum, and
            // queues it. For cmd 1, key 5 and payload 01 the frame is 01 05 05 01 FF, because 0xFF
            // ^ 01 ^ 05 ^ 05 ^ 01 = 0xFF.
            if (!btConnect) return;
            // Frames refused by these checks are dropped, not held for later: when disconnected,
            // during an image block, and during a watch upload unless cmd is 8.
            if (isBlockTransfer) return; //传输防切图时不发送任何数据
            if (isBlockRuning && header.cmd != 8)//防切图传输中，除了发防切图数据，其他不能发送
            {
                Console.WriteLine("isBlockRuning && header.cmd != 8");
                return;
            }
            // These two assignments change the caller's Header object. header.length gets the
            // payload length only; the length byte on the wire is written separately below.
            header.msg_id = (MsgID)(header.cmd * 100 + header.key);
            header.length = (byte)data.Length;
            byte[] buf = new byte[data.Length + 4];
            byte len = (byte)(data.Length + 4);
            buf[0] = header.cmd;
            buf[1] = header.key;
            // Only the low byte of the length is copied into byte 2, from BitConverter's output.
            Buffer.BlockCopy(BitConverter.GetBytes((short)len), 0, buf, 2, 1);
            Buffer.BlockCopy(data, 0, buf, 3, data.Length);
            add_check_sum(buf, len);
            add_ctrl_queue(buf);
        }
        /// <summary>
        /// Largest chunk written to the block characteristic per call.
        /// </summary>
        int max_pack = 512;
        byte[] _block = null;
        int _block_i = 0;
        /// <summary>
        /// Writes the next chunk of _block, up to 512 bytes, and advances _block_i. It sends only
        /// one chunk per call. A 1300-byte block goes out as 512, 512 and 276 bytes over three
        /// calls, and a further call writes an empty array.
        /// </summary>
        public void send_block_continue()
        {
            if (!btConnect) return;
            if (chrct_block_w.CanWrite)
            {
                int send_len = 0;
                // The test is strictly less-than, so a remainder of exactly 512 bytes takes the
                // else branch, which sends the same 512 bytes.
                if (_block_i + max_pack < _block.Length)
                    send_len = max_pack;
                else
                    send_len = _block.Length - _block_i;
                byte[] tmp = new byte[send_len];
                Buffer.BlockCopy(_block, _block_i, tmp, 0, send_len);
                _block_i += send_len;
                Console.WriteLine("block:" + _block_i.ToString());
                chrct_block_w.Write(tmp);
            }
        }
        /// <summary>
        /// Frames the data the same way send_ctrl does, but into _block, and writes the first chunk
        /// directly instead of queuing it. Setting isBlockTransfer makes send_ctrl drop every
        /// control frame while it stays set.
        /// </summary>
        public void send_block(Header header, byte[] data)
        {
            // The buffer is replaced and the offset reset before the connection check, so a call
            // while disconnected still discards any block that was partly sent.
            _block = new byte[data.Length + 4];
            // The length byte wraps modulo 256 for large images: only the low byte of _send_len
            // goes into byte 2. The checksum still closes the whole block.
            _send_len = (byte)(data.Length + 4);
            _block_i = 0;
            if (!btConnect) return;
            isBlockTransfer = true; //开始发送图片时，拍照不发送任何数据了
            header.msg_id = (MsgID)(header.cmd * 100 + header.key);
            header.length = (byte)data.Length;
            _block[0] = header.cmd;
            _block[1] = header.key;
            Buffer.BlockCopy(BitConverter.GetBytes((short)_send_len), 0, _block, 2, 1);
            Buffer.BlockCopy(data, 0, _block, 3, data.Length);
            // The checksum covers the whole block. The last byte is filled from the XOR of every
            // byte before it.
            add_check_sum(_block, _block.Length);
            send_block_continue();
        }
        /// <summary>
        /// Set by on_rsp_set_time. sendC01K00Time does nothing while it is true, and check_conn
        /// clears it before each probe so it can see a fresh reply.
        /// </summary>
        public bool isTimeRsp = false;
        /// <summary>
        /// Sends the phone's local time with the user's stored weight and height. The 10-byte
        /// payload is year (2 bytes in BitConverter order), month, day, hour, minute, second,
        /// weight, height and a zero byte. The reply is parsed by on_rsp_set_time.
        /// </summary>
        public void sendC01K00Time()
        {
            var dt = DateTime.Now;
            ushort year = (ushort)dt.Year;
            if (isTimeRsp) return;
            isTimeRsp = false;
            byte month = (byte)dt.Month;
            byte day = (byte)dt.Day;
            byte hour = (byte)dt.Hour;
            byte minute = (byte)dt.Minute;
            byte second = (byte)dt.Second;
            byte[] buf = new byte[10];
            Buffer.BlockCopy(BitConverter.GetBytes(year), 0, buf, 0, 2);
            buf[2] = month;
            buf[3] = day;
            buf[4] = hour;
            buf[5] = minute;
            buf[6] = second;
            C01K03UserInfo userInfo = SqliteUtil.Current.QueryUserInfo();
            buf[7] = userInfo.Weight;
            buf[8] = userInfo.Height;
            buf[9] = (byte)0;
            Header h = new Header();
            h.cmd = 1;
            h.key = 0;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Sends the goals, then saves them locally and refreshes the chart. The local save happens
        /// even when send_ctrl dropped the frame, for example while disconnected. The payload is
        /// step, kcal, distance and minutes as 2 bytes each, then sleep: 9 bytes.
        /// </summary>
        public void sendC01K02Goal(byte sleep, ushort step, ushort kcal, ushort dis, ushort min)
        {
            Header h = new Header();

            byte[] buf = new byte[9];
            Buffer.BlockCopy(BitConverter.GetBytes(step), 0, buf, 0, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(kcal), 0, buf, 2, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(dis), 0, buf, 4, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(min), 0, buf, 6, 2);
            buf[8] = sleep;
            h.cmd = 1;
            h.key = 2;
            send_ctrl(h, buf);

            GoalViewModel.Current.Step = step;
            GoalViewModel.Current.Kcal = kcal;
            GoalViewModel.Current.Distance = dis;
            GoalViewModel.Current.Minutes = min;
            GoalViewModel.Current.Sleep = sleep;
            GoalViewModel.Current.saveGoal();
            DoSportViewModel.Instacne.UpdateTodayGoalsChart();
        }
        /// <summary>
        /// Payload order is height, weight, age, sex. The stored user info is updated whether or
        /// not the frame was actually queued.
        /// </summary>
        public void sendC01K03UserInfo(byte height, byte weight, byte age, byte sex)
        {
            Header h = new Header();

            byte[] buf = new byte[4];
            buf[0] = height;
            buf[1] = weight;
            buf[2] = age;
            buf[3] = sex;
            h.cmd = 1;
            h.key = 3;
            send_ctrl(h, buf);
            C01K03UserInfo userInfo = SqliteUtil.Current.QueryUserInfo();
            userInfo.Age = age;
            userInfo.Sex = sex;
            userInfo.Height = height;
            userInfo.Weight = weight;
            SqliteUtil.Current.UpdateUserInfo(userInfo);

        }
        /// <summary>
        /// The is...Rsp flags follow one pattern: the send method clears the flag, and the matching
        /// reply handler sets it again. This one is set by on_rsp_set_sedentary_reminder.
        /// </summary>
        public bool isLongSiteRsp = true;
        public void sendC01K05LongSite(bool onoff)
        {
            Header h = new Header();

            byte[] buf = new byte[1];
            isLongSiteRsp = false;//发送命令前，置位响应标记，发送完成，响应回调后对标记复位
            if (onoff)
                buf[0] = (byte)1;
            else
                buf[0] = (byte)0;
            h.cmd = 1;
            h.key = 5;
            send_ctrl(h, buf);
        }

        /// <summary>
        /// Set again by on_rsp_set_heart_rate_monitoring_mode.
        /// </summary>
        public bool isSetHeartMeasureRsp = false;//设置心率测试间隔响应

        /// <summary>
        /// Payload is an on/off byte followed by the measurement gap byte, sent as cmd 1, key 12.
        /// </summary>
        public void sendC01K0CHeartMeasure(bool on, byte gap)
        {
            Header h = new Header();

            byte[] buf = new byte[2];
            isSetHeartMeasureRsp = false;//发送命令前，置位响应标记，发送完成，响应回调后对标记复位
            if (on)
                buf[0] = (byte)1;
            else
                buf[0] = (byte)0;
            buf[1] = gap;
            h.cmd = 1;
            h.key = 12;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Cleared by sendC01K13MotionLight and by on_rsp_common. Set again by
        /// on_rsp_set_wrist_raise_screen_switch.
        /// </summary>
        public bool isMotionLightRsp = true;
        public void sendC01K13MotionLight(bool onoff)
        {
            Header h = new Header();

            byte[] buf = new byte[1];
            isMotionLightRsp = false;
            if (onoff)
                buf[0] = (byte)1;
            else
                buf[0] = (byte)0;
            h.cmd = 1;
            h.key = 19;
            send_ctrl(h, buf);
        }
        public bool isSleepRsp = true;
        /// <summary>
        /// Payload is a status byte followed by the first two bytes of StartHour and of EndHour, in
        /// BitConverter order: 5 bytes in all. on_rsp_set_sleep marks the reply.
        /// </summary>
        public void sendC01K1DSleep(C01K1DSleep sleep)
        {
            Header h = new Header();

            byte[] buf = new byte[5];
            isSleepRsp = false;
            if (sleep.Status)
                buf[0] = (byte)1;
            else
                buf[0] = (byte)0;
            Buffer.BlockCopy(BitConverter.GetBytes(sleep.StartHour), 0, buf, 1, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(sleep.EndHour), 0, buf, 3, 2);
            h.cmd = 1;
            h.key = 29;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Set again by on_rsp_find_device.
        /// </summary>
        public bool isFindDeviceRsp = true;
        public void sendC01K1EFindDevice(bool onoff)
        {
            Header h = new Header();

            byte[] buf = new byte[1];
            isFindDeviceRsp = false;
            if (onoff)
                buf[0] = (byte)1;
            else
                buf[0] = (byte)0;
            h.cmd = 1;
            h.key = 30;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Payload is the ASCII clock name with a flag byte appended, 1 when showmove is true. A
        /// 4-character name with showmove true gives 5 bytes ending in 1. Characters outside ASCII
        /// are encoded as '?'.
        /// </summary>
        public void sendC01K1FSetWatch(string clockName, bool showmove)
        {

            Header h = new Header();

            byte[] buf = new byte[clockName.Length + 1];
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(clockName), 0, buf, 0, clockName.Length);
            buf[clockName.Length] = 0;
            if (showmove)
            {
                buf[clockName.Length] = 1;
            }
            h.cmd = 1;
            h.key = 31;
            send_ctrl(h, buf);
        }

        /// <summary>
        /// Cleared by sendC03K01HeartStatus and set by the heart-control reply.
        /// </summary>
        public bool isHeartStatusRsp = false;
        /// <summary>
        /// Cleared by sendC03K17TempStatus and set when handlerRecv sees the measure-temperature
        /// reply.
        /// </summary>
        public bool isTempStatusRsp = false;
        public bool isRealTimeDataRsp = true;
        public bool isMoveStatusRsp = true;
        /// <summary>
        /// The status byte last sent by sendC03K0CMoveStatus.
        /// </summary>
        public byte lastOptStatus = 0x00;
        int lastTimeC05K01 = 0;
        /// <summary>
        /// Cleared when history motion data is requested, and set when a motion record arrives.
        /// </summary>
        public bool isHistoryMoveDataRsp = false;
        /// <summary>
        /// Held for the whole of a watch-face upload. sendWatch claims it, and error statuses,
        /// timeouts, a finished or failed range reply, and disconnect release it.
        /// </summary>
        public bool isBlockRuning = false; //防切图上传正在进行
        /// <summary>
        /// The notification currently being announced or sent in packs. null lets sendC05K19Notify
        /// pick the next one from the database.
        /// </summary>
        public C05K19Notify sendNotify = null; //正在发送的通知内容

        /// <summary>
        /// UTF-16 bytes of sendNotify's content. sendC05K1ANotify slices them into 120-byte packs.
        /// </summary>
        public byte[] bNotifyContent = null;

        public byte HeartVal = 0;
        public byte[] watchData = null;
        public string watchName = "";

        /// <summary>
        /// Fields that track the watch upload: the image and name, whether the watch has answered,
        /// and the next pack to stream.
        /// </summary>
        public int lastSendingTimestamp = 0;
        public bool isSendWatchRsp = false;
        public int sendWatchFails = 0;
        public bool watchShowMove = false;
        public ushort currWatchPack = 0;
        /// <summary>
        /// Signed pack indices from the last clock-data reply. -1,-1 and -2,-2 are the special
        /// pairs on_rsp_clock_data handles.
        /// </summary>
        short indexStart = -1, indexEnd = -1;
        /// <summary>
        /// Seconds timestamp of the last clock-data reply. It is 0 from status 5 until such a reply
        /// arrives, and the upload watchdogs read it.
        /// </summary>
        public int c8k2rsptime = 0;

        /// <summary>
        /// While true, the find-phone timer keeps vibrating every 3 s.
        /// </summary>
        public bool isFindPhoneVib = false;
        public int lastHeartBeatRspTime = 0;
        public bool isUnbindRsp = false;
        /// <summary>
        /// Motion records whose StartTime is not above this value are not stored by
        /// on_rsp_sync_data_motion.
        /// </summary>
        public uint device_factory_time = 1614180424;
        /// <summary>
        /// Clears isHeartUpload as well as the reply flag. It becomes true again only when
        /// on_rsp_device_upload_heart stores a new sample.
        /// </summary>
        public void sendC03K01HeartStatus(byte status)
        {
            Header h = new Header();
            byte[] buf = new byte[1];

            isHeartStatusRsp = false;
            isHeartUpload = false;
            buf[0] = status;
            h.cmd = 3;
            h.key = 1;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Clearing isTempUpload means the first temperature upload after this call is stored
        /// without refreshing the page.
        /// </summary>
        public void sendC03K17TempStatus(byte status)
        {
            Header h = new Header();
            byte[] buf = new byte[1];
            isTempStatusRsp = false;
            isTempUpload = false;
            buf[0] = status;
            h.cmd = 3;
            h.key = 23;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Payload is status, type and interval bytes. on_rsp_ctrl_motion_mode_switch sends status
        /// 1, type 6, interval 10 through this method.
        /// </summary>
        public void sendC03K09RealTimeData(byte status, byte type, byte interval)
        {
            Header h = new Header();
            byte[] buf = new byte[3];

            isRealTimeDataRsp = false;
            buf[0] = status;
            buf[1] = type;
            buf[2] = interval;
            h.cmd = 3;
            h.key = 9;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Sends a start or stop for the current sport type. Types are mapped to watch codes: Run
        /// to 1, Ride to 3, Climb to 11, and 0 or anything else to 8. The reverse mapping appears
        /// in on_rsp_ctrl_motion_mode_switch and on_rsp_ctrl_realtime_data_upload.
        /// </summary>
        public void sendC03K0CMoveStatus(byte status)
        {
            Header h = new Header();
            byte[] buf = new byte[3];
            isMoveStatusRsp = false;//发送命令前，置位响应标记，发送完成，响应回调后对标记复位
            lastOptStatus = status;
            buf[0] = status;
            switch (moveStatus.Type)
            {
                case 0:
                    buf[1] = 8;
                    break;
                case C03K0CMoveStatus.RunWalk_Run:
                    buf[1] = 1;
                    break;
                case C03K0CMoveStatus.RunWalk_Ride:
                    buf[1] = 3;
                    break;
                case C03K0CMoveStatus.RunWalk_Climb:
                    buf[1] = 11;
                    break;
                default:
                    buf[1] = 8;
                    break;
            }
            buf[2] = moveStatus.UseGps;
            h.cmd = 3;
            h.key = 12;
            send_ctrl(h, buf);
            // The button shows Starting at once. If no move-status reply arrives within 10 s, the
            // text is restored from moveStatus.Status. isMoveStatusRsp is then set again so motion
            // uploads are accepted.
            Device.BeginInvokeOnMainThread(() =>
            {
                DoSportPage.Instance.OptText = Resources.Resource.Starting;
                Device.StartTimer(new TimeSpan(0, 0, 10), () =>
                {
                    if (!isMoveStatusRsp)
                    {
                        if (moveStatus.Status == 1)
                            DoSportPage.Instance.OptText = Resources.Resource.StopMove;
                        else
                            DoSportPage.Instance.OptText = Resources.Resource.Start;
                        isMoveStatusRsp = true;
                    }
                    return false;
                });
            });
        }


        /// <summary>
        /// Requests history motion data with a 4-byte zero timestamp. on_rsp_sync_data_motion
        /// acknowledges each record with this same cmd 5, key 1, carrying that record's start time.
        /// </summary>
        public void sendC05K01MoveData()
        {
            Header h = new Header();
            byte[] buf = new byte[4];
            uint u_time = 0;
            isHistoryMoveDataRsp = false; //发送命令前，置位响应标记，发送完成，响应回调后对标记复位
            lastTimeC05K01 = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);
            Buffer.BlockCopy(BitConverter.GetBytes(u_time), 0, buf, 0, 4);
            h.cmd = 5;
            h.key = 1;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Also serves as the acknowledgement: on_rsp_sync_data_sleep sends back the date it has
        /// just stored.
        /// </summary>
        public void sendC05K03SleepData(uint sleep_date)
        {
            Header h = new Header();
            byte[] buf = new byte[4];
            Buffer.BlockCopy(BitConverter.GetBytes(sleep_date), 0, buf, 0, 4);
            h.cmd = 5;
            h.key = 3;
            send_ctrl(h, buf);
        }

        public void sendC05K19Notify()
        {
            // No notification work starts during a watch-face upload or while the watch is away,
            // where an announcement would be dropped yet counted. Stored notifications stay in
            // the database until a later call.
            if (isBlockRuning || !btConnect) return;
            // A new notification is chosen only when none is in progress. The loop deletes
            // notifications whose app is switched off or that are too old. Every survivor
            // overwrites sendNotify, so the last survivor in query order is the one chosen.
            if (sendNotify == null)
            {
                var notifys = SqliteUtil.Current.QueryC05K19Notify();
                // Notification stamps are UTC seconds (Android's When / 1000), so now is taken in UTC.
                var nowTimestamp = DatetimeToTimestamp.GetTimeStamp(DateTime.UtcNow);
                if (notifys != null && notifys.Count > 0)
                {
                    foreach (C05K19Notify notify in notifys)
                    {
                        var app = SqliteUtil.Current.QueryNotifyAppByPackname(notify.pkg);
                        if (app != null)
                        {
                            if (app.off) //app关闭提醒了，则删除数据
                            {
                                SqliteUtil.Current.DelteC05K19Notify(notify);
                                continue;
                            }
                        }
                        // The difference in seconds is compared with 14400, which is four hours.
                        if (nowTimestamp - notify.Timestamp > 4 * 3600)
                        {
                            SqliteUtil.Current.DelteC05K19Notify(notify);
                        }
                        else
                            sendNotify = notify;
                    }
                }
            }
            // A notification with sendtimes above 2 is deleted, and the method calls itself to
            // pick the next one. Each such call deletes one row, so the recursion ends when the
            // stored notifications run out.
            if (sendNotify != null)
            {
                if (sendNotify.sendtimes > 2)
                {
                    SqliteUtil.Current.DelteC05K19Notify(sendNotify);
                    sendNotify = null;
                    sendC05K19Notify();
                }
                else
                {
                    // The count is raised before the announcement is queued, so an announcement
                    // that send_ctrl drops still counts as one attempt.
                    sendNotify.sendtimes++;
                    Header h = new Header();

                    byte[] buf = new byte[9];
                    // Encoding.Unicode gives UTF-16 little-endian, two bytes per char. packnum is
                    // a ceiling division by 120: 130 chars give 260 bytes, which is 2 full packs
                    // plus 20 bytes, so 3 packs.
                    byte[] content = Encoding.Unicode.GetBytes(sendNotify.Content);

                    ushort packnum = (ushort)(content.Length / notifyPacklen);  //每包120字节
                    if ((content.Length % notifyPacklen) != 0)
                    {
                        packnum++;
                    }
                    ushort totalbytes = (ushort)content.Length;
                    Console.WriteLine("sendC05K19Notify,pakenum=" + packnum.ToString() + ",totalbytes=" + totalbytes.ToString());
                    // The announcement payload is pack count (2), total bytes (2), the
                    // notification's timestamp (4) and an app code byte, in BitConverter order.
                    Buffer.BlockCopy(BitConverter.GetBytes(packnum), 0, buf, 0, 2);
                    Buffer.BlockCopy(BitConverter.GetBytes(totalbytes), 0, buf, 2, 2);
                    Buffer.BlockCopy(BitConverter.GetBytes(sendNotify.Timestamp), 0, buf, 4, 4);
                    // Package names are matched by substring in this fixed order, and the first
                    // match wins. The first four groups get codes 1 to 4, the last two checks
                    // reuse codes 1 and 2, and anything else gets 0.
                    if (sendNotify.pkg.Contains("Facebook") || sendNotify.pkg.Contains("facebook") || sendNotify.pkg.Contains("FaceBook"))
                    {
                        buf[8] = 1;
                    }
                    else if (sendNotify.pkg.Contains("Twitter") || sendNotify.pkg.Contains("twitter"))
                    {
                        buf[8] = 2;
                    }
                    else if (sendNotify.pkg.Contains("Whatsapp") || sendNotify.pkg.Contains("whatsapp") || sendNotify.pkg.Contains("WhatsApp"))
                    {
                        buf[8] = 3;
                    }
                    else if (sendNotify.pkg.Contains("kakao") || sendNotify.pkg.Contains("Kakao") || sendNotify.pkg.Contains("KaKao"))
                    {
                        buf[8] = 4;
                    }
                    else if (sendNotify.pkg.Contains("mobileqq"))
                    {
                        buf[8] = 1;
                    }
                    else if (sendNotify.pkg.Contains("tencent.mm"))
                    {
                        buf[8] = 2;
                    }
                    else
                    {
                        buf[8] = 0;
                    }
                    h.cmd = 5;
                    h.key = 25;
                    send_ctrl(h, buf);
                }
            }

        }

        /// <summary>
        /// Sends pack number index of bNotifyContent: up to 120 bytes starting at index * 120. For
        /// 260 bytes, index 2 starts at byte 240 and sends 20 bytes. The payload carries no index;
        /// the watch's request names it.
        /// </summary>
        public void sendC05K1ANotify(byte index)
        {
            if (bNotifyContent == null) return;
            if (isBlockRuning) return;
            Header h = new Header();
            int offset = index * notifyPacklen;
            int haslen = bNotifyContent.Length - offset;
            // When the requested offset is at or past the end (index 3 for 260 bytes), the
            // notification is finished. It is deleted, its state is cleared, and the next one is
            // announced after 2 s.
            if (haslen > 0)
            {
                byte[] buf = null;
                Console.WriteLine("sendC05K20Notify,offset=" + offset.ToString() + ",haslen=" + haslen.ToString());
                if (haslen >= notifyPacklen)
                {
                    buf = new byte[notifyPacklen];
                    haslen = notifyPacklen;
                }
                else
                {
                    buf = new byte[haslen];
                }
                Buffer.BlockCopy(bNotifyContent, offset, buf, 0, haslen);
                h.cmd = 5;
                h.key = 26;
                send_ctrl(h, buf);
            }
            else
            {
                SqliteUtil.Current.DelteC05K19Notify(sendNotify);
                bNotifyContent = null;
                sendNotify = null;
                Device.StartTimer(TimeSpan.FromMilliseconds(2000), () =>
                {
                    sendC05K19Notify();
                    return false;
                });
            }
        }

        /// <summary>
        /// Sends an image through send_block as cmd 4, key 5. That sets isBlockTransfer, which
        /// stops send_ctrl from sending control frames.
        /// </summary>
        public void sendPhotoPreview(byte[] img)
        {
            Header h = new Header();
            h.cmd = 4;
            h.key = 5;
            send_block(h, img);
        }

        /// <summary>
        /// Starts a watch-face upload by announcing the image with cmd 8, key 1. It returns at once
        /// if an upload already holds isBlockRuning. Replies handled by on_rsp_clock_info and
        /// on_rsp_clock_data drive the rest.
        /// </summary>
        public void sendWatch(byte wtype)//wtype 表盘类型，0：可爱的图片，1：喜欢的图片
        {
            uint totalbytes = 0;
            ushort packnum = 0;
            uint i = 0;
            if (isBlockRuning) return;
            isBlockRuning = true;
            // When disconnected, the claim on isBlockRuning is released and the pending image
            // cleared, so sendC08K01Watch can accept a new upload. The pages are told there is no
            // connection.
            if (!Current().btConnect)
            {
                cleanWatchSend();
                isBlockRuning = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (CuteImagePage.Instance != null)
                        CuteImagePage.Instance.ShowNoConnection();
                    if (MediaPage.Instance != null)
                        MediaPage.Instance.ShowNoConnection();
                    if (ClockOperator.Instance != null)
                        ClockOperator.Instance.ShowNoConnection();
                });
                return;
            }
            // Drops any queued control frames so that the announcement is the next frame written.
            resetQueue();
            isSendWatchRsp = false;
            watchPercent = 0;//等到应答时下发数据包
            // If no clock reply has set isSendWatchRsp within 10 s, a reconnect probe starts, the
            // pages show failure and isBlockRuning is released.
            Device.StartTimer(TimeSpan.FromMilliseconds(10000), () =>
            {
                if (!isSendWatchRsp)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        check_conn(3); //重新连接
                        if (CuteImagePage.Instance != null)
                            CuteImagePage.Instance.UpdateSendResult(false);
                        if (MediaPage.Instance != null)
                            MediaPage.Instance.UpdateSendResult(false);
                        if (ClockOperator.Instance != null)
                            ClockOperator.Instance.UpdateSendResult(false);
                    });
                    isBlockRuning = false;
                }
                return false;
            });
            // The header is 48 fixed bytes followed by the ASCII name, with no terminator. Only
            // the first 8 bytes carry values: pack count (2), image size (4) and CRC (2).
            byte[] buf = new byte[48 + watchName.Length];

            // Ceiling division by 125 image bytes per pack: 10,000 bytes give 80 packs, and 10,001
            // give 81.
            packnum = (ushort)(watchData.Length / (packLen - watchHearderlen));
            if ((watchData.Length % (packLen - watchHearderlen)) != 0)
            {
                packnum++;
            }
            totalbytes = (uint)watchData.Length;
            // A 16-bit CRC over every image byte, starting at 0xFFFF and updated one byte at a
            // time with shifts and XORs. It is written at bytes 6 and 7 of the header.
            ushort crc = 0xFFFF;
            for (i = 0; i < totalbytes; i++)
            {
                crc = (ushort)((byte)(crc >> 8) | crc << 8);
                crc ^= watchData[i];
                crc ^= (ushort)((byte)(crc & 0xff) >> 4);
                crc ^= (ushort)((crc << 8) << 4);
                crc ^= (ushort)(((crc & 0xff) << 4) << 1);
            }

            Console.WriteLine("sendC08K01Watch,pakenum=" + packnum.ToString() + ",totalbytes=" + totalbytes.ToString());
            Buffer.BlockCopy(BitConverter.GetBytes(packnum), 0, buf, 0, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(totalbytes), 0, buf, 2, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(crc), 0, buf, 6, 2);
            // From here on the variables are reused only to write zeros. The widths and order of
            // the fields fix the offsets 8 to 47: groups of 2/2/2, 2/4/2, 2/4/2, then three more
            // groups of 2/2/2.
            int tempint = 0;
            crc = (ushort)tempint;
            ushort index = 0;
            packnum = (ushort)tempint;//A5表盘
            Buffer.BlockCopy(BitConverter.GetBytes(index), 0, buf, 8, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(packnum), 0, buf, 10, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(crc), 0, buf, 12, 2);

            tempint = 0;
            crc = (ushort)tempint;//一级菜单背景与自定义表盘显示的数据共用LCD Driver Space
            index = (ushort)tempint;
            totalbytes = (uint)tempint;
            Buffer.BlockCopy(BitConverter.GetBytes(index), 0, buf, 14, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(totalbytes), 0, buf, 16, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(crc), 0, buf, 20, 2);
            tempint = 0;
            crc = (ushort)tempint;//详情表盘
            index = (ushort)tempint;
            totalbytes = (uint)tempint;
            Buffer.BlockCopy(BitConverter.GetBytes(index), 0, buf, 22, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(totalbytes), 0, buf, 24, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(crc), 0, buf, 28, 2);
            tempint = 0;
            crc = (ushort)tempint;//日历触屏对话框背景轮播图片
            index = (ushort)tempint;
            packnum = (ushort)tempint;
            Buffer.BlockCopy(BitConverter.GetBytes(index), 0, buf, 30, 2);//背景下标
            Buffer.BlockCopy(BitConverter.GetBytes(packnum), 0, buf, 32, 2);//背景数
            Buffer.BlockCopy(BitConverter.GetBytes(crc), 0, buf, 34, 2);//显示位置水平中心+垂直中心
            tempint = 0;
            crc = (ushort)tempint;//日历触屏对话框竖条方块轮播图片
            index = (ushort)tempint;
            packnum = (ushort)tempint;
            Buffer.BlockCopy(BitConverter.GetBytes(index), 0, buf, 36, 2);//方块下标
            Buffer.BlockCopy(BitConverter.GetBytes(packnum), 0, buf, 38, 2);//方块数
            Buffer.BlockCopy(BitConverter.GetBytes(crc), 0, buf, 40, 2);//显示位置水平中心+垂直中心
            tempint = 0;
            crc = (ushort)tempint;//保留
            index = (ushort)tempint;
            packnum = (ushort)tempint;
            Buffer.BlockCopy(BitConverter.GetBytes(index), 0, buf, 42, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(packnum), 0, buf, 44, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(crc), 0, buf, 46, 2);
            // With ASCII encoding the byte count equals watchName.Length, so the name exactly
            // fills the bytes after offset 48.
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(watchName), 0, buf, 48, watchName.Length);

            // Uses the shared header field, and cmd 8 is the one command send_ctrl still passes
            // while isBlockRuning is set.
            header.cmd = 8;
            header.key = 1;
            send_ctrl(header, buf);
        }

        /// <summary>
        /// Returns false while another image is still pending, so only one upload runs at a time.
        /// Otherwise it stores the image and name, restores the 50 ms pack gap and starts the
        /// announcement.
        /// </summary>
        public bool sendC08K01Watch(byte[] img, string name)
        {
            if (watchData != null) //当其中一个功能下发传输时，其他功能不能下发数据
                return false;

            watchData = img;//暂存图片
            watchName = name;
            sendGap = 50;
            sendWatch(0);
            return true;
        }
        /// <summary>
        /// Sends the name as ASCII with no terminator or length field, as cmd 8, key 9.
        /// </summary>
        public void delWatch(string name)
        {

            Header h = new Header();

            byte[] buf = Encoding.ASCII.GetBytes(name);
            h.cmd = 8;
            h.key = 9;
            send_ctrl(h, buf);
        }
        /// <summary>
        /// Once watchData is null, every running pack timer stops on its next tick, and
        /// sendC08K01Watch accepts a new image.
        /// </summary>
        public void cleanWatchSend()
        {
            watchData = null;
            watchName = null;
        }
        /// <summary>
        /// Depends on watchName still being set. cleanWatchSend leaves it null.
        /// </summary>
        public void retrySendWatch()
        {
            delWatch(watchName);
            sendWatch(0);
        }

        /// <summary>
        /// Streams image packs from currWatchPack onward, one per sendGap ms tick. It writes to the
        /// control characteristic directly instead of queuing. Each pack is index (2 bytes,
        /// BitConverter order), a check byte and up to 125 image bytes.
        /// </summary>
        public void sendC08K02WatchDataExt()
        {
            if (watchData == null)
            {
                return;
            }
            // Drops any queued control frames before streaming starts.
            queAddIndex = 0;
            watchPercent = 0;

            Device.BeginInvokeOnMainThread(() =>
            {
                if (ClockOperator.Instance != null)
                    ClockOperator.Instance.SetWatchFinish(watchPercent);
                if (CuteImagePage.Instance != null)
                    CuteImagePage.Instance.SetWatchFinish(watchPercent);
                if (MediaPage.Instance != null)
                    MediaPage.Instance.SetWatchFinish(watchPercent);
            });
            Device.StartTimer(TimeSpan.FromMilliseconds(sendGap), () =>
            {
                if (watchData == null)
                {
                    return false;
                }
                // For example, pack 3 starts at image byte 375. A shorter last pack gets a buffer
                // of its remaining bytes plus 3.
                int offset = currWatchPack * (packLen - watchHearderlen);
                int haslen = watchData.Length - offset;
                if (haslen > 0)
                {
                    byte[] buf = null;
                    Console.WriteLine("sendC08K02WatchData,offset=" + offset.ToString() + ",haslen=" + haslen.ToString());
                    if (haslen >= (packLen - watchHearderlen))
                    {
                        buf = new byte[packLen];
                        haslen = packLen - watchHearderlen;
                    }
                    else
                    {
                        buf = new byte[haslen + watchHearderlen];
                    }
                    Buffer.BlockCopy(BitConverter.GetBytes(currWatchPack), 0, buf, 0, 2);
                    Buffer.BlockCopy(watchData, offset, buf, watchHearderlen, haslen);
                    currWatchPack++;

                    // When ClientVer, read from the set-time reply, is non-zero, byte 2 becomes
                    // the XOR of every other byte in the pack, starting from 0. Otherwise byte 2
                    // stays 0.
                    if (device.ClientVer != 0)
                    {
                        byte crcval = 0;
                        crcval = Convert.ToByte(crcval ^ buf[0]);
                        crcval = Convert.ToByte(crcval ^ buf[1]);
                        for (int j = 3; j < buf.Length; j++)
                        {
                            crcval = Convert.ToByte(crcval ^ buf[j]);
                        }
                        buf[2] = crcval;
                    }
                    chrct_ctrl_w.Write(buf);//发送watch data
                    Console.Write(DateTime.Now.ToString() + "watchdata:");
                    string s = string.Empty;
                    for (int i = 0; i < buf.Length; i++)
                    {
                        s = s + buf[i].ToString() + " ";
                    }
                    Console.WriteLine(s);

                    // Progress rises by one per pack but stops at 20. In the final tick it grows
                    // by currWatchPack % 20: 47 packs from 0 end at 20 + 7 = 27.
                    watchPercent++;
                    if (watchPercent > 20) watchPercent = 20;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (ClockOperator.Instance != null)
                            ClockOperator.Instance.SetWatchFinish(watchPercent);
                        if (CuteImagePage.Instance != null)
                            CuteImagePage.Instance.SetWatchFinish(watchPercent);
                        if (MediaPage.Instance != null)
                            MediaPage.Instance.SetWatchFinish(watchPercent);
                    });
                    return true;
                }
                else//发送图片过程，结束
                {
                    watchPercent += currWatchPack % 20;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (ClockOperator.Instance != null)
                            ClockOperator.Instance.SetWatchFinish(watchPercent);
                        if (CuteImagePage.Instance != null)
                            CuteImagePage.Instance.SetWatchFinish(watchPercent);
                        if (MediaPage.Instance != null)
                            MediaPage.Instance.SetWatchFinish(watchPercent);
                    });
                    return false;
                }
            });
        }
        /// <summary>
        /// Resends the ranges the watch asked for. It works on the first WatchIndex, sending packs
        /// from start up to end - 1 one per tick, then removes that range and calls itself for the
        /// next.
        /// </summary>
        public void sendC08K02WatchDataByIndex()
        {
            if (watchIndexs == null)
                return;
            if (watchData == null)
            {
                return;
            }
            WatchIndex windex = watchIndexs.FirstOrDefault();
            if (windex == null) return;
            // The end offset is clipped to the image size. For a 700-byte image and range 4 to 6,
            // pack 4 carries 125 bytes and pack 5 carries 75, and pack 6 is never sent.
            int endOffset = windex.end * (packLen - watchHearderlen);
            if (endOffset > watchData.Length) endOffset = watchData.Length;
            Device.StartTimer(TimeSpan.FromMilliseconds(sendGap), () =>
            {
                if (watchData == null)
                {
                    return false;
                }
                if (watchIndexs == null) return false;
                int offset = windex.start * (packLen - watchHearderlen);
                int haslen = endOffset - offset;
                if (haslen > 0)
                {
                    byte[] buf = null;
                    Console.WriteLine("sendC08K02WatchDataByIndex,offset=" + offset.ToString() + ",haslen=" + haslen.ToString());
                    if (haslen >= (packLen - watchHearderlen))
                    {
                        buf = new byte[packLen];
                        haslen = packLen - watchHearderlen;
                    }
                    else
                    {
                        buf = new byte[haslen + watchHearderlen];
                    }
                    // The pack index is taken from windex.start, which advances after each pack.
                    // The WatchIndex object in the list therefore changes as it is sent.
                    Buffer.BlockCopy(BitConverter.GetBytes(windex.start), 0, buf, 0, 2);
                    Buffer.BlockCopy(watchData, offset, buf, watchHearderlen, haslen);

                    if (device.ClientVer != 0)
                    {
                        byte crcval = 0;
                        crcval = Convert.ToByte(crcval ^ buf[0]);
                        crcval = Convert.ToByte(crcval ^ buf[1]);
                        for (int j = 3; j < buf.Length; j++)
                        {
                            crcval = Convert.ToByte(crcval ^ buf[j]);
                        }
                        buf[2] = crcval;
                    }

                    windex.start++;
                    chrct_ctrl_w.Write(buf);//发送watch data
                    return true;
                }
                else//发送图片过程，结束
                {
                    // Each finished range adds 2 while the result stays below 97. Progress stops
                    // at 96 until the success reply sets 100.
                    if (watchPercent + 2 < 97)
                        watchPercent += 2;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (ClockOperator.Instance != null)
                            ClockOperator.Instance.SetWatchFinish(watchPercent);
                        if (CuteImagePage.Instance != null)
                            CuteImagePage.Instance.SetWatchFinish(watchPercent);
                        if (MediaPage.Instance != null)
                            MediaPage.Instance.SetWatchFinish(watchPercent);
                    });
                    // Removes the finished range, so the recursive call starts on the next one.
                    // Once the list is empty, FirstOrDefault returns null and the chain stops.
                    if (watchIndexs.Count > 0)
                        watchIndexs.RemoveAt(0);
                    else
                        watchIndexs = null;
                    sendC08K02WatchDataByIndex();
                    return false;
                }
            });
        }

        /// <summary>
        /// Handles the watch's reply to the announcement, with a status in byte 3 and a pack number
        /// in bytes 4 and 5, low byte first. Statuses 4, 2, 6 and 1 end the upload with an alert,
        /// and 4 alone counts as success. Status 5 starts a watchdog. Any other status resumes
        /// streaming.
        /// </summary>
        void on_rsp_clock_info(Header header, byte[] recv)
        {
            byte status = recv[3];
            byte packLow = recv[4];
            byte packHigh = recv[5];
            // Any clock reply satisfies the 10 s watchdog started by sendWatch.
            isSendWatchRsp = true;
            sendWatchFails = 0;
            // For example, low 0x2C and high 0x01 give 300.
            ushort pack = (ushort)(((packHigh & 0xFF) << 8) | packLow);
            if (status == 4)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (CuteImagePage.Instance != null)
                        CuteImagePage.Instance.DisplayAlert(Resources.Resource.WatchIsExist, null, Resources.Resource.OK);
                    if (MediaPage.Instance != null)
                        MediaPage.Instance.DisplayAlert(Resources.Resource.WatchIsExist, null, Resources.Resource.OK);
                    if (ClockOperator.Instance != null)
                        ClockOperator.Instance.DisplayAlert(Resources.Resource.WatchIsExist, null, Resources.Resource.OK);
                    if (CuteImagePage.Instance != null)
                        CuteImagePage.Instance.UpdateSendResult(true);
                    if (MediaPage.Instance != null)
                        MediaPage.Instance.UpdateSendResult(true);
                    if (ClockOperator.Instance != null)
                        ClockOperator.Instance.UpdateSendResult(true);
                });
                watchData = null;
                isBlockRuning = false;
            }
            else if (status == 2 || status == 6)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (CuteImagePage.Instance != null)
                        CuteImagePage.Instance.DisplayAlert(Resources.Resource.DeviceIsBusy, null, Resources.Resource.OK);
                    if (MediaPage.Instance != null)
                        MediaPage.Instance.DisplayAlert(Resources.Resource.DeviceIsBusy, null, Resources.Resource.OK);
                    if (ClockOperator.Instance != null)
                        ClockOperator.Instance.DisplayAlert(Resources.Resource.DeviceIsBusy, null, Resources.Resource.OK);
                    if (CuteImagePage.Instance != null)
                        CuteImagePage.Instance.UpdateSendResult(false);
                    if (MediaPage.Instance != null)
                        MediaPage.Instance.UpdateSendResult(false);
                    if (ClockOperator.Instance != null)
                        ClockOperator.Instance.UpdateSendResult(false);
                });
                watchData = null;
                isBlockRuning = false;
            }
            else if (status == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (CuteImagePage.Instance != null)
                        CuteImagePage.Instance.DisplayAlert(Resources.Resource.NotEnoughStorage, null, Resources.Resource.OK);
                    if (MediaPage.Instance != null)
                        MediaPage.Instance.DisplayAlert(Resources.Resource.NotEnoughStorage, null, Resources.Resource.OK);
                    if (ClockOperator.Instance != null)
                        ClockOperator.Instance.DisplayAlert(Resources.Resource.NotEnoughStorage, null, Resources.Resource.OK);
                    if (CuteImagePage.Instance != null)
                        CuteImagePage.Instance.UpdateSendResult(false);
                    if (MediaPage.Instance != null)
                        MediaPage.Instance.UpdateSendResult(false);
                    if (ClockOperator.Instance != null)
                        ClockOperator.Instance.UpdateSendResult(false);
                });
                watchData = null;
                isBlockRuning = false;
            }
            else if (status == 5)//开始上传图片
            {
                c8k2rsptime = 0;
                // If no clock-data reply has set c8k2rsptime within 60 s, the upload is given up
                // and a reconnect check starts, unless this upload has already ended.
                byte[] uploadData = watchData;
                Device.StartTimer(TimeSpan.FromMilliseconds(60000), () =>
                {

                    // The check compares references, not contents, so a later upload of the same
                    // image still counts as a new upload, and this timer leaves it alone.
                    if (c8k2rsptime == 0 && watchData == uploadData)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            check_conn(3);
                            if (CuteImagePage.Instance != null)
                                CuteImagePage.Instance.UpdateSendResult(false);
                            if (MediaPage.Instance != null)
                                MediaPage.Instance.UpdateSendResult(false);
                            if (ClockOperator.Instance != null)
                                ClockOperator.Instance.UpdateSendResult(false);
                        });
                        cleanWatchSend();
                        isBlockRuning = false;
                    }
                    return false;
                });

            }
            else//传输数据
            {//获取第index个包的状态码
                // Streaming resumes at the pack the reply names: pack 12 restarts at image byte
                // 1500.
                currWatchPack = pack;
                sendC08K02WatchDataExt();
            }
        }
        /// <summary>
        /// Reads the reply to the data stream: bytes 3-4 and 5-6 are signed indices, low byte
        /// first. When both are negative the upload ends. When both are non-negative, the bytes
        /// from 3 up to the checksum hold 4-byte start/end ranges to resend.
        /// </summary>
        void on_rsp_clock_data(Header header, byte[] recv)
        {
            byte lowByte;
            byte highByte;
            ushort num;
            isSendWatchRsp = true;
            lowByte = recv[3];
            highByte = recv[4];
            // The cast to short makes 0xFF, 0xFF read as -1 and 0xFE, 0xFF read as -2.
            indexStart = (short)(((highByte & 0xFF) << 8) | lowByte);
            // Updated on every range reply. The 60 s watchdog from status 5 and the 120 s watchdog
            // below both read it.
            c8k2rsptime = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);
            lowByte = recv[5];
            highByte = recv[6];
            indexEnd = (short)(((highByte & 0xFF) << 8) | lowByte);
            Console.WriteLine("indexStart:" + indexStart.ToString() + ",indexEnd=" + indexEnd.ToString());
            // The posted code reads the indexStart and indexEnd fields when it runs on the main
            // thread, not when it is posted. -1,-1 reports success and progress 100. -2,-2 reports
            // failure and starts a reconnect probe.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (indexStart == -1 && indexEnd == -1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (CuteImagePage.Instance != null)
                            CuteImagePage.Instance.UpdateSendResult(true);
                        if (MediaPage.Instance != null)
                            MediaPage.Instance.UpdateSendResult(true);
                        if (ClockOperator.Instance != null)
                            ClockOperator.Instance.UpdateSendResult(true);
                    });
                    watchPercent = 100;
                    sendWatchFails = 0;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (ClockOperator.Instance != null)
                            ClockOperator.Instance.SetWatchFinish(watchPercent);
                        if (CuteImagePage.Instance != null)
                            CuteImagePage.Instance.SetWatchFinish(watchPercent);
                        if (MediaPage.Instance != null)
                            MediaPage.Instance.SetWatchFinish(watchPercent);
                    });
                }
                else if (indexStart == -2 && indexEnd == -2)
                {
                    watchPercent = 0;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        check_conn(3);
                        if (CuteImagePage.Instance != null)
                            CuteImagePage.Instance.UpdateSendResult(false);
                        if (MediaPage.Instance != null)
                            MediaPage.Instance.UpdateSendResult(false);
                        if (ClockOperator.Instance != null)
                            ClockOperator.Instance.UpdateSendResult(false);
                    });
                }
            });
            // Any pair with both indices negative releases the upload, including pairs other than
            // -1,-1 and -2,-2, which show nothing on the pages.
            if (indexEnd < 0 && indexStart < 0)
            {
                cleanWatchSend();
                isBlockRuning = false;
            }
            else if (indexEnd >= 0 && indexStart >= 0)
            {
                // num is the frame length from byte 2. Ranges fill bytes 3 to num - 2. With num =
                // 12, ranges are read from bytes 3-6 and 7-10, and byte 11 is the checksum. Ranges
                // containing -1 are skipped.
                int index = 3;
                num = recv[2];
                int indexslen = (num - 4) / 4;
                watchIndexs = new List<WatchIndex>(indexslen);
                while (index < (num - 1))
                {
                    WatchIndex w = new WatchIndex();
                    lowByte = recv[index];
                    highByte = recv[index + 1];
                    w.start = (short)(((highByte & 0xFF) << 8) | lowByte);
                    lowByte = recv[index + 2];
                    highByte = recv[index + 3];
                    w.end = (short)(((highByte & 0xFF) << 8) | lowByte);
                    index += 4;
                    Console.WriteLine("need rang:" + w.start.ToString() + "," + w.end.ToString());
                    if (w.start != -1 && w.end != -1)
                        watchIndexs.Add(w);
                }
                sendC08K02WatchDataByIndex();
                // Every 120 s this checks whether more than 60 s have passed since the last range
                // reply. If so, the upload is abandoned. The check repeats until the progress
                // reaches 100 or this upload has ended (its image is no longer the one pending).
                byte[] uploadData = watchData;
                // Each range reply starts its own repeating timer. Every timer stops once progress
                // reaches 100 or the pending image changes.
                Device.StartTimer(TimeSpan.FromMilliseconds(120000), () =>
                {
                    if (watchPercent >= 100 || watchData != uploadData)
                        return false;
                    int nowTimestamp = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);
                    if (nowTimestamp - c8k2rsptime > 60)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            check_conn(3);
                            if (CuteImagePage.Instance != null)
                                CuteImagePage.Instance.UpdateSendResult(false);
                            if (MediaPage.Instance != null)
                                MediaPage.Instance.UpdateSendResult(false);
                            if (ClockOperator.Instance != null)
                                ClockOperator.Instance.UpdateSendResult(false);
                        });
                        watchPercent = 0;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (ClockOperator.Instance != null)
                                ClockOperator.Instance.SetWatchFinish(watchPercent);
                            if (CuteImagePage.Instance != null)
                                CuteImagePage.Instance.SetWatchFinish(watchPercent);
                            if (MediaPage.Instance != null)
                                MediaPage.Instance.SetWatchFinish(watchPercent);
                        });
                        cleanWatchSend();
                        isBlockRuning = false;
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                });
            }
        }
        /// <summary>
        /// Seconds timestamp of the last stored temperature, used to drop uploads that come within
        /// 2 s of it.
        /// </summary>
        public int lastUploadTempTimestamp = 0;
        /// <summary>
        /// Set true when a new heart sample is stored. sendC03K01HeartStatus clears it.
        /// </summary>
        public bool isHeartUpload = true;
        public bool isTempUpload = true;
        public ushort TempVal = 0;

        /// <summary>
        /// The largest heart-sample start time seen so far. A sample only updates HeartVal when its
        /// start time is greater.
        /// </summary>
        public uint maxHeartTimestamp = 0;
        /// <summary>
        /// Adds the sport records returned by the query into per-hour Sport rows and per-day Health
        /// rows, then marks them IsCal = 1 and saves them. A bucket is written whenever the next
        /// record's day or hour differs from the previous one. Each write adds to the stored row,
        /// so records sorted by start time write each bucket once.
        /// </summary>
        public void calculateHealth()
        {
            var nowtimestamp = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);
            // Runs at most once per second-or-two window: calls at 100 and 101 skip the second,
            // and a call at 102 runs.
            if (nowtimestamp - lastCalHealthTimestamp <= 1)
            {
                Console.WriteLine("nowtimestamp - lastCalHealthTimestamp <= 1");
                return;//防止并发计算
            }
            lastCalHealthTimestamp = nowtimestamp;
            var sports = SqliteUtil.Current.QueryC05K02SportsNoCal();
            uint currDate = 0;
            ushort totalMinBuf = 0;
            ushort stepBuf = 0;
            ushort distanceBuf = 0;
            ushort kcalBuf = 0;
            // 25 marks that no hour bucket is open yet, because real hours are 0 to 23.
            byte currHour = 25;
            byte hourMinBuf = 0;
            ushort hourStepBuf = 0;
            ushort hourDistanceBuf = 0;
            ushort hourKcalBuf = 0;
            Console.WriteLine("calculateHealth====");
            // Removes every later record with the same StartTime as an earlier one, from the list
            // and from the database. The j-- makes the loop look again at the element that slid
            // into the freed slot.
            if (sports.Count > 1)//剔除重复
            {
                for (int i = 0; i < sports.Count; i++)
                {
                    C05K02Sport sport1 = sports[i];
                    for (int j = i + 1; j < sports.Count; j++)
                    {
                        C05K02Sport sport2 = sports[j];
                        if (sport1.StartTime == sport2.StartTime)
                        {
                            Console.WriteLine("repeate item," + sport2.Step.ToString() + "," + sport2.StartTime.ToString());
                            SqliteUtil.Current.DelteC05K02Sport(sport2);
                            sports.RemoveAt(j);
                            j--;
                        }
                    }
                }
            }
            foreach (var sport in sports)
            {
                DateTime dt = DatetimeToTimestamp.GetDateTime((int)sport.StartTime);
                Console.WriteLine("Step=" + sport.Step.ToString() + ",Start=" + sport.StartTime.ToString());
                // Day key in yyyymmdd form: month 3, day 7 end in ...0307.
                uint currDateTemp = (uint)(dt.Year * 10000 + dt.Month * 100 + dt.Day);
                // Keeps the day of the open hour bucket before currDate moves on, so an hour is
                // written under the day it was filled on.
                uint hourDate = currDate;
                // On a new day, all 24 hour rows for that day are created with zeros if missing.
                // The previous day's totals are added to its Health row, whose goals are
                // overwritten with the current goals.
                if (currDate != currDateTemp)// 不是同一天了，把24小时表补齐，并更新healty
                {
                    for (int i = 0; i < 24; i++)
                    {
                        var sp = SqliteUtil.Current.QuerySport(currDateTemp, (byte)i);
                        if (sp == null)
                        {
                            sp = new Sport();
                            sp.Date = currDateTemp;
                            sp.Hour = (byte)i;
                            sp.Minute = 0;
                            sp.Step = 0;
                            sp.Distance = 0;
                            sp.Kcal = 0;
                            SqliteUtil.Current.UpdateSport(sp);
                        }
                    }

                    if (currDate != 0)//上一日的数据计入Health
                    {
                        var h = SqliteUtil.Current.QueryHealth(currDate);
                        if (h == null)
                            h = new Health();
                        Console.WriteLine("Date=" + currDate.ToString() + ",Step=" + stepBuf.ToString() + "h.Step=" + h.Step.ToString());
                        h.Date = currDate;
                        h.TotalMin += totalMinBuf;
                        h.Step += stepBuf;
                        h.Distance += distanceBuf;
                        h.Kcal += kcalBuf;
                        h.TotalMinGoal = GoalViewModel.Current.Minutes;
                        h.StepGoal = GoalViewModel.Current.Step;
                        h.DistanceGoal = GoalViewModel.Current.Distance;
                        h.KcalGoal = GoalViewModel.Current.Kcal;
                        Console.WriteLine("add h.Step=" + h.Step.ToString());
                        SqliteUtil.Current.UpdateHealth(h);
                    }
                    currDate = currDateTemp;
                    totalMinBuf = 0;
                    stepBuf = 0;
                    distanceBuf = 0;
                    kcalBuf = 0;
                }
                // A new hour or a new day flushes the hour bucket under the day it was filled on
                // (hourDate).
                if (currHour != dt.Hour || hourDate != currDateTemp)// 不是同一个小时了，把sport中的数据汇总到DoSports
                {
                    // The first record has no open bucket (currHour is 25), so nothing is written
                    // for it here.
                    if (currHour != 25)
                    {
                        var s = SqliteUtil.Current.QuerySport(hourDate, currHour);
                        if (s == null)
                            s = new Sport();
                        Console.WriteLine("Hour=" + currHour.ToString() + ",Step=" + hourStepBuf.ToString() + "sp.Step=" + s.Step.ToString());
                        s.Date = hourDate;
                        s.Hour = currHour;
                        s.Minute += hourMinBuf;
                        s.Step += hourStepBuf;
                        s.Distance += hourDistanceBuf;
                        s.Kcal += hourKcalBuf;
                        Console.WriteLine("add sp.Step=" + s.Step.ToString());
                        SqliteUtil.Current.UpdateSport(s);
                    }
                    currHour = (byte)dt.Hour;
                    hourMinBuf = 0;
                    hourStepBuf = 0;
                    hourDistanceBuf = 0;
                    hourKcalBuf = 0;
                }
                // Minutes are whole minutes by integer division: a 150 s record adds 2 to both the
                // day and the hour totals.
                totalMinBuf += (ushort)((sport.StopTime - sport.StartTime) / 60);
                stepBuf += sport.Step;
                distanceBuf += sport.Distance;
                kcalBuf += sport.Kcal;

                hourMinBuf += (byte)((sport.StopTime - sport.StartTime) / 60);
                hourStepBuf += sport.Step;
                hourDistanceBuf += sport.Distance;
                hourKcalBuf += sport.Kcal;

                sport.IsCal = 1;
            }
            // After the loop the last open day and hour are written the same way. The last hour is
            // stored under currDate, the last record's day.
            if (sports.Count > 0)
            {
                SqliteUtil.Current.UpdateC05K02Sports(sports);
                if (currDate != 0)//最后一日的数据计入Health
                {
                    var h = SqliteUtil.Current.QueryHealth(currDate);
                    if (h == null)
                        h = new Health();
                    Console.WriteLine("Date=" + currDate.ToString() + ",Step=" + stepBuf.ToString() + "h.Step=" + h.Step.ToString());
                    h.Date = currDate;
                    h.TotalMin += totalMinBuf;
                    h.Step += stepBuf;
                    h.Distance += distanceBuf;
                    h.Kcal += kcalBuf;
                    h.TotalMinGoal = GoalViewModel.Current.Minutes;
                    h.StepGoal = GoalViewModel.Current.Step;
                    h.DistanceGoal = GoalViewModel.Current.Distance;
                    h.KcalGoal = GoalViewModel.Current.Kcal;
                    Console.WriteLine("add h.Step=" + h.Step.ToString());
                    SqliteUtil.Current.UpdateHealth(h);
                }
                if (currHour != 25)
                {
                    var s = SqliteUtil.Current.QuerySport(currDate, currHour);
                    if (s == null)
                        s = new Sport();
                    Console.WriteLine("Hour=" + currHour.ToString() + ",Step=" + hourStepBuf.ToString() + "sp.Step=" + s.Step.ToString());
                    s.Date = currDate;
                    s.Hour = currHour;
                    s.Minute += hourMinBuf;
                    s.Step += hourStepBuf;
                    s.Distance += hourDistanceBuf;
                    s.Kcal += hourKcalBuf;
                    Console.WriteLine("add sp.Step=" + s.Step.ToString());
                    SqliteUtil.Current.UpdateSport(s);
                }
            }
        }

        void on_rsp_firmware_update_other(Header header, byte[] recv)//OTA升级
        {

        }
        void on_rsp_firmware_update_app(Header header, byte[] recv)//APP升级
        {

        }
        /// <summary>
        /// Parses the time-command reply: bytes 4-7 form ClockDir as ASCII, and byte 8 is
        /// ClientVer, which turns on the pack check byte in uploads. DriverSpace, LcdWidth and
        /// LcdHeight follow as 16-bit values from bytes 9-14, low byte first. For example, 0xF0,
        /// 0x00 gives 240.
        /// </summary>
        void on_rsp_set_time(Header header, byte[] recv)//74 81
        {
            byte[] buf = new byte[4];
            Array.Copy(recv, 4, buf, 0, 4);
            device.ClockDir = Encoding.ASCII.GetString(buf);
            device.ClientVer = recv[8];
            byte lowByte = recv[9];
            byte highByte = recv[10];
            device.DriverSpace = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[11];
            highByte = recv[12];
            device.LcdWidth = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[13];
            highByte = recv[14];
            device.LcdHeight = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            // This reply is what check_conn waits for to decide whether the link answers.
            isTimeRsp = true;
        }
        void on_rsp_set_clock(Header header, byte[] recv)//74 82
        {

        }
        void on_rsp_set_goal(Header header, byte[] recv)//74 84
        {

        }
        void on_rsp_set_user_information(Header header, byte[] recv)//74 83
        {

        }
        void on_rsp_set_unit(Header header, byte[] recv)//74 85
        {

        }
        void on_rsp_set_sedentary_reminder(Header header, byte[] recv)//74 86
        {
            isLongSiteRsp = true;
        }
        void on_rsp_set_anti_lost_reminder(Header header, byte[] recv)//74 87
        {

        }
        void on_rsp_set_anti_lost_reminder_parameter(Header header, byte[] recv)//74 88
        {

        }
        void on_rsp_set_hand_right_and_left(Header header, byte[] recv)//74 88
        {

        }
        void on_rsp_set_phone_operating_system(Header header, byte[] recv)//74 89
        {

        }
        void on_rsp_set_notification_reminder_switch(Header header, byte[] recv)//74 88
        {

        }
        void on_rsp_set_heart_rate_alarm(Header header, byte[] recv)//74 8A
        {

        }
        void on_rsp_set_heart_rate_monitoring_mode(Header header, byte[] recv)//74 8B
        {

            isSetHeartMeasureRsp = true;
        }
        /// <summary>
        /// Acknowledges at once with cmd 1, key 13, payload 1. A 3 s repeating timer vibrates for a
        /// requested 20 s on each tick while isFindPhoneVib stays true. Any vibration exception,
        /// including unsupported hardware, is caught and ignored.
        /// </summary>
        void on_rsp_set_find_phone_switch(Header header, byte[] recv)//74 8C
        {
            isFindPhoneVib = true;
            Device.StartTimer(new TimeSpan(0, 0, 3), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Vibration.Vibrate();

                        var duration = TimeSpan.FromSeconds(20);
                        Vibration.Vibrate(duration);
                    }
                    catch (FeatureNotSupportedException)
                    {

                    }
                    catch (Exception)
                    {
                    }
                });
                if (isFindPhoneVib)
                    return true;
                return false;
            });
            Header h = new Header();
            byte[] buf = new byte[1];
            buf[0] = (byte)1;
            h.cmd = 1;
            h.key = 13;
            JHProtocol.Current().send_ctrl(h, buf);
        }
        void on_rsp_set_reset(Header header, byte[] recv)//74 8D
        {

        }
        void on_rsp_set_not_disturb_mode(Header header, byte[] recv)//74 8E
        {

        }
        void on_rsp_set_ancs_switch(Header header, byte[] recv)//74 8F
        {

        }
        void on_rsp_set_aerobic_coach(Header header, byte[] recv)//74 91
        {

        }
        void on_rsp_set_language(Header header, byte[] recv)//74 92
        {

        }
        void on_rsp_set_wrist_raise_screen_switch(Header header, byte[] recv)//74 93
        {
            isMotionLightRsp = true;
        }
        void on_rsp_set_display_brightness(Header header, byte[] recv)//74 95
        {

        }
        void on_rsp_set_skin_tone(Header header, byte[] recv)//74 96
        {

        }
        void on_rsp_set_blood_pressure_range(Header header, byte[] recv)//74 97
        {

        }
        void on_rsp_set_sleep(Header header, byte[] recv)//74 90
        {
            isSleepRsp = true;
        }
        void on_rsp_find_device(Header header, byte[] recv)//74 9E
        {
            isFindDeviceRsp = true;
        }
        /// <summary>
        /// Sends cmd 1, key 32 with a zero byte. The reply only refreshes lastHeartBeatRspTime, and
        /// handlerRecv returns false for it.
        /// </summary>
        public void send_heartbeat()
        {
            Header h = new Header();

            byte[] buf = new byte[1];
            buf[0] = 0;
            h.cmd = 1;
            h.key = 32;
            JHProtocol.Current().send_ctrl(h, buf);
        }

        /// <summary>
        /// Clears isUnbindRsp. on_rsp_ctrl_unbind_device sets it on the reply and then disconnects
        /// and unbinds through the sport page.
        /// </summary>
        public void send_unbind_device()
        {
            Header h = new Header();

            byte[] buf = new byte[1];
            buf[0] = 0;
            h.cmd = 3;
            h.key = 7;
            isUnbindRsp = false;
            JHProtocol.Current().send_ctrl(h, buf);
        }

        void on_rsp_heartbeat(Header header, byte[] recv)//74 C1
        {
            lastHeartBeatRspTime = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);
        }
        void on_rsp_get_device_info(Header header, byte[] recv)//74 C2
        {

        }
        void on_rsp_get_support(Header header, byte[] recv)//74 C3
        {

        }
        void on_rsp_get_device_mac_address(Header header, byte[] recv)//74 C5
        {

        }
        void on_rsp_get_device_name_or_model_information(Header header, byte[] recv)//74 C7
        {

        }
        void on_rsp_get_device_function_switch_status(Header header, byte[] recv)//74 C9
        {

        }
        void on_rsp_get_current_heart_rate(Header header, byte[] recv)//74 CA
        {

        }
        void on_rsp_get_current_blood_pressure(Header header, byte[] recv)//74 CB
        {

        }
        void on_rsp_get_user_configuration(Header header, byte[] recv)//74 CC
        {

        }
        void on_rsp_get_device_log(Header header, byte[] recv)//74 CD
        {

        }
        void on_rsp_get_basic_device_functions(Header header, byte[] recv)//74 CE
        {

        }
        void on_rsp_ctrl_find(Header header, byte[] recv)//77 A0
        {

        }
        void on_rsp_ctrl_heart(Header header, byte[] recv)//77 A1
        {
            isHeartStatusRsp = true;
        }
        void on_rsp_ctrl_blood_pressure_switch(Header header, byte[] recv)//77 A2
        {

        }
        void on_rsp_ctrl_blood_pressure_calibration(Header header, byte[] recv)//77 A3
        {

        }
        void on_rsp_ctrl_app_exit(Header header, byte[] recv)//77 A4
        {

        }
        void on_rsp_ctrl_youyang_switch(Header header, byte[] recv)//77 A5
        {

        }
        void on_rsp_ctrl_bind_device(Header header, byte[] recv)//77 A6
        {

        }
        void on_rsp_ctrl_unbind_device(Header header, byte[] recv)//77 A7
        {
            isUnbindRsp = true;
            DoSportPage.Instance.isSelfDisconnected = true; //解绑成功会导致设备断开，此时强制断开不需要重连
            DoSportPage.Instance.disconnectDevice();
            DoSportPage.Instance.unbindDevice();
        }
        void on_rsp_ctrl_information(Header header, byte[] recv)//77 A8
        {

        }
        /// <summary>
        /// Bytes 3 to 6 are status, type, sport type and GPS flag. For type 6, status 3 sets Status
        /// 0 and anything else sets 1. The button text changes only when no start/stop command is
        /// waiting for its reply.
        /// </summary>
        void on_rsp_ctrl_realtime_data_upload(Header header, byte[] recv)//77 A9
        {
            byte statu = recv[3];
            byte type = recv[4];

            byte moveType = recv[5];
            byte useGps = recv[6];
            isRealTimeDataRsp = true;
            if (type == 6)
            {
                if (statu == 3)
                {
                    moveStatus.Status = 0;
                    if (isMoveStatusRsp)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DoSportPage.Instance.OptText = Resources.Resource.Start;
                        });
                    }
                }
                else
                {
                    moveStatus.Status = 1;
                    if (isMoveStatusRsp)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DoSportPage.Instance.OptText = Resources.Resource.StopMove;
                        });
                    }
                }
                // The sport type is the position of the code in {8, 1, 3, 11}: code 3 gives 2, and
                // an unknown code gives -1, which becomes 0.
                moveStatus.Type = (byte)Math.Max(0, Array.IndexOf(new byte[] { 8, 1, 3, 11 }, moveType));
                // GPS is only ever set to 1 here; a reply with 0 leaves the earlier value.
                if (useGps == 1)
                    moveStatus.UseGps = 1;
            }
            else
            {
                // Any type other than 6 resets the real-time values to those of a new
                // C06K06RealTimeMove.
                realTimeMove.CopyVal(new C06K06RealTimeMove());
            }
        }
        void on_rsp_ctrl_query_sampling(Header header, byte[] recv)//77 AA
        {

        }
        void on_rsp_ctrl_waveform_upload(Header header, byte[] recv)//77 AB
        {

        }
        /// <summary>
        /// Reads the session start time from bytes 4-7 (low byte first), the status from byte 8 and
        /// the type code from byte 9. Unknown codes fall into the case for 8 and give type 0.
        /// Setting isMoveStatusRsp ends the 10 s fallback and lets motion uploads through again.
        /// </summary>
        void on_rsp_ctrl_motion_mode_switch(Header header, byte[] recv)//77 AC
        {
            CurrMoveStartTime = 0;
            CurrMoveStartTime = recv[4];
            CurrMoveStartTime += ((uint)recv[5] << 8);
            CurrMoveStartTime += ((uint)recv[6] << 16);
            CurrMoveStartTime += ((uint)recv[7] << 24);
            moveStatus.Status = recv[8];
            byte type = recv[9];
            switch (type)
            {
                default:
                case 8:
                    moveStatus.Type = 0;
                    break;
                case 1://跑步
                    moveStatus.Type = C03K0CMoveStatus.RunWalk_Run;
                    break;
                case 3:
                    moveStatus.Type = C03K0CMoveStatus.RunWalk_Ride;
                    break;
                case 11:
                    moveStatus.Type = C03K0CMoveStatus.RunWalk_Climb;
                    break;
            }
            isMoveStatusRsp = true;//收到运动状态变更应答后，置位为true，之前发送时复位
            realTimeMove.CopyVal(new C06K06RealTimeMove());//清楚实时数据，防止显示过期的数据
            Device.BeginInvokeOnMainThread(() =>
            {
                if (moveStatus.Status == 1)
                    DoSportPage.Instance.OptText = Resources.Resource.StopMove;
                else
                    DoSportPage.Instance.OptText = Resources.Resource.Start;
                DoSportViewModel.Instacne.Update();
            });

            // After 3 s, real-time data is requested with status 1, type 6, interval 10, if still
            // connected.
            Device.StartTimer(new TimeSpan(0, 0, 3), () =>
            {
                if (JHProtocol.Current().btConnect)
                {
                    JHProtocol.Current().sendC03K09RealTimeData(1, 6, 10);
                }
                return false;
            });
        }
        void on_rsp_ctrl_weather_information(Header header, byte[] recv)//77 AD
        {

        }
        void on_rsp_ctrl_camera_photo(Header header, byte[] recv)//77 AE
        {

        }
        void on_rsp_ctrl_heart_rate_switch(Header header, byte[] recv)//77 AF
        {

        }
        void on_rsp_ctrl_blood_oxygen_test_switch(Header header, byte[] recv)//77 B0
        {

        }
        void on_rsp_ctrl_respiration_rate_test_switch(Header header, byte[] recv)//77 B1
        {

        }
        /// <summary>
        /// Replies with cmd 3, key 18, carrying temperature and type from the stored weather, or
        /// from a new object's default values when none is stored.
        /// </summary>
        void on_rsp_ctrl_weather_information_data(Header header, byte[] recv)//77 B2
        {
            C03K12TodayWeather todayWeather = SqliteUtil.Current.QueryC03K12TodayWeather();
            if (todayWeather == null)
            {
                todayWeather = new C03K12TodayWeather();
            }

            Header h = new Header();
            byte[] buf = new byte[2];
            buf[0] = todayWeather.Temperature;
            buf[1] = todayWeather.Type;
            h.cmd = 3;
            h.key = 18;
            Current().send_ctrl(h, buf);
        }
        void on_rsp_device_ctrl_find(Header header, byte[] recv)//78 A0
        {

        }
        void on_rsp_device_ctrl_anti_lost(Header header, byte[] recv)//78 A1
        {

        }
        void on_rsp_device_ctrl_call(Header header, byte[] recv)//78 A2
        {

        }
        /// <summary>
        /// Byte 3 is the camera operation. Value 2 pushes a CameraPage onto activePage, so
        /// activePage must not be null.
        /// </summary>
        void on_rsp_device_ctrl_photo(Header header, byte[] recv)//78 A3
        {
            camera.opt = recv[3];
            if (camera.opt == 2)//打开摄像头
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.activePage.Navigation.PushAsync(new CameraPage());
                });
            }
        }
        void on_rsp_device_ctrl_music(Header header, byte[] recv)//78 A4
        {

        }
        void on_rsp_sync_data_switch(Header header, byte[] recv)//78 B1
        {

        }
        /// <summary>
        /// Reads one record: start (4), stop (4), step (2), distance (2), kcal (2), all low byte
        /// first. It is stored only if its start time is new and above device_factory_time. Every
        /// record is acknowledged with cmd 5, key 1 and its start time.
        /// </summary>
        void on_rsp_sync_data_motion(Header header, byte[] recv)//78 B2
        {

            C05K02Sport sport = new C05K02Sport();
            // IsCal 0 leaves the record for calculateHealth, which this handler does not call.
            sport.IsCal = 0;
            isHistoryMoveDataRsp = true;
            sport.StartTime = 0;
            sport.StartTime = recv[3];
            sport.StartTime += (uint)recv[4] << 8;
            sport.StartTime += (uint)recv[5] << 16;
            sport.StartTime += (uint)recv[6] << 24;

            sport.StopTime = 0;
            sport.StopTime = recv[7];
            sport.StopTime += (uint)recv[8] << 8;
            sport.StopTime += (uint)recv[9] << 16;
            sport.StopTime += (uint)recv[10] << 24;

            sport.Step = 0;
            sport.Step = recv[11];
            sport.Step += (ushort)(recv[12] << 8);

            sport.Distance = 0;
            sport.Distance = recv[13];
            sport.Distance += (ushort)(recv[14] << 8);

            sport.Kcal = 0;
            sport.Kcal = recv[15];
            sport.Kcal += (ushort)(recv[16] << 8);

            Console.Write("on_rsp_sync_data_motion");
            Console.Write(sport.StartTime);
            Console.Write(",");
            Console.Write(sport.StopTime);
            Console.Write(",");
            Console.Write((int)sport.Step);
            Console.Write(",");
            Console.Write((int)sport.Distance);
            Console.Write(",");
            Console.Write((int)sport.Kcal);
            Console.Write(",");

            if (SqliteUtil.Current.QueryC05K02SportByStartTime(sport.StartTime) == null)
            {
                if (sport.StartTime > device_factory_time)
                {
                    Console.Write("add sport");
                    SqliteUtil.Current.UpdateC05K02Sport(sport);
                }
            }
            Header h = new Header();

            byte[] buf = new byte[4];
            Buffer.BlockCopy(BitConverter.GetBytes(sport.StartTime), 0, buf, 0, 4);
            h.cmd = 5;
            h.key = 1;
            Current().send_ctrl(h, buf);

        }
        /// <summary>
        /// Parses syncData.block as 14-byte records, using the smaller of the reply's byte count
        /// (bytes 5-6) and curr_bytes: 70 bytes give 5 records, and 75 give 5 with 5 bytes ignored.
        /// Bytes 3-4, the index, are only logged.
        /// </summary>
        void on_rsp_sync_data_device_block(Header header, byte[] recv)//78 B6
        {//防切图数据响应函数
            byte lowByte = recv[3];
            byte highByte = recv[4];
            ushort index = (ushort)(((highByte & 0xFF) << 8) | lowByte);

            lowByte = recv[5];
            highByte = recv[6];
            ushort total_bytes = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            List<C05K02Sport> sports = new List<C05K02Sport>();
            byte isFinish = 0;
            Console.WriteLine("block curr_bytes=" + total_bytes.ToString() + ",syncData.curr_bytes=" + syncData.curr_bytes.ToString()
                + "block index=" + index.ToString() + ",syncData.curr_index" + syncData.curr_index.ToString());
            // With no block bytes buffered, nothing is parsed and no acknowledgement is sent.
            if (syncData.curr_bytes == 0)
                return;
            if (total_bytes < syncData.curr_bytes) syncData.curr_bytes = total_bytes;//防止数据有剔除重复帧，如果保持原先值，则会保存错误
            int sportStructLen = 14;
            int haslen = syncData.curr_bytes / sportStructLen;
            byte[] buf = new byte[sportStructLen];
            for (int i = 0; i < haslen; i++)
            {
                C05K02Sport sport = new C05K02Sport();
                sport.IsCal = 0;
                Buffer.BlockCopy(syncData.block, i * sportStructLen, buf, 0, sportStructLen);
                sport.StartTime = 0;
                sport.StartTime = buf[0];
                sport.StartTime += (uint)buf[1] << 8;
                sport.StartTime += (uint)buf[2] << 16;
                sport.StartTime += (uint)buf[3] << 24;

                sport.StopTime = 0;
                sport.StopTime = buf[4];
                sport.StopTime += (uint)buf[5] << 8;
                sport.StopTime += (uint)buf[6] << 16;
                sport.StopTime += (uint)buf[7] << 24;

                sport.Step = 0;
                sport.Step = buf[8];
                sport.Step += (ushort)(buf[9] << 8);

                sport.Distance = 0;
                sport.Distance = buf[10];
                sport.Distance += (ushort)(buf[11] << 8);

                sport.Kcal = 0;
                sport.Kcal = buf[12];
                sport.Kcal += (ushort)(buf[13] << 8);

                Console.Write(sport.StartTime);
                Console.Write(",");
                Console.Write(sport.StopTime);
                Console.Write(",");
                Console.Write((int)sport.Step);
                Console.Write(",");
                Console.Write((int)sport.Distance);
                Console.Write(",");
                Console.Write((int)sport.Kcal);
                Console.Write(",");

                if (SqliteUtil.Current.QueryC05K02SportByStartTime(sport.StartTime) != null)
                {
                    Console.WriteLine("QueryC05K02SportByStartTime Exist");
                }
                else
                {
                    // Records already in the database, at or below this fixed start-time
                    // threshold, or repeated earlier in the same block are skipped.
                    if (sport.StartTime > 1594684333)
                    {
                        bool isExits = false;
                        foreach (var p in sports)
                        {
                            if (p.StartTime == sport.StartTime)
                            {
                                isExits = true;
                                Console.WriteLine("isExits = true");
                                break;
                            }
                        }
                        if (!isExits)
                            sports.Add(sport);
                    }
                }
            }
            // The success counters add this block's new records, its bytes and curr_index. The
            // transfer counts as finished only when all three are positive and equal their totals,
            // and then syncData is reset.
            syncData.succ_record += (ushort)sports.Count;
            syncData.succ_bytes += syncData.curr_bytes;
            syncData.succ_packs += syncData.curr_index;
            if (syncData.succ_packs > 0 && syncData.succ_record > 0 && syncData.succ_bytes > 0
                && syncData.succ_packs == syncData.total_packs && syncData.succ_record == syncData.total_record && syncData.succ_bytes == syncData.total_bytes)
            {
                isFinish = 1;//传输完成；此包之后不再有数据发送
                syncData.reset();
            }
            syncData.clean_block_para();
            Console.WriteLine("sports.Count=" + sports.Count.ToString());
            // New records are saved and folded into the health tables at once, and the sport and
            // home views are refreshed.
            if (sports.Count > 0)
            {
                SqliteUtil.Current.UpdateC05K02Sports(sports);
                Current().calculateHealth();
                DoSportViewModel.Instacne.Update();
                HomeViewModel.Instacne.Update();
            }
            // The acknowledgement, cmd 5 with key 128, carries 1 when the transfer finished and 0
            // otherwise.
            Header h = new Header();

            byte[] ackBuf = new byte[1];
            ackBuf[0] = isFinish;
            h.cmd = 5;
            h.key = 128;
            Current().send_ctrl(h, ackBuf);
        }
        /// <summary>
        /// Reads the sleep date from bytes 3-6. A zero date returns without storing or
        /// acknowledging anything. Start, stop, deep and light minutes are 16-bit values from bytes
        /// 7-14, low byte first, and byte 15 is the awake count. An existing row for the same date
        /// is overwritten, then the date is acknowledged.
        /// </summary>
        void on_rsp_sync_data_sleep(Header header, byte[] recv)//C05K03
        {
            uint sleepdate = 0;
            sleepdate = recv[3];
            sleepdate += (uint)recv[4] << 8;
            sleepdate += (uint)recv[5] << 16;
            sleepdate += (uint)recv[6] << 24;
            if (sleepdate == 0) return;
            var sleep = SqliteUtil.Current.QueryC05K03Sleep(sleepdate);
            if (sleep == null)
                sleep = new C05K03Sleep();
            sleep.Sdate = sleepdate;
            sleep.StartTime = 0;
            sleep.StartTime = recv[7];
            sleep.StartTime += (ushort)(recv[8] << 8);

            sleep.StopTime = 0;
            sleep.StopTime = recv[9];
            sleep.StopTime += (ushort)(recv[10] << 8);

            sleep.DeepMin = recv[11];
            sleep.DeepMin += (ushort)(recv[12] << 8);

            sleep.LightMin = recv[13];
            sleep.LightMin += (ushort)(recv[14] << 8);

            sleep.AwakeTimes = recv[15];

            SqliteUtil.Current.UpdateC05K03Sleep(sleep);
            sendC05K03SleepData(sleepdate);
            if (SleepViewModel.Instacne != null)
                SleepViewModel.Instacne.Update();
        }  //78 B3
        void on_rsp_sync_data_historical_sleep(Header header, byte[] recv)//78 B4
        {

        }
        void on_rsp_sync_data_heart(Header header, byte[] recv)//78 B5
        {

        }
        void on_rsp_sync_data_historical_heart(Header header, byte[] recv)//78 B6
        {

        }
        void on_rsp_sync_data_blood_pressure(Header header, byte[] recv)//78 B7
        {

        }
        void on_rsp_sync_data_historical_blood_pressure(Header header, byte[] recv)//78 B8
        {

        }
        void on_rsp_sync_data_delete_motion(Header header, byte[] recv)//78 B9
        {

        }
        void on_rsp_sync_data_delete_sleep(Header header, byte[] recv)//78 BA
        {

        }
        void on_rsp_sync_data_delete_heart(Header header, byte[] recv)//78 BB
        {

        }
        void on_rsp_sync_data_delete_blood_pressure(Header header, byte[] recv)//78 BC
        {

        }
        void on_rsp_sync_data_delete_historical(Header header, byte[] recv)//78 BD
        {

        }
        void on_rsp_device_upload_smc(Header header, byte[] recv)//78 C8
        {

        }
        /// <summary>
        /// Every heart sample is acknowledged with its start time. HeartVal only follows the newest
        /// sample seen so far; a sample is stored when its own value is above 0.
        /// </summary>
        void on_rsp_device_upload_heart(Header header, byte[] recv)//78 C9
        {
            C06K01RealTimeHeart realTimeHeart = new C06K01RealTimeHeart();
            // Byte layout: 3 Value, 4 DiastolicPressure, 5 SystolicPressure, 6 xueyang, then start
            // time in bytes 7-10, low byte first.
            realTimeHeart.Value = recv[3];
            realTimeHeart.DiastolicPressure = recv[4];
            realTimeHeart.SystolicPressure = recv[5];
            realTimeHeart.xueyang = recv[6];
            realTimeHeart.StartTime = recv[7];
            realTimeHeart.StartTime += ((uint)recv[8] << 8);
            realTimeHeart.StartTime += ((uint)recv[9] << 16);
            realTimeHeart.StartTime += ((uint)recv[10] << 24);
            DateTime dt = DatetimeToTimestamp.GetDateTime((int)realTimeHeart.StartTime);
            // Day key in yyyymmdd form, built the same way as in calculateHealth.
            realTimeHeart.Date = (uint)(dt.Year * 10000 + dt.Month * 100 + dt.Day);
            if (maxHeartTimestamp < realTimeHeart.StartTime)
            {
                HeartVal = realTimeHeart.Value;

                maxHeartTimestamp = realTimeHeart.StartTime;
            }


            if (realTimeHeart.Value > 0)//只存储心率大于0的结果
            {
                // A sample whose start time is already stored is not saved again, and the views
                // are not refreshed for it.
                if (SqliteUtil.Current.QueryC06K01RealTimeHeartByStartTime(realTimeHeart.StartTime) == null)
                {
                    SqliteUtil.Current.UpdateC06K01RealTimeHeart(realTimeHeart);
                    if (HeartViewModel.Instance != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HeartViewModel.Instance.Update();
                        });
                    }
                    if (HeartIosViewModel.Instance != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HeartIosViewModel.Instance.Update();
                        });
                    }
                    isHeartUpload = true;
                }
            }
            // The acknowledgement is cmd 6, key 1 with the sample's start time, and it is sent for
            // every sample, stored or not.
            Header h = new Header();

            byte[] buf = new byte[4];
            Buffer.BlockCopy(BitConverter.GetBytes(realTimeHeart.StartTime), 0, buf, 0, 4);
            h.cmd = 6;
            h.key = 1;
            Current().send_ctrl(h, buf);
        }
        void on_rsp_device_upload_blood_oxygen(Header header, byte[] recv)//78 CA
        {

        }
        void on_rsp_device_upload_blood_pressure(Header header, byte[] recv)//78 CB
        {

        }
        void on_rsp_device_upload_photo_wave(Header header, byte[] recv)//78 CC
        {

        }
        void on_rsp_device_upload_ecg_wave(Header header, byte[] recv)//78 CD
        {

        }
        /// <summary>
        /// Reads session step, distance, kcal and minutes from bytes 3-10, then today's totals from
        /// bytes 11-18, all 16-bit and low byte first. The upload is dropped while a start/stop
        /// command awaits its reply (isMoveStatusRsp false).
        /// </summary>
        void on_rsp_device_upload_motion_mode(Header header, byte[] recv)//78 CE
        {
            byte lowByte = recv[3];
            byte highByte = recv[4];
            if (!isMoveStatusRsp)
                return;
            realTimeMove.Step = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[5];
            highByte = recv[6];
            realTimeMove.Distance = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[7];
            highByte = recv[8];
            realTimeMove.Kcal = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[9];
            highByte = recv[10];
            realTimeMove.Min = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[11];
            highByte = recv[12];
            DoSportViewModel.Instacne.todayHealth.Step = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[13];
            highByte = recv[14];
            DoSportViewModel.Instacne.todayHealth.Distance = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[15];
            highByte = recv[16];
            DoSportViewModel.Instacne.todayHealth.Kcal = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            lowByte = recv[17];
            highByte = recv[18];
            DoSportViewModel.Instacne.todayHealth.TotalMin = (ushort)(((highByte & 0xFF) << 8) | lowByte);
            // Both today's totals and the session values are saved after the view has been
            // updated.
            DoSportViewModel.Instacne.Update();
            C06K0CTodayMove todayMove = new C06K0CTodayMove();
            todayMove.Step = DoSportViewModel.Instacne.todayHealth.Step;
            todayMove.Distance = DoSportViewModel.Instacne.todayHealth.Distance;
            todayMove.Kcal = DoSportViewModel.Instacne.todayHealth.Kcal;
            todayMove.Min = DoSportViewModel.Instacne.todayHealth.TotalMin;
            SqliteUtil.Current.UpdateC06K0CTodayMove(todayMove);
            SqliteUtil.Current.UpdateC06K06RealTimeMove(realTimeMove);
        }
        void on_rsp_device_upload_breathe(Header header, byte[] recv)//78 CF
        {

        }
        void on_rsp_device_upload_sensor(Header header, byte[] recv)//77 D0
        {

        }
        void on_rsp_device_upload_ambient_light(Header header, byte[] recv)//78 D8
        {

        }
        void on_rsp_device_upload_miscel(Header header, byte[] recv)//78 D0
        {

        }
        /// <summary>
        /// Uploads within 2 s of the last stored one are dropped: stored at 100, dropped at 102,
        /// stored at 103. The value from bytes 3-4 is stored as is, stamped with the phone's own
        /// time.
        /// </summary>
        void on_rsp_device_upload_temperature(Header header, byte[] recv)//78 DC
        {
            var nowtimestamp = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);
            if (nowtimestamp - lastUploadTempTimestamp <= 2)
            {
                Console.WriteLine("nowtimestamp - lastUploadTempTimestamp <= 1");
                return;//防止并发计算
            }
            lastUploadTempTimestamp = nowtimestamp;
            byte lowByte = recv[3];
            byte highByte = recv[4];
            TempVal = (ushort)(((highByte & 0xFF) << 8) | lowByte);

            C06K17RealTimeTemp tempSample = new C06K17RealTimeTemp();
            tempSample.Value = TempVal;
            tempSample.StartTime = (uint)DatetimeToTimestamp.GetTimeStamp(DateTime.Now);

            SqliteUtil.Current.UpdateC06K17RealTimeTemp(tempSample);
            // The page refresh is skipped for the first upload after isTempUpload was cleared, and
            // is done for every later one.
            if (isTempUpload && TempViewModel.Instance != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TempViewModel.Instance.UpdateTemps();
                });
            }
            isTempUpload = true;
        }
        /// <summary>
        /// Marks the link down, drops the pending watch image and the upload lock, clears the
        /// queue, sync and time state, and tells the watch pages the send failed.
        /// </summary>
        public void disconnect()//断开连接回调
        {
            btConnect = false;
            watchData = null;
            isBlockRuning = false;
            Current().reset();
            Current().btName = string.Empty;
            MineViewModel.Instance.btName = string.Empty;
            sendWatchFails = 0;
            isTimeRsp = false;

            Device.BeginInvokeOnMainThread(() =>
            {
                if (CuteImagePage.Instance != null)
                    CuteImagePage.Instance.UpdateSendResult(false);
                if (MediaPage.Instance != null)
                    MediaPage.Instance.UpdateSendResult(false);
                if (ClockOperator.Instance != null)
                    ClockOperator.Instance.UpdateSendResult(false);
            });
        }
        /// <summary>
        /// Generic acknowledgement: payload 1 with the given cmd and key. handlerRecv uses it with
        /// cmd 6, key 11 after every temperature upload.
        /// </summary>
        public void on_rsp_common(byte cmd, byte key)
        {
            Header h = new Header();
            byte[] buf = new byte[1];
            isMotionLightRsp = false;
            buf[0] = 1;
            h.cmd = cmd;
            h.key = key;
            send_ctrl(h, buf);
        }

        /// <summary>
        /// Probes the link: it sends the time command, then every 3 s checks isTimeRsp. Each
        /// unanswered tick resends and counts. With maxtimes 3, ticks come at 3, 6 and 9 s, and at
        /// 9 s it disconnects and then calls autoConnect every 2 s. It stops without acting during
        /// an upload, while a watch page is showing, or when disconnected.
        /// </summary>
        public void check_conn(int maxtimes)
        {
            int trytimes = 0;
            if (isBlockRuning)
                return;
            // Clearing the flag first lets sendC01K00Time go out even after an earlier reply.
            Current().isTimeRsp = false;
            Current().sendC01K00Time();
            Device.StartTimer(new TimeSpan(0, 0, 3), () =>
            {
                bool isProtectPage = false;
                if (ClockOperator.Instance != null && ClockOperator.Instance.isAppear)
                    isProtectPage = true;
                if (CuteImagePage.Instance != null && CuteImagePage.Instance.isAppear)
                    isProtectPage = true;
                if (MediaPage.Instance != null && MediaPage.Instance.isAppear)
                    isProtectPage = true;
                if (Current().btConnect && !isBlockRuning && (!isProtectPage))
                {
                    if (!Current().isTimeRsp)
                    {
                        trytimes++;
                        if (trytimes >= maxtimes)
                        {
                            DoSportPage.Instance.disconnectDevice();
                            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                            {
                                DoSportPage.Instance.autoConnect();
                                // autoConnect is called every 2 s until the link is back.
                                return !Current().btConnect;
                            });
                            return false;
                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Current().sendC01K00Time();
                        });
                        return true;
                    }
                }
                trytimes = 0;
                return false;
            });
        }

        /// <summary>
        /// Dispatches one checked frame by msg_id. It returns true for every listed id, including
        /// those whose case does nothing, and false for msg_set_watch, heartbeat replies and
        /// unknown ids. on_recv ignores the result.
        /// </summary>
        public bool handlerRecv(byte[] recv, Header header)
        {
            switch (header.msg_id)
            {
                case MsgID.msg_firmware_update_other:
                    on_rsp_firmware_update_other(header, recv);
                    break;
                case MsgID.msg_firmware_update_app:
                    on_rsp_firmware_update_app(header, recv);
                    break;
                case MsgID.msg_set_time:
                    on_rsp_set_time(header, recv);
                    break;
                case MsgID.msg_set_clock:
                    on_rsp_set_clock(header, recv);
                    break;
                case MsgID.msg_set_goal:
                    on_rsp_set_goal(header, recv);
                    break;
                case MsgID.msg_set_user_information:
                    on_rsp_set_user_information(header, recv);
                    break;
                case MsgID.msg_set_unit:
                    on_rsp_set_unit(header, recv);
                    break;
                case MsgID.msg_set_sedentary_reminder:
                    on_rsp_set_sedentary_reminder(header, recv);
                    break;
                case MsgID.msg_set_anti_lost_reminder:
                    on_rsp_set_anti_lost_reminder(header, recv);
                    break;
                case MsgID.msg_set_anti_lost_reminder_parameter:
                    on_rsp_set_anti_lost_reminder_parameter(header, recv);
                    break;
                case MsgID.msg_set_hand_right_and_left:
                    on_rsp_set_hand_right_and_left(header, recv);
                    break;
                case MsgID.msg_set_phone_operating_system:
                    on_rsp_set_phone_operating_system(header, recv);
                    break;
                case MsgID.msg_set_notification_reminder_switch:
                    on_rsp_set_notification_reminder_switch(header, recv);
                    break;
                case MsgID.msg_set_heart_rate_alarm:
                    on_rsp_set_heart_rate_alarm(header, recv);
                    break;
                case MsgID.msg_set_heart_rate_monitoring_mode:
                    on_rsp_set_heart_rate_monitoring_mode(header, recv);
                    break;
                case MsgID.msg_set_find_phone_switch:
                    on_rsp_set_find_phone_switch(header, recv);
                    break;
                case MsgID.msg_set_reset:
                    on_rsp_set_reset(header, recv);
                    break;
                case MsgID.msg_set_not_disturb_mode:
                    on_rsp_set_not_disturb_mode(header, recv);
                    break;
                case MsgID.msg_set_ancs_switch:
                    on_rsp_set_ancs_switch(header, recv);
                    break;
                case MsgID.msg_set_aerobic_coach:
                    on_rsp_set_aerobic_coach(header, recv);
                    break;
                case MsgID.msg_set_language:
                    on_rsp_set_language(header, recv);
                    break;
                case MsgID.msg_set_wrist_raise_screen_switch:
                    on_rsp_set_wrist_raise_screen_switch(header, recv);
                    break;
                case MsgID.msg_set_display_brightness:
                    on_rsp_set_display_brightness(header, recv);
                    break;
                case MsgID.msg_set_skin_tone:
                    on_rsp_set_skin_tone(header, recv);
                    break;
                case MsgID.msg_set_blood_pressure_range:
                    on_rsp_set_blood_pressure_range(header, recv);
                    break;
                case MsgID.msg_set_bt_name:
                    break;
                case MsgID.msg_set_sensor_hz:
                    break;
                case MsgID.msg_set_idle_style:
                    break;
                case MsgID.msg_set_sleep_remind:
                    break;
                case MsgID.msg_set_data_grab:
                    break;
                case MsgID.msg_set_blood_mode:
                    break;
                case MsgID.msg_set_sleep:
                    on_rsp_set_sleep(header, recv);
                    break;
                case MsgID.msg_find_device:
                    on_rsp_find_device(header, recv);
                    break;
                case MsgID.msg_set_watch:
                    return false;
                case MsgID.msg_heartbeat:
                    on_rsp_heartbeat(header, recv);
                    return false;
                case MsgID.msg_get_device_info:
                    on_rsp_get_device_info(header, recv);
                    break;
                case MsgID.msg_get_support:
                    on_rsp_get_support(header, recv);
                    break;
                case MsgID.msg_get_device_mac_address:
                    on_rsp_get_device_mac_address(header, recv);
                    break;
                case MsgID.msg_get_device_name_or_model_information:
                    on_rsp_get_device_name_or_model_information(header, recv);
                    break;
                case MsgID.msg_get_device_function_switch_status:
                    on_rsp_get_device_function_switch_status(header, recv);
                    break;
                case MsgID.msg_get_current_heart_rate:
                    on_rsp_get_current_heart_rate(header, recv);
                    break;
                case MsgID.msg_get_current_blood_pressure:
                    on_rsp_get_current_blood_pressure(header, recv);
                    break;
                case MsgID.msg_get_user_configuration:
                    on_rsp_get_user_configuration(header, recv);
                    break;
                case MsgID.msg_get_device_log:
                    on_rsp_get_device_log(header, recv);
                    break;
                case MsgID.msg_get_basic_device_functions:
                    on_rsp_get_basic_device_functions(header, recv);
                    break;
                case MsgID.msg_get_heart_right_pos:
                    break;
                case MsgID.msg_get_display_and_font_size:
                    break;
                case MsgID.msg_get_current_sport_data:
                    break;
                case MsgID.msg_get_history_record_info:
                    break;
                case MsgID.msg_ctrl_find:
                    on_rsp_ctrl_find(header, recv);
                    break;
                case MsgID.msg_ctrl_heart:
                    on_rsp_ctrl_heart(header, recv);
                    break;
                case MsgID.msg_ctrl_blood_pressure_switch:
                    on_rsp_ctrl_blood_pressure_switch(header, recv);
                    break;
                case MsgID.msg_ctrl_blood_pressure_calibration:
                    on_rsp_ctrl_blood_pressure_calibration(header, recv);
                    break;
                case MsgID.msg_ctrl_app_exit:
                    on_rsp_ctrl_app_exit(header, recv);
                    break;
                case MsgID.msg_ctrl_youyang_switch:
                    on_rsp_ctrl_youyang_switch(header, recv);
                    break;
                case MsgID.msg_ctrl_bind_device:
                    on_rsp_ctrl_bind_device(header, recv);
                    break;
                case MsgID.msg_ctrl_unbind_device:
                    on_rsp_ctrl_unbind_device(header, recv);
                    break;
                case MsgID.msg_ctrl_information:
                    on_rsp_ctrl_information(header, recv);
                    break;
                case MsgID.msg_ctrl_data_upload:
                    on_rsp_ctrl_realtime_data_upload(header, recv);
                    break;
                case MsgID.msg_ctrl_query_sampling:
                    on_rsp_ctrl_query_sampling(header, recv);
                    break;
                case MsgID.msg_ctrl_waveform_upload:
                    on_rsp_ctrl_waveform_upload(header, recv);
                    break;
                case MsgID.msg_ctrl_motion_mode_switch:
                    on_rsp_ctrl_motion_mode_switch(header, recv);
                    break;
                case MsgID.msg_ctrl_weather_information:
                    on_rsp_ctrl_weather_information(header, recv);
                    break;
                case MsgID.msg_ctrl_camera_photo:
                    on_rsp_ctrl_camera_photo(header, recv);
                    break;
                case MsgID.msg_ctrl_heart_rate_switch:
                    on_rsp_ctrl_heart_rate_switch(header, recv);
                    break;
                case MsgID.msg_ctrl_blood_oxygen_test_switch:
                    on_rsp_ctrl_blood_oxygen_test_switch(header, recv);
                    break;
                case MsgID.msg_ctrl_respiration_rate_test_switch:
                    on_rsp_ctrl_respiration_rate_test_switch(header, recv);
                    break;
                case MsgID.msg_ctrl_today_weather_information_data:
                    on_rsp_ctrl_weather_information_data(header, recv);
                    break;
                case MsgID.msg_ctrl_tomorrow_weather_infomation_data:
                    break;
                case MsgID.msg_ctrl_health_warnning:
                    break;
                case MsgID.msg_ctrl_power_off_to_travel:
                    break;
                case MsgID.msg_ctrl_measure_temperature:
                    isTempStatusRsp = true;
                    break;
                case MsgID.msg_device_ctrl_find:
                    on_rsp_device_ctrl_find(header, recv);
                    break;
                case MsgID.msg_device_ctrl_anti_lost:
                    on_rsp_device_ctrl_anti_lost(header, recv);
                    break;
                case MsgID.msg_device_ctrl_call:
                    on_rsp_device_ctrl_call(header, recv);
                    break;
                case MsgID.msg_device_ctrl_photo:
                    on_rsp_device_ctrl_photo(header, recv);
                    break;
                case MsgID.msg_device_ctrl_music:
                    on_rsp_device_ctrl_music(header, recv);
                    break;
                case MsgID.msg_sync_data_switch:
                    on_rsp_sync_data_switch(header, recv);
                    break;

                case MsgID.msg_sync_data_motion:
                    on_rsp_sync_data_motion(header, recv);
                    break;

                case MsgID.msg_sync_data_sleep:
                    on_rsp_sync_data_sleep(header, recv);
                    break;
                case MsgID.msg_sync_data_historical_sleep:
                    on_rsp_sync_data_historical_sleep(header, recv);
                    break;
                case MsgID.msg_sync_data_heart:
                    on_rsp_sync_data_heart(header, recv);
                    break;
                case MsgID.msg_sync_data_historical_heart:
                    on_rsp_sync_data_historical_heart(header, recv);
                    break;
                case MsgID.msg_sync_data_blood_pressure:
                    on_rsp_sync_data_blood_pressure(header, recv);
                    break;
                case MsgID.msg_sync_data_historical_blood_pressure:
                    on_rsp_sync_data_historical_blood_pressure(header, recv);
                    break;
                case MsgID.msg_sync_data_app_notify:
                    {
                        // recv[3] = 1 means the device accepts the announced notification. The
                        // content is then encoded and pack 0 sent. A 60 s timer clears the
                        // notification unless a later one has taken its place, so a stalled
                        // transfer does not block the next one.
                        if (recv[3] == 1)//允许发送数据
                        {
                            if (!isBlockRuning && sendNotify != null)
                            {
                                bNotifyContent = Encoding.Unicode.GetBytes(sendNotify.Content);
                                sendC05K1ANotify(0);
                                C05K19Notify accepted = sendNotify;
                                Device.StartTimer(TimeSpan.FromMilliseconds(60000), () =>
                                {
                                    if (sendNotify == accepted)
                                    {
                                        bNotifyContent = null;
                                        sendNotify = null;
                                    }
                                    return false;
                                });
                            }
                        }
                        break;
                    }
                // recv[4] names the pack to send next. When it points past the content,
                // sendC05K1ANotify finishes the notification and schedules the next one.
                case MsgID.msg_sync_data_app_notify_data:
                    {
                        if (recv[3] == 1)
                        {
                            sendC05K1ANotify(recv[4]);
                        }
                        break;
                    }
                case MsgID.msg_sync_data_delete_motion:
                    on_rsp_sync_data_delete_motion(header, recv);
                    break;
                case MsgID.msg_sync_data_delete_sleep:
                    on_rsp_sync_data_delete_sleep(header, recv);
                    break;
                case MsgID.msg_sync_data_delete_heart:
                    on_rsp_sync_data_delete_heart(header, recv);
                    break;
                case MsgID.msg_sync_data_delete_blood_pressure:
                    on_rsp_sync_data_delete_blood_pressure(header, recv);
                    break;
                case MsgID.msg_sync_data_delete_historical:
                    on_rsp_sync_data_delete_historical(header, recv);
                    break;
                case MsgID.msg_device_upload_smc:
                    on_rsp_device_upload_smc(header, recv);
                    break;
                case MsgID.msg_device_upload_heart:
                    on_rsp_device_upload_heart(header, recv);
                    break;
                case MsgID.msg_device_upload_blood_oxygen:
                    on_rsp_device_upload_blood_oxygen(header, recv);
                    break;
                case MsgID.msg_device_upload_blood_pressure:
                    on_rsp_device_upload_blood_pressure(header, recv);
                    break;
                case MsgID.msg_device_upload_photo_wave:
                    on_rsp_device_upload_photo_wave(header, recv);
                    break;
                case MsgID.msg_device_upload_ecg_wave:
                    on_rsp_device_upload_ecg_wave(header, recv);
                    break;
                case MsgID.msg_device_upload_motion_mode:
                    on_rsp_device_upload_motion_mode(header, recv);
                    break;
                case MsgID.msg_device_upload_motion_today:
                    break;
                case MsgID.msg_device_upload_breathe:
                    on_rsp_device_upload_breathe(header, recv);
                    break;
                case MsgID.msg_device_upload_sensor:
                    on_rsp_device_upload_sensor(header, recv);
                    break;
                case MsgID.msg_device_upload_ambient_light:
                    on_rsp_device_upload_ambient_light(header, recv);
                    break;
                case MsgID.msg_device_upload_miscel:
                    on_rsp_device_upload_miscel(header, recv);
                    break;
                case MsgID.msg_device_upload_temperature:
                    on_rsp_device_upload_temperature(header, recv);
                    // The acknowledgement is sent even when the upload was dropped by the 2 s
                    // limit.
                    on_rsp_common(6, 11);//发送应答
                    break;
                case MsgID.msg_history_get_data_by_type:
                    break;
                case MsgID.msg_history_get_data_by_index:
                    break;
                case MsgID.msg_history_get_data_by_timestamp:
                    break;
                case MsgID.msg_history_send_data:
                    break;
                case MsgID.msg_history_send_chk:
                    break;
                case MsgID.msg_history_del_by_index:
                    break;
                case MsgID.msg_history_del_by_timestamp:
                    break;
                // Both clock cases drive the watch-face upload: the info reply starts or resumes
                // streaming, and the data reply lists ranges to resend or ends the upload.
                case MsgID.msg_clock_info:
                    on_rsp_clock_info(header, recv);
                    break;
                case MsgID.msg_clock_data:
                    {
                        on_rsp_clock_data(header, recv);
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }
    }
}
