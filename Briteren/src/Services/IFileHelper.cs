/*
 * Asynchronous file operations that each platform supplies; the Android one resolves names inside
 * the app's personal folder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Briteren.ble
{
	/// <summary>
	/// Platform file access behind FileHelper.
	/// </summary>
	public interface IFileHelper
    {
        Task<bool> ExistsAsync(string filename);
        Task WriteTextAsync(string filename, string text);
        Task ZipImage(string filename, float quality);
        Task<string> ReadTextAsync(string filename);
        Task<byte[]> ReadAllBytes(string filename);
        /// <summary>
        /// Android returns full paths; the other methods accept them, as Path.Combine keeps
        /// absolute names.
        /// </summary>
        Task<IEnumerable<string>> GetFilesAsync();
        Task DeleteAsync(string filename);
    }
}
