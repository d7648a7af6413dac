/*
 * Sets up the app and serves the device link through JHProtocol. At startup it initializes
 * dependencies, creates the SQLite tables and opens the main page, then polls every ten seconds to
 * send the C05K19 notify. On resume it reconnects the sport page and, at most once per half hour,
 * starts a two-step weather lookup: GetWeatherByBaidu locates the phone and reverse-geocodes it to
 * a district code, then schedules GetWeatherStep2ByBaidu to fetch current weather. That result is
 * stored and sent as a two-byte temperature and weather-type packet. GetWeather is an IP-based
 * path that sends the same packet, and all three methods read JSON by substring search.
 */
using System;
using Xamarin.Forms;
using Robotics.Mobile.Core.Bluetooth.LE;
using Briteren.Protocol;

using Xamarin.Essentials;

using System.Net.Http;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Globalization;


namespace Briteren
{
	public partial class App : Application
	{
        /// <summary>
        /// Shared Bluetooth LE adapter, written by SetAdapter and read by GetAdapter; it stays null
        /// until SetAdapter has been called.
        /// </summary>
        private static IAdapter Adapter; 
        /// <summary>
        /// Holds the last address returned by IGetIpService, set each time GetWeather runs.
        /// </summary>
        private static string IpAddr;

        /// <summary>
        /// Timestamp in seconds, from DatetimeToTimestamp, of the last weather request started in
        /// OnResume. Starting at 0 makes the first resume always request, because any current
        /// timestamp is far above 1800.
        /// </summary>
        public int lastReqWeatherTime = 0;

        public App ()
		{
            InitializeComponent();
            Bootstrapper.Initialize();

            SqliteUtil.Current.CreateAllTables();

			MainPage = new NavigationPage(new MainPage());

            //监听火柴C05K19指令数据上报
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {                
                int currTime = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);
                // The notify is sent only while JHProtocol reports no block running; otherwise
                // this tick does nothing and the next tick, 10 s later, tries again.
                if(!JHProtocol.Current().isBlockRuning)
                {
                    JHProtocol.Current().sendC05K19Notify();
                }    
                else {
                } 
                // Returning true keeps this timer repeating for as long as the app runs; returning
                // false would stop it after one tick.
                return true;
            });
        }

        //记录蓝牙适配器        
        public static void SetAdapter(IAdapter adapter)
        {
            Adapter = adapter;
        }
        public static IAdapter GetAdapter()
        {
            return Adapter;
        }

        protected override async void OnStart ()
		{
			
		}

		protected override void OnSleep ()
		{
		}

		/// <summary>
		/// The sport page reconnects only if an instance exists; the weather refresh below is
		/// throttled separately.
		/// </summary>
		protected override void OnResume ()
		{
			// Handle when your app resumes
            if(DoSportPage.Instance != null)
                DoSportPage.Instance.autoConnect();

            int currTime = DatetimeToTimestamp.GetTimeStamp(DateTime.Now);

            // 1800 seconds is 30 minutes, counted from the latest request.
            if(currTime - lastReqWeatherTime > 1800)
            {                
            	GetWeatherByBaidu();	
                // The stamp is set when the lookup starts, not when it succeeds. GetWeatherByBaidu
                // is async void and returns at its first await, so a failed lookup still blocks
                // another try for 30 minutes.
                lastReqWeatherTime = currTime;
            }
		}

        /// <summary>
        /// Second weather step: queries the endpoint in uri (domestic or abroad) for the district
        /// adcode and, on status 0, stores today's temperature and type and sends them to the
        /// device. Any network, parse or conversion error is caught and only printed.
        /// </summary>
        public async void GetWeatherStep2ByBaidu(String uri, string adcode)
        {    
            try
            {                
                string ak = "<BAIDU_WEATHER_AK>";
                
                string data_type = "now";
                var client = new HttpClient();
                
                // Unlike the reverse-geocoding call, this request carries only the ak and no sn
                // signature.
                string Url = "http://api.map.baidu.com" + uri + "?district_id=" + adcode + "&data_type=" + data_type + "&ak=" + ak;

                var result = await client.GetStringAsync(Url);

                //"status":0

                int pos1 = result.IndexOf("status");
                // Status scan: find the first "status", step onto its closing quote, accept a
                // colon at most 3 chars further on, then take everything up to the next comma. For
                // {"status":0,"result":...} this gives "0"; if any piece is missing, status stays
                // empty and nothing is sent.
                int pos2 = 0;
                string status = "";
                if(pos1 >= 0)
                {
                    pos1 += 6; //status".
                    //找冒号
                    pos2 = result.IndexOf(":", pos1);
                    if( pos2 >= 0 && (pos2-pos1) <= 3)
                    {
                        //找值
                        pos1 = result.IndexOf(",", pos2);
                        if( pos1 >= 0 )
                            status = result.Substring(pos2+1, pos1-pos2-1);
                    }
                }     

                // The comparison is exact, so "status": 0 written with a space yields " 0" and
                // counts as failure.
                if(status.Equals("0"))
                {
                    string text = "";
                    pos1 = result.IndexOf("text");
                    pos2 = 0;
                    if(pos1 >= 0)
                    {
                        // text is a quoted value: pos1 lands on the colon after "text", the
                        // opening quote must be within 3 chars, and the value runs to the next
                        // quote, so "text":"多云" gives 多云.
                        pos1 = pos1 + 4 + 1; //text".
                        //找引号
                        pos2 = result.IndexOf("\"", pos1);
                        if( pos2 >= 0 && (pos2-pos1) <= 3)
                        {
                            //找值
                            pos1 = result.IndexOf("\"", pos2+1);
                            if( pos1 >= 0 )
                                text = result.Substring(pos2+1, pos1-pos2-1);
                        }
                    }     

                    pos1 = result.IndexOf("temp");
                    pos2 = 0;
                    string temp = "";
                    if(pos1 >= 0)
                    {
                        // temp is unquoted and numeric, so it is cut up to the next comma like
                        // status; "temp":-3, gives "-3". The first "temp" anywhere in the body is
                        // the one used.
                        pos1 += 4;
                        //找冒号
                        pos2 = result.IndexOf(":", pos1);
                        if( pos2 >= 0 && (pos2-pos1) <= 3)
                        {
                            //找值
                            pos1 = result.IndexOf(",", pos2);
                            if( pos1 >= 0 )
                                temp = result.Substring(pos2+1, pos1-pos2-1);
                        }
                    }     

                    //天气编号：天气情况：0-晴，1-雨，2-多云，3-雪
                    if(text != "" && temp !="")
                    {
                        // A negative value goes out as its two's-complement byte (-3 is 253); one
                        // with a decimal point makes ToSByte throw and the catch drops the update.
                        byte iTemp = (byte)Convert.ToSByte(temp);
                        Header header = new Header();
                        byte[] data = new byte[2] ;
                        data[0] = iTemp;
                        // Snow is tested first, so text containing both 雪 and 雨 is sent as 3. Text
                        // matching no keyword, such as clear, falls through to 0.
                        if(text.IndexOf("雪")>=0 || text.IndexOf("snow")>=0){
                            data[1] = 3;
                        }else if(text.IndexOf("雨")>=0 || text.IndexOf("rain")>=0){
                            data[1] = 1;
                        }else if(text.IndexOf("云")>=0 
                            || text.IndexOf("阴")>=0 
                            || text.IndexOf("cloud")>=0 
                            || text.IndexOf("cloudy")>=0){
                            data[1] = 2;
                        }else{
                            data[1] = 0;
                        }

                        // The record is saved before send_ctrl runs, so the database keeps the
                        // reading even if sending throws.
                        C03K12TodayWeather model = new C03K12TodayWeather();
                        model.Temperature = data[0];
                        model.Type = data[1];
                        SqliteUtil.Current.UpdateC03K12TodayWeather(model);

                        // The same cmd and key pair is used in GetWeather; data is [temperature
                        // byte, type code].
                        header.cmd = 3;
                        header.key = 18;
                        JHProtocol.Current().send_ctrl(header, data);
                    }
                }

                
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// First weather step: gets a position, reverse-geocodes it to a district adcode and
        /// country, then calls GetWeatherStep2ByBaidu after a 2 s one-shot timer with the domestic
        /// or abroad endpoint. A missing location or a failed parse stops the chain silently, and
        /// exceptions are caught and printed.
        /// </summary>
        public async void GetWeatherByBaidu()
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    // The cached fix can be null, for example when none has been recorded yet, so
                    // a fresh fix is requested. If that is also null, nothing further happens.
                    location = await Geolocation.GetLocationAsync();
                }
                if (location != null)
                {
                    System.Console.WriteLine($"Latitude: {location.Latitude}");
                    System.Console.WriteLine($"Longitude:{location.Longitude}");
                    
                    string ak = "<BAIDU_GEOCODING_AK>";
                    string sk = "<BAIDU_GEOCODING_SK>";
                    string uri = "/reverse_geocoding/v3/";
                    // Invariant culture keeps '.' as the decimal point, so a device in a
                    // comma-decimal locale still sends "31.23,121.47" and not "31,23,121,47".
                    string strloc = location.Latitude.ToString(CultureInfo.InvariantCulture) + "," + location.Longitude.ToString(CultureInfo.InvariantCulture);

                    Dictionary<string, string> httpMap = new Dictionary<string, string>();
                    httpMap.Add("ak", ak );
                    httpMap.Add("output", "json" );
                    httpMap.Add("coordtype", "wgs84ll" );
                    httpMap.Add("location", strloc );

                    // The sn is computed from the same ak, output, coordtype and location values
                    // that the URL below sends. A query parameter changed in one place but not in
                    // httpMap would no longer match the signature.
                    string sn = AKSNCaculater.CaculateAKSN(ak, sk, uri, httpMap);              


                    var client = new HttpClient();
                    
                    // location goes through UrlEncode because it contains a comma; the other
                    // values are fixed plain text.
                    string Url = "http://api.map.baidu.com" + uri + "?ak=" + ak +  
                        "&output=" + "json" + 
                        "&coordtype=" + "wgs84ll" + 
                        "&location=" + AKSNCaculater.UrlEncode(strloc)+
                        "&sn="+sn;

                    var result = await client.GetStringAsync(Url);

                    //"status":0

                    int pos1 = result.IndexOf("status");
                    int pos2 = 0;
                    string status = "";
                    if(pos1 >= 0)
                    {
                        pos1 += 6; //status".
                        //找冒号
                        pos2 = result.IndexOf(":", pos1);
                        if( pos2 >= 0 && (pos2-pos1) <= 3)
                        {
                            //找值
                            pos1 = result.IndexOf(",", pos2);
                            if( pos1 >= 0 )
                                status = result.Substring(pos2+1, pos1-pos2-1);
                        }
                    }     

                    // Only status 0 continues; any other value, or none found, ends this step.
                    if(status.Equals("0"))
                    {
                        // This is the same quoted-value scan as for text; the chain continues only
                        // if adcode comes out non-empty.
                        pos1 = result.IndexOf("adcode");
                        pos2 = 0;
                        string adcode = "";
                        if(pos1 >= 0)
                        {
                            pos1 = pos1 + 6 + 1; //adcode".
                            //找引号
                            pos2 = result.IndexOf("\"", pos1);
                            if( pos2 >= 0 && (pos2-pos1) <= 3)
                            {
                                //找值
                                pos1 = result.IndexOf("\"", pos2+1);
                                if( pos1 >= 0 )
                                    adcode = result.Substring(pos2+1, pos1-pos2-1);
                            }
                        }     

                        //"country":"中国"," country_code":0," country_code_iso":"CHN"
                        if(adcode != "")                                            
                        { 
                            // The variable is used first as the search key and then overwritten
                            // with the value found. If the key is absent it keeps its own name,
                            // which is not "CHN", so the abroad endpoint is chosen.
                            string country_code_iso = "country_code_iso";     

                            pos1 = result.IndexOf(country_code_iso);
                            pos2 = 0;
                            if(pos1 >= 0)
                            {
                                pos1 = pos1 + country_code_iso.Length + 1; //country_code_iso".
                                //找引号
                                pos2 = result.IndexOf("\"", pos1);
                                if( pos2 >= 0 && (pos2-pos1) <= 3)
                                {
                                    //找值
                                    pos1 = result.IndexOf("\"", pos2+1);
                                    if( pos1 >= 0 )
                                        country_code_iso = result.Substring(pos2+1, pos1-pos2-1);
                                }
                            }     

                            if(country_code_iso == "CHN"){
                                // Step two runs once, 2 s later, on the Forms timer; returning
                                // false makes it one-shot. It uses the adcode captured from this
                                // response.
                                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(2000), () =>
                                {                
                                    GetWeatherStep2ByBaidu("/weather/v1/", adcode);
                                    return false;
                                });                            
                            }else{
                                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(2000), () =>
                                {                
                                    GetWeatherStep2ByBaidu("/weather_abroad/v1/", adcode);
                                    return false;
                                });    
                            }

                        }
                    }   
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// IP-based weather path: looks up the adcode for the current network, fetches that city's
        /// live weather, and sends the same temperature and type packet. Unlike the other two
        /// methods it catches nothing, so a failed request or conversion leaves the method with an
        /// exception.
        /// </summary>
        public async void GetWeather()
        {
            //首先获取当前IP，不付费的api
            var service = DependencyService.Get<IGetIpService>();
            IpAddr = service.GetIPAddress();
            var client = new HttpClient();            
            // Every request made by this client sends this fixed User-Agent header.
            client.DefaultRequestHeaders.Add("User-Agent","Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.40607; .NET CLR 1.1.4322)");

            string Url = "https://restapi.amap.com/v3/ip?key=<AMAP_KEY>&output=JSON";               

            var result = await client.GetStringAsync(Url);

            // Values in these responses are quoted strings, so each field uses the quote scan,
            // with the same 3-char window after the key.
            int pos1 = result.IndexOf("adcode");
            int pos2 = 0;
            string adcode = "";
            if(pos1 >= 0)
            {
                pos1 = pos1 + 6 + 1; //adcode".
                //找引号
                pos2 = result.IndexOf("\"", pos1);
                if( pos2 >= 0 && (pos2-pos1) <= 3)
                {
                    //找值
                    pos1 = result.IndexOf("\"", pos2+1);
                    if( pos1 >= 0 )
                        adcode = result.Substring(pos2+1, pos1-pos2-1);
                }
            }               

            // If no adcode was found, the city parameter is sent empty.
            Url = "https://restapi.amap.com/v3/weather/weatherInfo?key=<AMAP_KEY>&output=JSON&city=" + adcode;

            result = await client.GetStringAsync(Url);
            
            //"province": "上海",
            pos1 = result.IndexOf("province");
            string province = "";
            if(pos1 >= 0)
            {
                pos1 = pos1 + 8 + 1; //province".
                //找引号
                pos2 = result.IndexOf("\"", pos1);
                if( pos2 >= 0 && (pos2-pos1) <= 3)
                {
                    //找值
                    pos1 = result.IndexOf("\"", pos2+1);
                    if( pos1 >= 0 )
                        province = result.Substring(pos2+1, pos1-pos2-1);
                }
            }     

             //"city": "上海市",
            pos1 = result.IndexOf("city");
            string city = "";
            if(pos1 >= 0)
            {
                pos1 = pos1 + 4 + 1; //city".
                //找引号
                pos2 = result.IndexOf("\"", pos1);
                if( pos2 >= 0 && (pos2-pos1) <= 3)
                {
                    //找值
                    pos1 = result.IndexOf("\"", pos2+1);
                    if( pos1 >= 0 )
                        city = result.Substring(pos2+1, pos1-pos2-1);
                }
            }     
            //"weather": "晴",
            pos1 = result.IndexOf("weather");
            string weather = "";
            if(pos1 >= 0)
            {
                pos1 = pos1 + 7 + 1; //weather".
                //找引号
                pos2 = result.IndexOf("\"", pos1);
                if( pos2 >= 0 && (pos2-pos1) <= 3)
                {
                    //找值
                    pos1 = result.IndexOf("\"", pos2+1);
                    if( pos1 >= 0 )
                        weather = result.Substring(pos2+1, pos1-pos2-1);
                }
            }     
            
            //"temperature": "24",
            pos1 = result.IndexOf("temperature");
            string temperature = "";
            if(pos1 >= 0)
            {
                // pos1 lands on the colon after "temperature". In "temperature": "24", the opening
                // quote is 2 chars further on, within the window, and the value is 24.
                pos1 = pos1 + 11 + 1; //temperature".
                //找引号
                pos2 = result.IndexOf("\"", pos1);
                if( pos2 >= 0 && (pos2-pos1) <= 3)
                {
                    //找值
                    pos1 = result.IndexOf("\"", pos2+1);
                    if( pos1 >= 0 )
                        temperature = result.Substring(pos2+1, pos1-pos2-1);
                }
            }         
            //"winddirection": "南",
            pos1 = result.IndexOf("winddirection");
            string winddirection = "";
            if(pos1 >= 0)
            {
                pos1 = pos1 + 13 + 1; //winddirection".
                //找引号
                pos2 = result.IndexOf("\"", pos1);
                if( pos2 >= 0 && (pos2-pos1) <= 3)
                {
                    //找值
                    pos1 = result.IndexOf("\"", pos2+1);
                    if( pos1 >= 0 )
                        winddirection = result.Substring(pos2+1, pos1-pos2-1);
                }
            }     
            //"windpower": "≤3",
            pos1 = result.IndexOf("windpower");
            string windpower = "";
            if(pos1 >= 0)
            {
                pos1 = pos1 + 9 + 1; //windpower".
                //找引号
                pos2 = result.IndexOf("\"", pos1);
                if( pos2 >= 0 && (pos2-pos1) <= 3)
                {
                    //找值
                    pos1 = result.IndexOf("\"", pos2+1);
                    if( pos1 >= 0 )
                        windpower = result.Substring(pos2+1, pos1-pos2-1);
                }
            }     
            
            //"humidity": "85",
            pos1 = result.IndexOf("humidity");
            string humidity = "";
            if(pos1 >= 0)
            {
                pos1 = pos1 + 8 + 1; //humidity".
                //找引号
                pos2 = result.IndexOf("\"", pos1);
                if( pos2 >= 0 && (pos2-pos1) <= 3)
                {
                    //找值
                    pos1 = result.IndexOf("\"", pos2+1);
                    if( pos1 >= 0 )
                        humidity = result.Substring(pos2+1, pos1-pos2-1);
                }
            }   

            // Only temperature and weather decide whether to send. Windpower and humidity are
            // still converted first, so an empty or non-numeric value throws and nothing is sent.
            if(temperature.Length > 0 && weather.Length > 0)
            {
                byte iTemp = (byte)Convert.ToSByte(temperature);
                // "≤3" becomes "3" once the leading ≤ is trimmed, then converts to 3.
                byte iWindpower = Convert.ToByte(windpower.TrimStart('≤'));
                byte iHumidity = Convert.ToByte(humidity);

                Header header = new Header();
                byte[] data = new byte[2] ;

                data[0] = iTemp;
                // Only Chinese keywords are checked here, in the same snow, rain, cloud order as
                // the other path.
                if(weather.IndexOf("雪") >= 0){
                    data[1] = 3;
                }else if(weather.IndexOf("雨") >= 0){
                    data[1] = 1;
                }else if(weather.IndexOf("云") >= 0 || weather.IndexOf("阴") >= 0){
                    data[1] = 2;
                }else{
                    data[1] = 0;
                }

                header.cmd = 3;
                header.key = 18;
                JHProtocol.Current().send_ctrl(header, data);
            }
        }
    }
}
