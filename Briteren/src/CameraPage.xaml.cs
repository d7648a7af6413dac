/*
 * Two empty pages: CameraPageCS is built in code with no content, and CameraPage loads its layout
 * from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace Briteren
{
public class CameraPageCS : ContentPage
{ 
  
	public CameraPageCS ()
	{ 
   
	} 
}

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CameraPage : ContentPage
    {
        public CameraPage()
        {
            InitializeComponent();
        }
    }

  
}
