/*
 * A tabbed page whose constructor only loads its XAML-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HealthPage : TabbedPage  
    {
        public HealthPage()
        {
            InitializeComponent();
        }
    }
}
