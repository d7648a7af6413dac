/*
 * Main Forms activity. OnCreate records the device brand in JHProtocol, starts Forms and
 * Essentials, and loads App with the Android Adapter. When launched with the "Agree" extra set to
 * true, OpenNotifyAndAuth runs the one-time setup. It asks for notification-listener access,
 * disables and re-enables the AllaRel component, requests Bluetooth and location permissions (the
 * camera request follows in OnRequestPermissionsResult), and starts a 3-second timer that holds or
 * releases a full wake lock. The class also has static permission helpers and finishes image picks
 * started with PickImageId through PickImageTaskCompletionSource.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Briteren;
using Java.Lang;
using Robotics.Mobile.Core.Bluetooth.LE;
using Android;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Briteren.Protocol;
using Xamarin.Forms.Platform.Android;
using static Android.OS.PowerManager;

namespace Briteren.Droid
{
    [Activity(Label = "@string/ApplicationName", Icon = "@drawable/icon", Theme = "@style/MyTheme",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Set in OnCreate, so it points to the activity created most recently.
        /// </summary>
        public static MainActivity Instance = null;

        /// <summary>
        /// Request codes for the permission helpers. OnRequestPermissionsResult only acts on
        /// REQUEST_BT.
        /// </summary>
        private static int REQUEST_BT = 1;
        private static int REQUEST_EXTERNAL_STORAGE = 2;
        private static int REQUEST_CAMERA = 3;

        /// <summary>
        /// The whole list is requested together, although VerifyBTLocPermissions only checks
        /// BluetoothPrivileged.
        /// </summary>
        private static string[] PERMISSIONS_BT =
        {
            Manifest.Permission.Bluetooth,
            Manifest.Permission.BluetoothAdmin,
            Manifest.Permission.BluetoothPrivileged,
            Manifest.Permission.AccessCoarseLocation,
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.Vibrate,
            Manifest.Permission.WakeLock,
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadExternalStorage
        };

        private static string[] PERMISSIONS_STORAGE =
        {
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage
        };

        private static string[] PERMISSIONS_CAM =
        {
            Manifest.Permission.Camera,
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadExternalStorage
        };
        /// <summary>
        /// Created only in OpenNotifyAndAuth, so it exists only when the activity started with
        /// Agree true.
        /// </summary>
        System.Threading.Timer timer;
        private PowerManager.WakeLock mWakeLock;

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate so the Forms activity uses these layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            JHProtocol.Current().buildmodel = Android.OS.Build.Brand;

            Instance = this;
            RequestedOrientation = ScreenOrientation.Portrait;

            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            global::Xamarin.Essentials.Platform.Init(this, bundle);

            // The adapter is registered before App is constructed.
            App.SetAdapter(new Adapter());
            LoadApplication(new App());

            // Agree false (the splash dialog's text link) skips listener, permission and wake-lock
            // setup.
            if (Intent.GetBooleanExtra("Agree", false))
            {
                OpenNotifyAndAuth();
            }
        }

        public void OpenNotifyAndAuth()
        {
            global::Android.Content.ComponentName supportNSL = new global::Android.Content.ComponentName(this,
                global::Java.Lang.Class.FromType(typeof(AllaRel)).Name);
            var activityManager = (global::Android.App.ActivityManager) GetSystemService("activity");
            // A null result here is taken as the listener service not running, and the listener
            // settings screen is opened.
            var pendingIntent = activityManager.GetRunningServiceControlPanel(supportNSL);
            if (pendingIntent == null)
            {
                //C#跳转至一个Intent
                Intent intent = new Intent("android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");
                this.StartActivity(intent);
            }

            // Not awaited. The component toggle finishes in the background while permissions are
            // requested.
            toggleNotificationListenerServiceAsync(this);
            VerifyBTLocPermissions(this);

            // 创建一个三秒间隔的定时器
            timer = new System.Threading.Timer(Tick, null, 0, 3000);

            PowerManager powerManager = (PowerManager) GetSystemService("power");
            if (powerManager != null)
            {
                // The lock is only created here. Tick decides when to acquire and release it.
                mWakeLock = powerManager.NewWakeLock(WakeLockFlags.Full, "WakeLock");
            }
        }

        /// <summary>
        /// Runs on a timer thread every 3 seconds. The lock is held while (isBlockRuning &amp;&amp;
        /// isWatchCustomPage) || isFindPhoneVib is true; &amp;&amp; binds first. With isBlockRuning
        /// true and both other flags false, the lock is released.
        /// </summary>
        public void Tick(object state)
        {
            if (global::Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this,
                    Manifest.Permission.WakeLock) == Permission.Denied)
            {
                return;
            }

            // mWakeLock stays null when the power service was not returned, and then Tick does
            // nothing.
            if (mWakeLock == null)
            {
                return;
            }

            if (JHProtocol.Current().isBlockRuning && JHProtocol.Current().isWatchCustomPage ||
                JHProtocol.Current().isFindPhoneVib)
            {
                if (!mWakeLock.IsHeld)
                {
                    mWakeLock.Acquire();
                }
            }
            else
            {
                if (mWakeLock.IsHeld)
                {
                    mWakeLock.Release();
                }
            }
        }

        /// <summary>
        /// Only BluetoothPrivileged is checked. If it is denied, the full PERMISSIONS_BT list is
        /// requested and false is returned. The user's answer arrives later in
        /// OnRequestPermissionsResult, so true only means that one permission was already granted.
        /// </summary>
        public static bool VerifyBTLocPermissions(Activity activity)
        {
            //手机版本最小是7.0，但是在7.0以上经测试蓝牙和地位权限还需要进行系统权限验证
            Permission checkBT =
                global::Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity,
                    Manifest.Permission.BluetoothPrivileged);
            if (checkBT == Permission.Denied)
            {
                //第二个参数为string[]{"",""},请求多个权限
                ActivityCompat.RequestPermissions(activity, PERMISSIONS_BT, REQUEST_BT);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only WriteExternalStorage is checked. If it is denied, both storage permissions are
        /// requested and false is returned.
        /// </summary>
        public static bool VerifyStoragePermissions(Activity activity)
        {
            //android不同版本权限验证
            //Android 6.0及以上：需要在AndroidManifest.xml文件中添加相关权限的声明，然后需要向系统申请该权限。也就是除了配置文件中的权限声明，还需要在代码中作权限申请的处理。
            //Android 5.0及以下：只需要在AndroidManifest.xml文件中添加相关权限的声明即可，不需要在代码中作权限申请的处理。
            global::Android.Content.PM.Permission write =
                global::Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity,
                    Manifest.Permission.WriteExternalStorage);
            if (write == Permission.Denied)
            {
                //第二个参数为string[]{"",""},请求多个权限
                ActivityCompat.RequestPermissions(activity, PERMISSIONS_STORAGE, REQUEST_EXTERNAL_STORAGE);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only Camera is checked. If it is denied, camera and storage permissions are requested
        /// together.
        /// </summary>
        public static bool VerifyCameraPermissions(Activity activity)
        {
            global::Android.Content.PM.Permission takePhoto =
                global::Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity,
                    Manifest.Permission.Camera);
            if (takePhoto == Permission.Denied)
            {
                //第二个参数为string[]{"",""},请求多个权限
                ActivityCompat.RequestPermissions(activity, PERMISSIONS_CAM, REQUEST_CAMERA);
                return false;
            }

            return true;

        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            // The result goes to Essentials first so that its own permission requests can
            // complete.
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions,
                grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // After the Bluetooth request is answered, the camera request follows, whatever the
            // grant results were. This chains the two permission dialogs.
            if (requestCode == REQUEST_BT)
            {
                VerifyCameraPermissions(this);
            }
        }

        /// <summary>
        /// Disables the AllaRel component and re-enables it 700 ms later. DontKillApp keeps this
        /// process alive while the system treats the listener as removed and added again.
        /// </summary>
        public async Task toggleNotificationListenerServiceAsync(Context context)
        {
            PackageManager p = context.PackageManager;
            ComponentName componentName = new ComponentName(context, Java.Lang.Class.FromType(typeof(AllaRel)).Name);
            p.SetComponentEnabledSetting(componentName, ComponentEnabledState.Disabled, ComponentEnableOption.DontKillApp);
            await Task.Delay(700);
            p.SetComponentEnabledSetting(componentName, ComponentEnabledState.Enabled, ComponentEnableOption.DontKillApp);
        }

        public void OpenNotifySwitch()
        {
            Intent intent = new Intent("android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");
            StartActivity(intent);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
        public static readonly int PickImageId = 1000;

        /// <summary>
        /// Must be set before an activity is started with PickImageId. OnActivityResult completes
        /// it without a null check.
        /// </summary>
        public TaskCompletionSource<Stream> PickImageTaskCompletionSource { set; get; }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            if (requestCode == PickImageId)
            {
                if ((resultCode == Result.Ok) && (intent != null))
                {
                    Android.Net.Uri uri = intent.Data;
                    // The opened stream goes to the awaiting code, which then owns closing it.
                    // Cancellation or missing data yields null instead.
                    Stream stream = ContentResolver.OpenInputStream(uri);

                    // Set the Stream as the completion of the Task
                    PickImageTaskCompletionSource.SetResult(stream);
                }
                else
                {
                    PickImageTaskCompletionSource.SetResult(null);
                }
            }
        }
    }
}
