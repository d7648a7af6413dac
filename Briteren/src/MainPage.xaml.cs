/*
 * Root tabbed page. Each time it appears, it reads the stored privacy-consent flag from the
 * platform service. If consent is missing, it pushes UserServPriv modally unless that page is
 * already showing.
 */
using Briteren.Protocol;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : TabbedPage
    {
        public static MainPage Instance;

        public MainPage()
        {
            InitializeComponent();
            Instance = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var platformSetting = DependencyService.Get<IGetPlatformSetting>();
            var hadAuth = platformSetting.GetPlatformSettingPriva();
            if (!hadAuth)
            {
                // A null Instance means no consent page has been built yet. A false isAppear means
                // the last one is no longer shown. Either way a new modal is pushed, which avoids
                // stacking duplicates.
                if (UserServPriv.Instance == null || !UserServPriv.Instance.isAppear)
                    this.Navigation.PushModalAsync(new UserServPriv());
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        ~MainPage()
        {
        }
    }
}
