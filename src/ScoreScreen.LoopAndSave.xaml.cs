/*
 * Shows a loop-settings overlay on the score page and saves the open score back to its file.
 * showLoopAlert builds the overlay once and keeps it in stackLayoutContainer; removeLoopAlert
 * tears it down and clears that field so the overlay can be built again. saveFile picks a
 * serializer from the file extension, writes the bytes through the platform file manager and, on
 * success, calls updateSaveFileIcon. updateSaveFileIcon sets isSaveFileDone, which makes later
 * saveFile calls do nothing until the flag is cleared.
 */
using System;
using System.Threading.Tasks;
using WelteRix.environmentModels;
using WelteRix.utilities;
using WelteRix.viewers;
using WelteRix.xamarinFormsDrawingSkia;
using LocalizationDemo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace WelteRix
{
	public partial class ScoreScreen : ContentPage, ScoreUI
	{
		void showLoopAlert ()
		{
			// A non-null stackLayoutContainer means the overlay is already showing, so a second
			// call adds nothing.
			if (stackLayoutContainer == null) {
				var btnContainer = this.FindByName<Grid> ("btnContainer");
				var lbl = new Label { Text = translateExt.transltR ("Loop"), HorizontalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
				// The controls start from the current loopActivated, loopStart and loopEnd values,
				// so reopening the dialog shows the last settings.
				var checkbox = new CustomCheckbox { VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 50, Checked = loopActivated, BackgroundColor = Color.Transparent };
				var txtActivateLoop = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, Text = translateExt.transltR ("Enable Loop"), TextColor = Color.Black };
				var lblStart = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 60, Text = translateExt.transltR ("Start") + ":", TextColor = Color.Black };
				var txtInputStart = new CustomEntry { WidthRequest = 100, Text = loopStart.ToString () != null ? loopStart.ToString () : "", Keyboard = Keyboard.Numeric, IsNumeric = true, TextColor = Color.Black };
				var lblEnd = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 60, Text = translateExt.transltR ("End") + ":", TextColor = Color.Black };
				var txtInputEnd = new CustomEntry { WidthRequest = 100, Text = loopEnd.ToString () != null ? loopEnd.ToString () : "", Keyboard = Keyboard.Numeric, IsNumeric = true, TextColor = Color.Black };
				var btnOk = new Button { Text = translateExt.transltR ("Ok"), WidthRequest = 100, BackgroundColor = BUTTONS_COLOR, TextColor = Color.White, Padding = new Thickness (15, 8, 15, 8) };
				btnOk.Clicked += async (object s, EventArgs e) => {
					removeLoopAlert ();
					// removeLoopAlert drops only the overlay's container, so the local checkbox
					// and entries can still be read after it runs.
					loopActivated = checkbox.Checked.Value;
					// Text that does not parse keeps the old value: with loopStart 5, "abc" leaves
					// 5, while "12" sets 12.
					loopStart = int.TryParse (txtInputStart.Text, out var parsedStart) ? parsedStart : loopStart;
					loopEnd = int.TryParse (txtInputEnd.Text, out var parsedEnd) ? parsedEnd : loopEnd;
					// onLoopDialogClosed receives the values already stored in the fields, whether
					// or not the entries parsed.
					onLoopDialogClosed (loopActivated, loopStart, loopEnd);
				};
				var btnCancel = new Button { Text = translateExt.transltR ("Cancel"), WidthRequest = 100, BackgroundColor = BUTTONS_COLOR, TextColor = Color.White, Padding = new Thickness (15, 8, 15, 8) };
				btnCancel.Clicked += async (object s, EventArgs e) => {
					removeLoopAlert ();
				};
				var btnContainerIn = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { btnOk, btnCancel } };
				var stackRow1 = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal, Children = { checkbox, txtActivateLoop } };
				var stackRow2 = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal, Children = { lblStart, txtInputStart } };
				var stackRow3 = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal, Children = { lblEnd, txtInputEnd } };
				var backgroundContainer = new StackLayout {
					Padding = new Thickness (20, 20, 20, 20),
					BackgroundColor = Color.White,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Orientation = StackOrientation.Vertical,
					Children = { lbl, stackRow1, stackRow2, stackRow3, btnContainerIn }
				};
				// A full-size layer with a semi-transparent black background covers the grid
				// behind the white dialog box.
				this.stackLayoutContainer = new StackLayout { Children = { backgroundContainer }, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba (0, 0, 0, 130) };
				btnContainer.Children.Add (stackLayoutContainer);
			}
		}
		/// <summary>
		/// This method dereferences stackLayoutContainer, so it expects the overlay to be present;
		/// both dialog buttons call it only while it is.
		/// </summary>
		void removeLoopAlert ()
		{
			stackLayoutContainer.IsVisible = false;
			var btnContainer = this.FindByName<Grid> ("btnContainer");
			btnContainer.Children.Remove (stackLayoutContainer);
			// Clearing the field is what lets showLoopAlert build a fresh overlay next time.
			stackLayoutContainer = null;
		}
		public void setFilePath (string filePath)
		{
			this.filePath = filePath;
		}
		public async Task saveFile ()
		{
			// In the FORTE_READER_VERSION build, getPremium runs instead of any save.
			if (Constants.VERSION == Constants.FORTE_READER_VERSION) {
				getPremium ();
			} else if (!isSaveFileDone) {
				if (filePath == null) {
					showShareAlert (false, false);
					return;
				}
				byte [] fileData = null;
				// The extension checks are case-sensitive, so a name ending in ".XML" matches none
				// of them, leaves fileData null and falls through to the share alert.
				if (filePath.EndsWith (".fnfm")) {
					fileData = fileManager.saveFnfmFile (scoreViewer.getScore ());
				}
				if (filePath.EndsWith (".xml") || filePath.EndsWith (".musicxml")) {
					fileData = fileManager.saveMusicXMLFile (scoreViewer.getScore ());
				}
				if (filePath.EndsWith (".mxl")) {
					fileData = fileManager.saveMXLFile (scoreViewer.getScore ());
				}
				if (filePath.EndsWith (".mid") || filePath.EndsWith (".midi") || filePath.EndsWith (".kar")) {
					// DisplayAlert returns true for the first button ("ExportScore") and false for
					// the second ("SaveMidi"); only the false answer writes MIDI data here.
					var optionsDialog = await this.DisplayAlert (translateExt.transltR ("Save"), translateExt.transltR ("WorkingOnAMIDIFile"), translateExt.transltR ("ExportScore"), translateExt.transltR ("SaveMidi"));
					if (!optionsDialog) {
						fileData = getMidiFile (scoreViewer.getScore ());
					}
				}
				// fileData is still null for an unknown extension or a MIDI file where the export
				// option was chosen; both cases open the share alert.
				if (fileData != null) {
					bool success = await FileManagerPlatform.saveFile (filePath, fileData);
					if (success) {
						// The icon and the isSaveFileDone flag change only when the platform write
						// reports success.
						updateSaveFileIcon (true);
					}
				} else {
					showShareAlert (false, false);
				}
			}
		}
		public void updateSaveFileIcon (bool isSaveFileDone)
		{
			// Storing the flag here lets saveFile skip repeat saves while it is true.
			this.isSaveFileDone = isSaveFileDone;
			if (isSaveFileDone) {
				imageSaveFile1.Source = "save_file_done.png";
				return;
			}
			imageSaveFile1.Source = "save_file.png";
		}
	}
}
