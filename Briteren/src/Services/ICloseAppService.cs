namespace Briteren
{
	/// <summary>
	/// Platform hook that ends the app.
	/// </summary>
	public interface ICloseAppService
    {
        void CloseApp();
    }
}
