/*
 * Settings page of the app: it opens sub-pages and toggles three device features over the
 * JHProtocol link. The constructor loads the stored Setting row from SqliteUtil and copies its
 * flags into the switch cells. Tapping a cell flips its On value. The matching Changed handler
 * sends the command to the device and polls a response flag every two seconds. Only when the
 * device confirms is the new value written back into the shared setting object and saved. Most
 * actions first check JHProtocol.Current().btConnect and show a NoConnection alert when the device
 * is not connected.
 */
using System;
using System.Timers;
using Briteren.Protocol;
using Briteren.Resources;
using Mvvmicro;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinePage : ContentPage
    {
        /// <summary>
        /// Set to the most recently constructed page so other code can reach it without a
        /// reference.
        /// </summary>
        public static MinePage Instance;

        /// <summary>
        /// True between OnAppearing and OnDisappearing.
        /// </summary>
        public bool isAppear = false;
        /// <summary>
        /// Shared by all three Changed handlers; each changes only its own field before saving the
        /// whole row.
        /// </summary>
        public Setting setting = null;

        public MinePage()
        {
            // Set before InitializeComponent so that XAML bindings resolve against the view model
            // from the start.
            BindingContext = Container.Default.Get<MineViewModel>();

            InitializeComponent();

            var motionLight = SqliteUtil.Current.QueryMotionLight();

            Instance = this;

            // The cells start from stored values, not from the device's current state.
            setting = SqliteUtil.Current.QuerySetting();
            FindDeviceCell.On = setting.FindDevice;
            MotionLightCell.On = setting.MotionLight;
            LongSiteCell.On = setting.LongSite;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;
            try
            {
                // Registers this page as the protocol's active page while it is shown.
                JHProtocol.Current().activePage = this;
                // Stops the phone's find-phone vibration as soon as the user returns to this page.
                if (JHProtocol.Current().isFindPhoneVib)
                {
                    Vibration.Cancel();
                    JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Feature not supported on device

            }

            catch (Exception ex)
            {
                // Other error has occurred.

            }
            // When connected, asks the protocol to check the link, passing 3. When not connected,
            // the sport page's autoConnect is tried, but only if that page already exists.
            if (JHProtocol.Current().btConnect)
            {
                JHProtocol.Current().check_conn(3);
            }
            else
            {
                if(DoSportPage.Instance != null)
                    DoSportPage.Instance.autoConnect();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
        }

        /// <summary>
        /// Acts as a connect or disconnect button depending on the current link state.
        /// </summary>
        async void Device_Tapped(object sender, EventArgs e)
        {
            if (!JHProtocol.Current().btConnect)
            {
                // Clears the sport page's self-disconnect flag before the user picks a device to
                // connect to.
                DoSportPage.Instance.isSelfDisconnected = false;
                await Navigation.PushAsync(new DeviceList(App.GetAdapter()));
            }
            else
            {
                // Disconnecting asks for confirmation first. Cancelling leaves the link untouched.
                var answer = await DisplayAlert(null, Resource.Disconnect, Resource.OK, Resource.No);
                if (answer)
                {
                    JHProtocol.Current().send_unbind_device();
                }
            }
        }

        void Unit_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new UnitPage());
        }

        void Goal_Tapped(object sender, EventArgs e)
        {
            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            // Registers a factory for the view model before the page is created, so SetGoal can
            // obtain it from the container.
            Container.Default.Register<SetGoalViewModel>(c => new SetGoalViewModel(), false);
            Navigation.PushAsync(new SetGoal());
        }

        void HeartRate_Tapped(object sender, EventArgs e)
        {
            // Only the connection check is made here; when connected, nothing further happens.
            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
        }

        void Personal_Tapped(object sender, EventArgs e)
        {
            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            Container.Default.Register<SetUserInfoViewModel>(c => new SetUserInfoViewModel(), false);
            Navigation.PushAsync(new SetUserInfo());
        }

        void Sleep_Tapped(object sender, EventArgs e)
        {
            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            Navigation.PushAsync(new SetSleepPage());
        }

        void Notify_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new NotifyAppPage());
        }

        void NotifySwtich_Tapped(object sender, EventArgs e)
        {
            // Opening the notification settings is left to the platform's INotifySwitchService
            // implementation.
            INotifySwitchService service = DependencyService.Get<INotifySwitchService>();
            service.OpenNotifySwitch();
        }

        void HeartGap_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SetHeartGapPage());
        }

        void UserServ_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new UserServPriv());
        }

        /// <summary>
        /// Sends the find-device command, then polls every two seconds. If the response flag is
        /// still false, it resends and keeps polling. Example: with no reply at all, ticks 1 to 3
        /// resend and return true. Tick 4 resends, sees trytimes 4 &gt; 3 and stops. That is five
        /// sends over about eight seconds, and the value is never saved.
        /// </summary>
        void OnFindDeviceCellChanged(object sender, EventArgs e)
        {
            var trytimes = 0;

            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            JHProtocol.Current().sendC01K1EFindDevice(FindDeviceCell.On);
            // Returning true from this callback keeps the timer running; returning false stops it.
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                if (JHProtocol.Current().btConnect)
                {
                    if (!JHProtocol.Current().isFindDeviceRsp)
                    {
                        trytimes++;
                        // The resend is posted to the main thread and reads FindDeviceCell.On at
                        // that time, so a later toggle is what gets sent.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            JHProtocol.Current().sendC01K1EFindDevice(FindDeviceCell.On);
                        });
                        if (trytimes > 3) return false;
                        return true;
                    }
                    if (JHProtocol.Current().isFindDeviceRsp)
                    {
                        // Persisted only after the device confirms. A disconnect during polling
                        // stops the timer without saving.
                        setting.FindDevice = FindDeviceCell.On;
                        SqliteUtil.Current.UpdateSetting(setting);
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// Only flips the cell. Sending and saving are done by OnFindDeviceCellChanged, not here.
        /// </summary>
        void OnFindDeviceCellTapped(object sender, EventArgs e)
        {
            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            FindDeviceCell.On = !FindDeviceCell.On;
        }

        /// <summary>
        /// Same send, poll and confirm cycle as OnFindDeviceCellChanged, using the motion light
        /// command and isMotionLightRsp.
        /// </summary>
        void OnMotionLightCellChanged(object sender, EventArgs e)
        {
            var trytimes = 0;

            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            JHProtocol.Current().sendC01K13MotionLight(MotionLightCell.On);
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                if (JHProtocol.Current().btConnect)
                {
                    if (!JHProtocol.Current().isMotionLightRsp)
                    {
                        trytimes++;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            JHProtocol.Current().sendC01K13MotionLight(MotionLightCell.On);
                        });
                        // Stops after the fourth unanswered tick, when trytimes exceeds 3.
                        if (trytimes > 3) return false;
                        return true;
                    }
                    if (JHProtocol.Current().isMotionLightRsp)
                    {
                        // Writes back the whole setting row, including the other two flags as
                        // currently held in memory.
                        setting.MotionLight = MotionLightCell.On;
                        SqliteUtil.Current.UpdateSetting(setting);
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// Only flips the cell. Sending and saving are done by OnMotionLightCellChanged.
        /// </summary>
        void OnMotionLightCellTapped(object sender, EventArgs e)
        {
            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            MotionLightCell.On = !MotionLightCell.On;
        }

        /// <summary>
        /// Same send, poll and confirm cycle as the other two Changed handlers, using the long-site
        /// command and isLongSiteRsp.
        /// </summary>
        void OnLongSiteCellChanged(object sender, EventArgs e)
        {
            var trytimes = 0;

            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            JHProtocol.Current().sendC01K05LongSite(LongSiteCell.On);
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                if (JHProtocol.Current().btConnect)
                {
                    if (!JHProtocol.Current().isLongSiteRsp)
                    {
                        trytimes++;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            JHProtocol.Current().sendC01K05LongSite(LongSiteCell.On);
                        });
                        if (trytimes > 3) return false;
                        return true;
                    }
                    // At this point a response has arrived, so this check always passes.
                    if (JHProtocol.Current().isLongSiteRsp)
                    {
                        setting.LongSite = LongSiteCell.On;
                        SqliteUtil.Current.UpdateSetting(setting);
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// Only flips the cell. Sending and saving are done by OnLongSiteCellChanged.
        /// </summary>
        void OnLongSiteCellTapped(object sender, EventArgs e)
        {
            if (!JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            LongSiteCell.On = !LongSiteCell.On;
        }
    }
}
