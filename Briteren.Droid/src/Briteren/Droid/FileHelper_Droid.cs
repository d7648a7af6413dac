using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Briteren.ble;
using Environment = System.Environment;

[assembly: Xamarin.Forms.Dependency(typeof(Briteren.Droid.FileHelper_Droid))]
namespace Briteren.Droid
{
    /// <summary>
    /// Plain file work on the given paths; relative names are taken in the app's personal folder, which
    /// GetFilesAsync lists. Pictures are kept as they are (ZipImage leaves the file unchanged).
    /// </summary>
    class FileHelper_Droid : IFileHelper
    {
        static string Folder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        static string FullPath(string filename) => Path.Combine(Folder, filename);

        public Task<bool> ExistsAsync(string filename) => Task.FromResult(File.Exists(FullPath(filename)));
        public Task WriteTextAsync(string filename, string text) => File.WriteAllTextAsync(FullPath(filename), text);
        public Task ZipImage(string filename, float quality) => Task.CompletedTask;
        public Task<string> ReadTextAsync(string filename) => File.ReadAllTextAsync(FullPath(filename));
        public Task<byte[]> ReadAllBytes(string filename) => File.ReadAllBytesAsync(FullPath(filename));
        public Task<IEnumerable<string>> GetFilesAsync() => Task.FromResult<IEnumerable<string>>(Directory.GetFiles(Folder));

        public Task DeleteAsync(string filename)
        {
            File.Delete(FullPath(filename));
            return Task.CompletedTask;
        }
    }
}
