/*
 * Sends a MIDIFile to a USB MIDI device as timed bulk transfers. registerReceiver must run first:
 * it gets the UsbManager and the permission PendingIntent, and registers the
 * MidiUsbDeviceReceiver. playMidiFile turns the file into packets and asks permission for a
 * device. When permission is granted, the receiver finds the endpoints, calls setUsbDevice and
 * starts PlayMidiUsb on a task. The sending loop, stopPlayback, isPlaying and getCurrentPosition
 * share the playing flag, the packet index and the elapsed position.
 */
using Android.App;
using Android.Hardware.Usb;
using Android.Widget;
using WelteRix.midi;
using WelteRix.midiTools;
using System.Collections.Generic;
using Java.Lang;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;
using static WelteRix.utilities.Constants;

namespace WelteRix.Droid
{
    public class MidiUsbPlayer : MidiPlayerModel
    {
        
        private UsbManager mUsbManager;
        private PendingIntent mPermissionIntent;

        MidiUSBPackageGenerator packageGenerator = new MidiUSBPackageGenerator();

        bool playing = false;

        List<MIDIPackage> midiPackagesReproduccion = null;

        /// <summary>
        /// Index of the next packet to send. playMidiFile resets it to 0, and it advances after
        /// each transfer.
        /// </summary>
        int indexPackage = 0;

        /// <summary>
        /// Sum of the delays actually waited, in milliseconds, since playMidiFile reset it.
        /// </summary>
        long currentPlayPosition;

        bool forceClaim = true;

        byte[] bytes;

        private static int TIMEOUT = 0;

        MidiUsbDeviceReceiver mUsbReceiver;

		UsbDevice device;

		public MidiUsbPlayer()
        {
            mUsbReceiver = new MidiUsbDeviceReceiver(this);
        }

        public void playMidiFile(MIDIFile midiFile)
        {

            indexPackage = 0;
            midiPackagesReproduccion = packageGenerator.generateMidiPackages(midiFile);



            UsbDevice device = null;
            var devList = mUsbManager.DeviceList;
            System.Collections.Generic.List<UsbDevice> devices = devList.Values.ToList();

            if (devices.Count > 0)
            {
                // Takes the last entry of the DeviceList values; with several devices attached,
                // which one that is depends on the map's ordering.
                device = devices[devices.Count - 1];
            }





            if (device != null)
            {

                // The answer arrives later as a broadcast to mUsbReceiver, which starts the
                // sending. This method therefore returns before any byte is sent.
                mUsbManager.RequestPermission(device, mPermissionIntent);


				currentPlayPosition = 0;
				playing = true;

                
			} else { 
				Toast toast = Toast.MakeText(Android.App.Application.Context, "No device found", ToastLength.Long);
				toast.Show();
                playing = false;
            }
        }

        public void stopPlayback()
        {
            playing = false;
        }

        public bool isPlaying()
        {
            return playing;
        }

        public long getCurrentPosition()
        {
            return currentPlayPosition;
        }

        public void registerReceiver(Android.Content.Context context)
        {

            mUsbManager = (UsbManager)context.GetSystemService(Android.Content.Context.UsbService);


            // From API level 31 a PendingIntent must declare its mutability. Mutable lets the
            // system add the device and permission extras that the receiver reads.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
            {
                mPermissionIntent = PendingIntent.GetBroadcast(context, 0, new Android.Content.Intent(mUsbReceiver.ACTION_USB_PERMISSION), PendingIntentFlags.Mutable);
            }
            else
            {
                mPermissionIntent = PendingIntent.GetBroadcast(context, 0, new Android.Content.Intent(mUsbReceiver.ACTION_USB_PERMISSION), PendingIntentFlags.OneShot);
            }
     

            Android.Content.IntentFilter filter = new Android.Content.IntentFilter(mUsbReceiver.ACTION_USB_PERMISSION);
            context.RegisterReceiver(mUsbReceiver, filter);
        }

        public void unregisterReceiver(Android.Content.Context context)
        {
            if (mUsbReceiver != null)
            {
                context.UnregisterReceiver(mUsbReceiver);
            }

        }

        public void setUsbDevice(UsbDevice device)
        {
            this.device = device;
        }

        public async void PlayMidiUsb()
        {
            iniciarReproduccionUSB(device);
        }


        private async void iniciarReproduccionUSB(UsbDevice device)
        {
            // Nothing is sent unless the receiver found both an output endpoint and its interface.
            if (mUsbReceiver.endpointSalida != null && mUsbReceiver.intf != null)
            {
                UsbDeviceConnection connection = mUsbManager.OpenDevice(device);
                connection.ClaimInterface(mUsbReceiver.intf, forceClaim);

                for (int i= indexPackage; i < midiPackagesReproduccion.Count; i++)
                {
                    MIDIPackage curPackage = midiPackagesReproduccion[i];
                    long espera = curPackage.getDeltaTime();
                    byte[] bytes = curPackage.getData();
                    

                    // Waits for the packet's delta time in slices of at most MAX_TIME_MIDI_PACKG,
                    // so a stop is noticed between slices. For example, a delta of 250 with a cap
                    // of 100 waits 100, then 100, then 50.
                    while (espera > 0 && playing)
                    {
                        long currentTimeSleep = System.Math.Min(espera, MAX_TIME_MIDI_PACKG);

                        await Task.Delay((int) currentTimeSleep);

                        currentPlayPosition = currentPlayPosition + currentTimeSleep;
                        espera = espera - currentTimeSleep;
                    }

                    // The packet is sent even when a stop cut the wait short; the stop branch
                    // below then runs.
                    connection.BulkTransfer(mUsbReceiver.endpointSalida, curPackage.getData(), curPackage.getData().Length, TIMEOUT);
                    indexPackage = i + 1;

                    if (!playing)
                    {
                        // On stop, the generator's note-silencing packets are sent and the loop
                        // ends, with indexPackage already pointing past the last packet sent.
                        List<MIDIPackage> packages = packageGenerator.crearPaquetesSilenciaNotas();

                        foreach (MIDIPackage package in packages)
                        {
                            connection.BulkTransfer(mUsbReceiver.endpointSalida, package.getData(), package.getData().Length, TIMEOUT);
                        }

                        break;
                    }

                }


                // Reached after the last packet or after a stop; it clears the flag and releases
                // the claimed interface and the connection.
                playing = false;
                connection.ReleaseInterface(mUsbReceiver.intf);
                connection.Close();

            }
        }

        public void setScorePartWise(scorepartwise scorePartwise)
        {


        }

    }
}
