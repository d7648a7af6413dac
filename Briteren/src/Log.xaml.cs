/*
 * Content page that gathers text lines in its LogText view; each constructed page becomes the
 * static Instance, and isAppear follows whether the page is on screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Log : ContentPage {

        public static Log Instance;

        public bool isAppear = false;

        public Log() {
            InitializeComponent();
            Instance = this;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            isAppear = true;
        }
        protected override void OnDisappearing() {
            base.OnDisappearing();
            isAppear = false;
        }

        public void addLog(string text) {
            // Appends the text and a newline, so repeated calls build a growing multiline log that
            // is never trimmed.
            LogText.Text += text +"\n";
        }

    }
}
