/*
 * Shows a paged library of scores as a fixed grid of fifteen thumbnail-and-title cells and opens
 * the one the user taps. BibliotekManager holds the query and page position. Search, previous and
 * next change that position, and updateItems then fetches the current names and fills the cells. A
 * tap downloads the score through the manager and hands the bytes to MainScreen, with a shared
 * loading overlay shown around the download. Logout calls the manager's logout and removes the top
 * page from navigation.
 */
using WelteRix.pelriraBibliothek.UI;
using WelteRix.utilities;
using WelteRix.xamarinFormsCustomComponents;
using WelteRix.xamarinFormsDrawingSkia;
using LocalizationDemo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteRix.pelriraBibliothek.UI
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PelriraBibliothek : ContentPage
  {
    /// <summary>
    /// These are parallel lists. Index i of both holds cell i+1 of the XAML grid, which updateItems
    /// fills from name i of the current page.
    /// </summary>
    private List<Image> imgBibliotheks = new List<Image>();
    private List<Label> textsBibliotheks = new List<Label>();
    private BibliotekManager bibliotekManager;
    private MainScreen mainScreen;
    private FileManagerPlatform fileManager = new FileManagerPlatform();
    private TranslateExtension translateExt = new TranslateExtension();
    private PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();
    private Entry entrySearch;
    private Label lblPage1;
    /// <summary>
    /// Loading overlay, built on first use by showLoadingMessage and afterwards only toggled
    /// visible.
    /// </summary>
    private StackLayout stackLayout2;
    private Grid btnContainer11;
    private Button btnLogout1;

    public PelriraBibliothek(BibliotekManager bibliotekManager, MainScreen mainScreen)
    {
      this.InitializeComponent();
      this.entrySearch = this.FindByName<Entry>("txtSearch");
      this.lblPage1 = this.FindByName<Label>("lblPage");
      this.btnContainer11 = this.FindByName<Grid>("btnContainer0");
      this.btnLogout1 = this.FindByName<Button>("btnLogout");
      this.bibliotekManager = bibliotekManager;
      this.mainScreen = mainScreen;
      // Wires cells 1 to 15 by their XAML names. view and label are declared inside the loop, so
      // each tap command captures its own cell pair. Image and title share one recognizer, so a
      // tap on either opens the same score.
      for (int nX = 1; nX <= 15; ++nX)
      {
        Image view = this.FindByName<Image>("imgBibliothek" + (object) nX);
        Label label = this.FindByName<Label>("lblTtitle" + (object) nX);
        Command command = new Command((Action) (() => this.openScore(view, label)));
        TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer()
        {
          Command = (ICommand) command,
          NumberOfTapsRequired = 1
        };
        view.GestureRecognizers.Add((IGestureRecognizer) gestureRecognizer);
        this.imgBibliotheks.Add(view);
        label.GestureRecognizers.Add((IGestureRecognizer) gestureRecognizer);
        this.textsBibliotheks.Add(label);
      }
      // Same steps as searchClick, so the first page shown matches whatever text the search field
      // starts with.
      bibliotekManager.setQuery(this.entrySearch.Text);
      bibliotekManager.resetPage();
      this.updateItems();
    }

    /// <summary>
    /// Fills every cell from the manager's current song list. Cells past the end of the list get an
    /// empty source and title, and openScore ignores taps on those.
    /// </summary>
    private async void updateItems()
    {
      List<string> names = await this.bibliotekManager.getSongList();
      List<string> list = names;
      for (int mIndex = 0; mIndex < this.imgBibliotheks.Count; ++mIndex)
      {
        if (mIndex < list.Count)
        {
          // Thumbnail and title come from the same ".pelrira" name. For example, "Song A.pelrira" gives
          // "Song A-150x150.png" and the title "Song A".
          this.imgBibliotheks[mIndex].Source = (ImageSource) this.bibliotekManager.getURLFile(list[mIndex].Replace(".pelrira", "-150x150.png"));
          this.textsBibliotheks[mIndex].Text = list[mIndex].Replace(".pelrira", "");
        }
        else
        {
          this.imgBibliotheks[mIndex].Source = (ImageSource) "";
          this.textsBibliotheks[mIndex].Text = "";
        }
      }
      // Page numbers from the manager are shown plus one, so getCurPage 0 and getPages 2 read as 1
      // / 3.
      this.lblPage1.Text = this.translateExt.transltR("PageNumer") + (this.bibliotekManager.getCurPage() + 1).ToString() + " / " + (this.bibliotekManager.getPages() + 1).ToString();
    }

    /// <summary>
    /// Opens the score behind a tapped cell. The file URL is rebuilt from the thumbnail source, so
    /// it depends on updateItems having set that source. Empty cells keep a tap handler too, and
    /// a tap on one does nothing.
    /// </summary>
    private async void openScore(Image imgScore, Label labelBibliothek)
    {
      if (string.IsNullOrEmpty(labelBibliothek.Text))
        return;
      Device.BeginInvokeOnMainThread((Action) (() => this.showLoadingMessage()));
      // Reverses the thumbnail naming in updateItems, e.g. "Song A-150x150.png" becomes "Song
      // A.pelrira".
      string fileName = imgScore.Source.ToString().Replace("-150x150.png", ".pelrira");
      // Spaces are escaped for the download, so "Song A.pelrira" becomes "Song%20A.pelrira".
      fileName = fileName.Replace(" ", "%20");
      // Keeps the string from its first "h" onward, dropping any text the source's string form
      // puts before it.
      int n = fileName.IndexOf("h");
      fileName = fileName.Substring(n);
      byte[] fileContent = await this.bibliotekManager.downloadFile(fileName, null);
      byte[] fileBinContent = fileContent;
      // The local file name comes from the label title plus ".pelrira", not from the URL. So "Song A"
      // is opened as "Song A.pelrira".
      await this.mainScreen.openFileTask((string) null, labelBibliothek.Text + ".pelrira", fileBinContent, true);
      // The overlay is hidden only after openFileTask has finished. If the download throws, the spinner
      // stays visible.
      Device.BeginInvokeOnMainThread((Action) (() => this.removeLoadingMessage()));
    }

    private void logout(object sender, EventArgs args)
    {
      // The top page is taken before the manager's logout, so the page removed is the one on top
      // at the time of the tap.
      Page page = this.Navigation.NavigationStack.Last<Page>();
      this.bibliotekManager.logout();
      this.Navigation.RemovePage(page);
    }

    private void searchClick(object sender, EventArgs args)
    {
      // A new query starts again at the first page.
      this.bibliotekManager.setQuery(this.entrySearch.Text);
      this.bibliotekManager.resetPage();
      this.updateItems();
    }

    private void previousClick(object sender, EventArgs args)
    {
      // Page bounds are left to the manager; the grid is refreshed either way.
      this.bibliotekManager.previousPage();
      this.updateItems();
    }

    private void nextClick(object sender, EventArgs args)
    {
      this.bibliotekManager.nextPage();
      this.updateItems();
    }

    private void showLoadingMessage()
    {
      if (this.stackLayout2 == null)
      {
        Label view1 = new Label();
        view1.HorizontalOptions = LayoutOptions.CenterAndExpand;
        view1.Text = this.translateExt.transltR("Loading");
        view1.TextColor = Color.LightGreen;
        Label label = view1;
        ActivityIndicator view2 = new ActivityIndicator()
        {
          Color = Color.LightGreen,
          IsVisible = true,
          IsRunning = true,
          VerticalOptions = LayoutOptions.CenterAndExpand
        };
        // The PELRIRA build uses its own accent color in place of light green.
        if (Constants.VERSION == Constants.PELRIRA_VERSION)
        {
          label.TextColor = this.pelriraInterfaceBuilder.getPELRIRAColor();
          view2.Color = this.pelriraInterfaceBuilder.getPELRIRAColor();
        }
        StackLayout stackLayout1 = new StackLayout();
        stackLayout1.Children.Add((View) label);
        stackLayout1.Children.Add((View) view2);
        stackLayout1.VerticalOptions = LayoutOptions.CenterAndExpand;
        StackLayout stackLayout2 = stackLayout1;
        StackLayout stackLayout3 = new StackLayout();
        stackLayout3.Children.Add((View) stackLayout2);
        stackLayout3.VerticalOptions = LayoutOptions.FillAndExpand;
        // Black with alpha 130 of 255 dims the cells behind the spinner.
        stackLayout3.BackgroundColor = Color.FromRgba(0, 0, 0, 130);
        this.stackLayout2 = stackLayout3;
        // The overlay is a child of the btnContainer0 grid, so it covers that grid's area.
        this.btnContainer11.Children.Add((View) this.stackLayout2);
      }
      this.stackLayout2.IsVisible = true;
    }

    /// <summary>
    /// Assumes showLoadingMessage has already built the overlay. openScore queues the show before
    /// the hide, both on the main thread.
    /// </summary>
    private void removeLoadingMessage() => this.stackLayout2.IsVisible = false;
  }
}
