/*
 * Stores one live movement sample as a SQLite row, holding steps, distance, calories, minutes,
 * heart, speed and GPS position. CopyVal refreshes an existing instance's readings from another
 * sample.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{
    public class C06K06RealTimeMove
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt32 StartTime { get; set; }
        public UInt16 Step { get; set; }
        //Unit 10 M
        public UInt16 Distance { get; set; }
        //Unit 10 Cal
        public UInt16 Kcal { get; set; }
        //Unit M
        public UInt16 Min { get; set; }
        public byte Heart { get; set; }
        //Avg Heart
        public byte AvgHeart { get; set; }
        //Unit M/s
        public byte Speed { get; set; }
        //GPS
        public double Lat { get; set; }
        //GPS
        public double Lng { get; set; }

        public C06K06RealTimeMove() { }

        /// <summary>
        /// Copies every reading except Id and StartTime, so the target keeps its row key and start
        /// time; a null val throws.
        /// </summary>
        public void CopyVal(C06K06RealTimeMove val)
        {
            Step = val.Step;
            Distance = val.Distance;
            Kcal = val.Kcal;
            Min = val.Min;
            Heart = val.Heart;
            AvgHeart = val.AvgHeart;
            Speed = val.Speed;
            Lat = val.Lat;
            Lng = val.Lng;                
        }
    }
}
