/*
 * Heart-rate page bound to HeartIosViewModel that refreshes the model on every appearance and runs
 * the same measurement flow as HeartPage. Starting a measurement sends the heart status command,
 * resends it once after two seconds if no response flag is set, and later asks the user to wear
 * the watch if no upload arrived. Its date, history and today handlers do nothing. Three other
 * buttons push new heart, temperature and sleep pages onto the navigation stack.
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
    public partial class HeartPageIos : ContentPage
    {
        /// <summary>
        /// Holds the last constructed page.
        /// </summary>
        public static HeartPageIos Instance;

        /// <summary>
        /// Set in OnAppearing and cleared in OnDisappearing; the delayed wear-watch alert reads it
        /// so no popup shows once the page is hidden.
        /// </summary>
        public bool isAppear = false;
        public HeartPageIos()
        {

            InitializeComponent();

            Instance = this;
            BindingContext = new HeartIosViewModel();
        }

        ~HeartPageIos()
        {
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;
            HeartIosViewModel sm = (HeartIosViewModel)BindingContext;
            // Update runs before the protocol steps, so the data refreshes even if those steps
            // throw.
            sm.Update();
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
            // Calls autoConnect on the last constructed DoSportPage, if one exists.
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
            if (JHProtocol.Current().btConnect == true)
            {
                HeartIosViewModel vm = (HeartIosViewModel)BindingContext;
                vm.StartProgress();
                JHProtocol.Current().sendC03K01HeartStatus(1);
                // One-shot timer: after two seconds, if isHeartStatusRsp is still false, the
                // command is sent exactly one more time.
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
                // Cleared first so the totalSecs check only counts an upload flagged during this
                // measurement.
                JHProtocol.Current().isHeartUpload = false;
                Device.StartTimer(new TimeSpan(0, 0, HeartIosViewModel.totalSecs), () =>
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
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
            }
        }
        /// <summary>
        /// Picking a date, tapping history and the today button change nothing on this page.
        /// </summary>
        void OnDateSelected(object sender, DateChangedEventArgs args)
        {
        }

        private void His_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 回到今天按钮
        /// </summary>
        private void BtnToday_Clicked(object sender, EventArgs e)
        {
        }

        private void BtnHeart_Clicked(object sender, EventArgs e)
        {
            // Each tap pushes a new page instance, and HeartPage's constructor also replaces
            // HeartPage.Instance.
            Navigation.PushAsync(new HeartPage());
        }

        private void BtnTemp_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TemperaturePage());
        }

        private void BtnSleep_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SleepPage());
        }
    }
}
