using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
	public partial class Fonts : ResourceDictionary
	{
		public Fonts()
		{
			// Fills this dictionary from Fonts.xaml; lookups before this find nothing.
			InitializeComponent();
		}
	}
}
