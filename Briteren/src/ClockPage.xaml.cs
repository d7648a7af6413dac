/*
 * Shows the clock list from a ClocksViewModel set as the binding context. Each time the page
 * appears it rebuilds that collection, registers itself as the protocol's active page and stops
 * any find-phone vibration still running.
 */
using System;
using Xamarin.Forms;
using Briteren.Resources;

namespace Briteren
{
    public partial class ClockPage : ContentPage
    {
        public ClockPage()
        {
            InitializeComponent();
            BindingContext = new ClocksViewModel();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ClocksViewModel)BindingContext).CreateClockCollection();
            // Every exception here is swallowed, including unsupported vibration, so appearing
            // never fails on this step.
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
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
