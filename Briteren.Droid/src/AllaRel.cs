/*
 * Watches notifications posted by other apps and passes their ticker text on to JHProtocol.
 * OnNotificationPosted reads the ticker text and saves the posting app's icon as a JPEG once per
 * package. It records the app in the NotifyApp table the first time it sees it, and drops text
 * from apps whose record is switched off. Text that gets through is cut after its first colon,
 * stamped with the notification time in seconds and stored as a C05K19Notify row. Two seconds
 * later JHProtocol.Current().sendC05K19Notify() is called. Every other override only calls its
 * base version.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Service.Notification;
using Android.Views;
using Android.Widget;
using Briteren;
using Briteren.Protocol;
using Xamarin.Forms;
using Application = Android.App.Application;

// 继承自NotificationListenerService相关API实现了，系统状态发生变化时跟踪监听的要实现的方法.和许多其他
// 服务类似，通知监听器Notification Listener是Manifest中一个需要申明的服务，并且它必须能被Android系统的权限；
// BIND_NOTIFICATION_LISTENER_SERVICE 访问。不需要申明被监听程序必须运行，因为一个监听服务的实例会在通知
// 每次创建或接收时被系统自动创建。如果启动一个监听器的实例，系统会找一个匹配的程序并且创建一个新的NLS实例去
// 响应通知事件。
[Service(
    Label = "@string/ApplicationName",
    Permission = "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE")]
[IntentFilter(new[] { "android.service.notification.NotificationListenerService" })]
public class AllaRel : NotificationListenerService
{
    // NLS创建时被调用
    public override void OnCreate()
    {
        // 只有通知至少一次被创建或者重新连接到关联的Notification Listener服务以后，NLSes才会接收到更新
        base.OnCreate();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override IBinder OnBind(Intent intent)
    {
        return base.OnBind(intent);
    }

    public override bool OnUnbind(Intent intent)
    {
        return base.OnUnbind(intent);
    }

    // Because this is async void, the system's call returns at the first await while the icon is
    // still being compressed and written. The rest of the handler runs afterwards, and the system
    // does not wait for it.
    public override async void OnNotificationPosted(StatusBarNotification sbn)
    {
        // This should be called by the framework when a notification is posted.
        // 收到一个通知系统会立即调用
        base.OnNotificationPosted(sbn);
        string packageName = sbn.PackageName;
        Notification notification = sbn.Notification;
        // Only the ticker text is read, so a notification without a Notification object or without
        // ticker text is ignored completely.
        if (notification == null)
        {
            return;
        }

        if (notification.TickerText == null)
        {
            return;
        }

        string content = notification.TickerText.ToString();

        try
        {
            // 将App图片保存在本地
            string path = GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).AbsolutePath;
            // The icon file is named "<package>.jpg". Once it exists it is reused for every later
            // notification from that package, so a changed app icon is never picked up.
            Java.IO.File avaterFile = new Java.IO.File(path, packageName + ".jpg");
            if (!avaterFile.Exists())
            {
                var icon = PackageManager.GetApplicationIcon(packageName);
                avaterFile.CreateNewFile();
                using Java.IO.FileOutputStream fos = new Java.IO.FileOutputStream(avaterFile);
                int w = icon.IntrinsicWidth;
                int h = icon.IntrinsicHeight;
                Android.Graphics.Bitmap bitmap;
                // Opaque drawables get a 2-byte-per-pixel RGB_565 bitmap and all others get
                // ARGB_8888. In both cases the white fill below gives the JPEG a solid background.
                if (icon.Opacity != Android.Graphics.Format.Opaque)
                {
                    bitmap = Android.Graphics.Bitmap.CreateBitmap(w, h,
                        Android.Graphics.Bitmap.Config.Argb8888);
                }
                else
                {
                    bitmap = Android.Graphics.Bitmap.CreateBitmap(w, h,
                        Android.Graphics.Bitmap.Config.Rgb565);
                }

                Android.Graphics.Canvas canvas = new Android.Graphics.Canvas(bitmap);
                // 如果有个白色的背景，否则透明背景会显示成黑色
                canvas.DrawColor(Android.Graphics.Color.White);

                // The bounds match the bitmap size, so the drawable fills the whole canvas.
                icon.SetBounds(0, 0, w, h);
                icon.Draw(canvas);
                System.IO.MemoryStream baos = new System.IO.MemoryStream();
                // The bitmap is compressed at JPEG quality 100 into memory first, then written to
                // the file in one call.
                await bitmap.CompressAsync(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, baos);
                byte[] buf = baos.ToArray();
                await fos.WriteAsync(buf);
                fos.Flush();
                fos.Close();
            }

            // UTF-16 uses 2 bytes per code unit, so the 270-byte limit allows at most 135 code
            // units. A 140-character ticker is 280 bytes and returns here with nothing stored.
            byte[] buffer = Encoding.Unicode.GetBytes(content); //it means UTF-16，这不是unicode，也不是utf-8，utf-32
            if (buffer.Length > 270)
            {
                return;
            }

            // An existing record with off set stops the notification here. A missing record is
            // created with the icon path and the app's label, and this notification then
            // continues.
            NotifyApp noti = SqliteUtil.Current.QueryNotifyAppByPackname(packageName);
            if (noti != null)
            {
                if (noti.off)
                {
                    return;
                }
            }
            else
            {
                noti = new NotifyApp();
                noti.packname = packageName;
                noti.icon = avaterFile.AbsolutePath;
                noti.name = PackageManager
                    .GetApplicationLabel(PackageManager.GetApplicationInfo(packageName,
                        PackageInfoFlags.MetaData)).ToString();
                SqliteUtil.Current.UpdateNotifyApp(noti);
            }

            C05K19Notify notify = new C05K19Notify();
            // Only the text after the first colon is kept: "ab:cd" becomes "cd". With no colon,
            // IndexOf returns -1, Substring(0) keeps the whole text, and empty text stays empty.
            int start = content.IndexOf(":");
            notify.Content = content.Substring(start + 1);
            notify.pkg = packageName;
            // When is in milliseconds and is divided down to whole seconds, so 5000 ms becomes 5.
            notify.Timestamp = (uint)(sbn.Notification.When / 1000);
            notify.sendtimes = 0;
            C05K19Notify tb = SqliteUtil.Current.QueryC05K19NotifyByTimestamp(notify.Timestamp);
            // A stored row with the same second and the same package counts as a duplicate and is
            // dropped. A row from a different package in that second moves this one a second
            // later, and that later second is not checked again.
            if (tb != null && tb.Timestamp == notify.Timestamp)
            {
                if (notify.pkg.Equals(tb.pkg))
                {
                    return;
                }

                notify.Timestamp += 1;
            }

            SqliteUtil.Current.UpdateC05K19Notify(notify);
            // Returning false makes the timer fire once, two seconds after the row is stored.
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                JHProtocol.Current().sendC05K19Notify();
                return false;
            });
        }
        catch (Exception e)
        {
            // Any failure in the icon, database or send steps is only written to the console, and
            // the notification is lost.
            Console.WriteLine(e.Message);
        }
    }

    public override void OnNotificationRemoved(StatusBarNotification sbn)
    {
        base.OnNotificationRemoved(sbn);
    }

    public override void OnListenerConnected()
    {
        base.OnListenerConnected();
    }
}
