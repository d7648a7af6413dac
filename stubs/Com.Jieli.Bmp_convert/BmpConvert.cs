// Stand-in for the watch vendor's bitmap converter (its output format is not public): BitmapConvert writes
// the output file from the input unchanged.
using System.IO;

namespace Com.Jieli.Bmp_convert
{
    /// <summary>Progress callbacks; the app passes none.</summary>
    public interface IOnConvertListener { }

    public class BmpConvert
    {
        public bool BitmapConvert(string inPath, string outPath, IOnConvertListener listener)
        {
            if (!File.Exists(inPath)) return false;
            File.Copy(inPath, outPath, true);
            return true;
        }
    }
}
