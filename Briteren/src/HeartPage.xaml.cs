/*
 * Shows heart-rate data for the day chosen in HeartDatePicker and starts live measurements on the
 * connected watch. Picking a day or tapping the today button writes the date to
 * HeartViewModel.Instance and calls Update, while the history tap opens HeartDetailPage for that
 * day. A measurement sends the heart status command and resends it once after two seconds if
 * isHeartStatusRsp is still false. After HeartViewModel.totalSecs it asks the user to wear the
 * watch if no upload arrived.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Briteren.Resources;
using Xamarin.Essentials;
using Briteren.Protocol;
using Mvvmicro;
using Microcharts;

namespace Briteren
{
    public partial class HeartPage : ContentPage
    {
        /// <summary>
        /// Holds the last constructed page.
        /// </summary>
        public static HeartPage Instance;

        /// <summary>
        /// True only between OnAppearing and OnDisappearing; the delayed alert in BtnStart_Clicked
        /// checks it so a hidden page shows no popup.
        /// </summary>
        public bool isAppear = false;
        public HeartPage()
        {

            InitializeComponent();

            Instance = this;
            BindingContext = new HeartViewModel();
            // Starts hidden; OnAppearing sets it by comparing the picker date with today.
            btnToday.IsVisible = false;
        }

        ~HeartPage()
        {
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;
            try
            {
                JHProtocol.Current().activePage = this;
                if (JHProtocol.Current().isFindPhoneVib)
                {
                    Vibration.Cancel();
                    JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch (FeatureNotSupportedException)
            {

            }
            catch (Exception)
            {

            }
            // Comparing formatted strings matches on calendar day only, so the time of day in
            // either value does not matter; the button shows only when another day is picked.
            if (HeartDatePicker.Date.ToString("yyyy/MM/dd").Equals(DateTime.Now.ToString("yyyy/MM/dd")))
            {
                btnToday.IsVisible = false;
            }
            else
            {
                btnToday.IsVisible = true;
            }
            // Calls autoConnect on the last constructed DoSportPage each time this page appears,
            // if one exists.
            if (DoSportPage.Instance != null)
                DoSportPage.Instance.autoConnect();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
        }

        private void BtnStart_Clicked(object sender, EventArgs e)
        {
            if(JHProtocol.Current().btConnect == true)
            {
                HeartViewModel vm = (HeartViewModel)BindingContext;
                vm.StartProgress();
                JHProtocol.Current().sendC03K01HeartStatus(1);
                // Returning false makes this timer fire once, so after two seconds the command is
                // resent at most one time.
                Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (JHProtocol.Current().isHeartStatusRsp == false)
                        {
                            JHProtocol.Current().sendC03K01HeartStatus(1);
                        }
                    });
                    return false;
                });
                // Cleared before the timer starts so that the check below sees only uploads
                // flagged after this point.
                JHProtocol.Current().isHeartUpload = false;
                Device.StartTimer(new TimeSpan(0, 0, HeartViewModel.totalSecs), () =>
                {
                    // After totalSecs with no upload, the user is told to wear the watch, but only
                    // while this page is still visible.
                    if (isAppear == true && JHProtocol.Current().isHeartUpload == false)
                    {
                        DisplayAlert(Resource.WearWatch, null, Resource.OK);
                    }
                    return false;
                });
            }
            else
            {
                DisplayAlert(Resource.NoConnection,null, Resource.OK);
            }
        }
        void OnDateSelected(object sender, DateChangedEventArgs args)
        {
            // Same day-only check as OnAppearing, so the today button hides again when today is
            // picked.
            if (HeartDatePicker.Date.ToString("yyyy/MM/dd").Equals(DateTime.Now.ToString("yyyy/MM/dd")))
            {
                btnToday.IsVisible = false;
            }
            else
            {
                btnToday.IsVisible = true;
            }
            HeartViewModel.Instance.HeartDate = HeartDatePicker.Date;
            HeartViewModel.Instance.Update();
        }

        private void His_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            DateTime t = HeartDatePicker.Date;
            // Packs the date into a yyyyMMdd number: year times 10000, plus month times 100, plus
            // day; for example, month 12 and day 31 add 1200 + 31 = 1231.
            uint date = (uint)(t.Year * 10000 + t.Month * 100 + t.Day);
            Navigation.PushAsync(new HeartDetailPage(date));
        }
        /// <summary>
        /// 回到今天按钮
        /// </summary>
        private void BtnToday_Clicked(object sender, EventArgs e)
        {
            // Resets the picker to now and refreshes the view model directly, keeping the same
            // steps as OnDateSelected.
            HeartDatePicker.Date = DateTime.Now;
            HeartViewModel.Instance.HeartDate = HeartDatePicker.Date;
            HeartViewModel.Instance.Update();
        }
    }
}
