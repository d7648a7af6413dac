/*
 * Edits the watch's sleep schedule: the constructor loads the stored record from SQLite into the
 * shared `sleep` field and fills the two time pickers and the switch from it. The picker and
 * switch handlers write each change back into that same object. The save button sends it to the
 * watch and stores it, but only while Bluetooth is connected. Times are kept as hour * 100 +
 * minute in a ushort.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Briteren.Protocol;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetSleepPage : ContentPage
    {
        /// <summary>
        /// Shared by every handler. It is assigned in the constructor, so the handlers rely on it
        /// being set before they fire.
        /// </summary>
        private C01K1DSleep sleep = null;

        public SetSleepPage()
        {
            InitializeComponent();

            sleep = SqliteUtil.Current.QueryC01K1DSleep();

            // Unpacks the hour * 100 + minute encoding, e.g. 2230 / 100 = 22 and 2230 % 100 = 30
            // gives 22:30.
            _timePickerStart.Time = new TimeSpan(sleep.StartHour / 100, sleep.StartHour % 100, 0);
            _timePickerEnd.Time = new TimeSpan(sleep.EndHour / 100, sleep.EndHour % 100, 0);

            // "H:m" is a 24-hour format without zero padding, so 07:05 shows as 7:5.
            _timePickerStart.Format = "H:m";
            _timePickerEnd.Format = "H:m";

            _switch.IsToggled = sleep.Status;
        }

        private void OnStartTimePickerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Time")
            {
                string[] split = _timePickerStart.Time.ToString().Split(':');
                // TimeSpan.ToString gives "hh:mm:ss". For 22:30 this is "22:30:00", which becomes
                // 22 * 100 + 30 = 2230; the seconds part is ignored.
                sleep.StartHour = (ushort)(int.Parse(split[0]) * 100 + int.Parse(split[1]));
            }
        }

        private void OnEndTimePickerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Time")
            {
                string[] split = _timePickerEnd.Time.ToString().Split(':');
                sleep.EndHour = (ushort)(int.Parse(split[0]) * 100 + int.Parse(split[1]));
            }
        }

        private void OnSwitchToggled(object sender, ToggledEventArgs args)
        {
            sleep.Status = args.Value;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // The page closes once the schedule is sent; without a connection it stays with the
            // alert so the edits are not lost.
            if (JHProtocol.Current().btConnect)
            {
                Navigation.PopAsync();
                JHProtocol.Current().sendC01K1DSleep(sleep);
                SqliteUtil.Current.UpdateC01K1DSleep(sleep);

                //Resend until the watch answers, in case the first send times out
                Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                {
                    // Returning true makes the 5-second timer fire again. It stops only when the
                    // watch's sleep response flag is set.
                    if (!JHProtocol.Current().isSleepRsp)
                   {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            JHProtocol.Current().sendC01K1DSleep(sleep);
                        });
                        return true;
                    }
                    else
                        return false;
                });
            }
            else
            {
                DisplayAlert(Briteren.Resources.Resource.NoConnection, null, Briteren.Resources.Resource.OK);
            }
        }

    }
}
