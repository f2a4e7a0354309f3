/*
 * Part of the score editing page. It highlights the editor's selected note figure and dot, greys
 * out the undo and redo icons at their limits, and builds two overlays in code the first time they
 * are needed: a loading message and a save prompt. Both overlays are added to the btnContainer
 * grid, and later calls only change their text and visibility. Appearing sets the static
 * curScoreScreen and starts the redraw timer; disappearing stops playback, clears curScoreScreen
 * and increments redrawGeneration. Undo, redo, page turns and PDF export hand off to scoreViewer's
 * editor and drawer or to PDF.PDFExport.
 */
using WelteRix.environmentModels;
using Plugin.InAppBilling;
using LocalizationDemo;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using WelteRix.sf2.soundfontFormat.samples;
using WelteRix.utilities;
using WelteRix.xamarinFormsDrawingSkia;
using System.Collections.Concurrent;
using WelteRix.viewers;
using WelteRix.src;
using WelteRix.xamarinFormsCustomComponents;
namespace WelteRix
{
	public partial class ScoreScreen : ContentPage, ScoreUI
	{
		/// <summary>
		/// Clears all eight figure buttons, then highlights the one matching the editor's figure.
		/// Figures 1 to 8 map to btnFigure_0 to btnFigure_7, so figure 3 lights btnFigure_2; a
		/// value outside 1 to 8 leaves every button transparent.
		/// </summary>
		public void updateNoteDuration()
        {
			btnFigure_0.BackgroundColor = Color.Transparent;
			btnFigure_1.BackgroundColor = Color.Transparent;
			btnFigure_2.BackgroundColor = Color.Transparent;
			btnFigure_3.BackgroundColor = Color.Transparent;
			btnFigure_4.BackgroundColor = Color.Transparent;
			btnFigure_5.BackgroundColor = Color.Transparent;
			btnFigure_6.BackgroundColor = Color.Transparent;
			btnFigure_7.BackgroundColor = Color.Transparent;

			// Each test asks the editor again; only one test can match, because they compare the
			// same value against different constants.
			if (scoreViewer.getScoreEditor().getFigureSelected() == 1)
			{
				btnFigure_0.BackgroundColor = bgColorBtn;
			}
			if (scoreViewer.getScoreEditor().getFigureSelected() == 2)
			{
				btnFigure_1.BackgroundColor = bgColorBtn;
			}
			if (scoreViewer.getScoreEditor().getFigureSelected() == 3)
			{
				btnFigure_2.BackgroundColor = bgColorBtn;
			}
			if (scoreViewer.getScoreEditor().getFigureSelected() == 4)
			{
				btnFigure_3.BackgroundColor = bgColorBtn;
			}
			if (scoreViewer.getScoreEditor().getFigureSelected() == 5)
			{
				btnFigure_4.BackgroundColor = bgColorBtn;
			}
			if (scoreViewer.getScoreEditor().getFigureSelected() == 6)
			{
				btnFigure_5.BackgroundColor = bgColorBtn;
			}
			if (scoreViewer.getScoreEditor().getFigureSelected() == 7)
			{
				btnFigure_6.BackgroundColor = bgColorBtn;
			}
			if (scoreViewer.getScoreEditor().getFigureSelected() == 8)
			{
				btnFigure_7.BackgroundColor = bgColorBtn;
			}

			// A dot value of 0 highlights btnDot_1 and 1 highlights btnDot_2; any other value
			// leaves both transparent.
			btnDot_1.BackgroundColor = Color.Transparent;
			btnDot_2.BackgroundColor = Color.Transparent;

			if (scoreViewer.getScoreEditor().getDotSelected() == 0)
			{
				btnDot_1.BackgroundColor = bgColorBtn;
			}
			else
			{
				btnDot_1.BackgroundColor = Color.Transparent;
			}

			if (scoreViewer.getScoreEditor().getDotSelected() == 1)
			{
				btnDot_2.BackgroundColor = bgColorBtn;
			}
			else
			{
				btnDot_2.BackgroundColor = Color.Transparent;
			}
		}

		/// <summary>
		/// Applies the chosen instrument to the view, then closes the chooser and shows the
		/// lyInstruments1 panel again.
		/// </summary>
		private void updateInstruments(int instId)
		{
			musicalInstrumentsView.InstrumentId = instId;
			lyInstrumentsChooser.IsVisible = false;
			lyInstruments1.IsVisible = true;
		}

		/// <summary>
		/// Registers this page as the current score screen each time it is shown, restores the
		/// saved orientation and starts the redraw timer.
		/// </summary>
		protected override void OnAppearing()
		{
			orientationManager.RestoreLastOrientation();
			curScoreScreen = this;
			startRedrawTimer();
		}

		/// <summary>
		/// Playback is stopped before the static reference is cleared, so audio does not keep
		/// running after the page leaves; the redraw timer stops too.
		/// </summary>
		protected override void OnDisappearing()
		{
			StopPlayBack();
			curScoreScreen = null;
			redrawGeneration++;
		}

		/// <summary>
		/// Returns null for an empty picture list, so callers must handle a null result; otherwise
		/// it returns the bytes built by PDFExport.createFile.
		/// </summary>
		private sbyte[] exportPDF(List<PDF.Picture> imageBytesList)
		{
			if (imageBytesList.Count > 0)
			{
				PDF.PDFExport pDFExport = new PDF.PDFExport();
				sbyte[] fileBytes = pDFExport.createFile(imageBytesList);
				return fileBytes;
			}
			return null;
		}

		private void undoOperation()
		{
			scoreViewer.getScoreEditor().undoOperation();
		}

		private void redoOperation()
		{
			scoreViewer.getScoreEditor().redoOperation();
		}

		private void previousPage()
		{
			scoreViewer.getScoreDrawer().previousPage();
		}

		private void nextPage()
		{
			scoreViewer.getScoreDrawer().nextPage();
		}

		/// <summary>
		/// An icon turns grey when the editor reports it is at the undo or redo limit, and reverts
		/// to the normal icon otherwise.
		/// </summary>
		public void onUIUndoRedoButtonsUpdate()
		{
			if (scoreViewer.getScoreEditor().isLimitUndo())
			{
				btnUndo1.Source = "undo_gray_icon.png";
			}
			else
			{
				btnUndo1.Source = "undo_icon.png";
			}

			if (scoreViewer.getScoreEditor().isLimitRedo())
			{
				btnRedo1.Source = "redo_gray_icon.png";
			}
			else
			{
				btnRedo1.Source = "redo_icon.png";
			}
		}

		/// <summary>
		/// The overlay and its label are built only while stackLayout2 is null. Later calls reuse
		/// them and only show the overlay and replace the text, so repeated calls add nothing new
		/// to btnContainer.
		/// </summary>
		private void showLoadingMessage(String message)
		{

			Grid btnContainer = this.FindByName<Grid>("btnContainer");
			if (stackLayout2 == null)
			{

				lblTitleMessage = new Label
				{
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					TextColor = BUTTONS_COLOR,
					FontFamily = "appfont",
				};

				ActivityIndicator aci = new ActivityIndicator { Color = BUTTONS_COLOR, IsVisible = true, IsRunning = true, VerticalOptions = LayoutOptions.CenterAndExpand };
				
				// In the PELRIRA build, the label and spinner take that build's colour instead of
				// BUTTONS_COLOR.
				if (Constants.VERSION == Constants.PELRIRA_VERSION)
                {
					lblTitleMessage.TextColor = pelriRaInterfaceBuilder.getPELRIRAColor();
					aci.Color = pelriRaInterfaceBuilder.getPELRIRAColor();
				}

				StackLayout stackLay = new StackLayout();
				stackLay.Children.Add(lblTitleMessage);
				stackLay.Children.Add(aci);
				stackLay.VerticalOptions = LayoutOptions.CenterAndExpand;
				stackLay.HorizontalOptions = LayoutOptions.FillAndExpand;

				// A black backdrop at alpha 130 of 255 fills the container, dimming the page under
				// the centred message and spinner.
				stackLayout2 = new StackLayout
				{
					Children = {
						stackLay
					},
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.FromRgba(0, 0, 0, 130)
				};

				btnContainer.Children.Add(stackLayout2);
			}
			stackLayout2.IsVisible = true;
			lblTitleMessage.Text = message;
		}

		/// <summary>
		/// Requires showLoadingMessage to have run first, since stackLayout2 exists only after that
		/// call.
		/// </summary>
		private void removeLoadingMessage()
		{
			stackLayout2.IsVisible = false;
		}

		/// <summary>
		/// Builds the save prompt lazily, in the same way as the loading overlay. The caller's
		/// message goes into the second label, under a fixed translated "Save" title.
		/// </summary>
		private void showSaveDialog(String message)
        {

			Grid btnContainer = this.FindByName<Grid>("btnContainer");
			if (stackLayout02 == null)
			{
				Label lblTitleMessage0 = new Label
				{
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					TextColor = Color.Black,
					FontFamily = "appfont",
					HorizontalTextAlignment = TextAlignment.Center,
					Text =translateExt.transltR("Save"),
					FontSize = 20,
					FontAttributes = FontAttributes.Bold
				};

				lblTitleMessage00 = new Label
				{
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					TextColor = Color.Black,
					FontFamily = "appfont",
					HorizontalTextAlignment = TextAlignment.Center,
				};

				Button btnYes = new Button
				{
					Text = translateExt.transltR("Yes"),
					BackgroundColor = BUTTONS_COLOR,
					TextColor = Color.White,
					WidthRequest = 100
				};

				// Handlers are attached only when the dialog is first built, so showing it again
				// does not add duplicate handlers. Yes calls showShareAlert(true, true), No awaits
				// closePage, and Cancel only hides the dialog.
				btnYes.Clicked += async (sender, args) =>
				{
					showShareAlert(true, true);
				};

				Button btnNo = new Button
				{
					Text = translateExt.transltR("No"),
					BackgroundColor = BUTTONS_COLOR,
					TextColor = Color.White,
					WidthRequest = 100
				};

				btnNo.Clicked += async (sender, args) =>
				{
					await closePage();
				};

				Button btnCancel = new Button
				{
					Text = translateExt.transltR("Cancel"),
					BackgroundColor = BUTTONS_COLOR,
					TextColor = Color.White,
					WidthRequest = 100
				};

				btnCancel.Clicked += async (sender, args) =>
				{
					removeSaveDialog();
				};

				StackLayout stackLayout00 = new StackLayout
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Center,
					BackgroundColor = Color.White,
					Orientation = StackOrientation.Horizontal,

				};
				stackLayout00.Children.Add(btnYes);
				stackLayout00.Children.Add(btnNo);
				stackLayout00.Children.Add(btnCancel);

				StackLayout stackLayout0 = new StackLayout
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Center,
					Orientation = StackOrientation.Horizontal,
				};
				stackLayout0.Children.Add(stackLayout00);

				// A fixed 340 by 150 white box holds the title, the message and the row of three
				// 100-wide buttons.
				StackLayout stackLayout01 = new StackLayout
				{
					Children = {
						lblTitleMessage0, lblTitleMessage00,
						stackLayout0
					},
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					HeightRequest = 150,
					WidthRequest = 340,
					BackgroundColor = Color.White,
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(20, 20, 20, 0),
				};

				// The outer layout gives the dialog the same dimmed full-container backdrop as the
				// loading overlay, and it is kept in stackLayout02 so later calls can reuse it.
				StackLayout layoutDialog = new StackLayout
				{
					Children = { stackLayout01 },
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.FromRgba(0, 0, 0, 130)
				};

				stackLayout02 = layoutDialog;
				btnContainer.Children.Add(stackLayout02);
			}
			stackLayout02.IsVisible = true;
			lblTitleMessage00.Text = message;
        }

		/// <summary>
		/// Hides the save dialog. It assumes showSaveDialog created stackLayout02 first.
		/// </summary>
		private void removeSaveDialog()
        {
			stackLayout02.IsVisible = false;
        }


		/// <summary>
		/// Declared async void, so callers cannot await the alert and continue before it is
		/// dismissed.
		/// </summary>
		private async void showTutorialPercussion()
		{
            await DisplayAlert(translateExt.transltR("Instructions"),
                                      translateExt.transltR("TapOnceForPlayback"), 
				translateExt.transltR("Ok"));
			
		}

		public SoundfontManager getSoundfontManager()
		{
			return sounfontManager;
		}

		/// <summary>
		/// PushAsync is not awaited, so the advertisement is hidden as soon as navigation starts,
		/// not after the premium page appears.
		/// </summary>
		private void getPremium()
        {
			GetPremium getPremium = new GetPremium();
			Navigation.PushAsync(getPremium);
			layoutAdvertisement0.IsVisible =false;

		}

		/// <summary>
		/// Hides the advertisement and stores true under SHOW_ADVERTISEMENT_KEY in the application
		/// properties. Saving is started but not awaited.
		/// </summary>
		private void hidPremiumAdvertisement()
		{
			layoutAdvertisement0.IsVisible = false;
			Application.Current.Properties[SHOW_ADVERTISEMENT_KEY] = true;
			Application.Current.SavePropertiesAsync();

		}

		/// <summary>
		/// Event handler that forwards to getPremium.
		/// </summary>
		private async void OnPremiumClicked(object sender, EventArgs args)
		{
			getPremium();
		}

		/// <summary>
		/// Event handler that forwards to hidPremiumAdvertisement.
		/// </summary>
		private async void OnDontShowClicked(object sender, EventArgs args)
		{
			hidPremiumAdvertisement();
		}


	}



}
