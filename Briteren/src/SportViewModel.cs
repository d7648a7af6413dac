/*
 * Reads a day's data from SqliteUtil.Current each time a property is read and keeps no copy;
 * changing Date or calling Update makes bindings read Day and Sports again.
 */
using System;
using System.Collections.Generic;
using Briteren.Protocol;
using Mvvmicro;

namespace Briteren
{
    /// <summary>
    /// One day's figures (Date is yyyyMMdd): its Health totals and its hourly Sport rows.
    /// </summary>
    public class SportViewModel : ViewModelBase
    {
        public SportViewModel(uint date)
        {
            this.date = date;
        }

        uint date;

        public uint Date
        {
            get { return date; }
            set
            {
                if (this.Set(ref date, value, nameof(Date)).HasChanged) { Update(); }
            }
        }

        public HealthListViewModel Day
        {
            get
            {
                // A day with no stored Health row shows as an empty Health carrying only the date,
                // so Day is never null.
                return new HealthListViewModel(SqliteUtil.Current.QueryHealth(date) ?? new Health { Date = date });
            }
        }

        public List<Sport> Sports
        {
            get
            {
                return SqliteUtil.Current.QuerySports(date);
            }
        }

        public void Update()
        {
            RaiseProperty(nameof(Day));
            RaiseProperty(nameof(Sports));
        }
    }
}
