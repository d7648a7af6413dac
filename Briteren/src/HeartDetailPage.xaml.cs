/*
 * Shows heart-rate detail for one day, given as a numeric date, and tracks through isAppear
 * whether the page is on screen.
 */
using System;
using Mvvmicro;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Briteren.Protocol;
using Xamarin.Essentials;


namespace Briteren
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class HeartDetailPage : ContentPage
    {
        public static HeartDetailPage Instance;
        public bool isAppear = false;

        public HeartDetailPage(uint date)
        {
            // The view model comes from Container.Default and gets its Date before
            // InitializeComponent, so XAML bindings first read it with the requested day already
            // set.
            BindingContext = Container.Default.Get<HeartDetailViewModel>();
            ((HeartDetailViewModel)BindingContext).Date = date;
            
            InitializeComponent();
            Instance = this;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Each appearance registers this page as active and stops any find-phone
                // vibration; exceptions are caught so isAppear is still set.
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
            isAppear = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
        }
    }
}
