using Xamarin.Forms;
using System.Collections.ObjectModel;
using Robotics.Mobile.Core.Bluetooth.LE;
using Briteren.Resources;

using Plugin.Media;
using Plugin.Media.Abstractions;

namespace Briteren
{
	public partial class CharacteristicList : ContentPage
	{
		IAdapter adapter;
		IDevice device;
		IService service;
		ObservableCollection<ICharacteristic> characteristics;

		public CharacteristicList (IAdapter adapter, IDevice device, IService service)
		{
			InitializeComponent ();

			this.adapter = adapter;
			this.device = device;
			this.service = service;
			this.characteristics = new ObservableCollection<ICharacteristic>();

			listView.ItemsSource = characteristics;

			// Discovery can fire more than once; only an empty list is filled, so repeated events
			// add no duplicates. The check and the add run on the main thread because the list view
			// is bound to this collection.
			service.CharacteristicsDiscovered += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (characteristics.Count == 0)
					{
						foreach (var c in service.Characteristics)
						{
							characteristics.Add(c);
						}
					}
				});
			};

			service.DiscoverCharacteristics();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// An empty list means discovery has not filled it yet, so the device connection is
			// requested again each time the page shows until it has.
			if (characteristics.Count == 0)
			{
				adapter.ConnectToDevice(device);
			}
		}

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this handler again with a null item; this return
            // ignores that second call.
            if (((ListView)sender).SelectedItem == null) return;
            ICharacteristic c = e.SelectedItem as ICharacteristic;
            Navigation.PushAsync(new CharacteristicDetail(adapter, device, service, c));
            ((ListView)sender).SelectedItem = null;
        }

    }
}
