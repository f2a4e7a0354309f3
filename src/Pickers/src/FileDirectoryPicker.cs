/*
 * Lets the user choose a save location through FilePickerModal, then keeps a Java FileOutputStream
 * open on that path in the output field. writeBytes, saveFile and close all use that stream, so
 * pickSaveDirectory must succeed before any of them is called.
 */
using WelteRix.utilities;
using WelteRix.xamarinFormsModals;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using static WelteRix.utilities.Constants;

namespace WelteRix.Pickers.src
{
    public class FileDirectoryPicker
    {
        Java.IO.FileOutputStream output;

		public async Task<FilePickerResult> pickSaveDirectory(string fileName, string extension)
		{
			TaskCompletionSource<bool> waitToCloseTask = new TaskCompletionSource<bool>();

			FilePickerResult pickerResult = new FilePickerResult();
			pickerResult.FileName = fileName + "." + extension;

			FilePickerModal filePicker = new FilePickerModal(pickerResult);
			// The modal fills in pickerResult; closing it in any way completes the task that
			// pickSaveDirectory awaits.
			filePicker.Disappearing += (sender2, e2) =>
			{
				waitToCloseTask.SetResult(true);
			};

			await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(filePicker);
			await waitToCloseTask.Task;

			if (pickerResult.FilePath!=null)
			{
				try
				{
                    output = new Java.IO.FileOutputStream(pickerResult.FilePath);
				}
				catch (Exception ex)
				{
                    // If the stream cannot be opened, FilePath is cleared but the result is still
                    // returned, so callers must check FilePath.
                    pickerResult.FilePath = null;
				}

				return pickerResult;
			}
			else
			{
				return null;
			}
		}


		async public Task writeBytes(byte[] array)
        {
            await output.WriteAsync(array);
        }
        /* 
         * Cierra canal salida 
         * */
        async public Task close()
        {
            output.Flush();
            output.Close();
        }

		async public Task<bool> saveFile(byte[] data)
		{
			try
			{
				// An exception thrown while writing or closing is reported as false.
				output.Write(data, 0, data.Length);
				await close();
				return true;
			}
			catch(Exception e)
            {
				return false;
            }
			
		}
	}
}
