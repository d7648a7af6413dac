namespace Briteren
{
	/// <summary>
	/// Platform hook for the privacy consent flag and the notification and permission requests
	/// that follow consent.
	/// </summary>
	public interface IGetPlatformSetting
    {
        bool GetPlatformSettingPriva();
        void SetPlatformSettingPriva(bool agree);
        void OpenPlatformNotifyAndAuth();
    }
}
