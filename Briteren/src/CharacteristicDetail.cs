/*
 * Builds a read-only page once, in the constructor; the labels keep the values read then and do
 * not follow later changes.
 */
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;

namespace Briteren
{
    /// <summary>
    /// Shows one characteristic of a service: its ID, properties and last value.
    /// </summary>
    public class CharacteristicDetail : ContentPage
    {
        public CharacteristicDetail(IAdapter adapter, IDevice device, IService service, ICharacteristic characteristic)
        {
            Title = device.Name;
            // The value shows as dash-separated hex pairs, for example bytes 1 and 171 as "01-AB";
            // a null value shows as empty text.
            Content = new StackLayout
            {
                Margin = 10,
                Children =
                {
                    new Label { Text = service.ID.ToString() },
                    new Label { Text = characteristic.ID.ToString() },
                    new Label { Text = characteristic.Properties.ToString() },
                    new Label { Text = characteristic.Value == null ? "" : System.BitConverter.ToString(characteristic.Value) },
                }
            };
        }
    }
}
