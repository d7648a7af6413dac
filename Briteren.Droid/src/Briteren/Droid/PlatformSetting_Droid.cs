/*
 * Keeps the consent flag in Android shared preferences and hands the notification and permission
 * request to MainActivity, if one is running.
 */
using Android.App;
using Android.Content;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Briteren.Droid.PlatformSetting_Droid))]
namespace Briteren.Droid
{
    /// <summary>
    /// Consent is the "Agree" flag of the private "setting" preferences, the one SplashScreen keeps.
    /// </summary>
    class PlatformSetting_Droid : IGetPlatformSetting
    {
        /// <summary>
        /// Falls back to the application context until Forms.Init sets Forms.Context.
        /// </summary>
        static ISharedPreferences Preferences =>
            (Forms.Context ?? Android.App.Application.Context).GetSharedPreferences("setting", FileCreationMode.Private);

        public bool GetPlatformSettingPriva() => Preferences.GetBoolean("Agree", false);

        public void SetPlatformSettingPriva(bool agree)
        {
            ISharedPreferencesEditor editor = Preferences.Edit();
            editor.PutBoolean("Agree", agree);
            // Commit writes before returning, so the next read sees the new flag.
            editor.Commit();
        }

        public void OpenPlatformNotifyAndAuth() => MainActivity.Instance?.OpenNotifyAndAuth();
    }
}
