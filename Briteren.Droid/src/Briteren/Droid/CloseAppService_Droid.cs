[assembly: Xamarin.Forms.Dependency(typeof(Briteren.Droid.CloseAppService_Droid))]
namespace Briteren.Droid
{
    /// <summary>Ends the process, as SplashScreen's cancel does.</summary>
    class CloseAppService_Droid : ICloseAppService
    {
        public void CloseApp() => Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
    }
}
