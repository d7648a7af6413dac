/*
 * Android renderer for CameraPage. It replaces the activity's content with the Camera layout and
 * drives the CrossCustomCamera view, starting on the front camera. SetupUserInterface wires the
 * capture, switch and back buttons, sets the first save path and starts a 500 ms timer. Tick polls
 * JHProtocol.Current().camera.opt so code elsewhere can close the page or trigger a photo by
 * setting that value. Every photo, whether from the button or from Tick, ends in ProcessPicture.
 * That method shows the photo, asks the media scanner to index it and sets a fresh save path for
 * the next shot.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.App;
using Android.Hardware;
using Android.Media;
using Android.Views;
using Android.Widget;
using Android.OS;
using Java.IO;
using System.Threading;
using Briteren.Droid;
using Briteren.Protocol;
using Briteren.Services;
using Bitmap = Android.Graphics.Bitmap;
using System.IO;
using Plugin.CustomCamera;
using Plugin.CustomCamera.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Environment = Android.OS.Environment;

[assembly: ExportRenderer(typeof(Briteren.CameraPage), typeof(CameraPageRenderer))]
namespace Briteren.Droid
{
    class CameraPageRenderer : PageRenderer
    {
        /// <summary>
        /// Set by the constructor, so this always holds the renderer created most recently. Callers
        /// reach capture, backCamera and frontCamera through it.
        /// </summary>
        public static CameraPageRenderer Instance;
        Android.Hardware.Camera camera;
        Android.Widget.Button takePhotoButton, toggleFlashButton, switchCameraButton;
        Android.Views.View view;
        Activity activity;
        CameraFacing cameraType;

        TextureView textureView;
        SurfaceTexture surfaceTexture;

        private ImageView _imageView;

        System.Threading.Timer _timer;
        /// <summary>
        /// tickdelay is the timer period in milliseconds.
        /// </summary>
        int tickdelay = 500, tickCount;
        private bool flashOn = false;

        public CameraPageRenderer(Context context) : base(context)
        {
            Instance = this;
        }

        /// <summary>
        /// Runs on a thread-pool thread at each timer tick. The state argument is not used.
        /// </summary>
        public void Tick(object state)
        {
            // 定时器必须切换到UI线程中才能影响到组件
            activity.RunOnUiThread(async () =>
            {
                // opt 0 finishes the activity and then sets opt to 16, so the next tick does not
                // finish it again. opt 2 takes one photo and sets opt to 1, so each request gives
                // one picture. Any other value does nothing.
                if (JHProtocol.Current().camera.opt == 0)//关闭
                {
                    activity.Finish();
                    JHProtocol.Current().camera.opt = 16;
                }
                else if (JHProtocol.Current().camera.opt == 2
                         )//拍照
                {
                    capture();
                    JHProtocol.Current().camera.opt = 1;
                }
            });
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // Return if not first time browsing page
            if (e.OldElement != null || this.Element == null)
                return;

            try
            {
                SetupUserInterface();
            }
            catch (Exception ex)
            {
            }
        }

        void SetupUserInterface()
        {
            try
            {
                activity = this.Context as Activity;
                // SetContentView replaces the whole activity content, so the Forms page's own view
                // is no longer shown.
                activity.SetContentView(Resource.Layout.Camera);
                _imageView = activity.FindViewById<ImageView>(Resource.Id.imageView);
                CrossCustomCamera.Current.CustomCameraView.Start(CameraSelection.Front);

                // Take photo button
                Android.Widget.Button takePhoto = activity.FindViewById<Android.Widget.Button>(Resource.Id.captureButton);
                takePhoto.Click += captureButton_Click;

                // Switch camera button
                Android.Widget.Button switchCamera = activity.FindViewById<Android.Widget.Button>(Resource.Id.switchCameraButton);
                switchCamera.Click += switchCameraButton_Click;

                // Back button
                Android.Widget.Button backButton = activity.FindViewById<Android.Widget.Button>(Resource.Id.backButton);
                backButton.Click += backButton_Click;

                // A save path must be in place before the first TakePicture. ProcessPicture
                // replaces it after each shot.
                CrossCustomCamera.Current.CustomCameraView.SetSavePath(generatorFilePath());

                // A due time of 0 makes the first tick run at once, then every 500 ms until
                // Dispose stops the timer.
                _timer = new System.Threading.Timer(Tick, null, 0, tickdelay);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Forms disposes the renderer when the page closes or its activity ends; the polling
        /// timer stops with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a path such as &lt;DCIM&gt;/Camera/photo_&lt;guid&gt;.jpg. The new GUID stops
        /// each shot from overwriting an earlier one.
        /// </summary>
        string generatorFilePath()
        {
            string pictureDirectory = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDcim)
                .AbsolutePath;
            string pictureDirectoryName = pictureDirectory + "/Camera";
            return System.IO.Path.Combine(pictureDirectoryName, string.Format("photo_{0}.jpg", Guid.NewGuid()));
        }

        void captureButton_Click(object sender, EventArgs e)
        {
            // The plugin calls back with the path of the saved file.
            CrossCustomCamera.Current.CustomCameraView
                .TakePicture(path: (path) => { this.ProcessPicture(path); });
        }

        void backButton_Click(object sender, EventArgs e)
        {
            // Going back starts a new MainActivity and then finishes the current activity.
            Intent targetAct = new Intent(activity, typeof(MainActivity));
            activity.StartActivity(targetAct);
            activity.Finish();
        }

        void switchCameraButton_Click(object sender, EventArgs e)
        {
            // Front switches to Rear, and any other selection switches to Front.
            if (CrossCustomCamera.Current.CustomCameraView.SelectedCamera == CameraSelection.Front)
            {
                CrossCustomCamera.Current.CustomCameraView.SelectedCamera = CameraSelection.Rear;
                return;
            }

            CrossCustomCamera.Current.CustomCameraView.SelectedCamera = CameraSelection.Front;
        }

        public void capture()
        {
            CrossCustomCamera.Current.CustomCameraView
                .TakePicture(path: (path) => { this.ProcessPicture(path); });
        }

        public void backCamera()
        {
            CrossCustomCamera.Current.CustomCameraView.SelectedCamera = CameraSelection.Rear;
        }

        public void frontCamera()
        {
            CrossCustomCamera.Current.CustomCameraView.SelectedCamera = CameraSelection.Front;
        }

        void ProcessPicture(string path)
        {
            // Clearing the image first makes the ImageView drop the previous picture before
            // loading the new URI.
            _imageView.SetImageURI(null);
            _imageView.SetImageURI(global::Android.Net.Uri.Parse(path));
            //将拍好的照片添加到系统图库里
            Intent mediaScanIntent =
                new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
            var f = new Java.IO.File(path);
            var contentUri = global::Android.Net.Uri.FromFile(f);
            mediaScanIntent.SetData(contentUri);
            activity.SendBroadcast(mediaScanIntent);

            // The camera view is reset and given a new path, so the next shot writes a new file.
            CrossCustomCamera.Current.CustomCameraView.Reset();
            CrossCustomCamera.Current.CustomCameraView.SetSavePath(generatorFilePath());
        }
    }
}
