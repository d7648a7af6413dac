/*
 * Forwards each file operation unchanged to the platform IFileHelper implementation from
 * Xamarin.Forms DependencyService. Shared code can then check, read, write, list, delete and
 * compress files without touching platform code. Every method returns the platform task directly
 * and adds no error handling.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Briteren.ble;
using Xamarin.Forms;

namespace Briteren
{
    public class FileHelper
    {
        /// <summary>
        /// Resolved once per wrapper instance in the field initializer; every method depends on
        /// this lookup having found an implementation.
        /// </summary>
        IFileHelper fileHelper = DependencyService.Get<IFileHelper>();

        public Task<bool> ExistsAsync(string filename)
        {
            return fileHelper.ExistsAsync(filename);
        }

        public Task WriteTextAsync(string filename, string text)
        {
            return fileHelper.WriteTextAsync(filename,text);
        }

        public Task ZipImage(string filename, float quality)
        {
            return fileHelper.ZipImage(filename, quality);
        }

        public Task<string> ReadTextAsync(string filename)
        {
            return fileHelper.ReadTextAsync(filename);
        }
        public Task<byte[]> ReadAllBytes(string filename) 
        {
            return fileHelper.ReadAllBytes(filename);
        }

        public Task<IEnumerable<string>> GetFilesAsync()
        {
            return fileHelper.GetFilesAsync();
        }

        public Task DeleteAsync(string filename)
        {
            return fileHelper.DeleteAsync(filename);
        }
    }
}
