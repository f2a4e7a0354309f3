// Stand-in for Android.Hardware.Usb (Mono.Android) and Context.GetSystemService(Context.UsbService): the phone's
// USB host. A USB MIDI device is attached only when the device command line (`usb attach`) or a test says so
// (Host.Phone.Usb). Asking for permission to use it is answered as by a user who allows it: the broadcast of
// the pending intent reaches the registered receivers on the main thread, with the device and
// EXTRA_PERMISSION_GRANTED true. What is sent to the device's OUT endpoint by bulk transfer is appended to
// usb-midi.bin in the app's data folder.
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Host;
using Xamarin.Forms;

namespace Android.Hardware.Usb
{
    public enum UsbAddressing
    {
        Out = 0,
        In = 128
    }

    public class UsbManager
    {
        public const string ActionUsbDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public const string ActionUsbDeviceDetached = "android.hardware.usb.action.USB_DEVICE_DETACHED";
        public const string ExtraDevice = "device";
        public const string ExtraPermissionGranted = "permission";

        internal static readonly UsbManager usbManager = new UsbManager();

        internal static readonly Dictionary<string, UsbDevice> attached = new Dictionary<string, UsbDevice>();

        /// <summary>
        /// The attached devices by device name.
        /// </summary>
        public IDictionary<string, UsbDevice> DeviceList
        {
            get
            {
                lock (attached)
                    return new Dictionary<string, UsbDevice>(attached);
            }
        }

        public void RequestPermission(UsbDevice device, PendingIntent pi)
        {
            Intent intent = new Intent(pi.intent.Action);
            intent.extras[ExtraDevice] = device;
            intent.extras[ExtraPermissionGranted] = true;
            Device.BeginInvokeOnMainThread(() => Context.sendBroadcast(intent));
        }

        public UsbDeviceConnection OpenDevice(UsbDevice device)
        {
            return new UsbDeviceConnection(device);
        }
    }

    /// <summary>
    /// A USB MIDI interface: an audio control interface, then a MIDI streaming interface with a bulk OUT and a
    /// bulk IN endpoint.
    /// </summary>
    public class UsbDevice
    {
        private readonly UsbInterface[] interfaces =
        {
            new UsbInterface(),
            new UsbInterface(new UsbEndpoint(UsbAddressing.Out), new UsbEndpoint(UsbAddressing.In))
        };

        internal UsbDevice(string deviceName)
        {
            DeviceName = deviceName;
        }

        public string DeviceName { get; }

        public int InterfaceCount => interfaces.Length;

        public UsbInterface GetInterface(int index)
        {
            return interfaces[index];
        }
    }

    public class UsbInterface
    {
        private readonly UsbEndpoint[] endpoints;

        internal UsbInterface(params UsbEndpoint[] endpoints)
        {
            this.endpoints = endpoints;
        }

        public int EndpointCount => endpoints.Length;

        public UsbEndpoint GetEndpoint(int index)
        {
            return endpoints[index];
        }
    }

    public class UsbEndpoint
    {
        internal UsbEndpoint(UsbAddressing direction)
        {
            Direction = direction;
        }

        public UsbAddressing Direction { get; }
    }

    public class UsbDeviceConnection
    {
        private readonly UsbDevice device;
        private bool closed;

        internal UsbDeviceConnection(UsbDevice device)
        {
            this.device = device;
        }

        public bool ClaimInterface(UsbInterface intf, bool force)
        {
            return true;
        }

        public bool ReleaseInterface(UsbInterface intf)
        {
            return !closed;
        }

        public void Close()
        {
            closed = true;
        }

        /// <summary>
        /// The bytes sent, or -1 when the connection is closed, the device is gone or the endpoint is not an OUT
        /// endpoint.
        /// </summary>
        public int BulkTransfer(UsbEndpoint endpoint, byte[] buffer, int length, int timeout)
        {
            lock (UsbManager.attached)
            {
                if (closed || endpoint.Direction != UsbAddressing.Out || !UsbManager.attached.ContainsValue(device))
                {
                    return -1;
                }
                Directory.CreateDirectory(Phone.DataFolder);
                using (FileStream file = new FileStream(Path.Combine(Phone.DataFolder, "usb-midi.bin"), FileMode.Append))
                {
                    file.Write(buffer, 0, length);
                }
            }
            return length;
        }
    }
}

namespace Android.Content
{
    public partial class Context
    {
        public const string UsbService = "usb";

        /// <summary>
        /// The system service of that name; null for a service this phone does not have.
        /// </summary>
        public object GetSystemService(string name)
        {
            return name == UsbService ? Android.Hardware.Usb.UsbManager.usbManager : null;
        }
    }
}
