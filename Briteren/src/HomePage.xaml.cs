/*
 * Home tab page that lists health entries and keeps the watch data current. Each time it appears
 * it makes itself the protocol's active page and stops any find-phone vibration. If the link is
 * up, it requests history move data after 2 seconds, with one retry, and syncs the time; otherwise
 * it asks DoSportPage to reconnect. It then recalculates health data and refreshes both view
 * models, now and again 7 seconds later. Tapping a list entry opens SportPage for that entry's
 * date.
 */
using System;

using Xamarin.Forms;
using Microcharts.Forms;
using Briteren.Protocol;
using Xamarin.Essentials;
using Microcharts;
using SkiaSharp;

namespace Briteren
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Assigned by every constructor, so it refers to the most recently built HomePage; the
        /// retry timer reads it rather than this.
        /// </summary>
        public static HomePage Instance;

        /// <summary>
        /// True between OnAppearing and OnDisappearing; the retry timer checks it.
        /// </summary>
        public bool isAppear = false;

        public HomePage()
        {
            BindingContext = Mvvmicro.Container.Default.Get<HomeViewModel>();
            InitializeComponent();
            Instance = this;
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var item = e.Item as HealthListViewModel;
            if (null != item)
            {
                // overwrite is false, so a view model already registered keeps its factory; the
                // page is then given the tapped date.
                Mvvmicro.Container.Default.Register<SportViewModel>(c => new SportViewModel(item.model.Date), overwrite: false);
                SportPage page = new SportPage();
                page.Date = item.model.Date;
                await Navigation.PushAsync(page);
                //取消选中
                var listView = (ListView)sender;
                listView.SelectedItem = null;
            }
        }

        ~HomePage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only exceptions raised by the active-page and vibration steps are swallowed here;
            // later protocol calls are outside the try.
            try
            {
                JHProtocol.Current().activePage = this;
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
            isAppear = true;
            if (JHProtocol.Current().btConnect)
            {
                // 同步历史活动数据
                Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                {
                    JHProtocol.Current().sendC05K01MoveData();
                    // This retry fires 6 seconds after appearing. It resends only if the page is
                    // still shown and the history response flag is still unset.
                    Device.StartTimer(new TimeSpan(0, 0, 4), () =>
                    {
                        if (Instance.isAppear && !JHProtocol.Current().isHistoryMoveDataRsp)
                        {
                            JHProtocol.Current().sendC05K01MoveData();
                        }
                        // Returning false makes each timer one-shot.
                        return false;
                    });
                    return false;
                });
                // 同步时间
                JHProtocol.Current().sendC01K00Time();
            }
            else
            {
                if (null != DoSportPage.Instance)
                    DoSportPage.Instance.autoConnect();
            }
            // 计算健康数据
            JHProtocol.Current().calculateHealth();
            DoSportViewModel.Instacne.Update();
            HomeViewModel.Instacne.Update();
            // 7秒后再计算一次健康数据
            Device.StartTimer(TimeSpan.FromMilliseconds(7000), () =>
            {
                JHProtocol.Current().calculateHealth();
                DoSportViewModel.Instacne.Update();
                HomeViewModel.Instacne.Update();
                return false;
            });

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
        }

        void RL_TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            this.Navigation.PushAsync(new DatePickerPage());
        }

        void ReqHistory_TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // Same target as the tap handler above: both open a new DatePickerPage.
            this.Navigation.PushAsync(new DatePickerPage());
        }
    }
}
