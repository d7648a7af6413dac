/*
 * Welcome screen shown as a modal; its button dismisses it by popping the modal stack.
 */
using System;
using Briteren.Resources;
using Xamarin.Forms;

namespace Briteren
{
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            await this.Navigation.PopModalAsync();
        }
    }
}
