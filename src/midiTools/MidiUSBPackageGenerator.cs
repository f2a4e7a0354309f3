/*
 * Converts between MIDIFile contents and short MIDI packages that carry millisecond delays.
 * generateMidiPackages merges the channel events and tempo changes of every track into one list,
 * then works out each package's delay with the tempo that is current at that point.
 * generateMidiFile does the opposite, building a two-track file at a fixed tempo from recorded
 * packages. The remaining methods read raw byte streams into packages, build the all-notes-off
 * packages and convert single events.
 */
using System;
using System.Collections.Generic;
using WelteRix.midi;
using static WelteRix.midi.MIDIConstants;

namespace WelteRix.midiTools
{
    public class MidiUSBPackageGenerator
    {
        private MidiUtilities midUtilities = new MidiUtilities();

        private IOManager cloner = new IOManager();

        public List<MIDIPackage> generateMidiPackages(MIDIFile midiFile)
        {
            short timeDivisions = (short)midiFile.getTimeDivisions();
            // Holds clones, so the source tracks keep their deltas, while each clone's delta time
            // is set to its absolute tick within its track.
            List<MIDIEvent> parpadeos = new List<MIDIEvent>();
            MIDITrack lastTrack = midiFile.getTrack()[midiFile.getTrack().Count - 1];
            foreach (MIDITrack midiTrack in midiFile.getTrack())
            {
                long dur = 0;
                foreach (MIDIEvent midiEvent in midiTrack.getEvent())
                {
                    dur += midiEvent.getDeltaTime();
                    if (MIDIConstants.isChannelEvent((byte)midiEvent.getEvent()))
                    {
                        MIDIEventChannel channelEvent = (MIDIEventChannel)midiEvent;
                        MIDIEventChannel clonedEvent = (MIDIEventChannel)channelEvent.clone();
                        clonedEvent.setDeltaTime(dur);
                        parpadeos.Add(clonedEvent);
                    }

                    if (MIDIConstants.isMetaEvent((byte)midiEvent.getEvent()))
                    {
                        MIDIEventMeta metaEvent = (MIDIEventMeta)midiEvent;
                        if (metaEvent.getType() == MetaEventSetTempo)
                        {

                            MIDIEventMeta clonedEvent = (MIDIEventMeta)metaEvent.clone();
                            clonedEvent.setDeltaTime(dur);
                            parpadeos.Add(clonedEvent);
                        }
                    }
                }
            }
            // The loop below adds each event's delta time to a running tick count measured from
            // the last tempo change.
            midUtilities.calculateEventDurations(parpadeos);
            int tempo = 120;
            List<MIDIPackage> packages = new List<MIDIPackage>();
            long durEnviar = 0;
            long durTimeAccMil = 0;
            long lastTimeMil = 0;
            foreach (MIDIEvent parpadeo in parpadeos)
            {
                durTimeAccMil += parpadeo.getDeltaTime();
                if (MIDIConstants.isChannelEvent((byte)parpadeo.getEvent()))
                {
                    MIDIPackage packagee = convertMidiEventToMidiPackage((MIDIEventChannel)parpadeo);
                    // A package's absolute time is the milliseconds from all earlier tempo spans
                    // plus the ticks since the last change at the current tempo, and its delay is
                    // the gap since the previous package. Example: a change at tick 960 and an
                    // event at tick 1440 give the first 960 ticks at 120 plus 480 ticks at the new
                    // tempo.
                    long delay = durEnviar + midUtilities.convertDeltaTimeToMiliSeconds(durTimeAccMil, timeDivisions, tempo);
                    packagee.setDeltaTime(delay - lastTimeMil);
                    lastTimeMil = delay;
                    packages.Add(packagee);
                }
                else if (MIDIConstants.isMetaEvent((byte)parpadeo.getEvent()))
                {

                    MIDIEventMeta metaEvent = (MIDIEventMeta)parpadeo;
                    if (metaEvent.getType() == MetaEventSetTempo)
                    {
                        // Closes the span at the old tempo before switching, so ticks are never
                        // converted at a tempo that came later.
                        durEnviar += midUtilities.convertDeltaTimeToMiliSeconds(durTimeAccMil, timeDivisions, tempo);
                        durTimeAccMil = 0;
                        tempo = midUtilities.getBPMFromMidiTempo(metaEvent.getData());
                    }
                }
            }
            return packages;
        }

        /// <summary>
        /// Builds a 4-byte package: an index from the status byte, then status, first data byte and
        /// second data byte. Program change and channel aftertouch carry a single data byte, so
        /// their last byte stays 0.
        /// </summary>
        public MIDIPackage convertMidiEventToMidiPackage(MIDIEventChannel channelEvent)
        {
            MIDIPackage package = new MIDIPackage();
            byte[] bytes = new byte[4];
            bytes[0] = getCableIndex(channelEvent.getMidiEvent());
            bytes[1] = channelEvent.getEvent().Value;
            bytes[2] = channelEvent.getParameter1().Value;
            bytes[3] = 0;
            if (channelEvent.getMidiEvent() != ChannelEventProgramChange && channelEvent.getMidiEvent() != ChannelEventChannelAftertouch)
            {
                bytes[3] = channelEvent.getParameter2().Value;
            }
            package.setData(bytes);
            return package;
        }

        private byte getCableIndex(byte event1)
        {
            // Takes the high nibble of the status byte, so 0x90 gives 9 and 0xB3 gives 11.
            return (byte)(MIDIConstants.getPositiveByteValue(event1) / 16);
        }

        /// <summary>
        /// Each package's millisecond delay becomes ticks at 480 per quarter at the one tempo
        /// given, and that tempo is also written as the file's only tempo event.
        /// </summary>
        public MIDIFile generateMidiFile(List<MIDIPackage> paquetes, int tempo)
        {
            MIDIFile midiRecordFile = new MIDIFile();
            midiRecordFile.setTrack(new List<MIDITrack>());
            short timeDivisions = 480;
            midiRecordFile.setTimeDivisions(timeDivisions);
            MIDITrack firstTrack = new MIDITrack();
            firstTrack.setEvent(new List<MIDIEvent>());
            midiRecordFile.getTrack().Add(firstTrack);
            MIDIEventMeta metaTempo = new MIDIEventMeta();
            metaTempo.setDeltaTime(0);
            metaTempo.setType(MetaEventSetTempo);
            metaTempo.setData(midUtilities.getMidiTempoFromBPM(tempo));
            firstTrack.getEvent().Add(metaTempo);

            MIDIEventMeta metaName = new MIDIEventMeta();
            metaName.setDeltaTime(0);
            metaName.setType(MetaEventTrackName);
            metaName.setData("New USB Recording");
            firstTrack.getEvent().Add(metaName);

            MIDITrack updatesTrack = new MIDITrack();
            updatesTrack.setEvent(new List<MIDIEvent>());

            midiRecordFile.getTrack().Add(updatesTrack);


            MIDIEventMeta label = new MIDIEventMeta();
            label.setDeltaTime(0);
            label.setType(MetaEventTrackName);
            label.setData("USB Recording");
            updatesTrack.getEvent().Add(label);

            foreach (MIDIPackage paquete in paquetes)
            {
                MIDIEventChannel channelEvent = convertMIDIPackageToMIDIEvent(paquete);
                channelEvent.setDeltaTime(midUtilities.convertMiliSecondsToDeltaTime(paquete.getDeltaTime(), timeDivisions, tempo));
                updatesTrack.getEvent().Add(channelEvent);
            }
            return midiRecordFile;
        }

        /// <summary>
        /// Reads bytes 1 to 3 in the layout made by convertMidiEventToMidiPackage and ignores byte
        /// 0.
        /// </summary>
        public MIDIEventChannel convertMIDIPackageToMIDIEvent(MIDIPackage paquete)
        {
            MIDIEventChannel channelEvent = new MIDIEventChannel();
            byte[] bytes = paquete.getData();
            channelEvent.setEvent(bytes[1]);
            channelEvent.setParameter1(bytes[2]);
            if (channelEvent.getMidiEvent() != ChannelEventProgramChange && channelEvent.getMidiEvent() != ChannelEventChannelAftertouch)
            {
                channelEvent.setParameter2(bytes[3]);
            }

            return channelEvent;
        }

        /// <summary>
        /// Scans the first datos bytes for channel status bytes and takes each one with the next
        /// two bytes as a 3-byte package. Only the first package found gets the durEnviar delay,
        /// and the ones after it get 0.
        /// </summary>
        public List<MIDIPackage> getMidiPackages(byte[] bytes, int datos, long durEnviar)
        {
            List<MIDIPackage> packages = new List<MIDIPackage>();
            // The bound leaves room for the two data bytes, so a message never reads past datos.
            for (int i = 0; i < Math.Min(bytes.Length, datos) - 2; i++)
            {
                if (MIDIConstants.isChannelEvent(bytes[i]))
                {
                    MIDIPackage package = new MIDIPackage();
                    package.setDeltaTime(durEnviar);
                    durEnviar = 0;
                    package.setData(new byte[] { bytes[i], bytes[i + 1], bytes[i + 2] });
                    i += 2;
                    packages.Add(package);
                }
            }
            return packages;
        }

        /// <summary>
        /// Builds controller 123 with value 0, the standard All Notes Off message, for each of
        /// channels 0 to 15, all with no delay.
        /// </summary>
        public List<MIDIPackage> crearPaquetesSilenciaNotas()
        {
            List<MIDIPackage> packages = new List<MIDIPackage>();
            for (int i = 0; i < 16; i++)
            {
                MIDIEventChannel channelEvent = new MIDIEventChannel((Byte)(ChannelEventController), (byte)i, (byte)123, (byte)0);
                MIDIPackage package = convertMidiEventToMidiPackage(channelEvent);
                package.setDeltaTime(0);
                packages.Add(package);
            }
            return packages;
        }
    }
}
