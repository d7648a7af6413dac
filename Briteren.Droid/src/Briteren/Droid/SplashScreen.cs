/*
 * Launcher activity that shows a privacy agreement dialog until the user accepts it once.
 * NoHistory keeps it out of the back stack. If the "Agree" preference is already true, it goes
 * straight to MainActivity with the extra Agree set to true. Otherwise a non-cancelable Cover
 * dialog appears. Cancel ends the process. Agree saves the flag and opens MainActivity with Agree
 * true. Tapping the toWebView text opens MainActivity with Agree false without saving anything, so
 * the dialog appears again on the next launch.
 */
using System;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Briteren.Droid
{
    [Activity(
        MainLauncher = true,
        NoHistory = true,
        Icon = "@drawable/icon",
        Theme = "@style/Theme.Splash",
        ConfigurationChanges =ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Portrait is requested before base.OnCreate.
            RequestedOrientation = ScreenOrientation.Portrait;
            base.OnCreate(bundle);
            showCoverDialog();
        }

        private void showCoverDialog()
        {
            // This is the same preference file and key that the agree button writes.
            ISharedPreferences sp = GetSharedPreferences("setting", FileCreationMode.Private);
            if (!sp.GetBoolean("Agree", false))
            {
                LayoutInflater inflater = LayoutInflater.From(this.ApplicationContext);
                View view = inflater.Inflate(Resource.Layout.Cover, null);
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                // The dialog cannot be dismissed without choosing one of its buttons.
                builder.SetCancelable(false);
                builder.SetNegativeButton(this.Resources.GetText(Resource.String.cancel),
                    delegate(object s, DialogClickEventArgs d)
                    {
                        // Declining ends the whole app process, not just this activity.
                        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    }
                );
                builder.SetPositiveButton(this.Resources.GetText(Resource.String.agree),
                    delegate(object s, DialogClickEventArgs d)
                    {
                        // 隐私协议弹窗只显示一次
                        ISharedPreferencesEditor editor = sp.Edit();
                        editor.PutBoolean("Agree", true);
                        // Commit writes the flag synchronously, before MainActivity starts.
                        editor.Commit();
                        // 进入MainActivity界面       
                        Intent targetAct = new Intent(this, typeof(MainActivity));
                        // Agree true makes MainActivity run OpenNotifyAndAuth.
                        targetAct.PutExtra("Agree", true);
                        this.StartActivity(targetAct);
                        this.Finish();
                    }
                );
                builder.SetView(view);
                builder.SetTitle(Resource.String.cover);
                builder.Create();
                builder.Show();

                // The handler is attached after Show. The view is the dialog's content, so the
                // text can be tapped while the dialog is open.
                TextView msg = view.FindViewById<TextView>(Resource.Id.toWebView);
                msg.Click += delegate(object sender, EventArgs e)
                {
                    Intent targetAct = new Intent(this, typeof(MainActivity));
                    // Agree false makes MainActivity skip its setup. The stored preference is left
                    // unchanged.
                    targetAct.PutExtra("Agree", false);
                    this.StartActivity(targetAct);
                    this.Finish();
                };
            }
            else
            {
                // 进入MainActivity界面       
                Intent targetAct = new Intent(this, typeof(MainActivity));
                targetAct.PutExtra("Agree", true);
                this.StartActivity(targetAct);
                this.Finish();
            }
        }
    }
}
