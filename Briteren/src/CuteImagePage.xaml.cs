/*
 * Lets the user pick an image from the album or camera through a platform crop service, previews
 * the cropped result and sends a companion file to a connected watch through JHProtocol.
 * OnAppearing and OnDisappearing toggle the protocol's page flags, and OnAppearing sends a time
 * command when the watch is connected and idle. OnSetButtonClicked starts a transfer and shows a
 * sending state, which SetWatchFinish and UpdateSendResult, both public, later update with
 * progress and the final outcome.
 */
using System;
using Briteren;
using Briteren.Protocol;
using Briteren.Resources;
using Briteren.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CuteImagePage : ContentPage
    {
        public static CuteImagePage Instance = null;
        /// <summary>
        /// Reads the file that is sent to the watch from disk.
        /// </summary>
        private FileHelper fileHelper = new FileHelper();
        /// <summary>
        /// Empty until a crop callback stores a path, so the send handler returns early until an
        /// image has been picked.
        /// </summary>
        private string imgPath = "";
        public bool isAppear = false;
        public bool isShowResult = false;
        public CuteImagePage()
        {
            InitializeComponent();
            // Instance lets protocol callbacks reach the live page for progress and results; the
            // finalizer clears it while it still points at this page.
            Instance = this;
            sendIndicator.IsVisible = false;
            sendText.IsVisible = false;
        }
        ~CuteImagePage() { if (Instance == this) Instance = null; }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;
            JHProtocol.Current().isWatchCustomPage = true;
            // The time command is skipped while a block transfer is running, so it does not
            // interleave with transfer data.
            if (JHProtocol.Current().btConnect && !JHProtocol.Current().isBlockRuning)
            {
                JHProtocol.Current().sendC01K00Time();
            }
            try
            {
                // Registered before the vibration check, so an unsupported-vibration exception
                // cannot skip this assignment.
                JHProtocol.Current().activePage = this;
                if (JHProtocol.Current().isFindPhoneVib)
                {
                    Vibration.Cancel();
                    JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (System.Exception)
            {
                // Other error has occurred.
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
            JHProtocol.Current().isWatchCustomPage = false;

            // Leaving the page drops any pending watch payload and clears the running flag, so a
            // later OnAppearing can send the time command again.
            if (JHProtocol.Current().watchData != null)
            {
                JHProtocol.Current().watchData = null;
                JHProtocol.Current().isBlockRuning = false;
            }
        }

        private async void OnFromAlbumButtonClicked(object sender, EventArgs e)
        {
            // The callback runs once cropping finishes; it shows the preview and stores the path
            // for the send handler. The album button passes 1 and the camera button passes 0.
            DependencyService.Get<ICutImageHandle>().StartCutImage((string croppedPath) =>
            {
                PickImage.IsVisible = true;
                PickImage.Source = croppedPath;
                imgPath = croppedPath;
            }, 1);
        }
        private void OnFromCameraButtonClicked(object sender, EventArgs e)
        {
            DependencyService.Get<ICutImageHandle>().StartCutImage((string croppedPath) =>
            {
                PickImage.IsVisible = true;
                PickImage.Source = croppedPath;
                imgPath = croppedPath;
             }, 0);
        }

        public void SetWatchFinish(int val)
        {
            // Maps a 0–100 percentage to the 0–1 range that ProgressBar uses, so 50 becomes 0.5.
            progressBar.Progress = val / 100f;
        }

        public void ShowNoConnection()
        {
            DisplayAlert(Resource.NoConnection, null, Resource.OK);
        }

        private async void OnSetButtonClicked(object sender, EventArgs e)
        {
            string watchName = "bgp_w0";
            if (!JHProtocol.Current().btConnect)
            {
                await DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }
            if (imgPath.Equals("")) return;
            // Keeps the cropped image's folder and swaps the file name for watchName, so
            // "/a/b/crop.png" becomes "/a/b/bgp_w0".
            string bmppath = imgPath.Substring(0, imgPath.LastIndexOf("/")) + "/" + watchName;
            byte[] img = await fileHelper.ReadAllBytes(bmppath);
            sendIndicator.IsVisible = true;
            sendIndicator.IsRunning = true;
            sendText.IsVisible = true;
            sendText.Text = Resource.Sending;
            // A false return is reported as a busy device. On true the spinner stays on until
            // UpdateSendResult reports the outcome.
            if (!JHProtocol.Current().sendC08K01Watch(img, watchName))
            {
                sendIndicator.IsVisible = false;
                sendIndicator.IsRunning = false;
                sendText.Text = Resource.SendFail;

                await DisplayAlert(Resource.DeviceIsBusy, null, Resource.OK);
            }
        }

        public async void UpdateSendResult(bool result)
        {
            // Stops the spinner in both cases and keeps the status text visible to show success or
            // failure.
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
