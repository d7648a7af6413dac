/*
 * Reads weight and height from two entry cells, range-checks them, sends them through the shared
 * JHProtocol instance and then closes the page. Bad input shows an alert and keeps the page open.
 * OnAppearing registers the page as active and stops a flagged vibration, as the goal page does.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Briteren.Protocol;
using Briteren.Resources;
using Xamarin.Essentials;

namespace Briteren
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SetUserInfo : ContentPage
	{
		C01K03UserInfo userInfo;

		public SetUserInfo ()
		{
			BindingContext = Mvvmicro.Container.Default.Get<SetUserInfoViewModel> ();

			InitializeComponent ();
			WeightCell.Label = Resource.Weight + "(" + Resource.KG + ")";
			HeightCell.Label = Resource.Height + "(" + Resource.CM + ")";
		}

		void OnWeightCompleted(object sender, System.EventArgs e) {
		}

		void OnHeightCompleted(object sender, System.EventArgs e) {
		}

		void OnOKButtonClicked(object sender, System.EventArgs e)
		{
			try
			{
				// Convert.ToByte throws on non-numeric text or on numbers outside 0 to 255, so
				// such input reaches the catch rather than the range checks.
				byte weight = Convert.ToByte(WeightCell.Text);
				byte height = Convert.ToByte(HeightCell.Text);

				// Accepted values are weight 1 to 149 and height 1 to 229. A 0 produced from null
				// text is refused here.
				if (weight <= 0 || weight >= 150)
				{
					Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.InvalidValue, Resource.OK));
					return;
				}
				if (height <= 0 || height >= 230)
				{
					Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.InvalidValue, Resource.OK)); 
					return;
				}
				// Height is passed before weight.
				JHProtocol.Current().sendC01K03UserInfo(height, weight, 0, 0);
			}
			catch (Exception ex)
			{
				Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.HasZeroVal + ex.Message, Resource.OK));
				return;
			}
			Navigation.PopAsync();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			try
			{
				JHProtocol.Current().activePage = this;
				if (JHProtocol.Current().isFindPhoneVib)
				{
					Vibration.Cancel();
					JHProtocol.Current().isFindPhoneVib = false;
				}
			}
			catch (FeatureNotSupportedException)
			{
				// Feature not supported on device
			}
			catch (Exception)
			{
				// Other error has occurred.
			}
		}
	}
}
