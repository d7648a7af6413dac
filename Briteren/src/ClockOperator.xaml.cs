/*
 * Shows a preview of one watch face and sends that face to a connected watch through the shared
 * JHProtocol instance. The constructor builds the preview URL from the device's clock directory
 * and the face name. The set button downloads the face binary into the shared watchData buffer if
 * that buffer is empty, then sets watchName and sendGap and calls sendWatch. Other code reaches
 * the page through the static Instance field to report progress with SetWatchFinish and the
 * outcome with UpdateSendResult.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Briteren.Protocol;
using Briteren.Resources;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Microcharts.Forms;
using Microcharts;
using SkiaSharp;
using System.Net.Http;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClockOperator : ContentPage
    {
        public string _clockName;
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Both constructors set this to the newest page, so callers outside the page can call back
        /// into it. Disappearing does not clear it.
        /// </summary>
        public static ClockOperator Instance = null;

        /// <summary>
        /// True from OnAppearing until OnDisappearing.
        /// </summary>
        public bool isAppear = false;
        public bool isShowResult = false;

        public ClockOperator()
        {
            InitializeComponent();
            Instance = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            JHProtocol.Current().cleanWatchSend();
            isAppear = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;

            try
            {
                // Makes this page the target for protocol callbacks while it is on screen.
                JHProtocol.Current().activePage = this; // 设置当前显示的Page
                //取消查找手机的振动
                if (JHProtocol.Current().isFindPhoneVib)
                {
                    // If this throws FeatureNotSupportedException, the next line is skipped and
                    // isFindPhoneVib stays true.
                    Vibration.Cancel();
                    JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch (FeatureNotSupportedException)
            {
                // 不支持振动的设备
            }
            catch (Exception)
            {
                // 其他错误
            }

        }

        public ClockOperator(string clockName)
        {
            InitializeComponent();
            _clockName = clockName;

            Instance = this;

            // The preview image and the face binary share one folder per face. For face "009b",
            // the image is dir + "009b/p.jpg" and the binary is dir + "009b/watch009b".
            String dir = "http://watchfaces.example/ClockJL/" + JHProtocol.Current().device.ClockDir + "/";

            clockimg.Source = dir + _clockName + "/p.jpg";

            // For these two face names, the status label starts hidden until a send begins.
            if (clockName.Equals("009b") || clockName.Equals("009c"))
            {
                sendText.IsVisible = false;
            }
        }


        private async void BtnSet_Clicked(object sender, EventArgs e)
        {
            if (!JHProtocol.Current().btConnect)
            {
                await DisplayAlert(Resource.NoConnection, null, Resource.OK);
                return;
            }

            // The face is downloaded only when no buffer is loaded. A buffer that is already
            // loaded is sent as it is.
            if (JHProtocol.Current().watchData == null)
            {
                String dir = "http://watchfaces.example/ClockJL/" + JHProtocol.Current().device.ClockDir + "/";

                var uri = dir + _clockName + "/watch" + _clockName;

                try
                {
                    // Call asynchronous network methods in a try/catch block to handle exceptions.
                    

                    HttpResponseMessage response = await client.GetAsync(uri);

                    // EnsureSuccessStatusCode throws HttpRequestException on a non-success status,
                    // so that case goes to the catch below with an alert and no send.
                    if (response.EnsureSuccessStatusCode().StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        JHProtocol.Current().watchData = await response.Content.ReadAsByteArrayAsync();
                    }
                    else {
                        Console.WriteLine("\nHTTP fail!uri=" + uri + ",status code=" + response.EnsureSuccessStatusCode().StatusCode);
                    }
                }
                catch (HttpRequestException e1)
                {
                    Console.WriteLine("Message :{0} ", e1.Message);
                    await DisplayAlert("get watchData fail", null, Resource.OK);
                    return;
                }
               
            }

            try
            { 
                JHProtocol.Current().watchName = _clockName;
                JHProtocol.Current().sendGap = 30;
                JHProtocol.Current().sendWatch(1); // 发送数据      
                // The spinner keeps running until UpdateSendResult hides it.
                sendIndicator.IsVisible = true;
                sendIndicator.IsRunning = true;
                sendText.IsVisible = true;
                sendText.Text = Resource.Sending;
      
            }
            catch (HttpRequestException e2)
            {
                Console.WriteLine("Message :{0} ", e2.Message);
                  await DisplayAlert("send watch fail", null, Resource.OK);
                  return;
            }
          
             
        }

        private void BtnDel_Clicked(object sender, EventArgs e)
        {
            JHProtocol.Current().delWatch(_clockName);
        }

        public void SetWatchFinish(int val)
        {
            // val is a percentage, and float division maps it to the 0–1 range of the bar. For
            // example, 45 gives 0.45, where integer division would give 0.
            progressBar.Progress = val / 100f;
        }

        private void ShowMoveBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            
        }

        public void ShowNoConnection()
        { 
            // The alert is not awaited, so this method returns at once.
            DisplayAlert(Resource.NoConnection,null,Resource.OK);
        }

        public async void UpdateSendResult(bool result)
        {
            // The label stays visible and shows the success or failure text in place of the
            // sending text.
            sendIndicator.IsVisible = false;
            sendIndicator.IsRunning = false;
            sendText.IsVisible = true;
            if (result)
            {
                sendText.Text = Resource.SendSucc;
            }
            else {
                sendText.Text = Resource.SendFail;
            }

        }
    }
}
