/*
 * Collects four activity goals from entry cells, checks each against a fixed range, sends them as
 * one goal command through the shared JHProtocol instance, and then closes the page. Non-numeric
 * or out-of-range input shows an alert and keeps the page open. Each time the page appears, it
 * registers itself as the protocol's active page, stops any vibration flagged by isFindPhoneVib
 * and clears that flag.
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
	public partial class SetGoal : ContentPage
	{
		public SetGoal ()
		{
			// The view model is assigned before InitializeComponent so that bindings declared in
			// the XAML have a context while the page is built.
			BindingContext = Mvvmicro.Container.Default.Get<SetGoalViewModel> ();
			InitializeComponent ();

			KCalGoalCell.Label = Resource.Calories + "(" + Resource.Cal + ")";
			StepGoalCell.Label = Resource.Step;
			DistanceGoalCell.Label = Resource.Distance + "(" + Resource.Metre + ")";
			TotalMinGoalCell.Label = Resource.Time + "(" + Resource.Minute + ")";


		}

		void OnKCalCompleted(object sender, System.EventArgs e) {
		}

		void OnStepCompleted(object sender, System.EventArgs e) {
		}

		void OnDistanceCompleted(object sender, System.EventArgs e) {
		}

		void OnTotalMinCompleted(object sender, System.EventArgs e) {
		}

		void OnOKButtonClicked(object sender, System.EventArgs e)
		{
			try
			{
				// Null text converts to 0, which the range checks below reject. Empty text,
				// non-numeric text and negative numbers throw instead, and the catch handles them.
				UInt32 planTotalMin = Convert.ToUInt32(TotalMinGoalCell.Text);
				const UInt32 MAXPLANTOTALMIN = 240;
				UInt32 planStrps = Convert.ToUInt32(StepGoalCell.Text);
				const UInt32 MAXPLANSTRPS = 65000;
				UInt32 planDistanse = Convert.ToUInt32(DistanceGoalCell.Text);
				const UInt32 MAXPLANDISTANSE = 50000;
				UInt32 planCalorie = Convert.ToUInt32(KCalGoalCell.Text);
				const UInt32 MAXPLANCALORIE = 2000;

				// The checks run in the order time, distance, steps, calories. The first one that
				// fails alerts and returns before anything is sent.
				if (planTotalMin <= 0 || planTotalMin > MAXPLANTOTALMIN)
				{
					Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.InvalidValue, Resource.OK));
					return;
				}
				if (planDistanse <= 0 || planDistanse > MAXPLANDISTANSE)
				{
					Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.InvalidValue, Resource.OK));
					return;
				}
				if (planStrps <= 0 || planStrps > MAXPLANSTRPS)
				{
					Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.InvalidValue, Resource.OK));
					return;
				}
				if (planCalorie <= 0 || planCalorie > MAXPLANCALORIE)
				{
					Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.InvalidValue, Resource.OK));
					return;
				}
				// Every maximum fits in 16 bits (the largest is 65000, below 65535), so these
				// casts cannot truncate a value that passed the checks.
				JHProtocol.Current().sendC01K02Goal(0, (UInt16)planStrps, (UInt16)planCalorie, (UInt16)planDistanse, (UInt16)planTotalMin);
			}
			catch (Exception ex)
			{
				Device.BeginInvokeOnMainThread(() => DisplayAlert("", Resource.HasZeroVal + ex.Message, Resource.OK));
				return;
			}
			// Reached only when every check passed and the send did not throw.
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
