using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
	public partial class Colors : ResourceDictionary
	{
		public Colors()
		{
			// Fills this dictionary from Colors.xaml; lookups before this find nothing.
			InitializeComponent();
		}
	}
}
