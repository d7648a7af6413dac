/*
 * Stores app-level switches and a heart gap byte in one SQLite row; the constructor turns every
 * switch off and sets the gap to 30.
 */
using SQLite;

namespace Briteren.Protocol
{
    public class Setting
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool FindDevice { get; set; }

        public bool MotionLight { get; set; }

        public bool LongSite { get; set; }

        public bool Sleep { get; set; }

        public bool HeartOn { get; set; } 

        public byte HeartGap { get; set; }

        public bool Agree { get; set; }

        public Setting()
        {
            // The chained assignment sets both MotionLight and FindDevice to false.
            MotionLight = FindDevice = false;
            LongSite = false;
            Sleep = false;
            HeartOn = false;
            HeartGap = 30;
            Agree = false;
        }
    }
}
