/*
 * Holds the numeric codes used in Standard MIDI Files and the MIDI protocol: file formats, meta
 * event types, system and channel status bytes, and controller numbers. It also holds app values
 * such as dynamics velocities and metronome notes. The static helpers classify a status byte by
 * comparing its value against these constants, and isEndOfTrackEvent inspects a MIDIEvent from the
 * other file. It builds the General MIDI program list as MidiPreset objects and lazily fills a
 * cached list of percussion names, which getPercussionName indexes by note number.
 */
using System.Collections.Generic;

using AudioCreation.soundfontFormat.samples;

namespace WelteRix.midi
{
	public class MIDIConstants
	{
  /// <summary>
  /// Header format values are stored as 16-bit shorts: 0 means one track, 1 means several
  /// simultaneous tracks, and 2 means independent sequences.
  /// </summary>
  public const short MIDIFormatSingleTrack = 0;
  public const short MIDIFormatMultipleTrack = 1;
  public const short MIDIFormatMultipleSong = 2;

	/// <summary>
	/// Status byte that starts a meta event in a track; the byte after it is one of the type codes
	/// below.
	/// </summary>
	public const byte MetaEvent = (byte)0xFF;
	public const byte MetaEventSequenceNumber = (byte)0x0;
	public const byte MetaEventText = (byte)0x01;
	public const byte MetaEventCopyrightNotice = (byte)0x02;
	public const byte MetaEventTrackName = (byte)0x03;
	public const byte MetaEventInstrumentName = (byte)0x04;
	public const byte MetaEventLyrics = (byte)0x05;
	public const byte MetaEventMarker = (byte)0x06;
	public const byte MetaEventCuePoint = (byte)0x07;
	public const byte MetaEventChannelPrefix = (byte)0x20;
	/// <summary>
	/// End of track type 0x2F is 47 in decimal, the literal that isEndOfTrackEvent tests.
	/// </summary>
	public const byte MetaEventEndOfTrack = (byte)0x2F;
	/// <summary>
	/// In a file, a set tempo event carries microseconds per quarter note, not beats per minute.
	/// </summary>
	public const byte MetaEventSetTempo = (byte)0x51;
	public const byte MetaEventSMPTEOffset = (byte)0x54;
	public const byte MetaEventTimeSignature = (byte)0x58;
	public const byte MetaEventKeySignature = (byte)0x59;
	public const byte MetaEventSequencerSpecific = (byte)0x7f;

	/// <summary>
	/// These are 0xF0 and 0xF7 in decimal; both start a system exclusive event in a file and are
	/// matched by isSysExEvent.
	/// </summary>
	public const byte SysEx1 = 240;
	public const byte SysEx2 = 247;

	/// <summary>
	/// System common status bytes 0xF1..0xF6. isSystemCommonMessage checks this as one contiguous
	/// range, so the two undefined codes count as system common too.
	/// </summary>
	public const byte SysCommonMIDITimeCodeQuarterFrame = unchecked(241);
	public const byte SysCommonSongPositionPointer = unchecked(242);
	public const byte SysCommonSongSelect = unchecked(243);
	public const byte SysCommonUndefined1 = unchecked(244);
	public const byte SysCommonUndefined2 = unchecked(245);
	public const byte SysCommonTuneRequest = unchecked(246);


	/// <summary>
	/// System real-time bytes 0xF8..0xFF, which isSystemRealTimeMessage checks as one range; the
	/// last one, 255, has the same value as MetaEvent.
	/// </summary>
	public const byte SysRealTimeTimingClock = unchecked(248);
	public const byte SysRealTimeUndefined1 = unchecked(249);
	public const byte SysRealTimeStart = unchecked(250);
	public const byte SysRealTimeContinue = unchecked(251);
	public const byte SysRealTimeStop = unchecked(252);
	public const byte SysRealTimeUndefined2 = unchecked(253);
	public const byte SysRealTimeActiveSensing = unchecked(254);
	public const byte SysRealTimeReset = unchecked(255);


	/// <summary>
	/// Channel messages keep the type in the high nibble and the channel 0..15 in the low nibble,
	/// so these are the channel-0 values. For example, 0x90 | 3 = 0x93 is a note on for the fourth
	/// channel.
	/// </summary>
	public const byte ChannelEventNoteOff = unchecked(0x80);
	public const byte ChannelEventNoteOn = unchecked(0x90);

	public const byte ChannelEventNoteAftertouch = unchecked(0xA0);
	public const byte ChannelEventController = unchecked(0xB0);
	public const byte ChannelEventProgramChange = unchecked(0xC0);
	public const byte ChannelEventChannelAftertouch = unchecked(0xD0);

	/// <summary>
	/// Pitch bend is the highest channel type, so isChannelEvent ends its range at 0xE0 + 15 =
	/// 0xEF.
	/// </summary>
	public const byte ChannelEventPitchBend = unchecked(0xE0);


	public const byte MidiControllerDamperPedalSustain = 64; //0-63 off, 64-127 onS
	public const byte MidiControllerPortamento = 65; //0-63 off, 64-127 onS
	public const byte MidiControllerSostenuto = 66; //0-63 off, 64-127 onS
	public const byte MidiControllerSoftPedal = 67; //0-63 off, 64-127 onS
	public const byte MidiControllerLegatoFootswitch = 68; //0-63 off, 64-127 onS
	public const byte MidiControllerHold2 = 69; //0-63 off, 64-127 onS
	public const byte MidiControllerEffects1Depth = 91;
	public const byte MidiControllerEffects2Depth = 92;
	public const byte MidiControllerEffects3Depth = 93;
	public const byte MidiControllerEffects4Depth = 94;
	public const byte MidiControllerEffects5Depth = 95;
	public const byte MidiControllerDataIncrement = 96;
	public const byte MidiControllerDataDecrement = 97;
	/// <summary>
	/// Controllers 120..127 are channel mode messages rather than continuous controls.
	/// </summary>
	public const byte MidiControllerAllSoundOff = 120;
	public const byte MidiControllerResetAllControllers = 121;
	public const byte MidiControllerLocalControl = 122;
	public const byte MidiControllerAllNotesOff = 123;
	public const byte MidiControllerOmniModeOff = 124;
	public const byte MidiControllerOmniModeOn = 125;
	public const byte MidiControllerMonoModeOn = 126;
	public const byte MidiControllerPolyModeOn = 127;

	//msb

	public const byte MSBBankSelect = 0;
	/// <summary>
	/// Coarse (MSB) controller numbers for 14-bit controls. Each pairs with the fine LSB controller
	/// 32 higher, for example Pan 10 with LSBPan 42.
	/// </summary>
	public const byte MSBModulationWheelorLever = 1;
	public const byte MSBBreathController = 2;
	public const byte MSBFootController = 4;
	public const byte MSBPortamentoTime = 5;
	public const byte MSBDataEntry = 6;
	public const byte MSBChangeVolume = 7;
	public const byte MSBBalance = 8;
	public const byte MSBPan = 10;
	public const byte MSBExpressionController = 11;
	public const byte MSBEffectControl1 = 12;
	public const byte MSBEffectControl2 = 13;
	public const byte MSBGeneralPurposeController1 = 16;
	public const byte MSBGeneralPurposeController2 = 17;
	public const byte MSBGeneralPurposeController3 = 18;
	public const byte MSBGeneralPurposeController4 = 19;
	/// <summary>
	/// NRPN and RPN select a parameter by number; its value then follows through DataEntry 6/38 or
	/// the increment and decrement controllers 96/97.
	/// </summary>
	public const byte MSBNonRegisteredParameterNumber = 99;
	public const byte MSBRegisteredParameterNumber = 101;

	//lsb

	public const byte LSBBankSelect = 32;
	/// <summary>
	/// LSB numbers 33..51 are the matching MSB number plus 32, for example ModulationWheel 1 and
	/// 33.
	/// </summary>
	public const byte LSBModulationWheelorLever = 33;
	public const byte LSBBreathController = 34;
	public const byte LSBFootController = 36;
	public const byte LSBPortamentoTime = 37;
	public const byte LSBDataEntry = 38;
	public const byte LSBChangeVolume = 39;
	public const byte LSBBalance = 40;
	public const byte LSBPan = 42;
	public const byte LSBExpressionController = 43;
	public const byte LSBEffectControl1 = 44;
	public const byte LSBEffectControl2 = 45;
	public const byte LSBGeneralPurposeController1 = 48;
	public const byte LSBGeneralPurposeController2 = 49;
	public const byte LSBGeneralPurposeController3 = 50;
	public const byte LSBGeneralPurposeController4 = 51;
	/// <summary>
	/// From 70 onward the values are not MSB + 32 pairs; they are 7-bit controllers numbered above
	/// the 32..63 LSB block.
	/// </summary>
	public const byte LSBSoundController1 = 70;
	public const byte LSBSoundController2 = 71;
	public const byte LSBSoundController3 = 72;
	public const byte LSBSoundController4 = 73;
	public const byte LSBSoundController5 = 74;
	public const byte LSBSoundController6 = 75;
	public const byte LSBSoundController7 = 76;
	public const byte LSBSoundController8 = 77;
	public const byte LSBSoundController9 = 78;
	public const byte LSBSoundController10 = 79;
	public const byte LSBGeneralPurposeController5 = 80;
	public const byte LSBGeneralPurposeController6 = 81;
	public const byte LSBGeneralPurposeController7 = 82;
	public const byte LSBGeneralPurposeController8 = 83;
	public const byte LSBPortamentoControl = 84;
	public const byte LSBHighResolutionVelocityPrefix = 88;
	/// <summary>
	/// The LSB parameter numbers for NRPN (98) and RPN (100) sit one below their MSB partners 99
	/// and 101, unlike the +32 pairing above.
	/// </summary>
	public const byte LSBNonRegisteredParameterNumber = 98;
	public const byte LSBRegisteredParameterNumber = 100;

  /// <summary>
  /// Expressed in beats per minute. The equivalent microseconds-per-quarter value is 60000000 / 120
  /// = 500000.
  /// </summary>
  public const byte defaultTempoBPM = 120; //bpm

	/// <summary>
	/// 0xF4 is the same value as SysCommonUndefined1, so isSystemCommonMessage returns true for it.
	/// </summary>
	public const byte emptyMidiEvent = 0xF4;

  public const byte wideVibrato = unchecked(0x7F);
  public const byte vibrato = unchecked(0x40);

  /// <summary>
  /// 0x7F and 0x00 sit at the two ends of the switch controller ranges noted above, so they read as
  /// fully on and fully off.
  /// </summary>
  public const byte pedalStart = unchecked(0x7F);
  public const byte pedalStop = unchecked(0x00);

  /// <summary>
  /// Mode byte of a key signature meta event: 0 means major and 1 means minor.
  /// </summary>
  public const byte major = unchecked(0x00);
  public const byte minor = unchecked(0x01);

  public const char endOfLine = '\r';
  public const char endOfParagraph = '\n';

  /// <summary>
  /// Zero-based channel index. General MIDI reserves the tenth channel for percussion, so a channel
  /// event on it has low nibble 9, for example 0x99 for note on.
  /// </summary>
  public const byte percussionChannel = 9;


  /// <summary>
  /// Note number of the first name in the percussion list; getPercussionName subtracts it from a
  /// note to get a list index.
  /// </summary>
  public const int firsPercussionInstrument = 27; //0 based index

  /// <summary>
  /// Traced through getPercussionName, note 76 gives index 76 - 27 = 49, which is "Hi Wood Block".
  /// </summary>
  public const byte metronomeBeat = 76; //clave hi
  /// <summary>
  /// Traced through getPercussionName, note 33 gives index 6, which is "Metronome Click".
  /// </summary>
  public const byte metronomeBeatAndroidOS = 33;

  /// <summary>
  /// Velocity values ordered from the loudest marking to the softest, all within 1..127. The steps
  /// are uneven: F 88 to Ff 101 is 13, while Ff to Fff is 19.
  /// </summary>
  public const byte Ffff = 127;
  public const byte Fff = 120;
  public const byte Ff = 101;
  public const byte F = 88;
  public const byte Mf = 75;
  public const byte Mp = 50;
  public const byte P = 30;
  public const byte Pp = 23;
  public const byte Ppp = 15;
  public const byte Pppp = 10;

  /// <summary>
  /// Largest value of a 7-bit MIDI data byte; data bytes keep bit 7 clear so that they cannot be
  /// taken for a status byte.
  /// </summary>
  public const byte VALUE_BYTE_MAX = 127;
  
  /// <summary>
  /// Widens the byte to short for the numeric range checks below; a C# byte holds 0..255, so for
  /// example 0x93 yields 147.
  /// </summary>
  public static short getPositiveByteValue(byte event1)
  {
	  if (event1 < 0)
	  {
		  return (short)(event1 + 256);
	  }
	  return (short)event1;
  }
  
  public static bool isChannelEvent(byte event1)
  {
	// True for status bytes 0x80..0xEF (128..239), which covers every type from note off to pitch
	// bend on any channel. For example, 0x93 is 147 and passes, while 0xF0 is 240 and fails.
	if (((getPositiveByteValue(event1) >= getPositiveByteValue(ChannelEventNoteOff)) && (getPositiveByteValue(event1) <= (getPositiveByteValue(ChannelEventPitchBend) + 15))))
	{
		return true;
	}
	return false;
  }
  
  public static bool isSysExEvent(byte event1)
  {
	  // Matches only the two SysEx starters; any other byte in the 0xF0 range is left to the
	  // system common, real-time or meta checks.
	  if ((event1 == SysEx1) || (event1 == SysEx2))
	  {
		return true;
	  }
	  return false;
  }
  public static bool isMetaEvent(byte event1)
  {
	  // Only the status byte is compared here; the meta type byte that follows is not examined.
	  if (MetaEvent == event1)
	  {
		  return true;
	  }
	  return false;
  }
  
  public static bool isSystemCommonMessage(byte event1)
  {
	// The range 241..246 leaves out 240 and 247, which isSysExEvent covers, so those two checks
	// never both accept a byte.
	if ((getPositiveByteValue(event1) >= getPositiveByteValue(SysCommonMIDITimeCodeQuarterFrame) && getPositiveByteValue(event1) <= getPositiveByteValue(SysCommonTuneRequest)))
	{
		  return true;
	}
	return false;
  }
  
  public static bool isSystemRealTimeMessage(byte event1)
  {
	  // The range 248..255 includes 255, so a 0xFF byte also satisfies isMetaEvent; how such a
	  // byte is read depends on which check is made.
	  if (getPositiveByteValue(event1) >= getPositiveByteValue(SysRealTimeTimingClock) && getPositiveByteValue(event1) <= getPositiveByteValue(SysRealTimeReset))
	  {
		  return true;
	  }
	  return false;
  }
  
  public static bool isEndOfTrackEvent(MIDIEvent event1)
  {
	  // A null event gives false. getEvent returns a nullable byte, so an event with no status
	  // byte compares unequal to 255. Because && short-circuits, the cast to MIDIEventMeta happens
	  // only after the status matches, and then type 47 (MetaEventEndOfTrack) is tested.
	  if (event1 != null && 255 == event1.getEvent() && 47 == ((MIDIEventMeta)event1).getType())
	  {
		  return true;
	  }
	  return false;   
  }

  /// <summary>
  /// General Midi instruments array
  /// </summary>
  /// <returns>list of MidiPresets</returns>
  public static List<MidiPreset> getGeneralMidiInstruments()
  {
	// Builds a fresh list on each call rather than caching it as the percussion names are cached.
	List<MidiPreset> instruments = new List<MidiPreset>();
	// Each preset takes the list's count before the add as its number, so entries are numbered
	// 0..127 in order, for example Acoustic Grand Piano 0 and Gunshot 127. Inserting or removing a
	// line renumbers every entry after it.
	instruments.Add(new MidiPreset("Acoustic Grand Piano", instruments.Count));
	instruments.Add(new MidiPreset("Bright Acoustic Piano", instruments.Count));
	instruments.Add(new MidiPreset("Electric Grand Piano", instruments.Count));
	instruments.Add(new MidiPreset("Honky-tonk Piano", instruments.Count));
	instruments.Add(new MidiPreset("Electric Piano 1", instruments.Count));
	instruments.Add(new MidiPreset("Electric Piano 2", instruments.Count));
	instruments.Add(new MidiPreset("Harpsichord", instruments.Count));
	instruments.Add(new MidiPreset("Clavinet", instruments.Count));
	instruments.Add(new MidiPreset("Celesta", instruments.Count));
	instruments.Add(new MidiPreset("Glockenspiel", instruments.Count));
	instruments.Add(new MidiPreset("Music Box", instruments.Count));
	instruments.Add(new MidiPreset("Vibraphone", instruments.Count));
	instruments.Add(new MidiPreset("Marimba", instruments.Count));
	instruments.Add(new MidiPreset("Xylophone", instruments.Count));
	instruments.Add(new MidiPreset("Tubular Bells", instruments.Count));
	instruments.Add(new MidiPreset("Dulcimer", instruments.Count));
	instruments.Add(new MidiPreset("Drawbar Organ", instruments.Count));
	instruments.Add(new MidiPreset("Percussive Organ", instruments.Count));
	instruments.Add(new MidiPreset("Rock Organ", instruments.Count));
	instruments.Add(new MidiPreset("Church Organ", instruments.Count));
	instruments.Add(new MidiPreset("Reed Organ", instruments.Count));
	instruments.Add(new MidiPreset("Accordion", instruments.Count));
	instruments.Add(new MidiPreset("Harmonica", instruments.Count));
	instruments.Add(new MidiPreset("Tango Accordion", instruments.Count));
	instruments.Add(new MidiPreset("Acoustic Guitar (nylon)", instruments.Count));
	instruments.Add(new MidiPreset("Acoustic Guitar (steel)", instruments.Count));
	instruments.Add(new MidiPreset("Electric Guitar (jazz)", instruments.Count));
	instruments.Add(new MidiPreset("Electric Guitar (clean)", instruments.Count));
	instruments.Add(new MidiPreset("Electric Guitar (muted)", instruments.Count));
	instruments.Add(new MidiPreset("Overdriven Guitar", instruments.Count));
	instruments.Add(new MidiPreset("Distortion Guitar", instruments.Count));
	instruments.Add(new MidiPreset("Guitar Harmonics", instruments.Count));
	instruments.Add(new MidiPreset("Acoustic Bass", instruments.Count));
	instruments.Add(new MidiPreset("Electric Bass (finger)", instruments.Count));
	instruments.Add(new MidiPreset("Electric Bass (pick)", instruments.Count));
	instruments.Add(new MidiPreset("Fretless Bass", instruments.Count));
	instruments.Add(new MidiPreset("Slap Bass 1", instruments.Count));
	instruments.Add(new MidiPreset("Slap Bass 2", instruments.Count));
	instruments.Add(new MidiPreset("Synth Bass 1", instruments.Count));
	instruments.Add(new MidiPreset("Synth Bass 2", instruments.Count));
	instruments.Add(new MidiPreset("Violin", instruments.Count));
	instruments.Add(new MidiPreset("Viola", instruments.Count));
	instruments.Add(new MidiPreset("Cello", instruments.Count));
	instruments.Add(new MidiPreset("Contrabass", instruments.Count));
	instruments.Add(new MidiPreset("Tremolo Strings", instruments.Count));
	instruments.Add(new MidiPreset("Pizzicato Strings", instruments.Count));
	instruments.Add(new MidiPreset("Orchestral Harp", instruments.Count));
	instruments.Add(new MidiPreset("Timpani", instruments.Count));
	instruments.Add(new MidiPreset("String Ensemble 1", instruments.Count));
	instruments.Add(new MidiPreset("String Ensemble 2", instruments.Count));
	instruments.Add(new MidiPreset("Synth Strings 1", instruments.Count));
	instruments.Add(new MidiPreset("Synth Strings 2", instruments.Count));
	instruments.Add(new MidiPreset("Choir Aahs", instruments.Count));
	instruments.Add(new MidiPreset("Voice Oohs", instruments.Count));
	instruments.Add(new MidiPreset("Synth Choir", instruments.Count));
	instruments.Add(new MidiPreset("Orchestra Hit", instruments.Count));
	instruments.Add(new MidiPreset("Trumpet", instruments.Count));
	instruments.Add(new MidiPreset("Trombone", instruments.Count));
	instruments.Add(new MidiPreset("Tuba", instruments.Count));
	instruments.Add(new MidiPreset("Muted Trumpet", instruments.Count));
	instruments.Add(new MidiPreset("French Horn", instruments.Count));
	instruments.Add(new MidiPreset("Brass Section", instruments.Count));
	instruments.Add(new MidiPreset("Synth Brass 1", instruments.Count));
	instruments.Add(new MidiPreset("Synth Brass 2", instruments.Count));
	instruments.Add(new MidiPreset("Soprano Sax", instruments.Count));
	instruments.Add(new MidiPreset("Alto Sax", instruments.Count));
	instruments.Add(new MidiPreset("Tenor Sax", instruments.Count));
	instruments.Add(new MidiPreset("Baritone Sax", instruments.Count));
	instruments.Add(new MidiPreset("Oboe", instruments.Count));
	instruments.Add(new MidiPreset("English Horn", instruments.Count));
	instruments.Add(new MidiPreset("Bassoon", instruments.Count));
	instruments.Add(new MidiPreset("Clarinet", instruments.Count));
	instruments.Add(new MidiPreset("Piccolo", instruments.Count));
	instruments.Add(new MidiPreset("Flute", instruments.Count));
	instruments.Add(new MidiPreset("Recorder", instruments.Count));
	instruments.Add(new MidiPreset("Pan Flute", instruments.Count));
	instruments.Add(new MidiPreset("Blown Bottle", instruments.Count));
	instruments.Add(new MidiPreset("Shakuhachi", instruments.Count));
	instruments.Add(new MidiPreset("Whistle", instruments.Count));
	instruments.Add(new MidiPreset("Ocarina", instruments.Count));
	instruments.Add(new MidiPreset("Lead 1 (square)", instruments.Count));
	instruments.Add(new MidiPreset("Lead 2 (sawtooth)", instruments.Count));
	instruments.Add(new MidiPreset("Lead 3 (calliope)", instruments.Count));
	instruments.Add(new MidiPreset("Lead 4 (chiff)", instruments.Count));
	instruments.Add(new MidiPreset("Lead 5 (charang)", instruments.Count));
	instruments.Add(new MidiPreset("Lead 6 (voice)", instruments.Count));
	instruments.Add(new MidiPreset("Lead 7 (fifths)", instruments.Count));
	instruments.Add(new MidiPreset("Lead 8 (bass + lead)", instruments.Count));
	instruments.Add(new MidiPreset("Pad 1 (new age)", instruments.Count));
	instruments.Add(new MidiPreset("Pad 2 (warm)", instruments.Count));
	instruments.Add(new MidiPreset("Pad 3 (polysynth)", instruments.Count));
	instruments.Add(new MidiPreset("Pad 4 (choir)", instruments.Count));
	instruments.Add(new MidiPreset("Pad 5 (bowed)", instruments.Count));
	instruments.Add(new MidiPreset("Pad 6 (metallic)", instruments.Count));
	instruments.Add(new MidiPreset("Pad 7 (halo)", instruments.Count));
	instruments.Add(new MidiPreset("Pad 8 (sweep)", instruments.Count));
	instruments.Add(new MidiPreset("FX 1 (rain)", instruments.Count));
	instruments.Add(new MidiPreset("FX 2 (soundtrack)", instruments.Count));
	instruments.Add(new MidiPreset("FX 3 (crystal)", instruments.Count));
	instruments.Add(new MidiPreset("FX 4 (atmosphere)", instruments.Count));
	instruments.Add(new MidiPreset("FX 5 (brightness)", instruments.Count));
	instruments.Add(new MidiPreset("FX 6 (goblins)", instruments.Count));
	instruments.Add(new MidiPreset("FX 7 (echoes)", instruments.Count));
	instruments.Add(new MidiPreset("FX 8 (sci-fi)", instruments.Count));
	instruments.Add(new MidiPreset("Sitar", instruments.Count));
	instruments.Add(new MidiPreset("Banjo", instruments.Count));
	instruments.Add(new MidiPreset("Shamisen", instruments.Count));
	instruments.Add(new MidiPreset("Koto", instruments.Count));
	instruments.Add(new MidiPreset("Kalimba", instruments.Count));
	instruments.Add(new MidiPreset("Bagpipe", instruments.Count));
	instruments.Add(new MidiPreset("Fiddle", instruments.Count));
	instruments.Add(new MidiPreset("Shanai", instruments.Count));
	instruments.Add(new MidiPreset("Tinkle Bell", instruments.Count));
	instruments.Add(new MidiPreset("Agogo", instruments.Count));
	instruments.Add(new MidiPreset("Steel Drums", instruments.Count));
	instruments.Add(new MidiPreset("Woodblock", instruments.Count));
	instruments.Add(new MidiPreset("Taiko Drum", instruments.Count));
	instruments.Add(new MidiPreset("Melodic Tom", instruments.Count));
	instruments.Add(new MidiPreset("Synth Drum", instruments.Count));
	instruments.Add(new MidiPreset("Reverse Cymbal", instruments.Count));
	instruments.Add(new MidiPreset("Guitar Fret Noise", instruments.Count));
	instruments.Add(new MidiPreset("Breath Noise", instruments.Count));
	instruments.Add(new MidiPreset("Seashore", instruments.Count));
	instruments.Add(new MidiPreset("Bird Tweet", instruments.Count));
	instruments.Add(new MidiPreset("Telephone Ring", instruments.Count));
	instruments.Add(new MidiPreset("Helicopter", instruments.Count));
	instruments.Add(new MidiPreset("Applause", instruments.Count));
	instruments.Add(new MidiPreset("Gunshot", instruments.Count));
	// The 129th entry uses the three-argument constructor with 0 and 127 instead of the running
	// count.
	instruments.Add(new MidiPreset("Percusion", 0, 127));

	return instruments;
  }

  /// <summary>
  /// Cache built on the first request; null means it has not been filled yet.
  /// </summary>
  private static List<string> MidiPercussionNames = null;
  private static List<string> ExtendedPercussionNames = null;
  private static List<int> ExtendedPercussionNotes = null;

  public static List<string> getMidiPercussionNames()
  {
	  // The cache is filled once. Later calls return the same list instance, so a change made
	  // through one caller's reference is seen by every later caller.
	  if (MidiPercussionNames == null)
	  {
		  fillMidiPercussionNames();
	  }
	  return MidiPercussionNames;
  }

  private static void fillMidiPercussionNames()
  {
	  // Order matters here, because position i holds the name of note 27 + i. For example,
	  // "Acoustic Bass Drum" at index 8 is note 35.
	  MidiPercussionNames= new List<string>();
	  MidiPercussionNames.Add("High Q");
	  MidiPercussionNames.Add("Slap");
	  MidiPercussionNames.Add("Scratch Push");
	  MidiPercussionNames.Add("Scratch Pull");
	  MidiPercussionNames.Add("Sticks");
	  MidiPercussionNames.Add("Square Click");
	  MidiPercussionNames.Add("Metronome Click");
	  MidiPercussionNames.Add("Metronome Bell");
	  MidiPercussionNames.Add("Acoustic Bass Drum");
	  MidiPercussionNames.Add("Bass Drum 1");
	  MidiPercussionNames.Add("Side Stick");
	  MidiPercussionNames.Add("Acoustic Snare");
	  MidiPercussionNames.Add("Hand Clap");
	  MidiPercussionNames.Add("Electric Snare");
	  MidiPercussionNames.Add("Low Floor Tom");
	  MidiPercussionNames.Add("Closed Hi Hat");
	  MidiPercussionNames.Add("High Floor Tom");
	  MidiPercussionNames.Add("Pedal Hi-Hat");
	  MidiPercussionNames.Add("Low Tom");
	  MidiPercussionNames.Add("Open Hi-Hat");
	  MidiPercussionNames.Add("Low-Mid Tom");
	  MidiPercussionNames.Add("Hi-Mid Tom");
	  MidiPercussionNames.Add("Crash Cymbal 1");
	  MidiPercussionNames.Add("High Tom");
	  MidiPercussionNames.Add("Ride Cymbal 1");
	  MidiPercussionNames.Add("Chinese Cymbal");
	  MidiPercussionNames.Add("Ride Bell");
	  MidiPercussionNames.Add("Tambourine");
	  MidiPercussionNames.Add("Splash Cymbal");
	  MidiPercussionNames.Add("Cowbell");
	  MidiPercussionNames.Add("Crash Cymbal 2");
	  MidiPercussionNames.Add("Vibraslap");
	  MidiPercussionNames.Add("Ride Cymbal 2");
	  MidiPercussionNames.Add("High Bongo");
	  MidiPercussionNames.Add("Low Bongo");
	  MidiPercussionNames.Add("Mute Hi Conga");
	  MidiPercussionNames.Add("Open Hi Conga");
	  MidiPercussionNames.Add("Low Conga");
	  MidiPercussionNames.Add("High Timbale");
	  MidiPercussionNames.Add("Low Timbale");
	  MidiPercussionNames.Add("High Agogo");
	  MidiPercussionNames.Add("Low Agogo");
	  MidiPercussionNames.Add("Cabasa");
	  MidiPercussionNames.Add("Maracas");
	  MidiPercussionNames.Add("Short Wistle");
	  MidiPercussionNames.Add("Long Wistle");
	  MidiPercussionNames.Add("Short Guiro");
	  MidiPercussionNames.Add("Long Guiro");
	  MidiPercussionNames.Add("Claves");
	  MidiPercussionNames.Add("Hi Wood Block");
	  MidiPercussionNames.Add("Low Wood Block");
	  MidiPercussionNames.Add("Mute Cuica");
	  MidiPercussionNames.Add("Open Cuica");
	  MidiPercussionNames.Add("Mute Triangle");
	  MidiPercussionNames.Add("Open Triangle");
	  MidiPercussionNames.Add("Shaker");
	  MidiPercussionNames.Add("Jingle Bell");
	  MidiPercussionNames.Add("Bell Tree");
	  MidiPercussionNames.Add("Castinets");
	  MidiPercussionNames.Add("Mute Surdo");
	  MidiPercussionNames.Add("Open Surdo");
  }

  /// <summary>
  /// Maps a note to its percussion name. Notes below firsPercussionInstrument, or at or past the
  /// end of the 61-name list (27..87 valid), return "Undefined".
  /// </summary>
  public string getPercussionName(int note)
  {
	  // Forces the cache to be filled before the bounds check reads its Count.
	  List<string> names = getMidiPercussionNames();
	  if ((note < firsPercussionInstrument) || (note >= firsPercussionInstrument + names.Count))
	  {
		return "Undefined";
	  }
	  // For example, note 42 gives index 15, which is "Closed Hi Hat".
	  return names[note - firsPercussionInstrument];
  }
	   
	}
}
