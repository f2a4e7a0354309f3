/*
 * A system real-time message has only the delta time and status byte it inherits.
 */
namespace WelteRix.midi
{
    public class MIDIEventSysRealTime : MIDIEvent
    {
        public MIDIEventSysRealTime()
        {
        }
    }
}
