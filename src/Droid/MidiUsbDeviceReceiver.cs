using System;
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Xamarin.Forms;
using Android.Widget;
using Android.Runtime;
using System.Threading.Tasks;

namespace WelteRix.Droid
{
    /// <summary>
    /// The manifest filter covers attach and detach, and registerReceiver adds the permission
    /// action. Only the permission action is acted on.
    /// </summary>
    [BroadcastReceiver(Exported = true), IntentFilter(new[] {UsbManager.ActionUsbDeviceAttached, UsbManager.ActionUsbDeviceDetached })]
    public class MidiUsbDeviceReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Puntero hardware de interfaceUsb, que indica la dirección de memoria de la interfaz deseada.
        /// </summary>
        public UsbInterface intf;
        /// <summary>
        /// Puntero hardware de endPoint entrada, que indica la dirección )de memoria del canal de entrada deseado.
        /// </summary>
        public UsbEndpoint endpointEntrada;
        /// <summary>
        /// Puntero hardware de endpoint salida, que indica la dirección de memoria del canal de salida deseado.
        /// </summary>
        public UsbEndpoint endpointSalida;

        // MidiUsbPlayer builds its PendingIntent and its filter from this field, so both sides
        // always use the same action.
        public string ACTION_USB_PERMISSION = "com.android.example.USB_PERMISSION";

        public MidiUsbPlayer midiUsbPlayer;

        /// <summary>
        /// Constructor principal
        /// </summary>
        public MidiUsbDeviceReceiver() { }
        /// <summary>
        /// Constructor sensible a cambios en modo usb
        /// </summary>
        /// <param name="midiUsbPlayer"></param>
        public MidiUsbDeviceReceiver(MidiUsbPlayer midiUsbPlayer) 
        {
            // The player whose playback starts when permission is granted.
            this.midiUsbPlayer = midiUsbPlayer;
        }
        /// <summary>
        /// Método para gestionar los cambios en modo usb mientras se opera.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="intent"></param>
        public override void OnReceive(Context context, Intent intent)
        {
            string action = intent.Action;

            if (ACTION_USB_PERMISSION.Equals(action))
            {
                lock (this)
                {
                    UsbDevice device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);

                    // If permission is denied or the extra is missing, the default false applies
                    // and nothing is played.
                    if (intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false))
                    {
                        if (device != null)
                        {
                            this.getEndPoints(device);

                            midiUsbPlayer.setUsbDevice(device);

							// PlayMidiUsb runs on a separate task, so OnReceive returns without
							// waiting for playback.
							Task task = new Task(midiUsbPlayer.PlayMidiUsb);
							task.Start();
						}
                    }
                }
            }
        }
        /// <summary>
        /// Método para gestionar la forma en la que se obtiene la interfaz de entrada y salida por puerto USB electrónico en Android.
        /// </summary>
        /// <param name="device"></param>
        private void getEndPoints(UsbDevice device) 
        {
            // Cleared first so that endpoints from an earlier device never remain.
            this.intf = null;
            this.endpointEntrada = null;
            this.endpointSalida = null;
            // Scans every endpoint of every interface. Where several match, the last one wins, and
            // intf ends as the interface of the last endpoint matched, in or out.
            for (int i = 0; i < device.InterfaceCount; i++)
            {
                UsbInterface usbInterface = device.GetInterface(i);
                for (int j = 0; j < usbInterface.EndpointCount; j++)
                {
                    UsbEndpoint ep = usbInterface.GetEndpoint(j);

                    if ((int)ep.Direction == (int)UsbAddressing.In)
                    {
                        this.intf = usbInterface;
                        this.endpointEntrada = ep;
                    }

                    if (ep.Direction == UsbAddressing.Out)
                    {
                        this.intf = usbInterface;
                        this.endpointSalida = ep;
                    }
                }
            }
        }
    }
}
