using SQLite;
using System;

namespace Briteren.Protocol
{
    /// <summary>
    /// One day's totals (Date is yyyyMMdd) with that day's goals; Distance is in 10 m and Kcal in
    /// 10 Cal units, as the device sends them.
    /// </summary>
    public class Health
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt32 Date { get; set; }
        public UInt16 TotalMin { get; set; }
        public UInt16 Step { get; set; }
        public UInt16 Distance { get; set; }
        public UInt16 Kcal { get; set; }
        public UInt16 TotalMinGoal { get; set; }
        public UInt16 StepGoal { get; set; }
        public UInt16 DistanceGoal { get; set; }
        public UInt16 KcalGoal { get; set; }
    }
}
