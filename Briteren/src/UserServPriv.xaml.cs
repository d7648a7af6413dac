/*
 * Modal privacy-consent page. Its Agree and No buttons are shown only when the platform flag says
 * consent has not been given. Agree stores consent, opens the platform notification and
 * authorization step, then closes the modal. No closes the app through the platform service.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserServPriv : ContentPage
    {
        public static UserServPriv Instance;

        /// <summary>
        /// Kept in step with appearance; MainPage reads it before pushing another consent page.
        /// </summary>
        public bool isAppear;

        public UserServPriv()
        {
            InitializeComponent();
            Instance = this;
            var platformSetting = DependencyService.Get<IGetPlatformSetting>();
            var hadAuth = platformSetting.GetPlatformSettingPriva();
            if (!hadAuth)
            {
                AgreeBtn.IsVisible = true;
                NoBtn.IsVisible = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
        }

        void OnNoButtonClicked(object sender, EventArgs e)
        {
            var closeApp = DependencyService.Get<ICloseAppService>();
            closeApp.CloseApp();
        }

        void OnAgreeButtonClicked(object sender, EventArgs e)
        {
            var setting = DependencyService.Get<IGetPlatformSetting>();
            // The flag is stored before popping, so the next MainPage.OnAppearing finds consent
            // and pushes nothing.
            setting.SetPlatformSettingPriva(true);
            setting.OpenPlatformNotifyAndAuth();
            this.Navigation.PopModalAsync();
        }


    }
}
