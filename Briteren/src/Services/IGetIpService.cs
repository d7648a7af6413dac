namespace Briteren
{
	/// <summary>
	/// Platform hook for the phone's IP address.
	/// </summary>
	public interface IGetIpService
    {
        string GetIPAddress();
    }
}
