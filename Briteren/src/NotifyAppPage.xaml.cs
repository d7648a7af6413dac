/*
 * Lists apps with a checkbox each and saves whether notifications from that app are on, updating
 * its NotifyApp row through SqliteUtil whenever a box changes.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;
using Briteren.Protocol;

namespace Briteren
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class NotifyAppPage : ContentPage
    {
        public NotifyAppPage()
        {
            InitializeComponent();
            BindingContext = new NotifyAppViewModel();
        }

        private void CheckBox_OnChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox mCheckbox = (CheckBox)sender;
            // The checkbox's AutomationId carries the package name used to look up the row; a
            // package with no stored row is ignored and nothing is saved.
            string packname = mCheckbox.AutomationId;
            NotifyApp app = Briteren.SqliteUtil.Current.QueryNotifyAppByPackname(packname);
            if(app != null)
            {
                // Checked means notifications are enabled, so off is stored as the inverse of
                // IsChecked.
                if (mCheckbox.IsChecked)
                    app.off = false;
                else
                    app.off = true;
                Briteren.SqliteUtil.Current.UpdateNotifyApp(app);
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Appearing marks this page active and stops any find-phone vibration; exceptions
                // from these steps are caught and ignored.
                JHProtocol.Current().activePage = this;
                //识别到手机设备处于寻找的振动中
                if (JHProtocol.Current().isFindPhoneVib)
                {
                    //通过取消界面的振动停止振动
                    Vibration.Cancel();
                    //手机设备不处于寻找手机的振动状态
                    JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch (FeatureNotSupportedException)
            {

            }
            catch (Exception)
            {

            }
        }
    }
}
