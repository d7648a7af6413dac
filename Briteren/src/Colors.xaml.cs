using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
	public partial class Colors : ResourceDictionary
	{
		public Colors()
		{
			// Fills this dictionary from Styles/Colors.xaml; lookups before this find nothing.
			InitializeComponent();
		}
	}
}
