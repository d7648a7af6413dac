using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
    public partial class Converters : ResourceDictionary
    {
        public Converters()
        {
            // Fills this dictionary from Converters.xaml; lookups before this find nothing.
            InitializeComponent();
        }
    }
}
