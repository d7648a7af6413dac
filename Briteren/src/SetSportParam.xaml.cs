/*
 * Lets the user pick one sport type (walk, run, ride or climb) from four switch cells and start a
 * session. Each Changed handler keeps the choice exclusive and records it in the shared
 * JHProtocol.Current().moveStatus.Type. The start button sends that status and returns to the
 * previous page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using System.Diagnostics;


using Xamarin.Essentials;

using Briteren.Protocol;


namespace Briteren
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SetSportParam : ContentPage
	{
		public SetSportParam()
		{
			InitializeComponent();
			// Walk is the preselected choice, so a fresh page always passes the start check unless
			// the user turns it off.
			WalkCell.On = true;
		}

        void OnStartButtonClicked(object sender, EventArgs e)
        {
            // Turning the only active cell off leaves nothing selected, so start is refused with
            // an alert and nothing is sent.
            if (!WalkCell.On && !RunCell.On && !RideCell.On && !ClimbCell.On)
            {
                Device.BeginInvokeOnMainThread(() =>
                    DisplayAlert("", Briteren.Resources.Resource.SelMoveType, Briteren.Resources.Resource.OK));
                return;
            }

            // Sends status value 1, whose type field was set earlier by whichever Changed handler
            // ran last.
            JHProtocol.Current().sendC03K0CMoveStatus(1);
            Navigation.PopAsync();
            // Refreshes the sport view model after the pop so it reflects the newly started
            // session.
            DoSportViewModel.Instacne.Update();
        }

        void OnWalkCellChanged(object sender, EventArgs e)
        {
            // Acts only when the cell turns on, so clearing the other cells below cannot reset
            // Type. Turning Walk on sets Type to 0.
            if (WalkCell.On)
            {
                RunCell.On = RideCell.On = ClimbCell.On = false;
                JHProtocol.Current().moveStatus.Type = 0;
            }
        }

        void OnRunCellChanged(object sender, EventArgs e)
        {
            if (RunCell.On)
            {
                WalkCell.On = RideCell.On = ClimbCell.On = false;
                JHProtocol.Current().moveStatus.Type = C03K0CMoveStatus.RunWalk_Run;
            }
        }

        void OnRideCellChanged(object sender, EventArgs e)
        {
            if (RideCell.On)
            {
                RunCell.On = WalkCell.On = ClimbCell.On = false;
                JHProtocol.Current().moveStatus.Type = C03K0CMoveStatus.RunWalk_Ride;
            }
        }

        void OnClimbCellChanged(object sender, EventArgs e)
        {
            if (ClimbCell.On)
            {
                RunCell.On = RideCell.On = WalkCell.On = false;
                JHProtocol.Current().moveStatus.Type = C03K0CMoveStatus.RunWalk_Climb;
            }
        }

        void OnWalkCellTapped(object sender, EventArgs e)
        {
            // Flips the switch, so tapping anywhere on the cell acts like toggling the switch
            // itself.
            WalkCell.On = !WalkCell.On;
        }

        void OnRunCellTapped(object sender, EventArgs e)
        {
            RunCell.On = !RunCell.On;
        }

        void OnRideCellTapped(object sender, EventArgs e)
        {
            RideCell.On = !RideCell.On;
        }

        void OnClimbCellTapped(object sender, EventArgs e)
        {
            ClimbCell.On = !ClimbCell.On;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Records this page as the active one and stops any find-phone vibration. Errors,
                // including an unsupported vibration feature, are only logged.
                JHProtocol.Current().activePage = this;
                if (JHProtocol.Current().isFindPhoneVib)
                {
                    Xamarin.Essentials.Vibration.Cancel();
                    JHProtocol.Current().isFindPhoneVib = false;
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Feature not supported on device
                Debug.WriteLine(fnsEx);
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                Debug.WriteLine(ex);
            }
        }
	}
}
