/*
 * Shows sport data through a SportViewModel taken from the shared container. It registers itself
 * as the active page when shown.
 */
using System;

using Xamarin.Forms;

using Mvvmicro;

using System.Diagnostics;

using Xamarin.Essentials;

using Briteren.Protocol;


namespace Briteren
{
	public partial class SportPage : ContentPage
	{
		public SportPage()
		{
			// The binding context is set before InitializeComponent, so XAML bindings resolve
			// against the view model from the start.
			BindingContext = Container.Default.Get<SportViewModel>();

			InitializeComponent();
		}
		/// <summary>
		/// Write-only setter that forwards the value to the view model's Date.
		/// </summary>
		public uint Date { set => ((SportViewModel)BindingContext).Date = value; }

	    protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Stops a running find-phone vibration and clears its flag. Any exception is
                // logged and does not stop the page from showing.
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
