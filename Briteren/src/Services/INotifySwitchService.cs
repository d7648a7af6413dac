namespace Briteren
{
	/// <summary>
	/// Platform hook that opens the system's notification access settings.
	/// </summary>
	public interface INotifySwitchService
    {
        void OpenNotifySwitch();
    }
}
