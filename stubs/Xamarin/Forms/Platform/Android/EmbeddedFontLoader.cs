// Stand-in for Xamarin.Forms.Platform.Android.EmbeddedFontLoader: the font file that an [assembly: ExportFont]
// embeds is written out to a file (on Android, in the app's cache; here, in the data folder), and the font
// registrar keeps that path for the family.
using System.IO;
using Host;

namespace Xamarin.Forms.Platform.Android
{
    public class EmbeddedFontLoader : IEmbeddedFontLoader
    {
        public (bool success, string filePath) LoadFont(EmbeddedFont font)
        {
            string folder = Path.Combine(Phone.DataFolder, "fonts");
            string path = Path.Combine(folder, font.FontName);
            Directory.CreateDirectory(folder);
            using (FileStream file = File.Create(path))
                font.ResourceStream.CopyTo(file);
            return (true, path);
        }
    }
}
