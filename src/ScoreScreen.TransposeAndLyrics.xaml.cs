/*
 * Builds two overlay dialogs on the score page, one to transpose notes by a chosen interval and
 * one to edit the lyrics of the current selection. Each overlay is built on first use, added to
 * the grid named "btnContainer" and kept in a field for reuse. The transpose dialog reads a
 * direction flag, upDirection, that the arrow image toggles, plus the picker's index. On OK it
 * turns these into signed semitones and hands them to the score editor, either for the whole score
 * or for the selection. The lyrics dialog keeps the lyrics list and a matching list of Entry rows,
 * rebuilt by updateLyricsViews. Next and previous pass the list back to the editor before they
 * move the selection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using WelteRix.viewers;
using WelteRix.environmentModels;
using SkiaSharp;
using System.IO.Compression;

namespace WelteRix
{
	public partial class ScoreScreen : ContentPage, ScoreUI
    {
		/// <summary>
		/// Shows the transpose overlay, building it only on the first call.
		/// </summary>
		private void showTransposeAlert()
        {
			Grid buttonsContainer = this.FindByName<Grid>("btnContainer");

			// The overlay is built once and then reused, so the picker selection and the arrow
			// direction carry over from one opening to the next.
			if (stackLayoutTranspose == null)
			{
				Label transposeLabel = new Label
				{
					Text = translateExt.transltR("Transpose"),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(40, 10, 40, 5),
					FontFamily = "appfont",
					TextColor = Color.Black
				};

				// Starts pointing up to match the initial up_arrow.png image; changeArrowDirection
				// depends on the flag and the image staying in step.
				upDirection = true;

				Image imageArrow = new Image { Source = "up_arrow.png", WidthRequest = 30, HeightRequest = 30 };
				// A single tap flips the direction; the lambda captures this Image instance so the
				// same control gets its source swapped.
				TapGestureRecognizer upDownTap = new TapGestureRecognizer()
				{
					Command = new Command(() => changeArrowDirection(imageArrow)),	//Command function that will be called if the object is touched   
					NumberOfTapsRequired = 1
				};
				imageArrow.GestureRecognizers.Add(upDownTap);

				// The items are numbered 1 to 12 in semitone order, so the selected index plus one
				// is the interval size in semitones, e.g. "7. PerfectFifth" sits at index 6 and
				// gives 7.
				Picker pickerKey = new Picker();
				pickerKey.Items.Add("1. " + translateExt.transltR("MinorSecond"));
				pickerKey.Items.Add("2. " + translateExt.transltR("MajorSecond"));
				pickerKey.Items.Add("3. " + translateExt.transltR("MinorThird"));
				pickerKey.Items.Add("4. " + translateExt.transltR("MajorThird"));
				pickerKey.Items.Add("5. " + translateExt.transltR("PerfectFourth"));
				pickerKey.Items.Add("6. " + translateExt.transltR("Tritone"));
				pickerKey.Items.Add("7. " + translateExt.transltR("PerfectFifth"));
				pickerKey.Items.Add("8. " + translateExt.transltR("MinorSixth"));
				pickerKey.Items.Add("9. " + translateExt.transltR("MajorSixth"));
				pickerKey.Items.Add("10. " + translateExt.transltR("MinorSeventh"));
				pickerKey.Items.Add("11. " + translateExt.transltR("MajorSeventh"));
				pickerKey.Items.Add("12. " + translateExt.transltR("Octave"));
				// Preselecting index 0 means OK with no choice made transposes by one semitone
				// rather than by zero.
				pickerKey.SelectedIndex = 0;
				pickerKey.HorizontalTextAlignment = TextAlignment.Center;
				pickerKey.FontFamily = "appfont";
				pickerKey.TextColor = Color.Black;
				pickerKey.BackgroundColor = Color.White;

				StackLayout arrowAndKeyStk = new StackLayout();
				arrowAndKeyStk.Children.Add(imageArrow);
				arrowAndKeyStk.Children.Add(pickerKey);
				arrowAndKeyStk.VerticalOptions = LayoutOptions.Center;
				arrowAndKeyStk.HorizontalOptions = LayoutOptions.Center;
				arrowAndKeyStk.Orientation = StackOrientation.Horizontal;
				arrowAndKeyStk.Margin = new Thickness(40,5,40,10);

				Button okbtn = new Button { Text = translateExt.transltR("Ok"), FontFamily = "appfont" };
				okbtn.VerticalOptions = LayoutOptions.CenterAndExpand;
				okbtn.HorizontalOptions = LayoutOptions.Center;
				okbtn.BackgroundColor = BUTTONS_COLOR;
				okbtn.TextColor = Color.White;
				okbtn.Padding = new Thickness(15, 8, 15, 8);
				okbtn.Clicked += (object sender, EventArgs args) => {
					// Passes an unsigned count; transpose applies the sign from the arrow
					// direction.
					transpose(pickerKey.SelectedIndex + 1);
				};

				Button cancelbtn = new Button { Text = translateExt.transltR("Cancel"), FontFamily = "appfont" };
				cancelbtn.VerticalOptions = LayoutOptions.CenterAndExpand;
				cancelbtn.HorizontalOptions = LayoutOptions.Center;
				cancelbtn.BackgroundColor = BUTTONS_COLOR;
				cancelbtn.TextColor = Color.White;
				cancelbtn.Padding = new Thickness(15, 8, 15, 8);
				cancelbtn.Clicked += (object sender, EventArgs args) => {
					// Cancel only hides the overlay, so nothing is sent to the score editor.
					removeTransposeAlert();
				};

				StackLayout okCancelStkLayout = new StackLayout();
				okCancelStkLayout.Children.Add(okbtn);
				okCancelStkLayout.Children.Add(cancelbtn);
				okCancelStkLayout.VerticalOptions = LayoutOptions.Center;
				okCancelStkLayout.HorizontalOptions = LayoutOptions.Center;
				okCancelStkLayout.Orientation = StackOrientation.Horizontal;
				okCancelStkLayout.Margin = new Thickness(40,5,40,10);

				StackLayout notesTypeStkLayout = new StackLayout();
				notesTypeStkLayout.Children.Add(transposeLabel);
				notesTypeStkLayout.Children.Add(arrowAndKeyStk);
				notesTypeStkLayout.Children.Add(okCancelStkLayout);
				notesTypeStkLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
				notesTypeStkLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
				// The inner panel is opaque white so the dialog reads clearly over the dimmed
				// backdrop.
				notesTypeStkLayout.BackgroundColor = Color.FromRgba(255, 255, 255, 255);
				
				// The outer layout fills the available space with black at alpha 130 of 255,
				// dimming what lies behind the dialog.
				stackLayoutTranspose = new StackLayout
				{
					Children =
						{
							notesTypeStkLayout,
						},
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.FromRgba(0, 0, 0, 130)
				};

				

				buttonsContainer.Children.Add(stackLayoutTranspose);

			}
			
			// Runs on every call, so a hidden overlay that was built earlier is shown again.
			stackLayoutTranspose.IsVisible = true;
		}

		/// <summary>
		/// Swaps the arrow image and then flips the flag; the image is chosen from the old flag
		/// value, so the two stay consistent.
		/// </summary>
		private void changeArrowDirection(Image imageArrow)
        {
			if (upDirection)
			{
				imageArrow.Source = "down_arrow.png";
			}
            else
            {
				imageArrow.Source = "up_arrow.png";

			}
			upDirection = !upDirection;
		}

		/// <summary>
		/// Only hides the overlay and keeps it, so the next showTransposeAlert reuses the same
		/// controls and state.
		/// </summary>
		private void removeTransposeAlert()
        {
			stackLayoutTranspose.IsVisible = false;
        }

		/// <summary>
		/// Applies a transposition and closes the dialog.
		/// </summary>
		private void transpose(int semitones)
        {
			// Down direction negates the count, e.g. a perfect fifth with the down arrow gives 7 *
			// -1 = -7.
			if (!upDirection)
			{
				semitones *= -1;
			}

			// The wholeScore field chooses the target: the whole score, or only the current
			// selection.
			if (wholeScore)
				transposeWholeScore(semitones);
			else
				transposeSelection(semitones);

			// Runs after either branch, so the editor is told the transposition is finished
			// whichever target was used.
			scoreViewer.getScoreEditor().completeTranspose();

			removeTransposeAlert();
		}

		private void transposeSelection(int semitones)
		{
			scoreViewer.getScoreEditor().transposeSelection(semitones);
		}

		private void transposeWholeScore(int semitones)
		{
			

			scoreViewer.getScoreEditor().transposeAllScore(semitones);

			
		}

		/// <summary>
		/// Shows the lyrics editor for the given list. Only the first call builds and shows it;
		/// once stackLayoutLyrics is set, later calls return without changing anything.
		/// </summary>
		public void showLyricsAlert(List<string> lyrics)
        {
			if (stackLayoutLyrics == null)
			{
				// Stored before updateLyricsViews runs below, because that method builds one row
				// for each string in this list.
				this.lyrics = lyrics;

				lyricsEntry = new List<Entry>();
				Grid buttonsContainer = this.FindByName<Grid>("btnContainer");

				Label lyricsLabel = new Label
				{
					Text = translateExt.transltR("Lyrics"),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(40, 10, 40, 5),
					FontFamily = "appfont",
					TextColor = Color.Black
				};

				// A field, so updateLyricsViews can clear and refill the rows later without
				// rebuilding the rest of the dialog.
				stkLayoutLyrics = new StackLayout { };
				stkLayoutLyrics.VerticalOptions = LayoutOptions.Center;
				stkLayoutLyrics.HorizontalOptions = LayoutOptions.Center;
				stkLayoutLyrics.Orientation = StackOrientation.Vertical;
				stkLayoutLyrics.Margin = new Thickness(0, 5, 0, 10);



				Button savebtn = new Button { Text = translateExt.transltR("Save"), FontFamily = "appfont" };
				savebtn.VerticalOptions = LayoutOptions.CenterAndExpand;
				savebtn.HorizontalOptions = LayoutOptions.Center;
				savebtn.BackgroundColor = BUTTONS_COLOR;
				savebtn.TextColor = Color.White;
				savebtn.Padding = new Thickness(15, 8, 15, 8);
				savebtn.Clicked += (object sender, EventArgs args) => {
					saveLyrics();
				};

				Button cancelbtn = new Button { Text = translateExt.transltR("Cancel"), FontFamily = "appfont" };
				cancelbtn.VerticalOptions = LayoutOptions.CenterAndExpand;
				cancelbtn.HorizontalOptions = LayoutOptions.Center;
				cancelbtn.BackgroundColor = BUTTONS_COLOR;
				cancelbtn.TextColor = Color.White;
				cancelbtn.Padding = new Thickness(15, 8, 15, 8);
				cancelbtn.Clicked += (object sender, EventArgs args) => {
					removeLyricsAlert();
				};

				// Tapping this label calls addLyric.
				Label addLabel = new Label { Text = translateExt.transltR("Add") + " +", HorizontalOptions = LayoutOptions.Center };
				TapGestureRecognizer upDownTap = new TapGestureRecognizer()
				{
					Command = new Command(() => addLyric()),	//Command function that will be called if the object is touched   
					NumberOfTapsRequired = 1
				};
				addLabel.GestureRecognizers.Add(upDownTap);
				addLabel.TextColor = Color.Black;

				StackLayout okCancelStkLayout = new StackLayout();
				okCancelStkLayout.Children.Add(savebtn);
				okCancelStkLayout.Children.Add(cancelbtn);
				okCancelStkLayout.VerticalOptions = LayoutOptions.Center;
				okCancelStkLayout.HorizontalOptions = LayoutOptions.Center;
				okCancelStkLayout.Orientation = StackOrientation.Horizontal;
				okCancelStkLayout.Margin = new Thickness(0, 5, 0, 10);
				
				// The up and down arrows sit above and below the rows and call upLyric and
				// downLyric.
				Image upArrowImage = new Image { WidthRequest = 20, HeightRequest = 20 };
				upArrowImage.Source = "lyrics_up.png";
				upArrowImage.Margin = new Thickness(10, 0, 10, 0);
				TapGestureRecognizer upTap = new TapGestureRecognizer()
				{
					Command = new Command(() => upLyric()),	//Command function that will be called if the object is touched   
					NumberOfTapsRequired = 1
				};
				upArrowImage.GestureRecognizers.Add(upTap);

				Image downArrowImage = new Image { WidthRequest = 20, HeightRequest = 20 };
				downArrowImage.Source = "lyrics_down.png";
				downArrowImage.Margin = new Thickness(10, 0, 10, 0);
				TapGestureRecognizer downTap = new TapGestureRecognizer()
				{
					Command = new Command(() => downLyric()),	//Command function that will be called if the object is touched   
					NumberOfTapsRequired = 1
				};
				downArrowImage.GestureRecognizers.Add(downTap);

				// Vertical column from top to bottom: title, up arrow, lyric rows, Add label, down
				// arrow.
				StackLayout upDownAndTextLyrics = new StackLayout();
				upDownAndTextLyrics.Children.Add(lyricsLabel);
				upDownAndTextLyrics.Children.Add(upArrowImage);
				upDownAndTextLyrics.Children.Add(stkLayoutLyrics);
				upDownAndTextLyrics.Children.Add(addLabel);
				upDownAndTextLyrics.Children.Add(downArrowImage);
				upDownAndTextLyrics.VerticalOptions = LayoutOptions.CenterAndExpand;
				upDownAndTextLyrics.HorizontalOptions = LayoutOptions.CenterAndExpand;
				upDownAndTextLyrics.Orientation = StackOrientation.Vertical;
				upDownAndTextLyrics.BackgroundColor = Color.FromRgba(255, 255, 255, 255);
				
				Image previousArrowImage = new Image { WidthRequest = 20, HeightRequest = 20 };
				previousArrowImage.Source = "lyrics_previous.png";
				previousArrowImage.Margin = new Thickness(10, 0, 10, 0);
				TapGestureRecognizer previousTap = new TapGestureRecognizer()
				{
					Command = new Command(() => previousLyric()),	//Command function that will be called if the object is touched   
					NumberOfTapsRequired = 1
				};
				previousArrowImage.GestureRecognizers.Add(previousTap);

				// The empty layouts above and below expand to fill the height, which centres the
				// previous arrow vertically beside the lyrics column.
				StackLayout spaceUp = new StackLayout { Orientation = StackOrientation.Vertical };
				spaceUp.VerticalOptions = LayoutOptions.FillAndExpand;
				StackLayout spaceDown = new StackLayout { Orientation = StackOrientation.Vertical };
				spaceDown.VerticalOptions = LayoutOptions.FillAndExpand;
				StackLayout arrowsAndSpace = new StackLayout
				{
					Children =
						{
							spaceUp,
							previousArrowImage,
							spaceDown,
						},
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Orientation = StackOrientation.Vertical

				};
				Image nextArrowImage = new Image { WidthRequest = 20, HeightRequest = 20 };
				nextArrowImage.Source = "lyrics_next.png";
				nextArrowImage.Margin = new Thickness(10, 0, 10, 0);
				TapGestureRecognizer nextTap = new TapGestureRecognizer()
				{
					Command = new Command(() => nextLyric()),	//Command function that will be called if the object is touched   
					NumberOfTapsRequired = 1
				};
				nextArrowImage.GestureRecognizers.Add(nextTap);

				StackLayout spaceUp2 = new StackLayout { Orientation = StackOrientation.Vertical };
				spaceUp2.VerticalOptions = LayoutOptions.FillAndExpand;
				StackLayout spaceDown2 = new StackLayout { Orientation = StackOrientation.Vertical };
				spaceDown2.VerticalOptions = LayoutOptions.FillAndExpand;

				StackLayout upDownTextAndNextArrows = new StackLayout
				{
					Children =
						{
							spaceUp2,
							nextArrowImage,
							spaceDown2,
						},
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Orientation = StackOrientation.Vertical

				};

				// Horizontal row of previous arrow, lyrics column and next arrow.
				StackLayout allLyricsMovimentsStkLayout = new StackLayout
				{
					Children =
						{
							arrowsAndSpace,
							upDownAndTextLyrics,
							upDownTextAndNextArrows
						},
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Orientation = StackOrientation.Horizontal,
					BackgroundColor = Color.FromRgba(255, 255, 255, 255)
				};

				StackLayout whiteBackgroundStkLayout = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.White
				};
				whiteBackgroundStkLayout.Children.Add(allLyricsMovimentsStkLayout);
				whiteBackgroundStkLayout.Children.Add(okCancelStkLayout);

				// The ScrollView lets a long list of lyric rows scroll instead of being cut off.
				ScrollView sv = new ScrollView();
				sv.VerticalOptions = LayoutOptions.CenterAndExpand;
				sv.HorizontalOptions = LayoutOptions.CenterAndExpand;
				sv.Content = whiteBackgroundStkLayout;

				stackLayoutLyrics = new StackLayout
				{
					Children =
						{
							sv
						},
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.FromRgba(0, 0, 0, 130)
				};

				// Not awaited, but updateLyricsViews contains no await, so it runs to completion
				// here and the rows exist before the overlay is added.
				updateLyricsViews();
				
				buttonsContainer.Children.Add(stackLayoutLyrics);

				stackLayoutLyrics.IsVisible = true;
			}
		}

		/// <summary>
		/// Reloads the selected lyrics from the score editor and rebuilds the rows. It needs the
		/// lyrics overlay to exist already, because the rebuild writes into stkLayoutLyrics.
		/// </summary>
		public async Task updateLyricsDisplay()
        {
			lyrics = scoreViewer.getScoreEditor().getLyricsSelected();
			await updateLyricsViews();
		}

		/// <summary>
		/// Replaces every row. lyricsEntry is rebuilt in the same order as lyrics, so entry i shows
		/// lyrics[i].
		/// </summary>
		private async Task updateLyricsViews()
        {
			// Clearing first stops rows from an earlier list staying on screen next to the new
			// ones.
			stkLayoutLyrics.Children.Clear();
			lyricsEntry = new List<Entry>();
			foreach (string lyric in lyrics)
			{
				StackLayout stkLyric = new StackLayout { Orientation = StackOrientation.Horizontal };
				// The Entry holds only a copy of the string, so text typed here reaches the list
				// only through other code, not through the binding.
				Entry txtLyric = new Entry { Text = lyric };
				txtLyric.WidthRequest = 80;
				txtLyric.FontFamily = "appfont";
				txtLyric.TextColor = Color.Black;
				txtLyric.BackgroundColor = Color.White;

				
				stkLyric.Children.Add(txtLyric);
				Label removeLabel = new Label { };
				removeLabel.Text = "x";
				removeLabel.FontSize = 15;
				removeLabel.Padding = new Thickness(3,3,3,3);
				removeLabel.VerticalOptions = LayoutOptions.Center;
				TapGestureRecognizer removeTap = new TapGestureRecognizer()
				{
					Command = new Command(() => deleteLyric(txtLyric)),	//Command function that will be called if the object is touched   
					NumberOfTapsRequired = 1
				};
				removeLabel.GestureRecognizers.Add(removeTap);
				stkLyric.Children.Add(removeLabel);
				lyricsEntry.Add(txtLyric);

				stkLayoutLyrics.Children.Add(stkLyric);
			}
		}

		/// <summary>
		/// Moves the lyric selection forward.
		/// </summary>
		private void nextLyric()
        {
			
			// updateLyrics runs first and the list is then saved to the editor, so the current
			// list is handed over before the selection moves.
			updateLyrics();
			scoreViewer.getScoreEditor().saveLyrics(lyrics);

			// Changing the selection after the save keeps the saved text tied to the lyrics that
			// were being edited.
			scoreViewer.getScoreEditor().nextLyricSelect();

			

		}

		/// <summary>
		/// Mirrors nextLyric: update, save, then move the selection backward.
		/// </summary>
		private void previousLyric()
		{

			updateLyrics();
			scoreViewer.getScoreEditor().saveLyrics(lyrics);

			scoreViewer.getScoreEditor().previousLyricSelect();


		}
	}
}
