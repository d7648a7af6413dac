/*
 * Stores today's movement totals as one SQLite row: steps plus distance, calories and minutes in
 * their noted units, each a 16-bit value.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{
    public class C06K0CTodayMove
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt16 Step { get; set; }
        //Unit 10 M
        public UInt16 Distance { get; set; }
        //Unit 10 Cal
        public UInt16 Kcal { get; set; }
        //Unit M
        public UInt16 Min { get; set; }
    }
}
