/*
 * Downloads a directory listing for the connected device's clock folder, pulls the sub-folder
 * names out of the HTML and exposes them as ClockModel items in Clocks for binding.
 * CreateClockCollection does the fetch. lastUri and hasSucc let a repeat call for the same folder
 * skip the download once it has succeeded. Isloading and NetMessage report progress to the view.
 * Running ClockSelectionChangedCommand opens a ClockOperator page for the selected clock's name.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System;
using System.Net.Http;
using Briteren.Resources;

namespace Briteren
{
    public class ClocksViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Working list that is cleared and refilled on each download. Clocks gets a fresh copy of
        /// it, so a later clear does not touch the bound collection.
        /// </summary>
        readonly IList<ClockModel> source;
        /// <summary>
        /// One HttpClient shared by every instance and every call.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        public ObservableCollection<ClockModel> Clocks { get; private set; }
        public IList<ClockModel> EmptyClocks { get; private set; }
        private int selectionCount = 1;
        /// <summary>
        /// Folder URI of the last attempt. Together with hasSucc it decides whether
        /// CreateClockCollection may skip the request.
        /// </summary>
        private string lastUri = null;
        private ClockModel selectedClock;
        public ClockModel SelectedClock
        {
            get { return selectedClock; }
            set
            {
                if (selectedClock != value)
                {
                    selectedClock = value;
                }
            }
        }

        private ObservableCollection<object> selectedClocks;
        public ObservableCollection<object> SelectedClocks
        {
            get { return selectedClocks; }
            set
            {
                if (selectedClocks != value)
                {
                    selectedClocks = value;
                }
            }
        }

        private bool hasSucc = false;
        public bool Isloading { get; private set; }
        public string NetMessage { get; private set; }
        public string SelectedClockMessage { get; private set; }

        /// <summary>
        /// A new Command is created on each read of this property.
        /// </summary>
        public ICommand ClockSelectionChangedCommand => new Command(ClockSelectionChanged);


        public ClocksViewModel()
        {
            source = new List<ClockModel>();
        }
		public async void CreateClockCollection()
        {
            // With no clock folder reported by the device there is nothing to list, and the
            // current state is left as it is.
            if (Protocol.JHProtocol.Current().device.ClockDir == null) return;

            string uri = "http://and.watchfaces.example/ClockJL/" + Protocol.JHProtocol.Current().device.ClockDir + "/";


            // Only a repeat of an attempt that succeeded is skipped. After a failure hasSucc stays
            // false, so the same folder is fetched again on the next call.
            if (uri == lastUri && hasSucc)
            {
                return;
            }

            source.Clear();

            lastUri = uri;
            hasSucc = false;

            Isloading = true;
            NetMessage = Briteren.Resources.Resource.Loading;
			OnPropertyChanged("NetMessage");
            OnPropertyChanged("Isloading");

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                string responseBody = await response.Content.ReadAsStringAsync();

                int pos1 = 0;
                while(true)
                {
                    try
                    {
                        // Each pass finds the next directory marker, then the link after it, and
                        // cuts out the text between the opening and closing quotes minus its last
                        // character: for <a href="Clock1/"> the name is Clock1. When no marker is
                        // left, IndexOf gives -1, the next search throws, and the catch ends the
                        // loop.
                        pos1 = responseBody.IndexOf("alt=\"[DIR]\"", pos1);
                        pos1 = responseBody.IndexOf("<a href=\"", pos1);
                        pos1 += 9;
                        int pos2 = responseBody.IndexOf("\"", pos1 + 1);
                        string name = responseBody.Substring(pos1, pos2 - pos1 - 1);
                        Console.WriteLine(name);
                        // ImageUrl points at p.jpg inside the clock's own folder under uri.
                        source.Add(new ClockModel
                        {
                            Name = name,
                            Location = "Africa & Asia" + name,
                            Details = "part of the subfamily Cercopithecinae" + name,
                            ImageUrl = uri + name + "/p.jpg"
                        });
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                Console.WriteLine(responseBody);
			
            // A new collection replaces the old one, so bindings pick it up through the Clocks
            // change notice raised below.
            Clocks = new ObservableCollection<ClockModel>(source);

            Isloading = false;
            // The first clock becomes the selection without a change notice. It is null when the
            // listing held no folders.
            selectedClock = Clocks.FirstOrDefault();
            hasSucc = true;

            OnPropertyChanged("Isloading");
            OnPropertyChanged("Clocks");
            }
            catch (Exception e)
            {
                // If the request or the status check fails, Clocks keeps what it held before,
                // hasSucc stays false and NetMessage switches to the failure text.
                Console.WriteLine("\nException Caught!");
                Console.WriteLine("Message :{0} ", e.Message);
                Isloading = false;
                NetMessage = Briteren.Resources.Resource.LoadFail;
                OnPropertyChanged("NetMessage");
                OnPropertyChanged("Isloading");
            }
        }

        private async void ClockSelectionChanged()
        {
            // selectionCount numbers selections from 1 upward. The message is set without raising
            // a change notice.
            SelectedClockMessage = string.Format("Selection {0}: {1}", selectionCount, SelectedClock.Name);
            selectionCount++;

            await Application.Current.MainPage.Navigation.PushAsync(new Briteren.ClockOperator(SelectedClock.Name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers here pass the property name explicitly; when they leave it out, the calling
        /// member's name is used.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
