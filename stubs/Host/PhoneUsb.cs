// Stand-in for plugging a USB MIDI device into the phone and pulling it out (device command `usb attach` or
// `usb detach`, or Phone.Usb from a test); see the USB stand-in (stubs/Android/Hardware/Usb).
using Android.Hardware.Usb;

namespace Host
{
    public static partial class Phone
    {
        const string usbDeviceName = "/dev/bus/usb/001/002";

        public static void Usb(string what)
        {
            lock (UsbManager.attached)
            {
                if (what == "attach")
                {
                    UsbManager.attached[usbDeviceName] = new UsbDevice(usbDeviceName);
                }
                else if (what == "detach")
                {
                    UsbManager.attached.Remove(usbDeviceName);
                }
                else
                {
                    throw new Refused("usb attach or usb detach");
                }
            }
            Print("usb: MIDI device " + (what == "attach" ? "attached" : "detached"));
        }
    }
}
