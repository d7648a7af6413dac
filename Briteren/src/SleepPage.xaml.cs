/*
 * Shows deep-sleep data through a SleepViewModel from the Mvvmicro container. Each time it
 * appears, it asks the device for sleep data, claims the protocol's active page, stops find-phone
 * vibration and triggers auto-connect on the sport page.
 */
using System;
using Briteren.Resources;
using Mvvmicro;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren {
	 public partial class SleepPage : ContentPage {
        public static SleepPage Instance;

        public bool isAppear = false;

        public SleepPage() {
			// Set before InitializeComponent so the XAML bindings resolve against this view model.
			BindingContext = Container.Default.Get<SleepViewModel>();
			InitializeComponent ();
            Instance = this;
            headtitle.Text = Resource.DeepSleep + "(" + Resource.Minute + ")";
        }
       
        ~SleepPage() {
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            isAppear = true;
            // Sent on every appearance, before the active page is updated.
            Protocol.JHProtocol.Current().sendC05K03SleepData(0);
            try {
                Protocol.JHProtocol.Current().activePage = this;
                if (Protocol.JHProtocol.Current().isFindPhoneVib) {
                    Xamarin.Essentials.Vibration.Cancel();
                    Protocol.JHProtocol.Current().isFindPhoneVib = false;
                }
            } catch (FeatureNotSupportedException) {
                // Feature not supported on device
            } catch (Exception e) {
                // general
            }
            // Auto-connect is attempted only if a DoSportPage has been created.
            if (DoSportPage.Instance != null) DoSportPage.Instance.autoConnect();
        }
        protected override void OnDisappearing() {
            base.OnDisappearing();
            isAppear = false;
        }
       
    }
}
