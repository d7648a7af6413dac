/*
 * Implements ICutImageHandle for the Forms DependencyService. It opens MediaPickerActivity to let
 * the user take or choose a picture and crop it. When the crop comes back, BmpConvert writes a
 * converted copy named bgp_w0 next to the cropped file, and then the caller's callback gets the
 * cropped path. The two overloads differ only in the extra they pass: a sourceType number or an
 * existing file path. The result comes back through the static MediaPickerActivity.ImageCut.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Briteren.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using BmpConvert = Com.Jieli.Bmp_convert.BmpConvert;
using IOnConvertListener = Com.Jieli.Bmp_convert.IOnConvertListener;

[assembly: Xamarin.Forms.Dependency(typeof(Briteren.Droid.CutImageHandle_Droid))]

namespace Briteren.Droid
{
    class CutImageHandle_Droid : ICutImageHandle
    {
        /// <summary>
        /// Uses the Forms context, or the application context when that is null.
        /// </summary>
        private static Context Context => Forms.Context ?? Application.Context;
        public void StartCutImage(Action<string> finish, int sourceType)
        {
            Intent targetAct = new Intent(Context, typeof(MediaPickerActivity));
            targetAct.PutExtra("sourceType", sourceType);
            Context.StartActivity(targetAct);
            // The static callback is replaced on each call, so only this crop's finish runs.
            MediaPickerActivity.ImageCut = croppedPath =>
            {
                if (finish != null)
                {
                    try
                    {
                        BmpConvert convert = new BmpConvert();
                        // For "/a/b/tmp.jpg" the output is "/a/b/bgp_w0". Any earlier bgp_w0 in
                        // the same folder is written over.
                        string outputBinPath = croppedPath.Substring(0, croppedPath.LastIndexOf("/")) + "/bgp_w0";
                        // A failed conversion is only logged, and the callback still gets the
                        // cropped path.
                        convert.BitmapConvert(croppedPath, outputBinPath, null);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    // 防止图片未生成即被调用读取
                    Thread.Sleep(1000);

                    // When finish is null, no conversion runs and nothing is reported.
                    finish(croppedPath);
                }
            };
        }

        public void StartCutImage(Action<string> finish, string path)
        {
            Intent targetAct = new Intent(Context, typeof(MediaPickerActivity));
            targetAct.PutExtra("path", path);
            Context.StartActivity(targetAct);
            // 静态对象保存对当前类的引用，点击截图后静态对象更改，修改的是同一个对象，否则会创建一个新的对象
            MediaPickerActivity.ImageCut = croppedPath =>
            {
                if (finish != null)
                {
                    try
                    {
                        BmpConvert convert = new BmpConvert();
                        string outputBinPath = croppedPath.Substring(0, croppedPath.LastIndexOf("/")) + "/bgp_w0";
                        convert.BitmapConvert(croppedPath, outputBinPath, null);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    // 防止图片未生成即被调用读取
                    Thread.Sleep(1000);

                    finish(croppedPath);
                }
            };
        }
    }
}
