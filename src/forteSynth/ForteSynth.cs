/*
 * Renders MIDI to 16-bit mono PCM at 44100 Hz by mixing soundfont samples, either buffer by buffer
 * for live playback or in one pass into a WAV file. Events are flattened into a single list of
 * channel events whose delta times are treated as milliseconds. readBuffer advances a millisecond
 * clock by the length of each buffer it fills, and processMidiEvents fires every event whose delay
 * has passed, starting and releasing notes on the MidiChannelSynth objects. For playback,
 * playMidiFile only stages the soundfont and file; the next readBuffer call loads them and later
 * calls produce sound, while exportAsWav sets the state directly and pulls buffers itself.
 */
using WelteRix.midi;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelteRix.Pickers.src;
using WelteRix.midiTools;
using WelteRix.sf2.soundfontFormat.samples;

namespace WelteRix.forteSynth
{
    public class ForteSynth
    {
        /// <summary>
        /// Turns a MIDIFile into the flat list of channel events that processMidiEvents walks.
        /// </summary>
        private MidiUSBPackageGenerator packageGenerator = new MidiUSBPackageGenerator();

        /// <summary>
        /// Output format; readBuffer's time step hardcodes 2 bytes per output frame, which matches
        /// 16 bits and 1 channel, so changing bitsPerSample or channels alone breaks event timing.
        /// </summary>
        int sampleRate = 44100;
        int bitsPerSample = 16;
        int channels = 1;

        /// <summary>
        /// Milliseconds rendered since the last start; -1 until playMidiFile or exportAsWav resets
        /// it to 0.
        /// </summary>
        double currentPosition = -1;
        /// <summary>
        /// Events of the loaded file in play order; indexEv points at the next one to fire.
        /// </summary>
        List<MIDIEventChannel> mIDIEventChannels;
        /// <summary>
        /// Soundfont in use; while it is null readBuffer mixes nothing.
        /// </summary>
        private SoundfontManager sounfontManager;

        /// <summary>
        /// Staged by playMidiFile and picked up by readBuffer under synthLock, so loading happens
        /// on the rendering side.
        /// </summary>
        private SoundfontManager sounfontManagerIntialize;
        private MIDIFile midiFileIntialize;

        private int indexEv;
        /// <summary>
        /// Time accumulated since the last fired event, minus the delays already consumed; a
        /// leftover carries toward the next event.
        /// </summary>
        private double durationSinceLastEvent;
        private bool isSynthPlaying;
        /// <summary>
        /// Guards the staging fields and the render step; playMidiFile and readBuffer both take it.
        /// </summary>
        private readonly object synthLock = new object();

        public ForteSynth()
        {
            
            MIDIAudioBufferWriter.nOpen(this, sampleRate, bitsPerSample, channels);
        }

        public void playMidiFile(SoundfontManager sounfontManager,MIDIFile midiToPlay)
        {
            lock (synthLock)
            {
                this.sounfontManagerIntialize = sounfontManager;
                this.midiFileIntialize = midiToPlay;
                // Nulling the active soundfont makes readBuffer take its loading branch on its
                // next call, which also resets indexEv and durationSinceLastEvent.
                this.sounfontManager = null;
                this.currentPosition = 0;
            }
            isSynthPlaying = true;
            MIDIAudioBufferWriter.nStart();
        }


        public delegate void UpdateUIProgress(int progress);
        /// <summary>
        /// Sizes the data from the summed event delays plus one second of tail, writes the header
        /// with that size, then fills chunks with readBuffer and reports the percent done after
        /// each chunk.
        /// </summary>
        public async System.Threading.Tasks.Task exportAsWav(FileDirectoryPicker fileDirectoryPicker, SoundfontManager sounfontManager, MIDIFile midiToPlay, UpdateUIProgress progressUpdate)
        {
            this.sounfontManager = sounfontManager;
            this.currentPosition = 0;
            this.indexEv = 0;
            this.durationSinceLastEvent = 0;

            readMidiEventsToPlay(midiToPlay);

            // Bytes per frame: 1 channel × 2 bytes = 2.
            int multiple = channels * (bitsPerSample / 8);
            // Example: delays summing to 10000 ms give 10000 × 44100 × 2 / 1000 = 882000 bytes,
            // plus 88200 for the one-second tail = 970200; rounding down to a whole frame keeps
            // samples aligned.
            int totalBytes = calculateTotalBytes(multiple)+sampleRate*multiple;
            totalBytes = (totalBytes / multiple) * multiple;
            // One sixteenth of a second per chunk: 44100 × 2 / 16 = 5512 bytes, already a multiple
            // of 2.
            int increase = sampleRate * multiple/16;
            increase = (increase / multiple)*multiple;
            WavExporter wavExporter = new WavExporter();
             
            await wavExporter.writeHeader(fileDirectoryPicker,sampleRate, channels, bitsPerSample, totalBytes);
            int currentBytes = 0;
            while (currentBytes < totalBytes)
            {
                // The last chunk is shortened so the bytes written equal the size declared in the
                // header.
                if(currentBytes + increase > totalBytes)
                {
                    increase = totalBytes - currentBytes;
                }
                byte[] data = new byte[increase];
                // Each call also advances the event clock by the chunk's length, so events fire at
                // the matching point in the file.
                readBuffer(data);

                await wavExporter.write(data);
                currentBytes += increase;
                int progress = (int)((currentBytes * 100.0) / totalBytes);
                progressUpdate.Invoke(progress);
            }
            await wavExporter.close();
        }

        private int calculateTotalBytes(int multiple)
        {
            long duration = 0;
            foreach (MIDIEventChannel song in mIDIEventChannels)
            {
                duration += song.getDeltaTime();
            }

            // Delays are summed as milliseconds and converted to bytes at the output rate and
            // frame size.
            return (int)(duration*sampleRate* multiple /1000.0);
        }

        private void readMidiEventsToPlay(MIDIFile midiToPlay)
        {
            // Each package becomes one channel event that keeps the package's delta time.
            List<MIDIPackage> packages = packageGenerator.generateMidiPackages(midiToPlay);
            this.mIDIEventChannels = new List<MIDIEventChannel>();
            foreach (MIDIPackage package in packages)
            {
                MIDIEventChannel mIDIEventChannel = packageGenerator.convertMIDIPackageToMIDIEvent(package);
                mIDIEventChannel.setDeltaTime(package.getDeltaTime());
                mIDIEventChannels.Add(mIDIEventChannel);
            }
        }

        /// <summary>
        /// Called at the start of each rendered buffer: fires due events in order, then prunes
        /// notes. Example: with 20 ms accumulated and pending delays 5, 10 and 8, the first two
        /// fire, leaving 5 ms, and the third waits for a later buffer.
        /// </summary>
        void processMidiEvents()
        {
            // Once every event has run during playback, this clears all notes, empties the list and stops output.
            // The Count > 0 check stops this firing before any events are loaded.
            if (indexEv >= mIDIEventChannels.Count && mIDIEventChannels.Count > 0 && isSynthPlaying)
            {
                isSynthPlaying = false;
                for (int i = 0; i < sounfontManager.MidiChannels.Count; i++)
                {
                    sounfontManager.MidiChannels[i].NotesChannel = new List<MidiNoteSynth>();
                }
                this.mIDIEventChannels = new List<MIDIEventChannel>();
                MIDIAudioBufferWriter.nStop();
            }
            // Resumes at indexEv and stops at the first event whose delay exceeds the accumulated
            // time; each fired event's delay is subtracted, so any remainder counts toward the
            // next one.
            for (int i = indexEv; i < this.mIDIEventChannels.Count; i++)
            {
                MIDIEventChannel mIDIEvent = mIDIEventChannels[i];
                if (mIDIEvent.getDeltaTime() > durationSinceLastEvent)
                {
                    break;
                }

                // A note-on with velocity 0 counts as a note-off; every channel is searched for a
                // sounding note with the same key and MIDI channel, and matches are marked
                // released but stay in the list until the pruning pass below.
                if (mIDIEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOff || (mIDIEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOn && mIDIEvent.getParameter2() == 0))
                {
                    for (int j = 0; j < sounfontManager.MidiChannels.Count; j++)
                    {
                        for (int b = 0; b < sounfontManager.MidiChannels[j].NotesChannel.Count; b++)
                        {
                            MIDIEventChannel mIDIEventOld = sounfontManager.MidiChannels[j].NotesChannel[b].NoteOnEvent;
                            if (mIDIEventOld.getParameter1() == mIDIEvent.getParameter1()
                                && mIDIEventOld.getMidiChannel() == mIDIEvent.getMidiChannel()
                                && sounfontManager.MidiChannels[j].NotesChannel[b].IsOn)
                            {
                                sounfontManager.MidiChannels[j].NotesChannel[b].IsOn = false;
                            }
                        }
                    }
                }
                else
                {

                    if (mIDIEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOn)
                    {
                        foreach (MidiChannelSynth channel in sounfontManager.MidiChannels)
                        {
                            // Synth channels are numbered from 1 while event channels start at 0,
                            // hence the +1; the note takes that channel's preset and only the
                            // first matching channel gets it.
                            if (mIDIEvent.getMidiChannel() + 1 == channel.Channel)
                            {
                                MidiNoteSynth newNote = new MidiNoteSynth(mIDIEvent, sampleRate, channel.MidiPreset);
                                channel.NotesChannel.Add(newNote);
                                break;
                            }
                        }
                    }
                    else if (mIDIEvent.getMidiEvent() == MIDIConstants.ChannelEventController)
                    {
                        // Each controller number is matched together with its value + 32; the
                        // controller value divided by VALUE_BYTE_MAX becomes a gain fraction.
                        if (mIDIEvent.getParameter1() == MIDIConstants.MSBChangeVolume || mIDIEvent.getParameter1() == MIDIConstants.MSBChangeVolume + 32)
                        {
                            for (int j = 0; j < sounfontManager.MidiChannels.Count; j++)
                            {
                                MidiChannelSynth channel = sounfontManager.MidiChannels[j];
                                if (channel.Channel == mIDIEvent.getMidiChannel() + 1)
                                {
                                    // Volume and expression are stored separately and multiplied
                                    // together when mixing.
                                    channel.Volume = (double)mIDIEvent.getParameter2() / MIDIConstants.VALUE_BYTE_MAX;
                                }
                            }
                        }
                        if (mIDIEvent.getParameter1() == MIDIConstants.MSBExpressionController || mIDIEvent.getParameter1() == MIDIConstants.MSBExpressionController + 32)
                        {
                            for (int j = 0; j < sounfontManager.MidiChannels.Count; j++)
                            {
                                MidiChannelSynth channel = sounfontManager.MidiChannels[j];
                                if (channel.Channel == mIDIEvent.getMidiChannel() + 1)
                                {
                                    channel.LocalVolume = (double)mIDIEvent.getParameter2() / MIDIConstants.VALUE_BYTE_MAX;
                                }
                            }
                        }
                    }

                }
                durationSinceLastEvent -= mIDIEvent.getDeltaTime();
                indexEv = i + 1;
            }
            // Notes whose samples are fully generated are dropped; released notes are dropped only
            // once their channel holds more than 20 notes; j-- keeps the index on the entry that
            // moved into the removed slot.
            for(int i=0;i< sounfontManager.MidiChannels.Count; i++)
            {
                for (int j = 0; j< sounfontManager.MidiChannels[i].NotesChannel.Count;j++)
                {
                    MidiNoteSynth note = sounfontManager.MidiChannels[i].NotesChannel[j];
                    MIDIEventChannel mIDIEvent = note.NoteOnEvent;
                    if (mIDIEvent.getMidiChannel() + 1 == sounfontManager.MidiChannels[i].Channel)
                    {
                        if(note.IsCompletelyGenerated|| (!note.IsOn&& sounfontManager.MidiChannels[i].NotesChannel.Count >20))
                        {
                            sounfontManager.MidiChannels[i].NotesChannel.RemoveAt(j);
                            j--;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Always returns data.Length. With an active soundfont it fires events and mixes every
        /// note; with none but staged input it only loads and leaves data unwritten; with neither
        /// it does nothing. The lock covers only the if/else, not the return.
        /// </summary>
        public int readBuffer(byte[] data)
        {
            lock (synthLock)
            if (sounfontManager != null)
            {
                processMidiEvents();
                foreach (MidiChannelSynth channel in sounfontManager.MidiChannels)
                {
                    foreach (MidiNoteSynth note in channel.NotesChannel)
                    {
                        if (note.ExtSample != null)
                        {
                            double lengthNormalized = note.L1;
                            // rateChent rescales the note's length from the sample's own rate to
                            // the output rate.
                            double rateChent = (double)sampleRate / note.ExtSample.Sample.SampleRate;
                            lengthNormalized *= rateChent;
                            // valueSampleOld is source samples per unit of posInt; note.Pos holds
                            // a source position, so dividing recovers posInt from it.
                            double valueSampleOld = note.ExtSample.Sample.SampleData.Length / (double)lengthNormalized;
                            double posdataNow = (double)(note.Pos);
                            double posInt = posdataNow / valueSampleOld;
                            // Two bytes per output sample: the extra i++ skips the second byte of
                            // each 16-bit value, and each step moves posInt by 2.
                            for (int i = 0; i < data.Length; i++)
                            {
                                note.writeSample(posdataNow, data, i, channel.Volume*channel.LocalVolume);
                                i++;
                                posInt += 2;
                                posdataNow = (double)(posInt * valueSampleOld);
                                // At the loop end or the end of the data, loop types 1 and 3 jump
                                // back to StartLooping; any other type marks the note released
                                // while the buffer keeps filling.
                                if (posdataNow >= note.ExtSample.Sample.EndLooping || posdataNow >= note.ExtSample.Sample.SampleData.Length)
                                {
                                    if ((note.ExtSample.LoopType == 1 || note.ExtSample.LoopType == 3))
                                    {
                                        posdataNow = note.ExtSample.Sample.StartLooping;
                                        posInt = posdataNow / (double)valueSampleOld;
                                    }
                                    else
                                    {
                                        note.IsOn = false;
                                    }
                                }
                            }
                            // Saving the position lets the next buffer continue the note where
                            // this one stopped.
                            note.Pos = posdataNow;
                        }
                    }
                }

                // Buffer length in milliseconds at 2 bytes per frame: 5512 bytes → 5512000 / 88200
                // ≈ 62.5 ms; the event clock and the reported position both advance by it.
                double durationTime = (double)(data.Length * 1000) / (sampleRate * 2);
                durationSinceLastEvent += durationTime;
                currentPosition += durationTime;
            }
            else if (this.sounfontManagerIntialize != null && this.midiFileIntialize!=null)
            {
                // This call only loads the staged file and swaps in the soundfont; it produces no
                // audio.
                readMidiEventsToPlay(midiFileIntialize);
                indexEv = 0;
                durationSinceLastEvent = 0;

                sounfontManager = sounfontManagerIntialize;
                sounfontManagerIntialize = null;
                midiFileIntialize = null;

            }
            return data.Length;
        }

        public long getCurrentPosition()
        {
            // Whole milliseconds rendered; -1 before any start.
            return (long)currentPosition;
        }


        public bool isPlaying()
        {
            return isSynthPlaying;
        }

        public void stopPlayback()
        {
            // Moving indexEv to the end lets the next processMidiEvents run its end-of-song
            // branch, which clears notes and stops the writer; that branch also needs
            // isSynthPlaying and a non-empty list.
            if (mIDIEventChannels != null)
                indexEv = mIDIEventChannels.Count;
        }
        
    }

    /// <summary>
    /// Per-channel mixing state: Channel is 1-based and compared with the event channel + 1,
    /// NotesChannel holds the notes being rendered, MidiPreset is given to each new note, and
    /// Volume × LocalVolume is the gain passed to writeSample.
    /// </summary>
    public class MidiChannelSynth
    { 
        int channel;
        int instrumentIndex;
        AudioCreation.soundfontFormat.samples.MidiPreset midiPreset;
        List<MidiNoteSynth> notesChannel;
        double volume;
        double localVolume;

        public int Channel { get => channel; set => channel = value; }
        public int InstrumentIndex { get => instrumentIndex; set => instrumentIndex = value; }
        public AudioCreation.soundfontFormat.samples.MidiPreset MidiPreset { get => midiPreset; set => midiPreset = value; }
        public List<MidiNoteSynth> NotesChannel { get => notesChannel; set => notesChannel = value; }
        public double Volume { get => volume; set => volume = value; }
        public double LocalVolume { get => localVolume; set => localVolume = value; }
    }
}
