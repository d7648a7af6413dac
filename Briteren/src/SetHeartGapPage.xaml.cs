/*
 * Settings page for heart measurement: whether it is on, and its interval of 2 to 60 minutes. The
 * constructor fills the cells from the stored SQLite setting. OK validates the interval and sends
 * it through JHProtocol if connected. A 2-second timer then polls for the response flag and
 * resends. Once the response arrives, the stored setting is updated.
 */
using System;
using Briteren.Protocol;
using Briteren.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Briteren {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetHeartGapPage : ContentPage {

        public static SetHeartGapPage Instance;


        public bool isAppear = false;
        public Protocol.Setting setting = null;

        public SetHeartGapPage() {
            InitializeComponent();
            Instance = this;
            // The returned setting object is kept and later updated in place and written back when
            // the device confirms.
            setting = SqliteUtil.Current.QuerySetting();
            HeartOnCell.On = setting.HeartOn;
            HeartGapCell.Text = setting.HeartGap.ToString();
            HeartGapCell.Label = Resource.HeartGap + "(2-60" + Resource.Minute + ")";
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            try {
                // Registers this page as the protocol's active page and stops any running
                // find-phone vibration; unsupported-feature and other exceptions are silently
                // ignored.
                JHProtocol.Current().activePage = this;
                if (JHProtocol.Current().isFindPhoneVib) {
                    Xamarin.Essentials.Vibration.Cancel();
                    JHProtocol.Current().isFindPhoneVib = false;
                }
            } catch (FeatureNotSupportedException) {
                // Feature not supported on device
            } catch (Exception e) {
                // general
            }
        }
        protected override void OnDisappearing() {
            base.OnDisappearing();
            isAppear = false;
        }

        private void OnGapCompleted(object sender, EventArgs e) {
            uint gap;
            // Only warns on a non-numeric or out-of-range entry such as 1 or 61; the text stays as
            // typed.
            if(!uint.TryParse(HeartGapCell.Text, out gap) || gap>60 || gap<2) {
                Device.BeginInvokeOnMainThread(()=>DisplayAlert("", Resource.InvalidValue, Resource.OK));
            }
        }

        private void OnOKButtonClicked(object sender, EventArgs e) {
            try {
                // Throws on non-numeric text, which the catch below reports; the range check makes
                // the later byte cast lossless.
                uint gap = Convert.ToUInt32(HeartGapCell.Text);
                if (gap < 2 || gap > 60) {
                    Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.InvalidValue, Resource.OK));
                    return;
                }
                int trytimes = 0;
                if (JHProtocol.Current().btConnect) {
                    JHProtocol.Current().sendC01K0CHeartMeasure(HeartOnCell.On, (byte)gap);
                }
                else {
                    DisplayAlert(Resource.NoConnection,null,Resource.OK);
                    return;
                }
                // Each tick with no response resends and counts: ticks at 2, 4 and 6 seconds
                // resend with trytimes 1 to 3, and the fourth tick resends and then alerts, so at
                // most five sends. A lost connection stops the timer silently.
                Device.StartTimer(new TimeSpan(0, 0, 2), () => {
                    if (JHProtocol.Current().btConnect) {
                        if (!JHProtocol.Current().isSetHeartMeasureRsp) {
                            trytimes++;
                            Device.BeginInvokeOnMainThread(() => {
                                JHProtocol.Current().sendC01K0CHeartMeasure(HeartOnCell.On, (byte)gap);
                            });
                            if (trytimes > 3) {
                                Device.BeginInvokeOnMainThread(() => DisplayAlert(Resource.HeartGap, Resource.SendFail, Resource.OK));
                                return false;
                            }
                            return true;
                        }
                        else {
                            // Persisted only after the device confirms, so a failed send leaves
                            // the stored setting unchanged.
                            setting.HeartGap = (byte)gap;
                            setting.HeartOn = HeartOnCell.On;
                            SqliteUtil.Current.UpdateSetting(setting);
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                });
            }
            catch (Exception ex) {
                Device.BeginInvokeOnMainThread(()=>DisplayAlert("", Resource.HasZeroVal + ex.Message, Resource.OK));
                return;
            }
            // Runs right after the timer starts, so the page closes before any response arrives.
            Navigation.PopAsync();
        }

        private void OnHeartOnCellChanged(object sender, ToggledEventArgs e) {

        }

        private void OnHeartOnCellTapped(object sender, EventArgs e) {
            // Toggling is allowed only while connected.
            if (!JHProtocol.Current().btConnect) {
                DisplayAlert(Resource.NoConnection,null, Resource.OK);
            }
            else HeartOnCell.On = !HeartOnCell.On;
        }
    }
}
