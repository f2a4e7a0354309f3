/*
 * Applies a fixed look to pages whose views are declared elsewhere. Each build method looks up
 * named views on a ContentPage, casts them to the expected type and sets image sources, colours,
 * visibility and texts. buildMainScreen and buildScoreScreen look up different names, so neither
 * needs the other to run first. The remaining methods return fixed asset names and an accent
 * colour for callers. The only state is the translation helper and the frame border colour, both
 * set at construction.
 */
using System;
using Xamarin.Forms;
using LocalizationDemo;


namespace WelteRix.xamarinFormsCustomComponents
{
    public class PELRIRAInterfaceBuilder
    {
        /// <summary>
        /// Used only to translate the Online-Library label text in buildMainScreen.
        /// </summary>
        private TranslateExtension translateExt = new TranslateExtension();
        /// <summary>
        /// Border colour for the main-screen frames, from 0-255 channels scaled to 0-1 (174/255 ≈
        /// 0.68). It differs from the colour returned by getPELRIRAColor.
        /// </summary>
        Color PELRIRA_COLOR = new Color(174.0 / 255.0, 114.0 / 255.0, 61.0 / 255.0);
        /// <summary>
        /// The page must contain every looked-up name with the matching view type: FindByName gives
        /// null for an absent name, so the next property set throws, and a view of another type
        /// fails its cast. Changes made before such a failure stay applied.
        /// </summary>
        public void buildMainScreen(ContentPage mainScreen)
        {
            Image imgBackground = (Image)mainScreen.FindByName("imgBackground");
            imgBackground.Source = "pause.png";
            Image imgForteLogo = (Image)mainScreen.FindByName("imgForteLogo");
            imgForteLogo.Source = "pelrira_logo.png";
            Label imgForte = (Label)mainScreen.FindByName("txtForte");
            imgForte.IsVisible = false;
            Label dropboxLabel = (Label)mainScreen.FindByName("btnDropbox");
            // The key Online-Library goes through the translator; every other text this class sets
            // is a fixed string.
            dropboxLabel.Text = translateExt.transltR("Online-Library");


            // All three frames use the PELRIRA_COLOR field, not the colour returned by
            // getPELRIRAColor.
            Frame frameDropbox = (Frame)mainScreen.FindByName("frameDropbox");
            frameDropbox.BorderColor = PELRIRA_COLOR;
            Frame frameLibrary = (Frame)mainScreen.FindByName("frameLibrary");
            frameLibrary.BorderColor = PELRIRA_COLOR;
            Frame frameFolder = (Frame)mainScreen.FindByName("frameFolder");
            frameFolder.BorderColor = PELRIRA_COLOR;
            Image dropboxImage = (Image)mainScreen.FindByName("imgDropbox");
            dropboxImage.Source = "world.png";
            Image libImage = (Image)mainScreen.FindByName("imgLibrary");
            libImage.Source = "library_icon_pelrira.png";
            Image folderImage = (Image)mainScreen.FindByName("imgFolder");
            folderImage.Source = "folder_icon_pelrira.png";
            Image imgHelp = (Image)mainScreen.FindByName("imgHelp");
            imgHelp.Source = "info_pelrira.png";
            Image imgAbout = (Image)mainScreen.FindByName("imgAbout");
            imgAbout.Source = "about_pelrira.png";
            Image iLetras = (Image)mainScreen.FindByName("imgPELRIRALogoLetters");
            iLetras.IsVisible = true;
            mainScreen.Title = "Play Along Orchestra";
        }

        /// <summary>
        /// Follows the same lookup rules as buildMainScreen. Plain string sources convert
        /// implicitly to file-based image sources.
        /// </summary>
        public void buildScoreScreen(ContentPage mainScreen)
        {
            Image playButton = (Image)mainScreen.FindByName("btnPlayBack");
            playButton.Source = "play04.png";
            Image playButton2 = (Image)mainScreen.FindByName("btnPlay5");
            playButton2.Source = "play05.png";
            Image playButton3 = (Image)mainScreen.FindByName("btnPlay6");
            playButton3.Source = "play06.png";
            Image playBtnOpt = (Image)mainScreen.FindByName("playButtonOptions");
            playBtnOpt.Source = "play4_options.png";
            // metronomeButtonOptions here and metronomeBtn below get the same image file.
            Image metronomeBtnOpt = (Image)mainScreen.FindByName("metronomeButtonOptions");
            metronomeBtnOpt.Source = "metronome_options01.png";
            Image tracksBtnOpt = (Image)mainScreen.FindByName("mixerButton");
            tracksBtnOpt.Source = "tracks01.png";
            Image playButton5 = (Image)mainScreen.FindByName("btnPlay2");
            playButton5.Source = "play02.png";
            Image playButton6 = (Image)mainScreen.FindByName("btnPlay1");
            playButton6.Source = "play01.png";
            Image btnBack = (Image)mainScreen.FindByName("btnBack");
            btnBack.Source = "back001.png";
            Image imgSonido = (Image)mainScreen.FindByName("imgSonido");
            imgSonido.Source = "sonido_pelrira.png";
            Image metronomeBtn = (Image)mainScreen.FindByName("metronomeBtn");
            metronomeBtn.Source = "metronome_options01.png";
            Image btnLoop = (Image)mainScreen.FindByName("btnLoop");
            btnLoop.Source = "loop_pelrira.png";
            Image changeCursor = (Image)mainScreen.FindByName("ChangeCursor");
            changeCursor.Source = "cursor_on_pelrira.png";
            Image pianoButton = (Image)mainScreen.FindByName("pianoButton");
            pianoButton.Source = "piano_pelrira.png";

            Label mainTitle = (Label)mainScreen.FindByName("lblTitle");
            mainTitle.Text = "PlayAlong Orchestra";

            // These black backgrounds pair with the white label text set below; change them
            // together to keep the contrast.
            StackLayout layStack = (StackLayout)mainScreen.FindByName("stackLy");
            layStack.BackgroundColor = Color.Black;

            StackLayout layStackTitle = (StackLayout)mainScreen.FindByName("stackLyTitle");
            layStackTitle.BackgroundColor = Color.Black;

            Label loopLabel = (Label)mainScreen.FindByName("lblLoop");
            loopLabel.TextColor = Color.White;

            Label tempoLabel = (Label)mainScreen.FindByName("LabelTempo");
            tempoLabel.TextColor = Color.White;

            Label cursorLabel = (Label)mainScreen.FindByName("lblCursor");
            cursorLabel.TextColor = Color.White;

            Label zoomLabel = (Label)mainScreen.FindByName("LabelZoom");
            zoomLabel.TextColor = Color.White;
        }

        /// <summary>
        /// Only returns a sound file name; loading and playing it is left to the caller.
        /// </summary>
        public String getIntroSound()
        {
            String pfirstParameter = "start_pelrira.mp3";

            return pfirstParameter;
        }

        /// <summary>
        /// Returns the same image name that buildMainScreen sets on imgBackground, so change both
        /// together to keep them matching.
        /// </summary>
        public String getBGPelrira()
        {


            String pfirstParameter = "pause.png";

            return pfirstParameter;
        }

        /// <summary>
        /// Same colour as getPELRIRAHexColor: 216, 161, 107 is D8, A1, 6B.
        /// </summary>
        public Color getPELRIRAColor()
        {
            // FromRgb takes channels from 0 to 255, unlike the PELRIRA_COLOR field, which is built
            // from 0-1 fractions.
            return Color.FromRgb(216, 161, 107);
        }

        /// <summary>
        /// Keep in step with getPELRIRAColor.
        /// </summary>
        public String getPELRIRAHexColor()
        {
            // Each pair of hex digits is one channel, in red, green, blue order.
            return "#D8A16B"; //khaki     
        }
    }



}
