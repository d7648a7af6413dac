/*
 * Registered with DependencyService; the call does nothing while MainActivity.Instance is null.
 */
[assembly: Xamarin.Forms.Dependency(typeof(Briteren.Droid.NotifySwitchService_Droid))]
namespace Briteren.Droid
{
    /// <summary>Opens the notification-listener settings through MainActivity.</summary>
    class NotifySwitchService_Droid : INotifySwitchService
    {
        public void OpenNotifySwitch() => MainActivity.Instance?.OpenNotifySwitch();
    }
}
