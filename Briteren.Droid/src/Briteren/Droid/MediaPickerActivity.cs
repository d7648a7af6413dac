/*
 * Activity with no view of its own that runs one pick, capture or crop round through system apps.
 * It reports the result file path through the static ImageCut. OnCreate chooses the route from the
 * extras: a "path" extra crops that file; otherwise sourceType 0 opens the camera, and 1 (also the
 * default) opens a gallery pick with crop. Each route makes a new temp file name under the app's
 * external Pictures folder, registers it in MediaStore and passes the content URI as "output".
 * OnActivityResult calls ImageCut with the temp file path on success and always finishes the
 * activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Briteren.Protocol;


namespace Briteren.Droid
{
    [Activity(Label = "Briteren.Droid",
        Icon = "@drawable/icon",
        Theme = "@style/MyTheme",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MediaPickerActivity : Activity
    {
        // 裁剪结果通过静态对象返回
        public static Action<string> ImageCut;

        /// <summary>
        /// Request codes. OnActivityResult treats both the same way.
        /// </summary>
        public static int CROP_PICTURE = 4;
        public static int PICK_TAKE_CROP_PICTURE = 5;

        // 裁剪图片的后的临时图片地址，android 6.0 图片裁剪后保存位置不能为自己的私有目录
        Java.IO.File sdcardTempFile;

        /// <summary>
        /// 图片地址保存到SD卡，避免程序重新启动
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Recreated by the system while the picker was open: its result is still to come, for
            // the file named before.
            if (savedInstanceState != null)
            {
                // Returning here stops a second picker from starting for the same request.
                sdcardTempFile = new Java.IO.File(savedInstanceState.GetString("sdcardTempFile"));
                return;
            }
            // A "path" extra takes priority over sourceType.
            String path = Intent.GetStringExtra("path");
            // 存储源图片的临时地址URI不应放在自己的私有文件目录下，否则调用裁剪功能会报权限错误
            if (path != null)
            {
                ContentValues values = new ContentValues();
                // The Data column constant reached through Video.Media is the shared media column
                // name; here it fills a row in the Images table.
                values.Put(Android.Provider.MediaStore.Video.Media.InterfaceConsts.Data, path);
                global::Android.Net.Uri uriImg = ContentResolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, values);
                CutImage(uriImg);
            }
            else
            {
                // A missing extra counts as 1 (gallery). Values other than 0 and 1 start nothing.
                if (Intent.GetIntExtra("sourceType", 1) == 0)
                {
                    CutImageByCamera();
                }
                else if (Intent.GetIntExtra("sourceType", 1) == 1)
                {
                    CutImageByImgStore();
                }
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Assumes one of the routes has already set sdcardTempFile.
            outState.PutString("sdcardTempFile", sdcardTempFile.AbsolutePath);
        }

        /// <summary>
        /// 裁剪结束获得图片
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
            // On cancel or failure ImageCut is not called, so the caller's callback never runs.
            // The activity still finishes.
            if (resultCode == Result.Ok)//用户未按取消按钮
            {
                if ((requestCode == CROP_PICTURE || requestCode == PICK_TAKE_CROP_PICTURE) && ImageCut != null)
                {
                    // Reports the temp file's path, not the content URI that was handed to the
                    // other app.
                    ImageCut.Invoke(sdcardTempFile.AbsolutePath);
                }
            }

            Finish();
        }
        
        /// <summary>
        /// The file at uri is cropped, and the result is written to a new temp file.
        /// </summary>
        private void CutImage(global::Android.Net.Uri uri)
        {
            String pictureDirectory = GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;
            // A fresh GUID keeps each picture from overwriting an earlier one.
            sdcardTempFile = new Java.IO.File(pictureDirectory, "tmp_pic_" + Guid.NewGuid() + ".jpg");
            ContentValues values = new ContentValues();
            values.Put(Android.Provider.MediaStore.Video.Media.InterfaceConsts.Data, sdcardTempFile.AbsolutePath);
            global::Android.Net.Uri uriImg = ContentResolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, values);
            Intent intent = new Intent("com.android.camera.action.CROP");
            intent.SetDataAndType(uri, "image/*");
            intent.PutExtra("crop", "true");
            intent.PutExtra("scale", true);
            //outputX,outputY 是裁剪图片宽高
            // 2倍大小让图片失真，防止我们后续做二值化的时候采样不准
            // ，采用统一的算法放大所有裁剪图片后等比例缩小，这样可以采用基于内差技术的放大缩小算法处理图片，这样可以保证失真度要好，原图小于屏幕的大小就没有这个必要了
            intent.PutExtra("aspectX", JHProtocol.Current().device.LcdWidth * 2);
            // For a 240x280 LCD, the aspect values are 480:560, the same ratio as 240:280, and the
            // output size is exactly 240x280.
            intent.PutExtra("aspectY", JHProtocol.Current().device.LcdHeight * 2);
            intent.PutExtra("outputX", JHProtocol.Current().device.LcdWidth);
            intent.PutExtra("outputY", JHProtocol.Current().device.LcdHeight);
            // With return-data false, the crop app writes to the output URI instead of returning a
            // bitmap in the result intent.
            intent.PutExtra("return-data", false);
            intent.PutExtra("output", uriImg);
            intent.PutExtra("noFaceDetection", true);
            StartActivityForResult(intent, CROP_PICTURE);
        }

        private void CutImageByImgStore()
        {
            String pictureDirectory = GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;
            sdcardTempFile = new Java.IO.File(pictureDirectory, "tmp_pic_" + Guid.NewGuid() + ".jpg");
            // 存储源图片的临时地址URI不应放在自己的私有文件目录下，否则调用裁剪功能会报权限错误
            // 裁剪照片存储位置必须位于共享目录下了（一定不能放在应用的private目录下，否则crop容易失败）
            ContentValues values = new ContentValues();
            values.Put(Android.Provider.MediaStore.Video.Media.InterfaceConsts.Data, sdcardTempFile.AbsolutePath);
            global::Android.Net.Uri uriImg = ContentResolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, values);
            // The gallery pick carries the crop extras, so it only produces a crop if the picking
            // app supports them.
            Intent intent = new Intent("android.intent.action.PICK");
            intent.SetDataAndType(Android.Provider.MediaStore.Images.Media.ExternalContentUri, "image/*");
            intent.PutExtra("output", uriImg);
            intent.PutExtra("crop", "true");
            //outputX,outputY 是裁剪图片宽高
            // 2倍大小让图片失真，防止我们后续做二值化的时候采样不准
            // ，采用统一的算法放大所有裁剪图片后等比例缩小，这样可以采用基于内差技术的放大缩小算法处理图片，这样可以保证失真度要好，原图小于屏幕的大小就没有这个必要了
            intent.PutExtra("aspectX", JHProtocol.Current().device.LcdWidth * 2);
            intent.PutExtra("aspectY", JHProtocol.Current().device.LcdHeight * 2);
            intent.PutExtra("outputX", JHProtocol.Current().device.LcdWidth);
            intent.PutExtra("outputY", JHProtocol.Current().device.LcdHeight);
            StartActivityForResult(intent, PICK_TAKE_CROP_PICTURE);
        }

        private void CutImageByCamera()
        {
            String pictureDirectory = GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;
            sdcardTempFile = new Java.IO.File(pictureDirectory, "tmp_pic_" + Guid.NewGuid() + ".jpg");
            // 存储源图片的临时地址URI不应放在自己的私有文件目录下，否则调用裁剪功能会报权限错误
            // 裁剪照片存储位置必须位于共享目录下了（一定不能放在应用的private目录下，否则crop容易失败）
            ContentValues values = new ContentValues();
            values.Put(Android.Provider.MediaStore.Video.Media.InterfaceConsts.Data, sdcardTempFile.AbsolutePath);
            global::Android.Net.Uri uriImg = ContentResolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, values);
            // The camera app writes the photo to the output URI. The crop and size extras go with
            // it, and the reported path is the temp file either way.
            Intent intent = new Intent("android.media.action.IMAGE_CAPTURE");
            // 7.0通过FileProvide方式打开cameraClipboard，需要对其进行授权
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
            //去拍照,拍照的结果存到outputUri,你的原图片将会没有图片
            //额外的输出到uri
            intent.PutExtra("output", uriImg);
            intent.PutExtra("crop", "true");
            //outputX,outputY 是裁剪图片宽高
            // 2倍大小让图片失真，防止我们后续做二值化的时候采样不准
            // ，采用统一的算法放大所有裁剪图片后等比例缩小，这样可以采用基于内差技术的放大缩小算法处理图片，这样可以保证失真度要好，原图小于屏幕的大小就没有这个必要了
            intent.PutExtra("aspectX", JHProtocol.Current().device.LcdWidth * 2);
            intent.PutExtra("aspectY", JHProtocol.Current().device.LcdHeight * 2);
            intent.PutExtra("outputX", JHProtocol.Current().device.LcdWidth);
            intent.PutExtra("outputY", JHProtocol.Current().device.LcdHeight);
            StartActivityForResult(intent, PICK_TAKE_CROP_PICTURE);
        }
    }
}
