using SQLite;

namespace Briteren
{
	/// <summary>
	/// Platform hook that opens the app's database.
	/// </summary>
	public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
