/*
 * Lets the user pick a date range for HomeViewModel.Instacne. The start picker's minimum date
 * comes from the date of the record returned by SqliteUtil.Current.QueryHealthFirst, and both
 * pickers are capped at the current time. On OK, the chosen dates are packed into yyyymmdd uints
 * and stored with a display label, then the page is popped and the model is refreshed. The Recent
 * button sets both bounds to zero instead.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatePickerPage : ContentPage
    {
        public DatePickerPage()
        {
            InitializeComponent();


            Briteren.Protocol.Health h = SqliteUtil.Current.QueryHealthFirst();
            if (h != null) {
                // Date holds a packed yyyymmdd integer, so 20210315 splits into year 2021, month 3
                // and day 15.
                double year = (int)h.Date / 10000;
                double month = (int)(h.Date % 10000) / 100;
                double day = (int)(h.Date % 100);
                // A zero date would split into year 0, which DateTime rejects.
                if (h.Date == 0)
                    startDatePicker.MinimumDate = new System.DateTime(2021, 2, 17); 
                else
                    startDatePicker.MinimumDate = new System.DateTime((int)year, (int)month, (int)day); 
            } else {
                startDatePicker.MinimumDate = new System.DateTime(2021, 2, 17); //取消显示1月1日
            }
            startDatePicker.MaximumDate = endDatePicker.MaximumDate = System.DateTime.Now;

        }
        private void OnDateSelected(object sender, DateChangedEventArgs args)
        {
        }
        void OnSwitchToggled(object sender, ToggledEventArgs args)
        {
        }

        void OnOKButtonClicked(object sender, EventArgs e)
        {
            DateTime startDate = startDatePicker.Date;
            DateTime endDate = endDatePicker.Date;
            
            // This is the reverse of the constructor's split: 2021-03-05 packs to 20210305.
            uint start = (uint)(startDate.Year * 10000 + startDate.Month * 100 + startDate.Day);
            uint end = (uint)(endDate.Year * 10000 + endDate.Month * 100 + endDate.Day);


            HomeViewModel.Instacne._start = start;
            HomeViewModel.Instacne._end = end;
            HomeViewModel.Instacne.DateLabel = startDate.ToString("yyyy/MM/dd") + "-" + endDate.ToString("yyyy/MM/dd");

            // PopAsync is not awaited, so Update runs while the pop is still starting.
            Navigation.PopAsync();
            HomeViewModel.Instacne.Update();
        }

        void OnRecentButtonClicked(object sender, EventArgs e)
        {
            // A zero for both bounds goes with the Recent label rather than an actual date range.
            HomeViewModel.Instacne._start = HomeViewModel.Instacne._end = 0;
            HomeViewModel.Instacne.DateLabel = Briteren.Resources.Resource.Recent;

            Navigation.PopAsync();
            HomeViewModel.Instacne.Update();
        }
    }
}
