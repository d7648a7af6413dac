/*
 * Page that starts a body-temperature measurement on the watch and shows its progress through a
 * TempViewModel binding context. The `isAppear` flag is kept in step with the page's visibility.
 * The timed alert checks this flag, so it is shown only on a visible page. Each appearance makes
 * this page the protocol's active page and stops any find-phone vibration still running.
 */
using System;
using Microcharts;
using SkiaSharp;


using Xamarin.Forms;
using Xamarin.Essentials;
using Briteren.Protocol;

namespace Briteren
{
    public partial class TemperaturePage : ContentPage
    {
        /// <summary>
        /// True only between OnAppearing and OnDisappearing; read by the delayed wear-watch alert.
        /// </summary>
        public bool isAppear = false;

        /// <summary>
        /// Last constructed page.
        /// </summary>
        public static TemperaturePage Instance;

        public TemperaturePage()
        {
            InitializeComponent();
            Instance = this;

            BindingContext = new TempViewModel();
        }

        ~TemperaturePage()
        {

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;

            try
            {
                // Registers this page as the protocol's current page each time it is shown.
                JHProtocol.Current().activePage = this;
                if (JHProtocol.Current().isFindPhoneVib)
                {
                    Vibration.Cancel();
                    JHProtocol.Current().isFindPhoneVib = false;
                }

            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on all devices
            }
            catch (Exception)
            {
                // Other error has occurred.
            }

            // Only runs when a DoSportPage has been built and its static Instance is set.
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
            var model = (TempViewModel)BindingContext;

            model.StartProgress();

            if (JHProtocol.Current().btConnect)
            {
                JHProtocol.Current().sendC03K17TempStatus(1);

                // A one-shot retry: the callback returns false, so the start command is resent at
                // most once, after 2 seconds, and only if no status response has arrived by then.
                Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!JHProtocol.Current().isTempStatusRsp)
                        {
                            JHProtocol.Current().sendC03K17TempStatus(1);
                        }
                    });

                    return false;
                });

                // After the view model's full measurement time, the user is asked to wear the
                // watch if no temperature upload has arrived and the page is still showing.
                Device.StartTimer(new TimeSpan(0, 0, TempViewModel.totalSecs), () =>
                {
                    if (isAppear && !JHProtocol.Current().isTempUpload)
                    {
                        DisplayAlert(Briteren.Resources.Resource.WearWatch, Briteren.Resources.Resource.Yes, Briteren.Resources.Resource.OK);
                    }
                    
                    return false;
                });
            }
            else
            {
                DisplayAlert(Briteren.Resources.Resource.NoConnection, null, Briteren.Resources.Resource.OK);
            }
        }
    }
}
