/*
 * Stores activity goals as a SQLite row; the constructor presets defaults that stay until other
 * values are assigned.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{
    public class C01K02Goal
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt16 Step { get; set; }
        //Unit 10 Cal
        public UInt16 Kcal { get; set; }
        //Unit 10M
        public UInt16 Dis { get; set; }
        public UInt16 Min { get; set; }
        public byte Sleep { get; set; }
        public C01K02Goal()
        {
            Min = 60;
            // In 10 m units, 3500 stands for 35,000 m.
            Dis = 3500;
            Step = 5000;
            // In 10 Cal units, 200 stands for 2,000 Cal.
            Kcal = 200;
            Sleep = 7;
        }
        
    }
}
