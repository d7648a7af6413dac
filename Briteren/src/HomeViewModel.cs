using System;
using System.Collections.Generic;
using System.Linq;
using Briteren.Protocol;
using Mvvmicro;

namespace Briteren
{
    /// <summary>
    /// The home list: the latest days, or the days between _start and _end (yyyyMMdd) once
    /// DatePickerPage has set them; both 0 means the latest days.
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        public static HomeViewModel Instacne;

        public uint _start = 0;
        public uint _end = 0;

        public HomeViewModel()
        {
            Instacne = this;
        }

        string dateLabel = Briteren.Resources.Resource.Recent;

        public string DateLabel
        {
            get { return dateLabel; }
            set { this.Set(ref dateLabel, value, nameof(DateLabel)); }
        }

        public IEnumerable<HealthListViewModel> Healths
        {
            get
            {
                var items = (_start == 0 && _end == 0)
                    ? SqliteUtil.Current.QueryHealths(30, 0)
                    : SqliteUtil.Current.QueryHealthsByDate(_start, _end);
                return items.Select(x => new HealthListViewModel(x)).ToList();
            }
        }

        public void Update()
        {
            RaiseProperty(nameof(Healths));
        }
    }
}
