/*
 * Offers two ways to pick a watch face, and both need a live Bluetooth connection as reported by
 * the protocol singleton. On appearing, the page syncs the time to the watch, registers as the
 * active page, stops find-phone vibration and asks any existing DoSportPage to reconnect. The
 * custom option opens one of two image pages, chosen by the device model string.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Robotics.Mobile.Core.Bluetooth.LE;
using Briteren.Resources;

using Plugin.Media;
using Plugin.Media.Abstractions;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ClockPrewOpt : ContentPage
    {

        public ClockPrewOpt ()
		{
			InitializeComponent ();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The time command is sent only when connected and skipped while isBlockRuning is set.
            if (Protocol.JHProtocol.Current().btConnect && !Protocol.JHProtocol.Current().isBlockRuning) {
                Protocol.JHProtocol.Current().sendC01K00Time();
            }
            try {
                Protocol.JHProtocol.Current().activePage = this;
                if (Protocol.JHProtocol.Current().isFindPhoneVib)
                {
                    Xamarin.Essentials.Vibration.Cancel();
                    Protocol.JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
            }
            catch (Exception)
            { }
            // This sits outside the try, so reconnecting is still attempted when stopping the
            // vibration throws; it is skipped if no DoSportPage instance exists.
            if (DoSportPage.Instance != null) DoSportPage.Instance.autoConnect();
        }

        private void OnBtnUseWatch(object sender, EventArgs e)
        {
            if (!Protocol.JHProtocol.Current().btConnect )
            {
                // DisplayAlert is not awaited, so the handler returns at once and no page is
                // pushed.
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            Navigation.PushAsync(new ClockPage());
        }

        private void OnBtnCustomWatch(object sender, EventArgs e)
        {
            if (!Protocol.JHProtocol.Current().btConnect)
            {
                DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            // Contains is a case-sensitive substring match, so each casing is listed on its own.
            // Any model string containing one of these substrings goes to MediaPage.
            if (Protocol.JHProtocol.Current().buildmodel.Contains("mi") || Protocol.JHProtocol.Current().buildmodel.Contains("HONOR") || Protocol.JHProtocol.Current().buildmodel.Contains("HUAWEI") ||
                Protocol.JHProtocol.Current().buildmodel.Contains("Honor") || Protocol.JHProtocol.Current().buildmodel.Contains("Huawei") || Protocol.JHProtocol.Current().buildmodel.Contains("HuaWei")
                || Protocol.JHProtocol.Current().buildmodel.Contains("honor") || Protocol.JHProtocol.Current().buildmodel.Contains("huawei") || Protocol.JHProtocol.Current().buildmodel.Contains("Mate")
                || Protocol.JHProtocol.Current().buildmodel.Contains("mate") || Protocol.JHProtocol.Current().buildmodel.Contains("MATE") || Protocol.JHProtocol.Current().buildmodel.Contains("Nova")
                || Protocol.JHProtocol.Current().buildmodel.Contains("nova") || Protocol.JHProtocol.Current().buildmodel.Contains("NOVA"))
            {
                Navigation.PushAsync(new MediaPage());
            }
            else {
                // Models matching none of the substrings, including an empty model string, get
                // CuteImagePage.
                Navigation.PushAsync(new CuteImagePage());
            }
        }
    }
}
