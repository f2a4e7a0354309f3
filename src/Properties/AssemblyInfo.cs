using Xamarin.Forms;

// The "appfont" family that the pages' labels and entries name is the embedded Resources/appfont.ttf.
[assembly: ExportFont("appfont.ttf", Alias = "appfont")]
