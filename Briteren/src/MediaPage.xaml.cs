/*
 * Lets the user pick a photo, crops it through a platform service and sends an image file from the
 * crop's folder to the connected device through JHProtocol. The static Instance exposes the live
 * page so outside code can call SetWatchFinish and UpdateSendResult. OnAppearing sets JHProtocol's
 * isWatchCustomPage flag and OnDisappearing clears it, also dropping pending watchData. Sending
 * needs a finished crop first.
 */
using System;
using System.IO;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using SkiaSharp;
using Plugin.Media;
using Briteren.Services;
using Briteren.Resources;
using Briteren.Protocol;
using Briteren.ble;

namespace Briteren
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MediaPage : ContentPage
	{
		/// <summary>
		/// Cleared by the finalizer only while it still points to that page, so an older page never
		/// unsets a newer one.
		/// </summary>
		public static MediaPage Instance;
        private FileHelper fileHelper = new FileHelper();
        public bool isShowResult = false;
        public bool isAppear = false;


        public MediaPage ()
		{
			InitializeComponent ();
            Instance = this;

            pickPhoto.Clicked += async (sender, args) =>
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    PhotoSize = PhotoSize.MaxWidthHeight
                });

                if (file == null)
                {
                    await DisplayAlert("Error", "File is wrong", "OK");
                    return;
                }

                // The callback stores the cropped path for the preview and for OnSetButtonClicked,
                // which reads from that path's folder.
                Xamarin.Forms.DependencyService.Get<ICutImageHandle>().StartCutImage((croppedPath) => {
                    image.Source = croppedPath;
                    imgPath = croppedPath;
                }, file.Path);

                // One-shot timer: the picked file is disposed 100 ms later, and returning false
                // stops the repeat.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
                {
                    file.Dispose();
                    return false;
                });
            };
            Instance = this;

            sendIndicator.IsVisible = false;
            sendText.IsVisible = false;
        }


        ~MediaPage()
        {
            if (Instance == this)
                Instance = null;
        }

        // 设置时钟传感器进度条
        public void SetWatchFinish(int val)
        {
            // Casting before dividing avoids integer division; 45 gives 0.45 in ProgressBar's 0–1
            // range.
            progressBar.Progress = (float)val / 100;
        }

        public void ShowNoConnection()
        {
            // The alert task is not awaited.
            DisplayAlert(Resource.NoConnection, null, Resource.OK);
        }


        //  图片预览
        string imgPath = "";

        // 点击设置按钮
        async void OnSetButtonClicked(object sender, EventArgs e)
        {
            
            // Nothing to send until a crop has set imgPath.
            if (imgPath.Equals("")) return;

            if (!JHProtocol.Current().btConnect)
            {
                await DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }

            string watchName = "bgp_w0";

            // Reads the fixed name bgp_w0 rather than the cropped file; /data/x/crop.jpg gives
            // /data/x/bgp_w0.
            string bmppath = imgPath.Substring(0, imgPath.LastIndexOf("/")) + "/" + watchName;
            byte[] img = await fileHelper.ReadAllBytes(bmppath);
            sendIndicator.IsVisible = true;
            sendIndicator.IsRunning = true;
            sendText.IsVisible = true;
            sendText.Text = Resource.Sending;

            
            // A false return is reported as device busy; otherwise the spinner keeps running until
            // UpdateSendResult.
            if (!JHProtocol.Current().sendC08K01Watch(img, watchName))
            {
                sendIndicator.IsVisible = false;
                sendIndicator.IsRunning = false;
                sendText.Text = Resource.SendFail;
                await DisplayAlert(Resource.DeviceIsBusy, null, Resource.OK);

                return;
            }

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;
            JHProtocol.Current().isWatchCustomPage = true;

            // Time sync is requested only when connected and no block transfer is running.
            if (JHProtocol.Current().btConnect && !JHProtocol.Current().isBlockRuning)
            {
                JHProtocol.Current().sendC01K00Time();
            }
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
            JHProtocol.Current().isWatchCustomPage = false;
            // Leaving the page discards pending watch data and clears isBlockRuning with it.
            if (JHProtocol.Current().watchData != null)
            {
                JHProtocol.Current().watchData = null;
                JHProtocol.Current().isBlockRuning = false;
            }
        }

        /// <summary>
        /// Marked async but awaits nothing; it stops the spinner and shows the outcome text.
        /// </summary>
        public async void UpdateSendResult(bool result)
        {

            sendIndicator.IsVisible = false;
            sendIndicator.IsRunning = false;
            sendText.IsVisible = true;
            if (result)
            {
                sendText.Text = Resource.SendSucc;
            }
            else
            {
                sendText.Text = Resource.SendFail;
            }
        }
    }
}
