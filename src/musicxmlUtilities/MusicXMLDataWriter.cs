/*
 * Builds and edits the object model of a MusicXML score-partwise document. Factory methods return
 * new elements: tempo, time, key, clef, notes, notations, directions, barlines, credits and page
 * layout. Editing methods change a note's or measure's parallel Items and ItemsElementName arrays
 * by copying them into lists, changing the lists and writing new arrays back. When an
 * UndoRedoAction list is given, the new arrays pass through the object's Edit method; otherwise
 * the fields are assigned directly. Whole-score operations add parts, build a one-chord playback
 * score, delete tracks, renumber measures and transpose key signatures, using 480 divisions per
 * quarter for new material.
 */
using System;
using System.Collections.Generic;
using WelteRix.midi;
using WelteRix.musicxml;
using WelteRix.utilities;
using WelteRix.viewers;
using LocalizationDemo;

namespace WelteRix.musicxmlUtilities
{
	/// <summary>
	/// Each method works only on the objects passed to it. The fields below are read but never
	/// reassigned, so one instance can serve several scores.
	/// </summary>
	public class MusicXMLDataWriter
	{
		/// <summary>
		/// Reader used for lookups: part headers, MIDI channels and instruments, ties, transposes,
		/// repeat symbols, endings and note checks.
		/// </summary>
		private MusicXMLDataReader dataReader = new MusicXMLDataReader();
		/// <summary>
		/// Maps an integer pitch to a preset unpitched display position.
		/// setUnPitchedWithoutAlteringPitch prefers an entry from here over the unpitched value it
		/// is given.
		/// </summary>
		private Dictionary<int, unpitched> unpitchedList = MusicXMLConstants.getUnpitchedList();

		/// <summary>
		/// Fifths values indexed by position 0 to 11. getSemitonesToTranspose treats the difference
		/// of two positions as a semitone distance, and transposeKey shifts a position by a
		/// semitone count, wrapping modulo 12.
		/// </summary>
		private int[] keysSharp = { 0, 7, 2, -3, 4, -1, 6, 1, -4, 3, -2, 5 };
		/// <summary>
		/// Agrees with keysSharp at every position except 1, 6 and 11, so the choice of table
		/// changes a result only for keys found at those positions.
		/// </summary>
		private int[] keysFlat = { 0, -5, 2, -3, 4, -1, -6, 1, -4, 3, -2, -7 };

		/* TEMPO */
		public direction createTempo(string wordsTempo, double tempo, notetypevalue figure, int dots) {
			// Builds a tempo direction above the staff with a sound element and a metronome mark.
			// The sound tempo is counted in quarter notes. For example, 60 with a half-note figure
			// gives 60 × 2 = 120, and 120 with a dotted eighth gives 120 × 0.75 = 90.
			sound sound0 = new sound();
			sound0.tempo = (decimal)(tempo * getTempoFactor(figure, dots));
			// Offset 0 places the tempo at the start of its measure. saveDirectionsOnFirstTrack
			// reads this offset back when it moves tempos onto another part.
			sound0.durAcumuladaInMeasure = 0.0;
			yesno tempoParentheses = yesno.no;
			// Non-empty text adds a words element and also puts parentheses on the metronome mark.
			// Null or empty text gives a bare metronome.
			if (wordsTempo != null && wordsTempo.Length > 0) {
				tempoParentheses = yesno.yes;
			}
			direction direction0 = new direction();
			direction0.sound = sound0;
			direction0.placement = abovebelow.above;
			direction0.placementSpecified = true;
			// The array is sized for one or two direction-type entries up front. Slot 0 always
			// holds the metronome and slot 1 the text.
			direction0.directiontype = new directiontype[1];
			if (tempoParentheses == yesno.yes) {
				direction0.directiontype = new directiontype[2];
			}
			directiontype directiontype0 = new directiontype();
			directiontype0.Items = new object[1];
			directiontype0.ItemsElementName = new ItemsChoiceType7[1];
			directiontype0.Items[0] = createMetronome(tempo, figure, dots, tempoParentheses);
			directiontype0.ItemsElementName[0] = ItemsChoiceType7.metronome;
			direction0.directiontype[0] = directiontype0;
			if (tempoParentheses == yesno.yes) {
				directiontype directiontype1 = new directiontype();
				directiontype1.Items = new object[1];
				directiontype1.ItemsElementName = new ItemsChoiceType7[1];
				formattedtext formattedtext = new formattedtext();
				formattedtext.Value = wordsTempo;
				directiontype1.Items[0] = formattedtext;
				directiontype1.ItemsElementName[0] = ItemsChoiceType7.words;
				direction0.directiontype[1] = directiontype1;
			}
			return direction0;
		}

		/// <summary>
		/// Returns how many quarter notes the beat figure lasts; figures other than the five listed
		/// keep 1.0. Each dot adds half of the previous addition: a quarter with two dots gives 1 +
		/// 0.5 + 0.25 = 1.75, and an eighth with one dot gives 0.5 + 0.25 = 0.75. Zero or negative
		/// dots leave the base value.
		/// </summary>
		public double getTempoFactor(notetypevalue figure, int dots) {
			double tempoFactor = 1.0;
			if (figure == notetypevalue.whole) {
				tempoFactor = 4.0;
			}
			if (figure == notetypevalue.half) {
				tempoFactor = 2.0;
			}
			if (figure == notetypevalue.quarter) {
				tempoFactor = 1.0;
			}
			if (figure == notetypevalue.eighth) {
				tempoFactor = 0.5;
			}
			if (figure == notetypevalue.Item16th) {
				tempoFactor = 0.25;
			}
			// inc is the amount the next dot adds, and it halves on every pass.
			double inc = tempoFactor;
			for (int i = 0; i < dots; i++) {
				inc = inc / 2.0;
				tempoFactor = tempoFactor + inc;
			}
			return tempoFactor;
		}

		// Create a metronome element with the correct dot structure
		public metronome createMetronome(double tempo, notetypevalue figure, int dots, yesno parenthesis) {
			// Parentheses are set only for yes; any other value leaves the field at its default.
			metronome metronome0 = new metronome();
			if (parenthesis == yesno.yes) {
				metronome0.parentheses = yesno.yes;
			}
			// Each dot adds one empty item between the beat unit and the per-minute value.
			metronome0.Items = new object[2 + dots];
			metronome0.Items[0] = figure;
			perminute perminute0 = new perminute();
			// The per-minute text is the tempo truncated toward zero, so 96.7 is written as 96.
			// Unlike the sound tempo in createTempo, it is not scaled by the beat figure.
			perminute0.Value = "" + (int)tempo;
			metronome0.Items[1 + dots] = perminute0;
			for (int i = 0; i < dots; i++) {
				metronome0.Items[1 + i] = new empty();
			}
			return metronome0;
		}


		/* TIME_SIGNATURE */
		public time createTime(int beats, int beatType) {
			// Beats and beat type are stored as single-element string arrays: (6, 8) gives beats
			// ["6"] and beatType ["8"]. The numbers are not range-checked.
			time time0 = new time();
			time0.beats = new string[1];
			time0.beats[0] = "" + beats;
			time0.beatType = new string[1];
			time0.beatType[0] = "" + beatType;
			return time0;
		}

		/// <summary>
		/// Common and cut time reuse the 4/4 numbers and only add a symbol, so
		/// calculateTimeDuration measures both as 4/4.
		/// </summary>
		public time createTimeCommon() {
			time time0 = createTime4_4();
			time0.symbol = timesymbol.common;
			return time0;
		}

		public time createTimeCut() {
			time time0 = createTime4_4();
			time0.symbol = timesymbol.cut;
			return time0;
		}

		private time createTime4_4() {
			time time0 = new time();
			time0.beats = new string[1];
			time0.beats[0] = "4";
			time0.beatType = new string[1];
			time0.beatType[0] = "4";
			return time0;
		}


		/* KEY_SIGNATURE */
		public key createKey(int fifths, string mode) {
			// Items and ItemsElementName are parallel arrays. Index 0 pairs the fifths count,
			// written as text, with its tag; index 1 pairs the mode string with its tag. A null
			// mode is stored as given.
			key key0 = new key();
			key0.Items = new object[2];
			key0.ItemsElementName = new ItemsChoiceType8[2];
			key0.Items[0] = "" + fifths;
			key0.Items[1] = mode;
			key0.ItemsElementName[0] = ItemsChoiceType8.fifths;
			key0.ItemsElementName[1] = ItemsChoiceType8.mode;
			return key0;
		}


		/* CLEF */
		public clef createGClef(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.G;
			clef0.line = "" + 2;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createGClef1(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.G;
			clef0.line = "" + 1;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createCClef(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.C;
			clef0.line = "" + 1;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createCClef2(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.C;
			clef0.line = "" + 2;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createCClef3(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.C;
			clef0.line = "" + 3;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createCClef4(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.C;
			clef0.line = "" + 4;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createCClef5(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.C;
			clef0.line = "" + 5;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createFClef(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.F;
			clef0.line = "" + 4;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createFClef3(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.F;
			clef0.line = "" + 3;
			clef0.number = "" + staffN;
			return clef0;
		}

		public clef createFClef5(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.F;
			clef0.line = "" + 5;
			clef0.number = "" + staffN;
			return clef0;
		}

		/// <summary>
		/// getClefNoteFirstLine treats a percussion clef like a G clef. A TAB clef has no branch
		/// there and starts from 0.
		/// </summary>
		public clef createPercussionClef(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.percussion;
			clef0.line = "" + 2;
			clef0.number = "" + staffN;
			return clef0;
		}
		public clef createTABClef(int staffN) {
			clef clef0 = new clef();
			clef0.sign = clefsign.TAB;
			clef0.line = "" + 5;
			clef0.number = "" + staffN;
			return clef0;
		}

		/* ========================================================================== */
		/* SCORE ==================================================================== */
		/* ========================================================================== */

		/* CREATE SCORE */
		public void createGroupScoreHeader(scorepartwise score) {
			// Sets a placeholder title and the encoding software, then replaces partlist with an
			// empty one. Headers already listed are dropped, and partlist.Items stays null until a
			// part is added.
			setTitle(score, "<Title>");
			setSoftware(score, "Forte Mobile");
			partlist partlist0 = new partlist();
			score.partlist = partlist0;
		}

		/// <summary>
		/// Replaces the whole work element, so any other work fields set earlier are lost.
		/// </summary>
		public void setTitle(scorepartwise score, string title) {
			work work0 = new work();
			work0.worktitle = title;
			score.work = work0;
		}

		public void addCopyRight(scorepartwise score, string copyRight, bool replace) {
			if (score.identification == null) {
				score.identification = new identification();
			}
			if (score.identification.rights == null) {
				typedtext[] text0 = new typedtext[1];
				typedtext text = new typedtext();
				text.Value = copyRight;
				text0[0] = text;
				score.identification.rights = text0;
			}
		}

		/// <summary>
		/// Every encoding entry tagged software gets the new name, and one is appended only when
		/// none exists, so repeated calls never add duplicates. Both parallel arrays are rebuilt
		/// and written back together so their indexes stay paired.
		/// </summary>
		public void setSoftware(scorepartwise score, string softwareName) {
			if (score.identification == null) {
				score.identification = new identification();
			}
			if (score.identification.encoding == null) {
				score.identification.encoding = new encoding();
			}
			List<object> encodigItems = new List<object>();
			if (score.identification.encoding.Items != null) {
				encodigItems = new List<object>(score.identification.encoding.Items);
			}
			List<ItemsChoiceType> encondignItemsElementName = new List<ItemsChoiceType>();
			if (score.identification.encoding.ItemsElementName != null) {
				encondignItemsElementName = new List<ItemsChoiceType>(score.identification.encoding.ItemsElementName);
			}
			bool added = false;
			for (int i = 0; i < encondignItemsElementName.Count; i++) {
				if (encondignItemsElementName[i] == ItemsChoiceType.software) {
					encodigItems[i] = softwareName;
					added = true;
				}
			}
			if (!added) {
				encodigItems.Add(softwareName);
				encondignItemsElementName.Add(ItemsChoiceType.software);
			}
			score.identification.encoding.Items = encodigItems.ToArray();
			score.identification.encoding.ItemsElementName = encondignItemsElementName.ToArray();
		}

		/* PART */
		public scorepartwisePart createPart(int id) {
			// The part id comes from getScorePartId, so 3 gives "P3", matching the header
			// createScorePart makes for the same number. The measure array starts empty, not null.
			scorepartwisePart part = new scorepartwisePart();
			part.id = getScorePartId(id);
			List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>();
			part.measure = measures.ToArray();
			return part;
		}

		/* INSTRUMENT */
		public scorepart createScorePart(int id, string instrumentName) {
			// Builds the part-list header for part id, named "Part<id>". It has one score
			// instrument and one MIDI instrument, both with the id "P<id>-I1".
			scorepart scorePart = new scorepart();
			scorePart.id = getScorePartId(id);
			setTrackName(scorePart, "Part" + id);

			scoreinstrument instrument = new scoreinstrument();
			instrument.id = getInstrumentId(id);
			instrument.instrumentname = instrumentName;
			scoreinstrument[] instruments = new scoreinstrument[1];
			instruments[0] = instrument;
			scorePart.scoreinstrument = instruments;

			midiinstrument midiInstrument = new midiinstrument();
			midiInstrument.id = getInstrumentId(id);
			// The channel cycles through 1 to 16 by part number: id 1 gives 2, id 15 gives 16 and
			// id 16 gives 1. Program and bank start at 1, pan at 0 and volume at 100.
			// createNewScorePart and getEmptyScoreToPlay overwrite some of these afterwards.
			midiInstrument.midichannel = "" + (id % 16 + 1);
			midiInstrument.midiprogram = "" + 1;
			midiInstrument.midibank = "" + 1;
			midiInstrument.pan = 0;
			midiInstrument.volume = 100;
			midiinstrument[] instrumentsMidi = new midiinstrument[1];
			instrumentsMidi[0] = midiInstrument;
			scorePart.midiinstrument = instrumentsMidi;
			return scorePart;
		}

		/* PART ID */
		public string getInstrumentId(int id) {
			// Instrument ids add "-I1" to the part id, so 3 gives "P3-I1".
			return getScorePartId(id) + "-I1";
		}

		/* PART ID */
		public string getScorePartId(int id) {
			// Part ids are "P" followed by the number. getIndexPart relies on this form when it
			// searches for a free id.
			return "P" + id;
		}

		/// <summary>
		/// Appends "-I" and the number to a part or instrument id, so ("P2", 36) gives "P2-I36".
		/// addAllPercussions and setUnPitchedWithoutAlteringPitch build ids this way, so notes can
		/// refer to the matching MIDI instrument.
		/// </summary>
		public string getPercussionId(string InstrumentId, int idPercussion) {
			return InstrumentId + "-I" + idPercussion;
		}

		/* MEASURE */
		public scorepartwisePartMeasure createMeasure(int number) {
			// Items starts as an empty array, not null. addBackup and addForward need this because
			// they copy Items into a list.
			scorepartwisePartMeasure measure = new scorepartwisePartMeasure();
			measure.number = "" + number;
			measure.Items = new List<object>().ToArray();
			return measure;
		}

		/// <summary>
		/// Index -1 appends; any other index goes through List.Insert, which throws when it is
		/// negative or past the end. Unlike addBackup and addForward, this changes the caller's
		/// list, not a measure's array.
		/// </summary>
		public void addNote(note note, List<object> musicData, int index) {
			if (index == -1) {
				musicData.Add(note);
			} else {
				musicData.Insert(index, note);
			}
		}

		/// <summary>
		/// Copies the measure items into a list, inserts the backup and writes a new array back.
		/// Code holding the old Items array does not see the change. Index -1 appends.
		/// </summary>
		public void addBackup(backup backup, scorepartwisePartMeasure measure, int index) {
			List<object> musicData = new List<object>(measure.Items);
			if (index == -1) {
				musicData.Add(backup);
			} else {
				musicData.Insert(index, backup);
			}
			measure.Items = musicData.ToArray();
		}

		/// <summary>
		/// Same copy, insert and write-back pattern as addBackup, for a forward.
		/// </summary>
		public void addForward(forward forward, scorepartwisePartMeasure measure, int index) {
			List<object> musicData = new List<object>(measure.Items);
			if (index == -1) {
				musicData.Add(forward);
			} else {
				musicData.Insert(index, forward);
			}
			measure.Items = musicData.ToArray();
		}

		/* NOTE */
		public note createNotePitched(int voice, bool isChord, pitch pitch1) {
			// The result holds [pitch, duration 0], with a chord marker in front when isChord is
			// true.
			return createNotePitch(voice, isChord, pitch1, ItemsChoiceType1.pitch);
		}

		/// <summary>
		/// The given id is stored unchanged as the note's instrument reference. mapUnpitched can
		/// look up such an id from a MIDI note number.
		/// </summary>
		public note createNoteUnpitched(int voice, bool isChord, unpitched unpitched1, string partId_InstrumentId) {
			note note1 = createNotePitch(voice, isChord, unpitched1, ItemsChoiceType1.unpitched);
			instrument instrument1 = new instrument();
			instrument1.id = partId_InstrumentId;
			note1.instrument = instrument1;
			return note1;
		}

		/// <summary>
		/// Starts from createNote's [duration 0] and puts the pitch or unpitched object at index 0.
		/// setChord then places the chord marker. A fresh note has no grace or cue entry, so a
		/// chord note ends as [chord, pitch, duration].
		/// </summary>
		private note createNotePitch(int voice, bool isChord, System.Object pitch, ItemsChoiceType1 itemType) {
			note note1 = createNote(voice);
			List<object> notePitchList = new List<object>();
			List<ItemsChoiceType1> itemsTypeList = new List<ItemsChoiceType1>();
			if (note1.Items != null) {
				notePitchList = new List<object>(note1.Items);
			}
			if (note1.ItemsElementName != null) {
				itemsTypeList = new List<ItemsChoiceType1>(note1.ItemsElementName);
			}
			notePitchList.Insert(0, pitch);
			itemsTypeList.Insert(0, itemType);
			note1.Items = notePitchList.ToArray();
			note1.ItemsElementName = itemsTypeList.ToArray();
			setChord(note1, isChord, null);
			return note1;
		}



		/// <summary>
		/// Same layout as a pitched note, with a rest object at index 0: [rest, duration 0]. No
		/// chord marker is handled.
		/// </summary>
		public note createNoteRest(int voice) {
			note note1 = createNote(voice);
			List<object> notePitchList = new List<object>();
			List<ItemsChoiceType1> itemsTypeList = new List<ItemsChoiceType1>();
			if (note1.Items != null) {
				notePitchList = new List<object>(note1.Items);
			}
			if (note1.ItemsElementName != null) {
				itemsTypeList = new List<ItemsChoiceType1>(note1.ItemsElementName);
			}
			notePitchList.Insert(0, new rest());
			itemsTypeList.Insert(0, ItemsChoiceType1.rest);
			note1.Items = notePitchList.ToArray();
			note1.ItemsElementName = itemsTypeList.ToArray();
			return note1;
		}

		/// <summary>
		/// Every note built here starts with a single duration entry of 0, which setDuration later
		/// replaces. The voice is stored as text.
		/// </summary>
		public note createNote(int voice) {
			note note = new note();
			note.voice = "" + voice;
			List<object> notePitchList = new List<object>();
			List<ItemsChoiceType1> itemsTypeList = new List<ItemsChoiceType1>();
			notePitchList.Add((decimal)0);
			itemsTypeList.Add(ItemsChoiceType1.duration);
			note.Items = notePitchList.ToArray();
			note.ItemsElementName = itemsTypeList.ToArray();
			return note;
		}

		/// <summary>
		/// Adds or removes the chord marker in the note's parallel arrays. When adding, the marker
		/// goes right after the last grace or cue entry, or at index 0 if there is none. When
		/// removing, every chord entry goes. Nothing is written unless something changed; with an
		/// undo list the arrays pass through note.Edit, otherwise they are assigned directly.
		/// </summary>
		public void setChord(note note, bool chord, List<UndoRedoAction> undoRedoActionsCache) {
			List<object> notePitchList = new List<object>();
			if (note.Items != null) {
				notePitchList = new List<object>(note.Items);
			}
			List<ItemsChoiceType1> itemsTypeList = new List<ItemsChoiceType1>();
			if (note.ItemsElementName != null) {
				itemsTypeList = new List<ItemsChoiceType1>(note.ItemsElementName);
			}
			bool added = false;
			if (chord) {
				if (!note.hasChord()) {
					added = true;
					int index = 0;
					// Keeps the last grace or cue position, so in [grace, pitch, duration] the
					// marker is inserted at index 1.
					for (int i = 0; i < itemsTypeList.Count; i++) {
						if (itemsTypeList[i] == ItemsChoiceType1.grace ||
							itemsTypeList[i] == ItemsChoiceType1.cue) {
							index = i + 1;
						}
					}
					notePitchList.Insert(index, new empty());
					itemsTypeList.Insert(index, ItemsChoiceType1.chord);
				}
			} else {
				if (note.hasChord()) {
					// Stepping i back after each removal keeps the loop on the element that moved
					// into the removed slot.
					for (int i = 0; i < itemsTypeList.Count; i++) {
						if (itemsTypeList[i] == ItemsChoiceType1.chord) {
							added = true;
							notePitchList.RemoveAt(i);
							itemsTypeList.RemoveAt(i);
							i--;
						}
					}
				}
			}
			if (added) {
				if (undoRedoActionsCache != null) {
					note.Edit("Items", notePitchList.ToArray(), undoRedoActionsCache);
					note.Edit("ItemsElementName", itemsTypeList.ToArray(), undoRedoActionsCache);
				} else {
					note.Items = notePitchList.ToArray();
					note.ItemsElementName = itemsTypeList.ToArray();
				}
			}
		}
		/// <summary>
		/// Duration entries with another value are dropped from the working lists. If an entry
		/// already equals the value, nothing is written back at all. Otherwise the new entry goes
		/// after the last grace, chord, cue, pitch, rest or unpitched entry. For example, [chord,
		/// pitch, duration 0] with 480 requested loses the 0 and gets 480 at index 2.
		/// </summary>
		public void setDuration(note note, decimal duration, List<UndoRedoAction> undoRedoActionsCache) {
			List<object> musicData = new List<object>();
			List<ItemsChoiceType1> musicDataType = new List<ItemsChoiceType1>();
			if (note.Items != null) {
				musicData = new List<object>(note.Items);
			}
			if (note.ItemsElementName != null) {
				musicDataType = new List<ItemsChoiceType1>(note.ItemsElementName);
			}
			bool added = false;
			int finalIndex = 0;
			for (int i = 0; i < musicDataType.Count; i++) {
				if (musicDataType[i] == ItemsChoiceType1.duration) {
					// The stored duration is unboxed as decimal, so it must have been boxed as a
					// decimal, as createNote does.
					if ((decimal)musicData[i] == duration) {
						added = true;
					} else {
						musicData.RemoveAt(i);
						musicDataType.RemoveAt(i);
						i--;
					}
				} else if (musicDataType[i] == ItemsChoiceType1.grace ||
							musicDataType[i] == ItemsChoiceType1.chord ||
							musicDataType[i] == ItemsChoiceType1.cue ||
							musicDataType[i] == ItemsChoiceType1.pitch ||
							musicDataType[i] == ItemsChoiceType1.rest ||
							musicDataType[i] == ItemsChoiceType1.unpitched) {
					finalIndex = i + 1;
				}
			}
			if (!added) {
				musicData.Insert(finalIndex, duration);
				musicDataType.Insert(finalIndex, ItemsChoiceType1.duration);
				if (undoRedoActionsCache == null) {
					note.Items = musicData.ToArray();
					note.ItemsElementName = musicDataType.ToArray();
				} else {
					note.Edit("Items", musicData.ToArray(), undoRedoActionsCache);
					note.Edit("ItemsElementName", musicDataType.ToArray(), undoRedoActionsCache);
				}
			}
		}

		/* VOLUME */
		public void setTrackName(scorepart scorePart, string name) {
			// Replaces the header's part name. createScorePart uses this to set the default
			// "Part<id>" name.
			partname partname0 = new partname();
			partname0.Value = name;
			scorePart.partname = partname0;
		}
		/// <summary>
		/// For each part, looks up its header by id; if that header is on the channel, sets the
		/// volume on every header sharing the channel. With several parts on one channel, the same
		/// headers are set once per matching part, always to the same value. Nothing happens when
		/// score.part is null.
		/// </summary>
		public void setChannelVolume(scorepartwise score, int volume, int channel) {
			if (score.part != null) {
				for (int i = 0; i < score.part.Length; i++) {
					scorepart header = dataReader.getPartInHeader(score, score.part[i].id);
					if (dataReader.getMidiChannel(header) == channel) {
						setVolume(score, header, volume);
					}
				}
			}
		}
		/// <summary>
		/// Same channel scan as setChannelVolume, setting pan.
		/// </summary>
		public void setChannelPan(scorepartwise score, int pan, int channel) {
			if (score.part != null) {
				for (int i = 0; i < score.part.Length; i++) {
					scorepart header = dataReader.getPartInHeader(score, score.part[i].id);
					if (dataReader.getMidiChannel(header) == channel) {
						setPan(score, header, pan);
					}
				}
			}
		}
		// --program 0                -> 1 -> Acoustic Grand Piano
		// --program 7                -> 8 -> Harpsichord
		public void setChannelProgram(scorepartwise score, int program, int channel) {
			// Same channel scan as setChannelVolume, writing the program number as given.
			if (score.part != null) {
				for (int i = 0; i < score.part.Length; i++) {
					scorepart header = dataReader.getPartInHeader(score, score.part[i].id);
					if (dataReader.getMidiChannel(header) == channel) {
						setMidiProgram(score, header, program);
					}
				}
			}
		}
		/// <summary>
		/// Same channel scan as setChannelVolume, setting the bank.
		/// </summary>
		public void setChannelBank(scorepartwise score, int bank, int channel) {
			if (score.part != null) {
				for (int i = 0; i < score.part.Length; i++) {
					scorepart header = dataReader.getPartInHeader(score, score.part[i].id);
					if (dataReader.getMidiChannel(header) == channel) {
						setMidiBank(score, header, bank);
					}
				}
			}
		}

		/// <summary>
		/// Changes every partlist header on the same MIDI channel as scorePart, not only scorePart.
		/// Headers for which the reader finds no MIDI instrument are skipped.
		/// </summary>
		public void setVolume(scorepartwise scorePartwise, scorepart scorePart, int volume) {
			List<scorepart> tracksWithSameChannel = getAllTracksWithSameChannel(scorePartwise, scorePart);
			foreach (scorepart scorePart2 in tracksWithSameChannel) {
				midiinstrument midiInstrument = dataReader.getMidiInstrument(scorePart2);
				if (midiInstrument != null) {
					midiInstrument.volume = volume;
				}
			}
		}

		/// <summary>
		/// Pan spreads to every header on the same channel, as in setVolume.
		/// </summary>
		public void setPan(scorepartwise scorePartwise, scorepart scorePart, int pan) {
			List<scorepart> tracksWithSameChannel = getAllTracksWithSameChannel(scorePartwise, scorePart);
			foreach (scorepart scorePart2 in tracksWithSameChannel) {
				midiinstrument midiInstrument = dataReader.getMidiInstrument(scorePart2);
				if (midiInstrument != null) {
					midiInstrument.pan = pan;
				}
			}
		}

		/// <summary>
		/// The program is written as text to every header on the same channel.
		/// </summary>
		public void setMidiProgram(scorepartwise scorePartwise, scorepart scorePart, int program) {
			List<scorepart> tracksWithSameChannel = getAllTracksWithSameChannel(scorePartwise, scorePart);
			foreach (scorepart scorePart2 in tracksWithSameChannel) {
				midiinstrument midiInstrument = dataReader.getMidiInstrument(scorePart2);
				if (midiInstrument != null) {
					midiInstrument.midiprogram = "" + program;
				}
			}
		}

		/// <summary>
		/// Only this header changes, unlike the volume, pan, program and bank setters, which spread
		/// to the whole channel. The channel is written as given, with no range check.
		/// </summary>
		public void setMidiChannel(scorepart scorePart, int channel) {
			midiinstrument midiInstrument = dataReader.getMidiInstrument(scorePart);
			if (midiInstrument != null) {
				midiInstrument.midichannel = "" + channel;
			}
		}

		/// <summary>
		/// The bank is written as text to every header on the same channel.
		/// </summary>
		public void setMidiBank(scorepartwise scorePartwise, scorepart scorePart, int bank) {
			List<scorepart> tracksWithSameChannel = getAllTracksWithSameChannel(scorePartwise, scorePart);
			foreach (scorepart scorePart2 in tracksWithSameChannel) {
				midiinstrument midiInstrument = dataReader.getMidiInstrument(scorePart2);
				if (midiInstrument != null) {
					midiInstrument.midibank = "" + bank;
				}
			}
		}

		/// <summary>
		/// Scans partlist items whose exact runtime type is scorepart and keeps those on the same
		/// channel as scorePart. scorePart itself is included when it is in the list. Returns an
		/// empty list when partlist or its items are null.
		/// </summary>
		private List<scorepart> getAllTracksWithSameChannel(scorepartwise scorePartwise, scorepart scorePart) {
			List<scorepart> list = new List<scorepart>();
			if (scorePartwise.partlist != null && scorePartwise.partlist.Items != null) {
				for (int i = 0; i < scorePartwise.partlist.Items.Length; i++) {
					System.Object item = scorePartwise.partlist.Items[i];
					if (item.GetType() == typeof(scorepart)) {
						scorepart scorePartPartList = (scorepart)item;
						if (dataReader.getMidiChannel(scorePart) == dataReader.getMidiChannel(scorePartPartList)) {
							list.Add(scorePartPartList);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Adds one score instrument and one channel-10 MIDI instrument per percussion name. MIDI
		/// note i gets 28 + i and id "&lt;part&gt;-I&lt;note&gt;", so P1-I28, P1-I29 and so on.
		/// Existing MIDI instruments stay at the front and the new ones are appended. The
		/// score-instrument array is replaced by the new list only.
		/// </summary>
		public void addAllPercussions(scorepart scorePart) {
			List<scoreinstrument> scoreinstruments = new List<scoreinstrument>();
			List<midiinstrument> midiinstruments = new List<midiinstrument>();
			if (scorePart.midiinstrument != null) {
				midiinstruments = new List<midiinstrument>(scorePart.midiinstrument);
			}
			List<string> midiPercussionNames = MIDIConstants.getMidiPercussionNames();
			for (int i = 0; i < midiPercussionNames.Count; i++) {
				int noteMidi = 28 + i;
				string idPercussion = getPercussionId(scorePart.id, noteMidi);
				scoreinstrument scoreInstrument = new scoreinstrument();
				scoreInstrument.id = idPercussion;
				scoreInstrument.instrumentname = midiPercussionNames[i];
				scoreinstruments.Add(scoreInstrument);
				midiinstrument midiInstrument = new midiinstrument();
				midiInstrument.id = idPercussion;
				midiInstrument.midichannel = "" + 10;
				midiInstrument.midiprogram = "" + 1;
				midiInstrument.midiunpitched = "" + noteMidi;
				midiInstrument.volume = 100;
				midiInstrument.pan = 0;
				midiinstruments.Add(midiInstrument);
			}
			scorePart.scoreinstrument = scoreinstruments.ToArray();
			scorePart.midiinstrument = midiinstruments.ToArray();
		}

		/// <summary>
		/// A note with no duration counts as 0 before the time modification is applied.
		/// </summary>
		public decimal getDurationTimeModification(note note) {
			decimal duration = 0;
			if (note.getDuration() != null) {
				duration = (decimal)note.getDuration();
			}
			return getDurationTimeModification(duration, note.timemodification);
		}

		/// <summary>
		/// Scales a notated duration by actual over normal notes: 480 with 3 actual and 2 normal
		/// gives 480 × 3 / 2 = 720. Unparsable text makes TryParse yield 0, and any value of 1 or
		/// less is raised to 1. Missing or bad ratios therefore leave the duration unchanged.
		/// </summary>
		public decimal getDurationTimeModification(decimal duration, timemodification timemodification0) {
			int actualTime = 1;
			int normalTime = 1;
			if (timemodification0 != null) {
				int.TryParse(timemodification0.actualnotes, out actualTime);
				int.TryParse(timemodification0.normalnotes, out normalTime);
				if (actualTime <= 1) {
					actualTime = 1;
				}
				if (normalTime <= 1) {
					normalTime = 1;
				}
			}
			duration = (duration * actualTime) / normalTime;
			return duration;
		}

		/// <summary>
		/// Applies the ratio the other way: 720 with 3 actual and 2 normal gives 720 × 2 / 3 = 480.
		/// This undoes getDurationTimeModification for the same ratio, with the same clamping.
		/// </summary>
		public decimal getDurationInvertedTimeModification(decimal duration, timemodification timemodification0) {
			int actualTime = 1;
			int normalTime = 1;
			if (timemodification0 != null) {
				int.TryParse(timemodification0.actualnotes, out actualTime);
				int.TryParse(timemodification0.normalnotes, out normalTime);
				if (actualTime <= 1) {
					actualTime = 1;
				}
				if (normalTime <= 1) {
					normalTime = 1;
				}
			}
			duration = (duration * normalTime) / actualTime;
			return duration;
		}

		/// <summary>
		/// Sets the note's type and dots from its duration after time modification. The duration is
		/// rescaled so that one quarter is 256 units. Its integer base-2 log picks the entry in
		/// musicXMLTypes, and the leftover ratio decides up to three dots. With TQN 480: 480 gives
		/// 256, power 8, ratio 1.0 and no dot; 720 gives 384, power 8, ratio 1.5 and one dot; 840
		/// gives 448, ratio 1.75 and two dots.
		/// </summary>
		public void fillMusicXMLNoteType(note note, double TQN, List<UndoRedoAction> undoRedoActions) {
			decimal firstDotX = -1, secondDotX = -1, lastDotY = -1;
			// Existing dot positions are read first so the rebuilt dots keep the first dot's x and
			// y and the second dot's x. With no dots, these stay -1.
			if (note.dot != null) {
				for (int i = 0; i < note.dot.Length; i++) {
					emptyplacement dot = note.dot[i];
					if (i == 0) {
						firstDotX = dot.defaultx;
						lastDotY = dot.defaulty;
					}
					if (i == 1) {
						secondDotX = dot.defaultx;
					}
				}
			}
			decimal duration = getDurationTimeModification(note);
			double duration1 = ((double)duration * 256) / TQN;
			// The scaled value is truncated to int before the log, so fractions of a unit are
			// dropped. When the power falls outside the type table, the else branch clears the
			// type and leaves the dots as they were.
			int pow2 = (int)Math.Log((int)duration1, 2);
			if (pow2 >= 0 && pow2 < MusicXMLConstants.musicXMLTypes.Count) {
				notetype type = new notetype();
				type.Value = MusicXMLConstants.musicXMLTypes[pow2];
				double durationMin = Math.Pow(2, pow2);
				duration1 = duration1 / durationMin;
				List<emptyplacement> emptyplacementsList = new List<emptyplacement>();
				if (duration1 >= 1.5) {
					emptyplacement emptypDot1 = new emptyplacement();
					emptypDot1.defaultx = firstDotX;
					emptypDot1.defaulty = lastDotY;
					emptyplacementsList.Add(emptypDot1);
					duration1 = duration1 - 0.5;
				}
				if (duration1 >= 1.25) {
					emptyplacement emptypDot2 = new emptyplacement();
					emptypDot2.defaultx = secondDotX;
					emptypDot2.defaulty = lastDotY;
					emptyplacementsList.Add(emptypDot2);
					duration1 = duration1 - 0.25;
				}
				// The third-dot test subtracts nothing because no further dot follows. The third
				// dot reuses the second dot's x.
				if (duration1 >= 1.125) {
					emptyplacement emptypDot3 = new emptyplacement();
					emptypDot3.defaultx = secondDotX;
					emptypDot3.defaulty = lastDotY;
					emptyplacementsList.Add(emptypDot3);
				}
				// Type and dots are written together, through Edit when an undo list is given.
				if (undoRedoActions != null) {
					note.Edit("type", type, undoRedoActions);
					note.Edit("dot", emptyplacementsList.ToArray(), undoRedoActions);
				} else {
					note.type = type;
					note.dot = emptyplacementsList.ToArray();
				}
			} else {
				if (undoRedoActions != null) {
					note.Edit("type", null, undoRedoActions);
				} else {
					note.type = null;
				}
			}
		}
		/// <summary>
		/// Takes the semitone of the natural step from Constants.NUMBER_NATURAL_NOTES, using the
		/// step's index in musicXMLPitches. It adds the alteration truncated to int, then 12 per
		/// octave above -1. A step at semitone 0 in octave 4 gives 12 × 5 + 0 = 60. An unmatched
		/// step counts as 0, and an octave that is not an integer makes int.Parse throw.
		/// </summary>
		public int musicXMLPitchToMidiPitch(pitch pitch) {
			int noteIndex = 0;
			for (int i = 0; i < MusicXMLConstants.musicXMLPitches.Count; i++) {
				if (MusicXMLConstants.musicXMLPitches[i].Equals(pitch.step)) {
					noteIndex = Constants.NUMBER_NATURAL_NOTES[i];
				}
			}
			noteIndex += (int)pitch.alter;
			noteIndex = 12 * (int.Parse(pitch.octave) + 1) + noteIndex;
			return noteIndex;
		}

		/* NOTE TIE */
		public void AddNoteTie(note note, startstopcontinue type, List<UndoRedoAction> undoRedoActions) {
			// Acts only when the reader reports no tie of this type. Sound ties and tied notations
			// of that type are removed first. A new tied element is then appended to the note's
			// first notations block, which is created when the note has none.
			if (!dataReader.containsTie(note, type)) {
				removeNoteTie(note, type, undoRedoActions);
				List<notations> noteNotations = new List<notations>();
				if (note.notations != null) {
					noteNotations = new List<notations>(note.notations);
				}
				if (noteNotations.Count == 0) {
					noteNotations.Add(new notations());
					// The new notations array is stored on the note before notations0 is read, so
					// the tied element lands in the block the note now holds.
					if (undoRedoActions == null) {
						note.notations = noteNotations.ToArray();
					} else {
						note.Edit("notations", noteNotations.ToArray(), undoRedoActions);
					}
				}
				notations notations0 = noteNotations[0];
				List<object> notationsItemsList = new List<object>();
				if (notations0.Items != null) {
					notationsItemsList = new List<object>(notations0.Items);
				}
				tied tied = new tied();
				tied.type = type;
				notationsItemsList.Add(tied);
				if (undoRedoActions == null) {
					notations0.Items = notationsItemsList.ToArray();
				} else {
					notations0.Edit("Items", notationsItemsList.ToArray(), undoRedoActions);
				}
			}
		}

		/// <summary>
		/// Tie sound elements know only start and stop, so continue maps to start.
		/// </summary>
		private startstop getStartStopFromStartStopContinue(startstopcontinue type) {
			startstop startStop = startstop.start;
			if (type == startstopcontinue.start) {
				startStop = startstop.start;
			}
			if (type == startstopcontinue.stop) {
				startStop = startstop.stop;
			}
			return startStop;
		}

		/// <summary>
		/// Removes every tied element of the given type from all notations blocks. A block left
		/// with no items is removed from the note, and when no blocks remain, note.notations
		/// becomes null. A block whose Items was already null is kept. Changes go through Edit when
		/// an undo list is given.
		/// </summary>
		private void removeTiesFromNotations(note note, startstopcontinue type, List<UndoRedoAction> undoRedoActions) {
			List<notations> notationsList = new List<notations>();
			if (note.notations != null) {
				notationsList = new List<notations>(note.notations);
			}
			//...uso para indicar se devo remover o null de notations
			bool added0 = false;
			for (int i = 0; i < notationsList.Count; i++) {
				notations notations0 = notationsList[i];
				if (notations0.Items != null) {
					bool added = false;
					List<object> notationsItemsList = new List<object>(notations0.Items);
					for (int j = 0; j < notationsItemsList.Count; j++) {
						// The test compares exact runtime types, so only objects of type tied are
						// examined.
						if (notationsItemsList[j].GetType() == typeof(tied)) {
							tied tied = (tied)notationsItemsList[j];
							if (tied.type == type) {
								added = true;
								notationsItemsList.RemoveAt(j);
								j--;
							}
						}
					}
					object[] toArray = notationsItemsList.ToArray();
					// An emptied block gets null Items and leaves the list. The index steps back
					// so the next block is not skipped.
					if (toArray.Length == 0) {
						added0 = true;
						toArray = null;
						notationsList.RemoveAt(i);
						i--;
					}
					if (added) {
						if (undoRedoActions == null) {
							notations0.Items = toArray;
						} else {
							notations0.Edit("Items", toArray, undoRedoActions);
						}
					}
				}
			}
			notations[] to0 = notationsList.ToArray();
			if (to0.Length == 0) {
				to0 = null;
			}
			if (added0) {
				if (undoRedoActions == null) {
					note.notations = to0;
				} else {
					note.Edit("notations", to0, undoRedoActions);
				}
			}
		}
		/// <summary>
		/// Removes matching tie entries from the note's own arrays, then always clears matching
		/// tied notations as well. Returns true only when a tie entry was removed from the note's
		/// arrays; removals from notations alone do not count.
		/// </summary>
		public bool removeNoteTie(note note, startstopcontinue type, List<UndoRedoAction> undoRedoActions) {
			bool added = false;
			if (note.ItemsElementName != null) {
				if (note.Items != null) {
					List<ItemsChoiceType1> itemsTypeList = new List<ItemsChoiceType1>(note.ItemsElementName);
					List<object> notePitchList = new List<object>(note.Items);
					bool added0 = false;
					for (int i = 0; i < itemsTypeList.Count; i++) {
						if (itemsTypeList[i] == ItemsChoiceType1.tie) {
							// Entries tagged tie are cast directly, so they must hold tie objects.
							tie tie = (tie)notePitchList[i];
							startstop startstop0 = getStartStopFromStartStopContinue(type);
							if (tie.type == startstop0) {
								added = true;
								added0 = true;
								itemsTypeList.RemoveAt(i);
								notePitchList.RemoveAt(i);
								i--;
							}
						}
					}
					if (added0) {
						if (undoRedoActions == null) {
							note.ItemsElementName = itemsTypeList.ToArray();
							note.Items = notePitchList.ToArray();
						} else {
							note.Edit("ItemsElementName", itemsTypeList.ToArray(), undoRedoActions);
							note.Edit("Items", notePitchList.ToArray(), undoRedoActions);
						}
					}
				}
			}
			removeTiesFromNotations(note, type, undoRedoActions);
			return added;
		}
		/// <summary>
		/// Returns the exclusive end index of the notes, starting at initialIndex, whose summed
		/// durAcumulada first reaches roundedDuration. Chord notes add nothing but move the end
		/// past themselves; non-note items neither add nor move it. With single notes of 240 at
		/// indexes 0, 1 and 2 and a target of 480, the sum reaches 480 at index 1 and index 2
		/// returns 2. If the target is never reached, the index after the last note is returned.
		/// </summary>
		public int getFinalIndex(List<object> curMeasure, int initialIndex, double roundedDuration) {
			int finalIndex = initialIndex + 1;
			// The item at initialIndex must be a note, or the cast throws.
			double durFinal = ((note)curMeasure[initialIndex]).durAcumulada;
			for (int i = initialIndex + 1; i < curMeasure.Count; i++) {
				Object curObj = curMeasure[i];
				if (curObj.GetType() == typeof(note)) {
					note note = (note)curObj;
					if (!note.hasChord()) {
						if (durFinal >= roundedDuration) {
							return finalIndex;
						}
						durFinal += note.durAcumulada;
					}
					finalIndex = i + 1;
				}
			}
			return finalIndex;
		}
		/// <summary>
		/// Appends a new notations block holding only a staccato, rather than merging into an
		/// existing articulations element. The array is assigned directly, without undo.
		/// </summary>
		public void addStaccato(note note1) {
			notations notations1 = new notations();
			articulations articulations1 = new articulations();
			articulations1.Items = new object[1];
			articulations1.ItemsElementName = new ItemsChoiceType4[1];
			articulations1.Items[0] = new emptyplacement();
			articulations1.ItemsElementName[0] = ItemsChoiceType4.staccato;
			notations1.Items = new object[1];
			notations1.Items[0] = articulations1;
			List<notations> notationsList = new List<notations>();
			if (note1.notations != null) {
				notationsList = new List<notations>(note1.notations);
			}
			notationsList.Add(notations1);
			note1.notations = notationsList.ToArray();
		}
		/// <summary>
		/// Replaces the note's lyrics with one lyric whose text is the old combined text plus the
		/// new text, so "la" plus "la" gives "lala". With replace true, the old lyrics are cleared
		/// first, so only the new text remains.
		/// </summary>
		public void addNoteLyrics(note note, string lyrics, bool replace) {
			if (replace) {
				deleteNoteLyrics(note);
			}
			string previewsLyrics = getNoteLyrics(note);
			lyric[] lyrics1 = new lyric[1];
			lyric lyric1 = new lyric();
			lyric1.Items = new object[1];
			lyric1.ItemsElementName = new ItemsChoiceType6[1];
			textelementdata textelementdata1 = new textelementdata();
			textelementdata1.Value = previewsLyrics + lyrics;
			lyric1.Items[0] = textelementdata1;
			lyric1.ItemsElementName[0] = ItemsChoiceType6.text;
			lyrics1[0] = lyric1;
			note.lyric = lyrics1;
		}
		public void deleteNoteLyrics(note note) {
			note.lyric = null;
		}
		/// <summary>
		/// Joins the text of every textelementdata item across all lyrics, skipping null values.
		/// Syllabic and other items are ignored, and a note without lyrics gives an empty string.
		/// </summary>
		public string getNoteLyrics(note note) {
			if (note.lyric != null) {
				string text = "";
				List<lyric> lyricsList = new List<lyric>(note.lyric);
				if (lyricsList != null) {
					foreach (lyric lyric in lyricsList) {
						foreach (object item in lyric.Items) {
							if (item.GetType() == typeof(textelementdata)) {
								textelementdata textElementData = (textelementdata)item;
								if (textElementData != null) {
									string textElementDataText = textElementData.Value;
									if (textElementDataText != null) {
										text += textElementDataText;
									}
								}
							}
						}
					}
				}
				return text;
			}
			return "";
		}
		/// <summary>
		/// Gives the measure length in the given divisions as beats × divisions × 4 / beatType; 6/8
		/// at 480 gives 6 × 480 × 4 / 8 = 1440. Only the first beats and beat-type entries are
		/// used, and a missing one makes double.Parse throw.
		/// </summary>
		public double calculateTimeDuration(time time, double divisions) {
			return ((double.Parse(getBeats(time)) * divisions) * 4 / double.Parse(getBeatsType(time)));
		}
		/// <summary>
		/// Null when beats is missing or empty; only the first entry is returned.
		/// </summary>
		public string getBeats(time time) {
			if (time.beats != null && time.beats.Length > 0) {
				return time.beats[0];
			}
			return null;
		}
		/// <summary>
		/// Null when beat type is missing or empty; only the first entry is returned.
		/// </summary>
		public string getBeatsType(time time) {
			if (time.beatType != null && time.beatType.Length > 0) {
				return time.beatType[0];
			}
			return null;
		}

		/// <summary>
		/// Removes any pitch first, so the note ends with an unpitched element and no pitch.
		/// </summary>
		public void setUnPitched(note note, unpitched unpitched, int pitch, string scorePartId) {
			setPitch(note, null, null);
			setUnPitchedWithoutAlteringPitch(note, unpitched, pitch, scorePartId);
		}
		/// <summary>
		/// A table entry for this pitch overrides the unpitched value passed in. The instrument id
		/// uses pitch + 1, so pitch 35 on part P1 gives "P1-I36".
		/// </summary>
		public void setUnPitchedWithoutAlteringPitch(note note, unpitched unpitched, int pitch, string scorePartId) {
			if (unpitchedList.ContainsKey(pitch)) {
				unpitched = unpitchedList[pitch];
			}
			setUnpitched(note, unpitched);
			// Each call replaces the note's instrument with a new object.
			note.instrument = new instrument();
			note.instrument.id = getPercussionId(scorePartId, pitch + 1);
		}
		/// <summary>
		/// Keeps step and octave only; any alteration is dropped.
		/// </summary>
		public unpitched pitchToUnpitched(pitch pitch) {
			return new unpitched(pitch.step, pitch.octave);
		}
		/// <summary>
		/// Maps a note number to a display step and octave for percussion. The number is raised by
		/// 1 before the checks, so 35 is looked up as 36, giving F4, and 27 as 28, giving F5.
		/// </summary>
		public unpitched mapToUnpitched(int noteUnpitched) {
			noteUnpitched++;
			if (noteUnpitched >= 28 && noteUnpitched <= 35) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched >= 61 && noteUnpitched < 64) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 36) {
				return new unpitched(step.F, "4");
			}
			if (noteUnpitched == 37) {
				return new unpitched(step.F, "4");
			}
			if (noteUnpitched == 38) {
				return new unpitched(step.C, "5");
			}
			if (noteUnpitched == 39) {
				return new unpitched(step.C, "5");
			}
			if (noteUnpitched == 40) {
				return new unpitched(step.C, "5");
			}
			if (noteUnpitched == 41) {
				return new unpitched(step.A, "4");
			}
			if (noteUnpitched == 42) {
				return new unpitched(step.G, "5");
			}
			if (noteUnpitched == 43) {
				return new unpitched(step.A, "4");
			}
			if (noteUnpitched == 44) {
				return new unpitched(step.D, "4");
			}
			if (noteUnpitched == 45) {
				return new unpitched(step.D, "5");
			}
			if (noteUnpitched == 46) {
				return new unpitched(step.E, "5");
			}
			if (noteUnpitched == 47) {
				return new unpitched(step.E, "5");
			}
			if (noteUnpitched == 48) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 49) {
				return new unpitched(step.A, "5");
			}
			if (noteUnpitched == 50) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 51) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 52) {
				return new unpitched(step.B, "5");
			}
			if (noteUnpitched == 53) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 54) {
				return new unpitched(step.D, "5");
			}
			if (noteUnpitched == 55) {
				return new unpitched(step.B, "5");
			}
			if (noteUnpitched == 56) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 57) {
				return new unpitched(step.B, "5");
			}
			if (noteUnpitched == 58) {
				return new unpitched(step.D, "5");
			}
			if (noteUnpitched == 59) {
				return new unpitched(step.B, "4");
			}
			if (noteUnpitched == 60) {
				return new unpitched(step.G, "4");
			}
			if (noteUnpitched == 64) {
				return new unpitched(step.E, "4");
			}
			if (noteUnpitched == 65) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 66) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 67) {
				return new unpitched(step.G, "4");
			}
			if (noteUnpitched == 68) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 69) {
				return new unpitched(step.A, "4");
			}
			if (noteUnpitched == 70) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 71) {
				return new unpitched(step.B, "4");
			}
			if (noteUnpitched == 72) {
				return new unpitched(step.C, "5");
			}
			if (noteUnpitched == 73) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 74) {
				return new unpitched(step.D, "5");
			}
			if (noteUnpitched == 75) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 76) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 77) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 78) {
				return new unpitched(step.F, "5");
			}
			if (noteUnpitched == 79) {
				return new unpitched(step.G, "5");
			}
			if (noteUnpitched >= 80 && noteUnpitched <= 88) {
				return new unpitched(step.F, "5");
			}
			// Numbers that match no case above are spelled with sharps by
			// midiPitchToMusicXMLPitch, using the raised number, and keep only step and octave.
			return pitchToUnpitched(midiPitchToMusicXMLPitch(noteUnpitched, true));
		}
		/// <summary>
		/// Returns the id of the first MIDI instrument whose midiunpitched number equals the
		/// argument, or null if none does. Unparsable text counts as 0, so only a request for 0 can
		/// match such an entry.
		/// </summary>
		public string mapUnpitched(scorepart scorePartHeader, int unpitched) {
			if (scorePartHeader.midiinstrument != null) {
				for (int i = 0; i < scorePartHeader.midiinstrument.Length; i++) {
					midiinstrument midiInstrument = scorePartHeader.midiinstrument[i];
					if (midiInstrument.midiunpitched != null && midiInstrument.midiunpitched.Length > 0) {
						int unpitchedInt = 0;
						int.TryParse(midiInstrument.midiunpitched, out unpitchedInt);
						if (unpitchedInt == unpitched) {
							return midiInstrument.id;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Removes every pitch entry. When newPitch is not null, it is inserted after the last
		/// grace, chord or cue entry; with null the note just loses its pitch. If either parallel
		/// array is null, both start empty. Nothing is written unless a pitch was removed or added.
		/// </summary>
		public void setPitch(note note, pitch newPitch, List<UndoRedoAction> actions) {
			int finalIndex = 0;
			bool added = false;
			List<object> notePitchList = new List<object>();
			List<ItemsChoiceType1> notePitchTypeList = new List<ItemsChoiceType1>();
			if (note.Items != null && note.ItemsElementName != null) {
				notePitchList = new List<object>(note.Items);
				notePitchTypeList = new List<ItemsChoiceType1>(note.ItemsElementName);
			}
			for (int i = 0; i < notePitchTypeList.Count; i++) {
				if (notePitchTypeList[i] == ItemsChoiceType1.pitch) {
					added = true;
					notePitchList.RemoveAt(i);
					notePitchTypeList.RemoveAt(i);
					i--;
				} else if (notePitchTypeList[i] == ItemsChoiceType1.grace ||
						notePitchTypeList[i] == ItemsChoiceType1.chord ||
						notePitchTypeList[i] == ItemsChoiceType1.cue) {
					// finalIndex refers to the list after earlier removals, so the insert position
					// stays valid.
					finalIndex = i + 1;
				}
			}
			if (newPitch != null) {
				added = true;
				notePitchList.Insert(finalIndex, newPitch);
				notePitchTypeList.Insert(finalIndex, ItemsChoiceType1.pitch);
			}
			if (added) {
				if (actions != null) {
					note.Edit("Items", notePitchList.ToArray(), actions);
					note.Edit("ItemsElementName", notePitchTypeList.ToArray(), actions);
				} else {
					note.Items = notePitchList.ToArray();
					note.ItemsElementName = notePitchTypeList.ToArray();
				}
			}
		}

		/// <summary>
		/// Uses setPitch's placement rule for unpitched entries, but always writes both arrays back
		/// and has no undo path. A null value just removes existing unpitched entries.
		/// </summary>
		public void setUnpitched(note note, unpitched upitched) {
			int finalIndex = 0;
			List<object> notePitchList = new List<object>();
			List<ItemsChoiceType1> notePitchTypeList = new List<ItemsChoiceType1>();
			if (note.Items != null && note.ItemsElementName != null) {
				notePitchList = new List<object>(note.Items);
				notePitchTypeList = new List<ItemsChoiceType1>(note.ItemsElementName);
			}
			for (int i = 0; i < notePitchTypeList.Count; i++) {
				if (notePitchTypeList[i] == ItemsChoiceType1.unpitched) {
					notePitchList.RemoveAt(i);
					notePitchTypeList.RemoveAt(i);
					i--;
				} else if (notePitchTypeList[i] == ItemsChoiceType1.grace ||
						notePitchTypeList[i] == ItemsChoiceType1.chord ||
						notePitchTypeList[i] == ItemsChoiceType1.cue) {
					finalIndex = i + 1;
				}
			}
			if (upitched != null) {
				notePitchList.Insert(finalIndex, upitched);
				notePitchTypeList.Insert(finalIndex, ItemsChoiceType1.unpitched);
			}
			note.Items = notePitchList.ToArray();
			note.ItemsElementName = notePitchTypeList.ToArray();
		}

		/// <summary>
		/// Builds a standalone score with one part and one measure at 480 divisions. The measure
		/// holds copies of the given notes' pitch or unpitched as one chord: the first note is
		/// plain and every later one is marked chord. Each element of notes must be a note, or the
		/// cast throws. The header gets the requested program, bank and channel, and on channel 10
		/// also the full percussion set.
		/// </summary>
		public scorepartwise getEmptyScoreToPlay(List<object> notes, int midiProgram, int midiBank, int midiChannel) {
			scorepartwise score = new scorepartwise();
			score.version = "3.0";
			createGroupScoreHeader(score);
			score.part = new scorepartwisePart[0];
			List<scorepartwisePart> parts = new List<scorepartwisePart>(score.part);
			scorepartwisePart part = createPart(1);
			scorepartwisePartMeasure measure = createMeasure(1);
			List<object> musicData = new List<object>(measure.Items);
			attributes attributes = new attributes();
			attributes.divisions = 480;
			musicData.Add(attributes);

			for (int i = 0; i < notes.Count; i++) {
				note notePlay = (note)notes[i];
				note note = new note();
				// Copies start from a bare note, so they carry only pitch, unpitched, instrument
				// and chord marker; no duration is set.
				if (notePlay.getPitch() != null) {
					setPitch(note, notePlay.getPitch(), null);
				}
				if (notePlay.getUnpitched() != null) {
					setUnpitched(note, notePlay.getUnpitched());
				}
				// The instrument id is moved onto this part by replacing its first two characters,
				// so "P3-I36" becomes "P1" + "-I36" = "P1-I36".
				if (notePlay.instrument != null && notePlay.instrument.id != null && notePlay.instrument.id.Length > 2) {
					note.instrument = new instrument();
					note.instrument.id = part.id + notePlay.instrument.id.Substring(2);
				}
				if (i == 0) {
					setChord(note, false, null);
				} else {
					setChord(note, true, null);
				}
				musicData.Add(note);
			}
			measure.Items = musicData.ToArray();
			List<scorepartwisePartMeasure> measuresList = new List<scorepartwisePartMeasure>(part.measure);
			measuresList.Add(measure);
			part.measure = measuresList.ToArray();
			parts.Add(part);
			score.part = parts.ToArray();

			// createGroupScoreHeader left partlist.Items null, so the header list is started fresh
			// here.
			scorepart scorePart = createScorePart(1, "");
			midiinstrument trackInstrument = scorePart.midiinstrument[0];
			trackInstrument.midiprogram = "" + midiProgram;
			trackInstrument.midibank = "" + midiBank;
			trackInstrument.midichannel = "" + midiChannel;
			if (midiChannel == 10) {
				addAllPercussions(scorePart);
			}
			List<object> itemsListPart = new List<object>();
			if (score.partlist.Items != null) {
				itemsListPart = new List<object>(score.partlist.Items);
			}
			itemsListPart.Add(scorePart);
			score.partlist.Items = itemsListPart.ToArray();
			return score;
		}
		/// <summary>
		/// Converts a note number to step, alter and octave. Numbers of 12 or more are first
		/// lowered by 12, so 60 becomes 48 and gets octave 48 / 12 = 4; numbers below 12 keep
		/// octave 0. A pitch class missing from the natural-note table takes the neighbour below
		/// with alter +1 when sharp is true, or the neighbour above with alter -1 otherwise.
		/// </summary>
		public pitch midiPitchToMusicXMLPitch(int pitch, bool sharp) {
			if (pitch >= 12) {     // Para escolher qual C2 (central ou inferior)
				pitch = pitch - 12;
			}
			pitch p = new pitch();
			int midiPitch = pitch % 12;
			int index = getNoteIndex(Constants.NUMBER_NATURAL_NOTES, midiPitch);
			int alter = 0;
			if (index == -1) {
				if (sharp) {
					midiPitch--;
					alter = 1;
				} else {
					midiPitch++;
					alter = -1;
				}
				// Wrapping keeps a neighbour found by stepping up from 11 inside 0 to 11.
				midiPitch %= 12;
			}
			index = getNoteIndex(Constants.NUMBER_NATURAL_NOTES, midiPitch);
			p.step = MusicXMLConstants.musicXMLPitches[index];
			p.octave = "" + pitch / 12;
			if (alter != 0) {
				p.alter = (decimal)alter;
			}
			return p;
		}
		/// <summary>
		/// Linear search that returns the first position holding the value, or -1.
		/// </summary>
		private int getNoteIndex(int[] numbersNote, int note) {
			for (int i = 0; i < numbersNote.Length; i++) {
				if (numbersNote[i] == note) {
					return i;
				}
			}
			return -1;
		}

		/* DYNAMIC */
		public direction createDynamic(ItemsChoiceType5 dynamicVal, abovebelow placement, int staff) {
			// The dynamic is chosen by its tag, not by an object: Items holds an empty element and
			// ItemsElementName holds the dynamic value.
			direction direction = new direction();
			direction.placement = placement;
			direction.placementSpecified = true;
			direction.staff = "" + staff;
			directiontype directiontype = new directiontype();
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;
			dynamics dy = new dynamics();
			directiontype.Items = new object[1];
			directiontype.Items[0] = dy;
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			directiontype.ItemsElementName[0] = ItemsChoiceType7.dynamics;
			dy.Items = new object[1];
			dy.Items[0] = new empty();
			dy.ItemsElementName = new ItemsChoiceType5[1];
			dy.ItemsElementName[0] = dynamicVal;
			return direction;
		}

		/* ORNAMENTS */
		public notations createTrino() {
			// Wraps an ornaments element holding a single trill mark in a new notations block.
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new System.Object[1];
			ornaments.Items[0] = new emptytrillsound();
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			ornaments.ItemsElementName[0] = ItemsChoiceType2.trillmark;
			notations.Items[0] = ornaments;
			return notations;
		}

		/// <summary>
		/// The trill mark is followed by an accidental mark in the same ornaments element, and both
		/// parallel arrays keep that order.
		/// </summary>
		public notations createTrino(accidentalvalue accidentalV) {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new System.Object[2];
			ornaments.ItemsElementName = new ItemsChoiceType2[2];
			ornaments.Items[0] = new emptytrillsound();
			ornaments.ItemsElementName[0] = ItemsChoiceType2.trillmark;
			accidentalmark accMark = new accidentalmark();
			accMark.Value = accidentalV;
			ornaments.Items[1] = accMark;
			ornaments.ItemsElementName[1] = ItemsChoiceType2.accidentalmark;
			notations.Items[0] = ornaments;
			return notations;
		}

		/* DIRECTION */
		public notations createFermata(uprightinverted type) {
			// A new notations block holding one fermata of the given type.
			notations notations = new notations();
			notations.Items = new object[1];

			fermata fermata = new fermata();
			fermata.type = type;
			notations.Items[0] = fermata;
			return notations;
		}

		/// <summary>
		/// long is set only for yes. The entry is a mordent object tagged invertedmordent.
		/// </summary>
		public notations createMordent(yesno mordentYesNo) {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[1];
			mordent mordent = new mordent();
			if (mordentYesNo == yesno.yes) {
				mordent.@long = mordentYesNo;
			}
			ornaments.Items[0] = mordent;
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			ornaments.ItemsElementName[0] = ItemsChoiceType2.invertedmordent;
			notations.Items[0] = ornaments;

			return notations;
		}

		/// <summary>
		/// Same long rule as createMordent; the entry is tagged mordent.
		/// </summary>
		public notations createInvertedMordent(yesno mordentYesNo) {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[1];
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			mordent mordent = new mordent();
			if (mordentYesNo == yesno.yes) {
				mordent.@long = mordentYesNo;
			}
			ornaments.Items[0] = mordent;
			ornaments.ItemsElementName[0] = ItemsChoiceType2.mordent;
			notations.Items[0] = ornaments;

			return notations;
		}
		/// <summary>
		/// A horizontalturn object tagged turn. The inverted builders use the same object type
		/// tagged invertedturn.
		/// </summary>
		public notations createTurn() {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[1];
			ornaments.Items[0] = new horizontalturn();
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			ornaments.ItemsElementName[0] = ItemsChoiceType2.turn;
			notations.Items[0] = ornaments;
			return notations;
		}

		/// <summary>
		/// The turn is followed by an accidental mark in the same ornaments element.
		/// </summary>
		public notations createTurn(accidentalvalue accidentalvalue) {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[2];
			ornaments.ItemsElementName = new ItemsChoiceType2[2];
			ornaments.Items[0] = new horizontalturn();
			ornaments.ItemsElementName[0] = ItemsChoiceType2.turn;
			accidentalmark accmark = new accidentalmark();
			accmark.Value = accidentalvalue;
			ornaments.Items[1] = accmark;
			ornaments.ItemsElementName[1] = ItemsChoiceType2.accidentalmark;
			notations.Items[0] = ornaments;
			return notations;
		}

		/// <summary>
		/// A horizontalturn object tagged invertedturn.
		/// </summary>
		public notations createInvertedTurn() {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[1];
			ornaments.Items[0] = new horizontalturn();
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			ornaments.ItemsElementName[0] = ItemsChoiceType2.invertedturn;
			notations.Items[0] = ornaments;
			return notations;
		}

		/// <summary>
		/// The inverted turn is followed by an accidental mark, with both parallel arrays in that
		/// order.
		/// </summary>
		public notations createInvertedTurn(accidentalvalue accidentalvalue) {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[2];
			ornaments.ItemsElementName = new ItemsChoiceType2[2];
			ornaments.Items[0] = new horizontalturn();
			ornaments.ItemsElementName[0] = ItemsChoiceType2.invertedturn;
			accidentalmark accmark = new accidentalmark();
			accmark.Value = accidentalvalue;
			ornaments.Items[1] = accmark;
			ornaments.ItemsElementName[1] = ItemsChoiceType2.accidentalmark;
			notations.Items[0] = ornaments;
			return notations;
		}

		/* ARTICULATIONS */
		public notations createAccent() {
			// Each articulation builder wraps one articulations element in a new notations block.
			// The combined builders put two entries in it, with the accent first.
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[1];
			articulations.Items[0] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[1];
			articulations.ItemsElementName[0] = ItemsChoiceType4.accent;
			notations.Items[0] = articulations;
			return notations;
		}
		/// <summary>
		/// Accent followed by tenuto, each as an empty placement.
		/// </summary>
		public notations createAccentTenuto() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[2];
			articulations.Items[0] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[2];
			articulations.ItemsElementName[0] = ItemsChoiceType4.accent;
			articulations.Items[1] = new emptyplacement();
			articulations.ItemsElementName[1] = ItemsChoiceType4.tenuto;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createAccentStaccato() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[2];
			articulations.Items[0] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[2];
			articulations.ItemsElementName[0] = ItemsChoiceType4.accent;
			articulations.Items[1] = new emptyplacement();
			articulations.ItemsElementName[1] = ItemsChoiceType4.staccato;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createAccentStaccatissimo() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[2];
			articulations.Items[0] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[2];
			articulations.ItemsElementName[0] = ItemsChoiceType4.accent;
			articulations.Items[1] = new emptyplacement();
			articulations.ItemsElementName[1] = ItemsChoiceType4.staccatissimo;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createTenuto() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[1];
			articulations.Items[0] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[1];
			articulations.ItemsElementName[0] = ItemsChoiceType4.tenuto;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createStaccato() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[1];
			articulations.Items[0] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[1];
			articulations.ItemsElementName[0] = ItemsChoiceType4.staccato;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createStaccatissimo() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[1];
			articulations.Items[0] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[1];
			articulations.ItemsElementName[0] = ItemsChoiceType4.staccatissimo;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createDetachedLegato() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[1];
			articulations.Items[0] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[1];
			articulations.ItemsElementName[0] = ItemsChoiceType4.detachedlegato;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createStrongAccent() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[1];
			// The strong accent uses its own object type, while the plain articulations use
			// emptyplacement.
			articulations.Items[0] = new strongaccent();
			articulations.ItemsElementName = new ItemsChoiceType4[1];
			articulations.ItemsElementName[0] = ItemsChoiceType4.strongaccent;
			notations.Items[0] = articulations;
			return notations;
		}
		/// <summary>
		/// Strong accent first, then tenuto, with both parallel arrays in the same order.
		/// </summary>
		public notations createStrongAccentTenuto() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[2];

			articulations.Items[0] = new strongaccent();
			articulations.Items[1] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[2];
			articulations.ItemsElementName[0] = ItemsChoiceType4.strongaccent;
			articulations.ItemsElementName[1] = ItemsChoiceType4.tenuto;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createStrongAccentStaccato() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[2];

			articulations.Items[0] = new strongaccent();
			articulations.Items[1] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[2];
			articulations.ItemsElementName[0] = ItemsChoiceType4.strongaccent;
			articulations.ItemsElementName[1] = ItemsChoiceType4.staccato;
			notations.Items[0] = articulations;
			return notations;
		}
		public notations createStrongAccentStaccatissimo() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[2];

			articulations.Items[0] = new strongaccent();
			articulations.Items[1] = new emptyplacement();
			articulations.ItemsElementName = new ItemsChoiceType4[2];
			articulations.ItemsElementName[0] = ItemsChoiceType4.strongaccent;
			articulations.ItemsElementName[1] = ItemsChoiceType4.staccatissimo;
			notations.Items[0] = articulations;
			return notations;
		}
		/// <summary>
		/// The breath mark uses its own object type inside the articulations element.
		/// </summary>
		public notations createBreathMark() {
			notations notations = new notations();
			notations.Items = new object[1];

			articulations articulations = new articulations();
			articulations.Items = new object[1];
			articulations.ItemsElementName = new ItemsChoiceType4[1];
			articulations.Items[0] = new breathmark();
			articulations.ItemsElementName[0] = ItemsChoiceType4.breathmark;
			notations.Items[0] = articulations;
			return notations;
		}

		/* TECHNICAL */
		public notations createUpBow() {
			// Technical marks follow the same pattern, using a technical element and
			// ItemsChoiceType3 tags.
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			technical.Items[0] = new emptyplacement();
			technical.ItemsElementName[0] = ItemsChoiceType3.upbow;
			notations.Items[0] = technical;
			return notations;
		}
		public notations createDownBow() {
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			technical.Items[0] = new emptyplacement();
			technical.ItemsElementName[0] = ItemsChoiceType3.downbow;
			notations.Items[0] = technical;
			return notations;
		}
		public notations createStopped() {
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			technical.Items[0] = new emptyplacement();
			technical.ItemsElementName[0] = ItemsChoiceType3.stopped;
			notations.Items[0] = technical;
			return notations;
		}
		public notations createDoubleTongue() {
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			technical.Items[0] = new emptyplacement();
			technical.ItemsElementName[0] = ItemsChoiceType3.doubletongue;
			notations.Items[0] = technical;
			return notations;
		}
		public notations createTripleTongue() {
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			technical.Items[0] = new emptyplacement();
			technical.ItemsElementName[0] = ItemsChoiceType3.tripletongue;
			notations.Items[0] = technical;
			return notations;
		}
		public notations createSnapPizzicato() {
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			technical.Items[0] = new emptyplacement();
			technical.ItemsElementName[0] = ItemsChoiceType3.snappizzicato;
			notations.Items[0] = technical;
			return notations;
		}
		/// <summary>
		/// The harmonic uses its own object type with default fields.
		/// </summary>
		public notations createHarmonic() {
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			technical.Items[0] = new harmonic();
			technical.ItemsElementName[0] = ItemsChoiceType3.harmonic;
			notations.Items[0] = technical;
			return notations;
		}

		/// <summary>
		/// The finger text is stored as given.
		/// </summary>
		public notations createFingering(string fingerN) {
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			fingering fin = new fingering();
			fin.Value = fingerN;
			technical.Items[0] = fin;
			technical.ItemsElementName[0] = ItemsChoiceType3.fingering;
			notations.Items[0] = technical;
			return notations;
		}

		/// <summary>
		/// The text is stored unchanged, unlike createTechnical, which adds 1 to the string index.
		/// </summary>
		public notations createString(string fingerN) {
			notations notations = new notations();
			notations.Items = new object[1];

			technical technical = new technical();
			technical.Items = new object[1];
			technical.ItemsElementName = new ItemsChoiceType3[1];
			@string stringN = new @string();
			stringN.Value = fingerN;
			technical.Items[0] = stringN;
			technical.ItemsElementName[0] = ItemsChoiceType3.@string;
			notations.Items[0] = technical;
			return notations;
		}

		/* ORNAMENTS */
		public notations createTremolo1() {
			// Single-note tremolos with type single; the four builders write the value text "1" to
			// "4".
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[1];
			tremolo newTremolo = new tremolo();
			newTremolo.type = startstopsingle.single;
			newTremolo.Value = "1";
			ornaments.Items[0] = newTremolo;
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			ornaments.ItemsElementName[0] = ItemsChoiceType2.tremolo;
			notations.Items[0] = ornaments;
			return notations;
		}
		public notations createTremolo2() {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[1];
			tremolo newTremolo = new tremolo();
			newTremolo.type = startstopsingle.single;
			newTremolo.Value = "2";
			ornaments.Items[0] = newTremolo;
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			ornaments.ItemsElementName[0] = ItemsChoiceType2.tremolo;
			notations.Items[0] = ornaments;
			return notations;
		}
		public notations createTremolo3() {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[1];
			tremolo newTremolo = new tremolo();
			newTremolo.type = startstopsingle.single;
			newTremolo.Value = "3";
			ornaments.Items[0] = newTremolo;
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			ornaments.ItemsElementName[0] = ItemsChoiceType2.tremolo;
			notations.Items[0] = ornaments;
			return notations;
		}
		public notations createTremolo4() {
			notations notations = new notations();
			notations.Items = new object[1];

			ornaments ornaments = new ornaments();
			ornaments.Items = new object[1];
			tremolo newTremolo = new tremolo();
			newTremolo.type = startstopsingle.single;
			newTremolo.Value = "4";
			ornaments.Items[0] = newTremolo;
			ornaments.ItemsElementName = new ItemsChoiceType2[1];
			ornaments.ItemsElementName[0] = ItemsChoiceType2.tremolo;
			notations.Items[0] = ornaments;
			return notations;
		}

		/* ARPEGIATE */
		public notations createArpegiate(updown? updownDir) {
			// The direction is set only when a value is given; otherwise it stays unset.
			notations notations = new notations();
			notations.Items = new object[1];

			arpeggiate ar = new arpeggiate();
			if (updownDir != null && updownDir.HasValue) {
				ar.direction = updownDir.Value;
			}
			notations.Items[0] = ar;

			return notations;
		}

		/* NOTE */
		public note createGraceNote(pitch pitch01, notetypevalue typeValue, bool slash) {
			// Grace note in voice 1 with the given type and stem up. setPitch inserts the pitch
			// after any grace entry already in the items. No duration entry is added.
			note note = new note();
			note.setGraceNote(true, slash);
			note.voice = "1";
			notetype typeClass = new notetype();
			typeClass.Value = typeValue;
			note.type = typeClass;
			setPitch(note, pitch01, null);
			stem stem1 = new stem();
			stem1.Value = stemvalue.up;
			note.stem = stem1;
			return note;
		}

		/* LYRIC */
		public lyric createLyric(string text) {
			// Lyric number 1 holding syllabic single followed by the text, with both parallel
			// arrays in that order.
			textelementdata txt = new textelementdata();
			txt.Value = text;
			lyric lyric = new lyric();
			lyric.number = "1";
			lyric.Items = new object[2];
			lyric.Items[0] = syllabic.single;
			lyric.Items[1] = txt;
			lyric.ItemsElementName = new ItemsChoiceType6[2];
			lyric.ItemsElementName[0] = ItemsChoiceType6.syllabic;
			lyric.ItemsElementName[1] = ItemsChoiceType6.text;

			return lyric;
		}

		/* BREAK */
		public direction createSegno() {
			// Segno mark above the staff, with no sound element.
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			directiontype.Items[0] = new emptyprintstylealign();
			directiontype.ItemsElementName[0] = ItemsChoiceType7.segno;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;
			return direction;
		}

		/// <summary>
		/// Coda mark plus a sound element whose coda text is "coda". createToCoda writes the same
		/// text as tocoda.
		/// </summary>
		public direction createCoda() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			directiontype.Items[0] = new emptyprintstylealign();
			directiontype.ItemsElementName[0] = ItemsChoiceType7.coda;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.coda = "coda";
			direction.sound = sound1;
			return direction;
		}
		/// <summary>
		/// "To Coda" words with a sound tocoda value of "coda".
		/// </summary>
		public direction createToCoda() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			formattedtext textData1 = new formattedtext();
			textData1.Value = "To Coda";
			directiontype.Items[0] = textData1;
			directiontype.ItemsElementName[0] = ItemsChoiceType7.words;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.tocoda = "coda";
			direction.sound = sound1;
			return direction;
		}

		/// <summary>
		/// "Fine" words with sound fine set to "yes".
		/// </summary>
		public direction createFine() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			formattedtext textData1 = new formattedtext();
			textData1.Value = "Fine";
			directiontype.Items[0] = textData1;
			directiontype.ItemsElementName[0] = ItemsChoiceType7.words;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.fine = "yes";
			direction.sound = sound1;
			return direction;
		}

		/// <summary>
		/// Each repeat-text builder pairs a words element with a sound attribute. The D.C. forms
		/// set dacapo, and the D.S. forms set dalsegno to "segno".
		/// </summary>
		public direction createDC() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			formattedtext textData1 = new formattedtext();
			textData1.Value = "D.C.";
			directiontype.Items[0] = textData1;
			directiontype.ItemsElementName[0] = ItemsChoiceType7.words;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.dacapo = yesno.yes;
			direction.sound = sound1;
			return direction;
		}

		public direction createDS() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			formattedtext textData1 = new formattedtext();
			textData1.Value = "D.S.";
			directiontype.Items[0] = textData1;
			directiontype.ItemsElementName[0] = ItemsChoiceType7.words;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.dalsegno = "segno";
			direction.sound = sound1;
			return direction;
		}

		/// <summary>
		/// Same sound as createDC; only the words differ.
		/// </summary>
		public direction createDCAlFine() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			formattedtext textData1 = new formattedtext();
			textData1.Value = "D.C. al Fine";
			directiontype.Items[0] = textData1;
			directiontype.ItemsElementName[0] = ItemsChoiceType7.words;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.dacapo = yesno.yes;
			direction.sound = sound1;
			return direction;
		}
		/// <summary>
		/// Same sound as createDS; only the words differ.
		/// </summary>
		public direction createDSAlFine() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			formattedtext textData1 = new formattedtext();
			textData1.Value = "D.S. al Fine";
			directiontype.Items[0] = textData1;
			directiontype.ItemsElementName[0] = ItemsChoiceType7.words;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.dalsegno = "segno";
			direction.sound = sound1;
			return direction;
		}

		public direction createDCAlCoda() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			formattedtext textData1 = new formattedtext();
			textData1.Value = "D.C. al Coda";
			directiontype.Items[0] = textData1;
			directiontype.ItemsElementName[0] = ItemsChoiceType7.words;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.dacapo = yesno.yes;
			direction.sound = sound1;
			return direction;
		}

		public direction createDSAlCoda() {
			direction direction = new direction();
			direction.placement = abovebelow.above;
			directiontype directiontype = new directiontype();
			directiontype.Items = new object[1];
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			formattedtext textData1 = new formattedtext();
			textData1.Value = "D.S. al Coda";
			directiontype.Items[0] = textData1;
			directiontype.ItemsElementName[0] = ItemsChoiceType7.words;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;

			sound sound1 = new sound();
			sound1.dalsegno = "segno";
			direction.sound = sound1;

			return direction;
		}

		/* NEW SYSTEM */
		public void createNewScorePart(ScoreViewer scoreViewer, PresetInstrument presetInstrument, string trackName) {
			// Adds a new part shaped like the existing part with the most measures; on a tie, the
			// later part wins. It copies the measure count and rebuilds each measure's attributes
			// for the preset, with one whole-measure rest per staff; notes are not copied. With no
			// parts, 20 measures of 4/4 at 480 divisions are made. The part and its header are
			// appended to score.part and partlist, and partlist must already exist.
			scorepartwisePart partHeaderToCopy = null;
			int maxMeasureCount = 0;
			if (scoreViewer.getScore().part != null) {
				for (int i = 0; i < scoreViewer.getScore().part.Length; i++) {
					// Parts with null measures are skipped.
					if (scoreViewer.getScore().part[i].measure != null && scoreViewer.getScore().part[i].measure.Length >= maxMeasureCount) {
						partHeaderToCopy = scoreViewer.getScore().part[i];
						maxMeasureCount = scoreViewer.getScore().part[i].measure.Length;
					}
				}
			}

			// The reference part's transpose, whose chromatic value converts the copied key
			// signatures below.
			transpose transposeReview = dataReader.getTranspose(partHeaderToCopy);

			// The new part number is the first free id above the part count; see getIndexPart.
			int indexNextPart = getIndexPart(scoreViewer.getScore());
			scorepartwisePart scorePartwisePart = createPart(indexNextPart);
			int nMeasures = 20;
			if (partHeaderToCopy != null && partHeaderToCopy.measure != null) {
				nMeasures = partHeaderToCopy.measure.Length;
			}
			scorePartwisePart.measure = new scorepartwisePartMeasure[nMeasures];
			scorepart scorePartHeader = createScorePart(indexNextPart, presetInstrument.NameInEnglish);
			scorePartHeader.midiinstrument[0].midiprogram = "" + presetInstrument.Program;
			scorePartHeader.midiinstrument[0].midibank = "" + 1;
			// Program 128 marks the drum preset. The single MIDI instrument is dropped and the
			// full percussion set added, with its first entry set to program 1 and bank 128.
			if (presetInstrument.Program == 128) {
				scorePartHeader.midiinstrument = new midiinstrument[0];
				addAllPercussions(scorePartHeader);
				if (scorePartHeader.midiinstrument.Length > 0) {
					scorePartHeader.midiinstrument[0].midiprogram = "1";
					scorePartHeader.midiinstrument[0].midibank = "128";
				}
			}
			// Overwrites the "Part<id>" name set by createScorePart.
			scorePartHeader.partname = new partname();
			scorePartHeader.partname.Value = trackName;
			//criando cada measure
			double divisions = 480;
			// divisions and duration carry across measures: a divisions or time change in one
			// copied measure keeps applying to later ones. duration starts as one 4/4 measure at
			// 480 divisions, which is 1920.
			double duration = 480 * 4;
			// Only the first rebuilt attributes element gets the preset's clefs, staves, staff
			// details and transpose.
			bool wasAttributesAdded = false;
			for (int i = 0; i < nMeasures; i++) {
				scorepartwisePartMeasure measureCopied = null;
				if (partHeaderToCopy != null) {
					measureCopied = partHeaderToCopy.measure[i];
				}
				scorePartwisePart.measure[i] = createMeasure(i + 1);
				List<object> measureItems = new List<object>();
				// Each measure's rests default to the measure length carried over from earlier
				// measures.
				double durationForward = duration;
				if (measureCopied != null && measureCopied.Items != null) {
					// dur is the cursor position in the copied measure, in 480-per-quarter units,
					// and durNote is the length of the note being passed over.
					double dur = 0;
					double durNote = 0;
					double durMax = 0;
					foreach (object item in measureCopied.Items) {
						if (item.GetType() == typeof(note)) {
							note note1 = (note)item;
							// setRestMeasure is called on the reference part's own note objects,
							// so whatever it changes, it changes there.
							note1.setRestMeasure(yesno.no);
							// A non-chord note first moves the cursor past the previous note;
							// chord notes share the previous note's time.
							if (!note1.hasChord()) {
								dur += durNote;
								durNote = 0;
								if (note1.getDuration() != null) {
									durNote = getDivisionEquivalent((double)note1.getDuration(), divisions);
								}
							}
						}
						if (item.GetType() == typeof(attributes)) {
							dur += durNote;
							durNote = 0;
							attributes attributes = (attributes)item;
							if (attributes.divisionsSpecified) {
								divisions = (double)attributes.divisions;
							}

							// Keys whose number is 1 are transposed by the reference part's
							// chromatic value, then copied once per preset clef and numbered 1, 2
							// and so on. Keys with other numbers are dropped.
							List<key> keyList = new List<key>();
							if (attributes.key != null) {
								foreach (key key in attributes.key) {
									key transposedKey = key;
									if (transposeReview != null) {
										transposedKey = getTransposedKey(key, (int)transposeReview.chromatic);
									}
									if (transposedKey.getNumberInt() == 1) {
										for (int keyI = 0; keyI < presetInstrument.Clefs.Count; keyI++) {
											key keyN = (key)transposedKey.Clone();
											keyN.number = "" + (keyI + 1);
											keyList.Add(keyN);
										}
									}
								}
							}
							// Time signatures follow the same one-copy-per-clef rule. The last one
							// seen, whatever its number, sets the measure length: 3/4 at 480
							// divisions gives 3 × 1920 / 4 = 1440.
							List<time> timeList = new List<time>();
							if (attributes.time != null) {
								time time1 = null;
								foreach (time time in attributes.time) {
									time1 = time;
									if (time.getNumberInt() == 1) {
										for (int timeI = 0; timeI < presetInstrument.Clefs.Count; timeI++) {
											time time0 = (time)time.Clone();
											time0.number = "" + (timeI + 1);
											timeList.Add(time0);
										}
									}
								}
								if (time1 != null && time1.beatType != null && time1.beats != null &&
									time1.beatType.Length > 0 && time1.beats.Length > 0) {
									int beatType = int.Parse(time1.beatType[0]);
									int beats = int.Parse(time1.beats[0]);
									duration = beats * (divisions * 4) / beatType;
									// Only a time change before any elapsed time resizes this
									// measure's rests; a later one affects only the following
									// measures.
									if (dur == 0) {
										durationForward = duration;
									}
								}
							}
							attributes newAttributes = new attributes();
							// The first attributes seen in any measure become the full initial
							// attributes; later ones carry only time and key.
							if (!wasAttributesAdded) {
								wasAttributesAdded = true;
								newAttributes = createFirstAttributes(presetInstrument, (decimal)divisions);
							}
							if (timeList.Count > 0) {
								newAttributes.time = timeList.ToArray();
							}
							if (keyList.Count > 0) {
								newAttributes.key = keyList.ToArray();
								for (int ki = 0; ki < newAttributes.key.Length; ki++) {
									// Keys are then shifted by the negated chromatic of the
									// preset's transpose, so a chromatic of -2 moves them +2
									// semitones.
									if (presetInstrument.Transpose != null) {
										newAttributes.key[ki] = getTransposedKey(newAttributes.key[ki], -(int)presetInstrument.Transpose.chromatic);
									}
								}
							}
							measureItems.Add(newAttributes);
						}
						if (item.GetType() == typeof(backup)) {
							backup backupCopied = (backup)item;
							// Backup moves the cursor back and forward moves it on, both converted
							// to 480 per quarter like note durations.
							dur -= getDivisionEquivalent((double)backupCopied.duration, divisions);
						}
						if (item.GetType() == typeof(forward)) {
							forward forwardCopied = (forward)item;
							dur += getDivisionEquivalent((double)forwardCopied.duration, divisions);
						}
						durMax = Math.Max(durMax, dur + durNote);
					}
				}
				// Every measure gets a rest on staff 1, voice 1, lasting the measure length. A
				// preset with exactly two clefs adds a backup of the same length and a second rest
				// on staff 2, voice 5.
				note note = createNoteRest(1);
				note.staff = "1";
				setDuration(note, (decimal)durationForward, null);
				measureItems.Add(note);
				if (presetInstrument.Clefs.Count == 2) {
					backup backup = new backup();
					backup.duration = (decimal)durationForward;
					measureItems.Add(backup);
					note note1 = createNoteRest(5);
					note1.staff = "2";
					setDuration(note1, (decimal)durationForward, null);
					measureItems.Add(note1);
				}
				scorePartwisePart.measure[i].Items = measureItems.ToArray();
			}
			// The last measure gets a light-heavy right barline, so the new part needs at least
			// one measure.
			List<object> itemsListMe = new List<object>(scorePartwisePart.measure[scorePartwisePart.measure.Length - 1].Items);
			itemsListMe.Add(createBarlineRigth());
			scorePartwisePart.measure[scorePartwisePart.measure.Length - 1].Items = itemsListMe.ToArray();

			// score.part may be null for an empty score, but partlist must already exist; only its
			// Items may be null.
			if (scoreViewer.getScore().part == null) {
				scoreViewer.getScore().part = new scorepartwisePart[0];
			}
			List<scorepartwisePart> itemsListPart = new List<scorepartwisePart>(scoreViewer.getScore().part);
			itemsListPart.Add(scorePartwisePart);
			scoreViewer.getScore().part = itemsListPart.ToArray();

			if (scoreViewer.getScore().partlist.Items == null) {
				scoreViewer.getScore().partlist.Items = new object[0];
			}
			List<System.Object> itemsListPartList = new List<System.Object>(scoreViewer.getScore().partlist.Items);
			itemsListPartList.Add(scorePartHeader);
			scoreViewer.getScore().partlist.Items = itemsListPartList.ToArray();
		}
		/// <summary>
		/// Looks for the first id "P&lt;n&gt;", with n above the part count, that no part uses yet.
		/// When score.part is null, the index is 1.
		/// </summary>
		private int getIndexPart(scorepartwise score) {
			int index = 1;
			if (score.part != null) {
				index = score.part.Length;
				bool repeatCycle = true;
				// Example: parts P1, P2 and P4 give a start of 3. The loop tries 4, finds it
				// taken, tries 5 and returns 5.
				while (repeatCycle) {
					index++;
					repeatCycle = false;
					for (int i = 0; i < score.part.Length; i++) {
						if (score.part[i].id.Equals(getScorePartId(index))) {
							repeatCycle = true;
						}
					}
				}
			}
			return index;
		}
		/// <summary>
		/// staves is set to the preset's clef count. A preset transpose goes in as a one-element
		/// array; without one, transpose stays unset.
		/// </summary>
		private attributes createFirstAttributes(PresetInstrument presetInstrument, decimal divisions) {
			attributes attributes = new attributes();
			attributes.divisions = divisions;
			attributes.clef = presetInstrument.Clefs.ToArray();
			attributes.staves = "" + presetInstrument.Clefs.ToArray().Length;
			attributes.staffdetails = presetInstrument.StaffDetails;
			transpose transpose0 = presetInstrument.Transpose;
			if (transpose0 != null) {
				List<transpose> transposeList = new List<transpose>();
				transposeList.Add(transpose0);
				attributes.transpose = transposeList.ToArray();
			}
			return attributes;
		}
		public staffdetails createStaffDetails(int stringsN) {
			staffdetails staffdetails = new staffdetails();
			staffdetails.stafflines = "" + stringsN;
			stafftuning stafftuning = new stafftuning();
			stafftuning.line = "" + 1;
			stafftuning.tuningstep = step.E;
			stafftuning.tuningoctave = "" + 2;
			stafftuning stafftuning1 = new stafftuning();
			stafftuning1.line = "" + 2;
			stafftuning1.tuningstep = step.A;
			stafftuning1.tuningoctave = "" + 2;
			stafftuning stafftuning2 = new stafftuning();
			stafftuning2.line = "" + 3;
			stafftuning2.tuningstep = step.D;
			stafftuning2.tuningoctave = "" + 3;
			stafftuning stafftuning3 = new stafftuning();
			stafftuning3.line = "" + 4;
			stafftuning3.tuningstep = step.G;
			stafftuning3.tuningoctave = "" + 3;
			stafftuning stafftuning4 = new stafftuning();
			stafftuning4.line = "" + 5;
			stafftuning4.tuningstep = step.B;
			stafftuning4.tuningoctave = "" + 3;
			stafftuning stafftuning5 = new stafftuning();
			stafftuning5.line = "" + 6;
			stafftuning5.tuningstep = step.E;
			stafftuning5.tuningoctave = "" + 4;

			staffdetails.stafftuning = new stafftuning[stringsN];
			if (stringsN >= 1) {
				staffdetails.stafftuning[0] = stafftuning;
			}
			if (stringsN >= 2) {
				staffdetails.stafftuning[1] = stafftuning1;
			}
			if (stringsN >= 3) {
				staffdetails.stafftuning[2] = stafftuning2;
			}
			if (stringsN >= 4) {
				staffdetails.stafftuning[3] = stafftuning3;
			}
			if (stringsN >= 5) {
				staffdetails.stafftuning[4] = stafftuning4;
			}
			if (stringsN >= 6) {
				staffdetails.stafftuning[5] = stafftuning5;
			}
			return staffdetails;
		}
		public staffdetails createBanjoStaffDetails(int stringsN) {
			staffdetails staffdetails = new staffdetails();
			staffdetails.stafflines = "" + stringsN;
			stafftuning stafftuning = new stafftuning();
			stafftuning.line = "" + 1;
			stafftuning.tuningstep = step.G;
			stafftuning.tuningoctave = "" + 4;
			stafftuning stafftuning1 = new stafftuning();
			stafftuning1.line = "" + 2;
			stafftuning1.tuningstep = step.D;
			stafftuning1.tuningoctave = "" + 3;
			stafftuning stafftuning2 = new stafftuning();
			stafftuning2.line = "" + 3;
			stafftuning2.tuningstep = step.G;
			stafftuning2.tuningoctave = "" + 3;
			stafftuning stafftuning3 = new stafftuning();
			stafftuning3.line = "" + 4;
			stafftuning3.tuningstep = step.B;
			stafftuning3.tuningoctave = "" + 3;
			stafftuning stafftuning4 = new stafftuning();
			stafftuning4.line = "" + 5;
			stafftuning4.tuningstep = step.D;
			stafftuning4.tuningoctave = "" + 4;

			staffdetails.stafftuning = new stafftuning[stringsN];
			if (stringsN >= 1) {
				staffdetails.stafftuning[0] = stafftuning;
			}
			if (stringsN >= 2) {
				staffdetails.stafftuning[1] = stafftuning1;
			}
			if (stringsN >= 3) {
				staffdetails.stafftuning[2] = stafftuning2;
			}
			if (stringsN >= 4) {
				staffdetails.stafftuning[3] = stafftuning3;
			}
			if (stringsN >= 5) {
				staffdetails.stafftuning[4] = stafftuning4;
			}
			return staffdetails;
		}

		public staffdetails createUkuleleStaffDetails(int stringsN) {
			staffdetails staffdetails = new staffdetails();
			staffdetails.stafflines = "" + stringsN;
			stafftuning stafftuning = new stafftuning();
			stafftuning.line = "" + 1;
			stafftuning.tuningstep = step.G;
			stafftuning.tuningoctave = "" + 4;
			stafftuning stafftuning1 = new stafftuning();
			stafftuning1.line = "" + 2;
			stafftuning1.tuningstep = step.C;
			stafftuning1.tuningoctave = "" + 4;
			stafftuning stafftuning2 = new stafftuning();
			stafftuning2.line = "" + 3;
			stafftuning2.tuningstep = step.E;
			stafftuning2.tuningoctave = "" + 4;
			stafftuning stafftuning3 = new stafftuning();
			stafftuning3.line = "" + 4;
			stafftuning3.tuningstep = step.A;
			stafftuning3.tuningoctave = "" + 4;

			staffdetails.stafftuning = new stafftuning[stringsN];
			if (stringsN >= 1) {
				staffdetails.stafftuning[0] = stafftuning;
			}
			if (stringsN >= 2) {
				staffdetails.stafftuning[1] = stafftuning1;
			}
			if (stringsN >= 3) {
				staffdetails.stafftuning[2] = stafftuning2;
			}
			if (stringsN >= 4) {
				staffdetails.stafftuning[3] = stafftuning3;
			}
			return staffdetails;
		}
		/// <summary>
		/// Rescales a length from curDivisions per quarter to 480 per quarter: 240 at 240 divisions
		/// gives 480, and 960 at 960 also gives 480.
		/// </summary>
		private double getDivisionEquivalent(double divisionsToConvert, double curDivisions) {
			return convertDivisions(divisionsToConvert, curDivisions);
		}
		private double convertDivisions(double divisionsToConvert, double curDivisions) {
			return ((divisionsToConvert * 480) / curDivisions);
		}
		/// <summary>
		/// Copies only these seven fields into a new clef object, so changing the copy leaves the
		/// source clef alone.
		/// </summary>
		public clef copyClef(clef clef) {
			clef clef1 = new clef();
			clef1.line = clef.line;
			clef1.defaultx = clef.defaultx;
			clef1.defaulty = clef.defaulty;
			clef1.number = clef.number;
			clef1.sign = clef.sign;
			clef1.size = clef.size;
			clef1.clefoctavechange = clef.clefoctavechange;
			return clef1;
		}
		/// <summary>
		/// Removes the first partlist header and the first part whose id matches. If the removed
		/// part was first in score.part and others remain, its repeat symbols, the given tempos and
		/// its endings move onto the new first part. An unknown id leaves both lists unchanged.
		/// partlist.Items and score.part must not be null.
		/// </summary>
		public void deleteTrack(List<direction> tempos, scorepartwise score, string id) {
			scorepart scorePartDeleted = null;
			int indexOfScorePartPartlist = -1;
			int indexOfScorePartPart = -1;
			List<Object> scorepartPartList = new List<Object>(score.partlist.Items);
			for (int i = 0; i < scorepartPartList.Count; i++) {
				if (scorepartPartList[i].GetType() == typeof(scorepart)) {
					scorepart scorepart1 = (scorepart)scorepartPartList[i];
					if (scorepart1.id != null && scorepart1.id.Equals(id)) {
						indexOfScorePartPartlist = i;
						scorePartDeleted = (scorepart)scorepartPartList[i];
						scorepartPartList.RemoveAt(i);
						break;
					}
				}
			}
			scorepartwisePart scorePartwisePart = null;
			List<scorepartwisePart> scorepartwisePartList = new List<scorepartwisePart>(score.part);
			for (int i = 0; i < scorepartwisePartList.Count; i++) {
				if (scorepartwisePartList[i].id != null && scorepartwisePartList[i].id.Equals(id)) {
					scorePartwisePart = scorepartwisePartList[i];
					indexOfScorePartPart = i;
					scorepartwisePartList.RemoveAt(i);
					break;
				}
			}
			if (indexOfScorePartPart == 0) {
				if (scorePartwisePart != null && scorepartwisePartList.Count > 0) {
					List<direction> repeatSymbols = dataReader.getRepeatSymbols(scorePartwisePart);
					List<barline> endingSymbols = dataReader.getEndings(scorePartwisePart);
					// This runs only when at least one part remains.
					saveDirectionsOnFirstTrack(scorepartwisePartList[0], repeatSymbols);
					saveDirectionsOnFirstTrack(scorepartwisePartList[0], tempos);
					saveEndingsOnFirstTrack(scorepartwisePartList[0], endingSymbols);
				}
			}
			score.partlist.Items = scorepartPartList.ToArray();
			score.part = scorepartwisePartList.ToArray();
		}
		/// <summary>
		/// Moves each ending barline onto the same measure of firstTrack, using barline.measureN as
		/// a zero-based index. A stop ending merges into a barline after the last note, or a clone
		/// is appended. Other endings merge into a barline before the first note, or a clone is
		/// inserted at the front.
		/// </summary>
		public void saveEndingsOnFirstTrack(scorepartwisePart firstTrack, List<barline> endings) {
			foreach (barline barline in endings) {
				int measure0 = barline.measureN;
				if (firstTrack.measure != null) {
					scorepartwisePartMeasure scorepartwisePartMeasure = firstTrack.measure[measure0];
					if (scorepartwisePartMeasure.Items != null) {
						List<object> itemsList = new List<object>(scorepartwisePartMeasure.Items);
						//terminou fisicamente
						if (barline.ending.type == startstopdiscontinue.stop) {
							barline barLineFromPrevious = null;
							// Walking back from the end and stopping at the first note leaves
							// barLineFromPrevious at the barline nearest that note.
							for (int i = itemsList.Count - 1; i >= 0; i--) {
								Object curObj = itemsList[i];
								if (curObj.GetType() == typeof(note)) {
									break;
								} else if (curObj.GetType() == typeof(barline)) {
									barLineFromPrevious = (barline)curObj;
								}
							}
							//funciona se tem duas barlines - casos: volta-segue-ps e fine-ps
							if (barLineFromPrevious != null) {
								// The merge moves the ending, segno and coda fields onto the
								// existing barline and clears them on the source.
								replaceEndingInformation(barLineFromPrevious, barline);
							} else {
								barline barlineClone = (barline)barline.Clone();
								// The clone goes at the very end.
								itemsList.Add(barlineClone);
							}
						} else {
							barline barLineFromPrevious = null;
							// Walking forward and stopping at the first note leaves
							// barLineFromPrevious at the barline nearest that note.
							for (int i = 0; i < itemsList.Count; i++) {
								Object curObj = itemsList[i];
								if (curObj.GetType() == typeof(note)) {
									break;
								} else if (curObj.GetType() == typeof(barline)) {
									barLineFromPrevious = (barline)curObj;
								}
							}
							if (barLineFromPrevious != null) {
								replaceEndingInformation(barLineFromPrevious, barline);
							} else {
								barline barlineClone = (barline)barline.Clone();
								itemsList.Insert(0, barlineClone);
							}
						}
						scorepartwisePartMeasure.Items = itemsList.ToArray();
					}
				}
			}
		}
		/// <summary>
		/// Only non-null fields overwrite the target, so it keeps its own values where the source
		/// had none. All five fields are then cleared on the source barline.
		/// </summary>
		private void replaceEndingInformation(barline barline0, barline curBarline) {
			if (curBarline.ending != null) {
				barline0.ending = curBarline.ending;
			}
			if (curBarline.segno != null) {
				barline0.segno = curBarline.segno;
			}
			if (curBarline.segno1 != null) {
				barline0.segno1 = curBarline.segno1;
			}
			if (curBarline.coda != null) {
				barline0.coda = curBarline.coda;
			}
			if (curBarline.coda1 != null) {
				barline0.coda1 = curBarline.coda1;
			}
			curBarline.ending = null;
			curBarline.segno = null;
			curBarline.segno1 = null;
			curBarline.coda = null;
			curBarline.coda1 = null;
		}
		/// <summary>
		/// Puts each direction in firstTrack's measure at index sound.measureN, as close as
		/// possible to its offset sound.durAcumuladaInMeasure. Candidates are the slot before each
		/// normal non-chord note that has a duration, plus the end of the measure. The closest
		/// wins, the earliest on ties. A gap is bridged by a forward or backup before the direction
		/// and the opposite move after it. Each direction needs a non-null sound.
		/// </summary>
		public void saveDirectionsOnFirstTrack(scorepartwisePart firstTrack, List<direction> tempos) {
			foreach (direction direction in tempos) {
				//direction -> measure;
				decimal keepAcumulatedDuration = 0;
				// keepAcumulatedDuration is the start time of the current note. The note's length,
				// held in durAcumInMeasureTemp, is added once the next event is reached.
				decimal durAcumInMeasureTemp = 0;                               // Variable that helps in comparing duration values
				int indexToSend = -1;                                           // The the index to send the tempo in measure
				decimal minimumDur = 0;                                         // Minimum duration to check
				decimal durRemainToPutInBF = 0;                                 // Duration remain to put in backward or forward
				scorepartwisePartMeasure curMeasureCopy = firstTrack.measure[direction.sound.measureN];
				if (curMeasureCopy.Items != null) {
					for (int oj2 = 0; oj2 < curMeasureCopy.Items.Length; oj2++) {
						Object curObjCopy = curMeasureCopy.Items[oj2];
						if (dataReader.isNormalNote(curObjCopy)) {
							note note = (note)curObjCopy;
							if (note.getDuration() != null && !note.hasChord()) {
								if (durAcumInMeasureTemp > 0) {
									keepAcumulatedDuration += durAcumInMeasureTemp;
									durAcumInMeasureTemp = 0;
								}
								durAcumInMeasureTemp = (decimal)note.getDuration();

								// With two 480 notes and offset 480, the first note is 480 away at
								// index 0 and the second starts at 480, 0 away. The direction goes
								// straight before the second note, with no forward or backup.
								decimal a1 = Math.Abs((decimal)direction.sound.durAcumuladaInMeasure - keepAcumulatedDuration);
								if (a1 < minimumDur || indexToSend == -1) {
									durRemainToPutInBF = (decimal)direction.sound.durAcumuladaInMeasure - keepAcumulatedDuration;
									minimumDur = a1;
									indexToSend = oj2;
								}
							}
						} else if (curObjCopy.GetType() == typeof(backup)) {
							if (durAcumInMeasureTemp > 0) {
								keepAcumulatedDuration += durAcumInMeasureTemp;
								durAcumInMeasureTemp = 0;
							}
							backup copiedBackup0 = (backup)curObjCopy;
							keepAcumulatedDuration -= copiedBackup0.duration;
						} else if (curObjCopy.GetType() == typeof(forward)) {
							if (durAcumInMeasureTemp > 0) {
								keepAcumulatedDuration += durAcumInMeasureTemp;
								durAcumInMeasureTemp = 0;
							}
							forward copiedForward0 = (forward)curObjCopy;
							keepAcumulatedDuration += copiedForward0.duration;
						}
						// After the last item, the end of the measure is also a candidate, so an
						// offset past all notes lands at the end.
						if (oj2 + 1 == curMeasureCopy.Items.Length) {
							keepAcumulatedDuration += durAcumInMeasureTemp;
							durAcumInMeasureTemp = 0;

							decimal a1 = Math.Abs((decimal)direction.sound.durAcumuladaInMeasure - keepAcumulatedDuration);
							if (a1 < minimumDur || indexToSend == -1) {
								durRemainToPutInBF = (decimal)direction.sound.durAcumuladaInMeasure - keepAcumulatedDuration;
								minimumDur = a1;
								indexToSend = oj2 + 1;
							}
						}
					}

					List<object> items = new List<object>(curMeasureCopy.Items);
					// With one 960 note and offset 480, the best index is 0 with 480 remaining.
					// The items become forward 480, direction, backup 480, note.
					if (durRemainToPutInBF != 0) {
						items.Insert(indexToSend, getBackwardForward((double)durRemainToPutInBF));
						indexToSend++;
						durRemainToPutInBF *= -1;
					}
					items.Insert(indexToSend, direction);
					indexToSend++;
					if (durRemainToPutInBF != 0) {
						items.Insert(indexToSend, getBackwardForward((double)durRemainToPutInBF));
					}
					curMeasureCopy.Items = items.ToArray();
				}
			}
		}
		/// <summary>
		/// A negative length gives a backup and a positive one a forward, both holding the absolute
		/// value passed through float. Zero gives null, which saveDirectionsOnFirstTrack avoids by
		/// checking for zero first.
		/// </summary>
		private object getBackwardForward(double duration) {
			if (duration < 0) {
				backup backw = new backup();
				backw.duration = (decimal)MathF.Abs((float)duration);
				return backw;
			} else if (duration > 0) {
				forward forw = new forward();
				forw.duration = (decimal)MathF.Abs((float)duration);
				return forw;
			}
			return null;
		}
		/// <summary>
		/// Light-heavy bar style on the right side; createNewScorePart closes the last measure with
		/// it.
		/// </summary>
		public barline createBarlineRigth() {
			barline barline = new barline();
			barline.location = rightleftmiddle.right;
			barstylecolor t = new barstylecolor();
			t.Value = barstyle.lightheavy;
			barline.barstyle = t;
			return barline;
		}
		/// <summary>
		/// Five credits in fixed order: title, subtitle, composer, lyricist, rights. Null strings
		/// are stored as given.
		/// </summary>
		public credit[] createCredits(string title, string subTitle, string composer, string poet, string copyright) {
			credit[] credit = new credit[5];
			credit[0] = createTitle(title);
			credit[1] = createSubTitle(subTitle);
			credit[2] = createComposer(composer);
			credit[3] = createPoet(poet);
			credit[4] = createCopyright(copyright);
			return credit;
		}
		/// <summary>
		/// A new identification with a single rights entry. encoding is left unset, unlike in
		/// setSoftware.
		/// </summary>
		public identification createIdentification(string copyright) {
			identification identification = new identification();
			identification.rights = new typedtext[1];
			typedtext aux = new typedtext();
			aux.Value = copyright;
			identification.rights[0] = aux;
			return identification;
		}
		/// <summary>
		/// Each credit builder sets one credit type string and one formatted-text item.
		/// </summary>
		public credit createTitle(string title) {
			credit credit = new credit();
			credit.credittype = new string[1];
			credit.credittype[0] = "title";
			credit.Items = new object[1];
			formattedtext f = new formattedtext();
			f.Value = title;
			credit.Items[0] = f;
			return credit;
		}
		public credit createSubTitle(string subTitle) {
			credit credit = new credit();
			credit.credittype = new string[1];
			credit.credittype[0] = "subtitle";
			credit.Items = new object[1];
			formattedtext f = new formattedtext();
			f.Value = subTitle;
			credit.Items[0] = f;
			return credit;
		}
		public credit createComposer(string composer) {
			credit credit = new credit();
			credit.credittype = new string[1];
			credit.credittype[0] = "composer";
			credit.Items = new object[1];
			formattedtext f = new formattedtext();
			f.Value = composer;
			credit.Items[0] = f;
			return credit;
		}
		public credit createPoet(string poet) {
			credit credit = new credit();
			credit.credittype = new string[1];
			credit.credittype[0] = "lyricist";
			credit.Items = new object[1];
			formattedtext f = new formattedtext();
			f.Value = poet;
			credit.Items[0] = f;
			return credit;
		}
		public credit createCopyright(string copyright) {
			credit credit = new credit();
			credit.credittype = new string[1];
			credit.credittype[0] = "rights";
			credit.Items = new object[1];
			formattedtext f = new formattedtext();
			f.Value = copyright;
			credit.Items[0] = f;
			return credit;
		}

		/*===============================================================*/
		public List<PresetInstrument> getInstrumentsListPresetNewScore(TranslateExtension translateExt) {
			// Each entry pairs a translated name and a MIDI program with the staff details, clefs
			// and transpose found by the same index, plus the English name. The list is sorted
			// with the default comparer, so its final order comes from PresetInstrument's
			// comparison, not from this listing.
			List<PresetInstrument> listInstruments = new List<PresetInstrument>();
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Accordion"), 22, getStaffDetails(0), getClefList(0), getTranspose(0), translateExt.translateEnglish("Accordion"))); //Acordeão
			listInstruments.Add(new PresetInstrument(translateExt.transltR("AcousticBass"), 33, getStaffDetails(1), getClefList(1), getTranspose(1), translateExt.translateEnglish("AcousticBass"))); //Baixo Acústico
			listInstruments.Add(new PresetInstrument(translateExt.transltR("AcousticGuitar"), 26, getStaffDetails(2), getClefList(2), getTranspose(2), translateExt.translateEnglish("AcousticGuitar"))); //Guitarra Acústica
			listInstruments.Add(new PresetInstrument(translateExt.transltR("AcousticGuitarTAB"), 26, getStaffDetails(3), getClefList(3), getTranspose(3), translateExt.translateEnglish("AcousticGuitarTAB"))); //Guitarra Acústica TAB
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Alto"), 53, getStaffDetails(4), getClefList(4), getTranspose(4), translateExt.translateEnglish("Alto"))); //Contralto
			listInstruments.Add(new PresetInstrument(translateExt.transltR("AltoSaxophone"), 66, getStaffDetails(5), getClefList(5), getTranspose(5), translateExt.translateEnglish("AltoSaxophone"))); //Saxofone Alto
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Banjo"), 106, getStaffDetails(6), getClefList(6), getTranspose(6), translateExt.translateEnglish("Banjo"))); //Banjo
			listInstruments.Add(new PresetInstrument(translateExt.transltR("BanjoTAB"), 106, getStaffDetails(7), getClefList(7), getTranspose(7), translateExt.translateEnglish("BanjoTAB"))); //Banjo TAB
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Baritone"), 53, getStaffDetails(8), getClefList(8), getTranspose(8), translateExt.translateEnglish("Baritone"))); //Baritono
			listInstruments.Add(new PresetInstrument(translateExt.transltR("BaritoneSaxophone"), 68, getStaffDetails(9), getClefList(9), getTranspose(9), translateExt.translateEnglish("BaritoneSaxophone"))); //Saxofone Barítono
			listInstruments.Add(new PresetInstrument(translateExt.transltR("BassClarinet"), 72, getStaffDetails(11), getClefList(11), getTranspose(11), translateExt.translateEnglish("BassClarinet"))); //Clarinete Baixo
			listInstruments.Add(new PresetInstrument(translateExt.transltR("BassGuitar"), 35, getStaffDetails(12), getClefList(12), getTranspose(12), translateExt.translateEnglish("BassGuitar"))); //Guitarra Baixo
			listInstruments.Add(new PresetInstrument(translateExt.transltR("BassGuitarTAB"), 35, getStaffDetails(13), getClefList(13), getTranspose(13), translateExt.translateEnglish("BassGuitarTAB"))); //Guitarra Baixo TAB
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Bassoon"), 71, getStaffDetails(14), getClefList(14), getTranspose(14), translateExt.translateEnglish("Bassoon"))); //Fagote
			listInstruments.Add(new PresetInstrument(translateExt.transltR("BbClarinet"), 72, getStaffDetails(15), getClefList(15), getTranspose(15), translateExt.translateEnglish("BbClarinet"))); //Clarinete em Sib
			listInstruments.Add(new PresetInstrument(translateExt.transltR("BbCornet"), 57, getStaffDetails(16), getClefList(16), getTranspose(16), translateExt.translateEnglish("BbCornet"))); //Cornetim em Sib
			listInstruments.Add(new PresetInstrument(translateExt.transltR("BbTrumpet"), 57, getStaffDetails(17), getClefList(17), getTranspose(17), translateExt.translateEnglish("BbTrumpet"))); //Trumpete em Sib
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Chimes"), 15, getStaffDetails(18), getClefList(18), getTranspose(18), translateExt.translateEnglish("Chimes")));  //Campanas
			listInstruments.Add(new PresetInstrument(translateExt.transltR("ClassicGuitar"), 25, getStaffDetails(19), getClefList(19), getTranspose(19), translateExt.translateEnglish("ClassicGuitar"))); //Guitarra Clássica
			listInstruments.Add(new PresetInstrument(translateExt.transltR("ClassicGuitarTAB"), 25, getStaffDetails(20), getClefList(20), getTranspose(20), translateExt.translateEnglish("ClassicGuitarTAB"))); //Guitarra Clássica TAB
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Contrabass"), 44, getStaffDetails(21), getClefList(21), getTranspose(21), translateExt.translateEnglish("Contrabass"))); //Contrabaixo
			// Program 128 makes createNewScorePart set up the percussion instruments instead of a
			// single MIDI instrument.
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Drumset"), 128, getStaffDetails(22), getClefList(22), getTranspose(22), translateExt.translateEnglish("Drumset"))); //Bateria
			listInstruments.Add(new PresetInstrument(translateExt.transltR("ElectricBass"), 34, getStaffDetails(23), getClefList(23), getTranspose(23), translateExt.translateEnglish("ElectricBass"))); //Baixo Elétrico
			listInstruments.Add(new PresetInstrument(translateExt.transltR("ElectricBassTAB"), 34, getStaffDetails(24), getClefList(24), getTranspose(24), translateExt.translateEnglish("ElectricBassTAB")));  //Baixo Elétrico TAB
			listInstruments.Add(new PresetInstrument(translateExt.transltR("ElectricBass5Str"), 34, getStaffDetails(25), getClefList(25), getTranspose(25), translateExt.translateEnglish("ElectricBass5Str"))); //Baixo Elétrico de 5 Cordas
			listInstruments.Add(new PresetInstrument(translateExt.transltR("ElectricGuitar"), 28, getStaffDetails(26), getClefList(26), getTranspose(26), translateExt.translateEnglish("ElectricGuitar"))); //Guitarra Elétrica
			listInstruments.Add(new PresetInstrument(translateExt.transltR("ElectricGuitarTAB"), 28, getStaffDetails(27), getClefList(27), getTranspose(27), translateExt.translateEnglish("ElectricGuitarTAB"))); //Guitarra Elétrica TAB
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Flute"), 74, getStaffDetails(28), getClefList(28), getTranspose(28), translateExt.translateEnglish("Flute"))); //Flauta
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Glockenspiel"), 10, getStaffDetails(29), getClefList(29), getTranspose(29), translateExt.translateEnglish("Glockenspiel")));  //Glockenspiel
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Kazoo"), 86, getStaffDetails(30), getClefList(30), getTranspose(30), translateExt.translateEnglish("Kazoo"))); //Kazoo
			listInstruments.Add(new PresetInstrument(translateExt.transltR("ManVoice"), 53, getStaffDetails(31), getClefList(31), getTranspose(31), translateExt.translateEnglish("ManVoice"))); //Voz Masculina
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Marimba"), 13, getStaffDetails(32), getClefList(32), getTranspose(32), translateExt.translateEnglish("Marimba")));  //Marimba
			listInstruments.Add(new PresetInstrument(translateExt.transltR("MezzoSoprano"), 53, getStaffDetails(33), getClefList(33), getTranspose(33), translateExt.translateEnglish("MezzoSoprano"))); //Mesosoprano
			listInstruments.Add(new PresetInstrument(translateExt.transltR("HandBells"), 113, getStaffDetails(34), getClefList(34), getTranspose(34), translateExt.translateEnglish("HandBells")));  //Campínas
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Harmonica"), 23, getStaffDetails(35), getClefList(35), getTranspose(35), translateExt.translateEnglish("Harmonica")));  //Gaita
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Harp"), 47, getStaffDetails(36), getClefList(36), getTranspose(36), translateExt.translateEnglish("Harp")));  //Harpa
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Harpsichord"), 7, getStaffDetails(37), getClefList(37), getTranspose(37), translateExt.translateEnglish("Harpsichord")));  //Cravo
			listInstruments.Add(new PresetInstrument(translateExt.transltR("HornInF"), 61, getStaffDetails(38), getClefList(38), getTranspose(38), translateExt.translateEnglish("HornInF")));  //Trompa em Fá
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Oboe"), 69, getStaffDetails(39), getClefList(39), getTranspose(39), translateExt.translateEnglish("Oboe")));  //Oboé
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Piano"), 1, getStaffDetails(40), getClefList(40), getTranspose(40), translateExt.translateEnglish("Piano")));  //Piano
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Picolo"), 73, getStaffDetails(41), getClefList(41), getTranspose(41), translateExt.translateEnglish("Picolo")));  //Flautim
			listInstruments.Add(new PresetInstrument(translateExt.transltR("PipeOrgan"), 20, getStaffDetails(42), getClefList(42), getTranspose(42), translateExt.translateEnglish("PipeOrgan"))); //Órgão
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Recorder"), 75, getStaffDetails(43), getClefList(43), getTranspose(43), translateExt.translateEnglish("Recorder"))); //Flauta Doce
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Soprano"), 53, getStaffDetails(44), getClefList(44), getTranspose(44), translateExt.translateEnglish("Soprano"))); //Soprano
			listInstruments.Add(new PresetInstrument(translateExt.transltR("SopranoSaxophone"), 65, getStaffDetails(45), getClefList(45), getTranspose(45), translateExt.translateEnglish("SopranoSaxophone")));  //Saxofone Soprano
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Tenor"), 53, getStaffDetails(46), getClefList(46), getTranspose(46), translateExt.translateEnglish("Tenor")));  //Tenor
			listInstruments.Add(new PresetInstrument(translateExt.transltR("TenorSaxophone"), 67, getStaffDetails(47), getClefList(47), getTranspose(47), translateExt.translateEnglish("TenorSaxophone")));  //Saxofone Tenor
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Timpani"), 48, getStaffDetails(48), getClefList(48), getTranspose(48), translateExt.translateEnglish("Timpani"))); //Tímpano
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Trombone"), 58, getStaffDetails(49), getClefList(49), getTranspose(49), translateExt.translateEnglish("Trombone")));  //Trombone
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Tuba"), 59, getStaffDetails(50), getClefList(50), getTranspose(50), translateExt.translateEnglish("Tuba")));  //Tuba
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Ukulele"), 25, getStaffDetails(51), getClefList(51), getTranspose(51), translateExt.translateEnglish("Ukulele")));  //Ukulele
			listInstruments.Add(new PresetInstrument(translateExt.transltR("UkuleleTAB"), 25, getStaffDetails(52), getClefList(52), getTranspose(52), translateExt.translateEnglish("UkuleleTAB"))); //Ukulele TAB
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Viola"), 42, getStaffDetails(53), getClefList(53), getTranspose(53), translateExt.translateEnglish("Viola")));  //Viola
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Violin"), 41, getStaffDetails(54), getClefList(54), getTranspose(54), translateExt.translateEnglish("Violin")));  //Violino
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Violoncello"), 43, getStaffDetails(55), getClefList(55), getTranspose(55), translateExt.translateEnglish("Violoncello"))); //Violoncelo
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Voice"), 53, getStaffDetails(56), getClefList(56), getTranspose(56), translateExt.translateEnglish("Voice")));  //Voz
			listInstruments.Add(new PresetInstrument(translateExt.transltR("WomenVoice"), 53, getStaffDetails(57), getClefList(57), getTranspose(57), translateExt.translateEnglish("WomenVoice"))); //Voz Feminina
			listInstruments.Add(new PresetInstrument(translateExt.transltR("Xylophone"), 14, getStaffDetails(58), getClefList(58), getTranspose(58), translateExt.translateEnglish("Xylophone")));  //Xilofone
			listInstruments.Sort();
			return listInstruments;
		}

		/// <summary>
		/// Returns the clefs for a preset index, numbered by staff. Indices 0, 34, 36, 37 and 40
		/// get G on staff 1 and F on staff 2; 42 adds a third F clef on staff 3, an octave down;
		/// the other listed indices get one clef. An index with no branch gives an empty list. The
		/// clef count later sets the number of staves and the per-staff copies of key and time.
		/// </summary>
		private List<clef> getClefList(int instrumentIndex) {
			List<clef> clefsList = new List<clef>();
			//CLAVE 0
			if (instrumentIndex == 0) {
				clefsList.Add(createGClef(1)); //Para acordeão a clave é Sol e Fá
				clefsList.Add(createFClef(2));
			}
			//CLAVE 1
			if (instrumentIndex == 1) {
				clefsList.Add(createFClef(1));
			}
			//CLAVE 2
			if (instrumentIndex == 2) {
				// An octave change of -1 lowers the G clef by an octave; indices 6 and 46 do the
				// same, and 43 raises it with +1.
				clef clefg = createGClef(1);
				clefg.clefoctavechange = "-1";
				clefsList.Add(clefg);
			}
			//CLAVE 3
			if (instrumentIndex == 3) {
				clef clefTAB = createTABClef(1); //Clave da tablatura de guitarra
				clefsList.Add(clefTAB);
			}
			//CLAVE 4
			if (instrumentIndex == 4) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 5
			if (instrumentIndex == 5) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 6
			if (instrumentIndex == 6) {
				clef clefg = createGClef(1);
				clefg.clefoctavechange = "-1";
				clefsList.Add(clefg);
			}
			//CLAVE 7
			if (instrumentIndex == 7) {
				clef clefTAB = createTABClef(1);
				clefsList.Add(clefTAB);
			}
			//CLAVE 8
			if (instrumentIndex == 8) {
				clef clef0 = createFClef(1);
				clefsList.Add(clef0);
			}
			//CLAVE 9
			if (instrumentIndex == 9) {
				clef clef0 = createGClef(1);
				clefsList.Add(clef0);
			}
			//CLAVE 10
			if (instrumentIndex == 10) {
				clef clef0 = createFClef(1);
				clefsList.Add(clef0);
			}
			//CLAVE 11
			if (instrumentIndex == 11) {
				clef clef0 = createFClef(1);
				clefsList.Add(clef0);
			}
			//CLAVE 12
			if (instrumentIndex == 12) {
				clef clef0 = createFClef(1);
				clefsList.Add(clef0);
			}
			//CLAVE 13
			if (instrumentIndex == 13) {
				clef clefTAB = createTABClef(1);
				clefsList.Add(clefTAB);
			}
			//CLAVE 14
			if (instrumentIndex == 14) {
				clef clef0 = createFClef(1);
				clefsList.Add(clef0);
			}
			//CLAVE 15
			if (instrumentIndex == 15) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 16
			if (instrumentIndex == 16) {
				clef clef0 = createGClef(1);
				clefsList.Add(clef0);
			}
			//CLAVE 17
			if (instrumentIndex == 17) {
				clef clef0 = createGClef(1);
				clefsList.Add(clef0);
			}
			//CLAVE 18    
			if (instrumentIndex == 18) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 19
			if (instrumentIndex == 19) {
				clef clefg = createGClef(1);
				clefsList.Add(clefg);
			}
			//CLAVE 20
			if (instrumentIndex == 20) {
				clef clefTAB = createTABClef(1);
				clefsList.Add(clefTAB);
			}
			//CLAVE 21
			if (instrumentIndex == 21) {
				clef clef1 = createFClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 22
			if (instrumentIndex == 22) {
				clef clef1 = createPercussionClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 23
			if (instrumentIndex == 23) {
				clef clef1 = createFClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 24
			if (instrumentIndex == 24) {
				clef clefTAB = createTABClef(1);
				clefsList.Add(clefTAB);
			}
			//CLAVE 25
			if (instrumentIndex == 25) {
				clef clef1 = createFClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 26
			if (instrumentIndex == 26) {
				clef clefg = createGClef(1);
				clefsList.Add(clefg);
			}
			//CLAVE 27
			if (instrumentIndex == 27) {
				clef clefTAB = createTABClef(1);
				clefsList.Add(clefTAB);
			}
			//CLAVE 28
			if (instrumentIndex == 28) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
			}
			//CLAVE 29
			if (instrumentIndex == 29) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
			}
			//CLAVE 30
			if (instrumentIndex == 30) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 31
			if (instrumentIndex == 31) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 32
			if (instrumentIndex == 32) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
			}
			//CLAVE 33
			if (instrumentIndex == 33) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 34
			if (instrumentIndex == 34) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
				clef clef1 = createFClef(2);
				clefsList.Add(clef1);
			}
			//CLAVE 35
			if (instrumentIndex == 35) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 36
			if (instrumentIndex == 36) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
				clef clef1 = createFClef(2);
				clefsList.Add(clef1);
			}
			//CLAVE 37
			if (instrumentIndex == 37) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
				clef clef1 = createFClef(2);
				clefsList.Add(clef1);
			}
			//CLAVE 38
			if (instrumentIndex == 38) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
			}
			//CLAVE 39
			if (instrumentIndex == 39) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 40
			if (instrumentIndex == 40) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
				clef clef1 = createFClef(2);
				clefsList.Add(clef1);
			}
			//CLAVE 41
			if (instrumentIndex == 41) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 42
			if (instrumentIndex == 42) {
				clef clef01 = createGClef(1);
				clefsList.Add(clef01);
				clef clef1 = createFClef(2); //Teclado de baixo
				clefsList.Add(clef1);
				clef clef2 = createFClef(3);
				clef2.clefoctavechange = "-1";
				clefsList.Add(clef2);
			}
			//CLAVE 43
			if (instrumentIndex == 43) {
				clef clef1 = createGClef(1);
				clef1.clefoctavechange = "1";
				clefsList.Add(clef1);
			}
			//CLAVE 44
			if (instrumentIndex == 44) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 45
			if (instrumentIndex == 45) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 46
			if (instrumentIndex == 46) {
				clef clef1 = createGClef(1);
				clef1.clefoctavechange = "-1";
				clefsList.Add(clef1);
			}
			//CLAVE 47
			if (instrumentIndex == 47) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 48
			if (instrumentIndex == 48) {
				clef clef1 = createFClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 49
			if (instrumentIndex == 49) {
				clef clef1 = createFClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 50
			if (instrumentIndex == 50) {
				clef clef1 = createFClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 51
			if (instrumentIndex == 51) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 52
			if (instrumentIndex == 52) {
				clef clefTAB = createTABClef(1);
				clefsList.Add(clefTAB);
			}
			//CLAVE 53
			if (instrumentIndex == 53) {
				clef clef1 = createCClef3(1);
				clefsList.Add(clef1);
			}
			//CLAVE 54
			if (instrumentIndex == 54) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 55
			if (instrumentIndex == 55) {
				clef clef1 = createFClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 56
			if (instrumentIndex == 56) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 57
			if (instrumentIndex == 57) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			//CLAVE 58
			if (instrumentIndex == 58) {
				clef clef1 = createGClef(1);
				clefsList.Add(clef1);
			}
			return clefsList;
		}
		/// <summary>
		/// Only the TAB presets get staff details: six-line tuning for 3, 20 and 27, four-line for
		/// 13 and 24, banjo for 7 and ukulele for 52. Every other index gets null.
		/// </summary>
		private staffdetails[] getStaffDetails(int instrumentSelected) {
			//STAFFDETAILS DE GUITARRA, BAIXO E BANJO
			if (instrumentSelected == 3) {
				return new staffdetails[] { createStaffDetails(6) };
			}
			if (instrumentSelected == 7) {
				return new staffdetails[] { createBanjoStaffDetails(5) };
			}
			if (instrumentSelected == 13) {
				return new staffdetails[] { createStaffDetails(4) };
			}
			if (instrumentSelected == 20) {
				return new staffdetails[] { createStaffDetails(6) };
			}
			if (instrumentSelected == 24) {
				return new staffdetails[] { createStaffDetails(4) };
			}
			if (instrumentSelected == 27) {
				return new staffdetails[] { createStaffDetails(6) };
			}
			if (instrumentSelected == 52) { //Ukulele
				return new staffdetails[] { createUkuleleStaffDetails(4) };
			}

			return null;
		}

		/// <summary>
		/// Chromatic is in semitones and diatonic in steps, both negative. The first group of six
		/// indices uses -2/-1, index 38 uses -7/-4, and indices 5 and 9 use -9/-5. Any other index
		/// gets null.
		/// </summary>
		private transpose getTranspose(int indexInstrument) {
			//CLARINETE EM Sib
			if (indexInstrument == 15 || indexInstrument == 16 || indexInstrument == 17 || indexInstrument == 47 || indexInstrument == 11 || indexInstrument == 45) {
				transpose transposeEl = new transpose();
				transposeEl.diatonic = "" + (-1);
				transposeEl.chromatic = (decimal)(-2);
				return transposeEl;
			}
			//TRUMPA EM FA
			if (indexInstrument == 38) {
				transpose transposeEl = new transpose();
				transposeEl.diatonic = "" + (-4);
				transposeEl.chromatic = (decimal)(-7);
				return transposeEl;
			}
			if (indexInstrument == 5 || indexInstrument == 9) {
				transpose transposeEl = new transpose();
				transposeEl.diatonic = "" + (-5);
				transposeEl.chromatic = (decimal)(-9);
				return transposeEl;
			}
			return null;
		}
		/// <summary>
		/// Rounds a tick length down to a plain or dotted power-of-two multiple of a unit. The unit
		/// is ticksPerQuarter halved once for each step that indexPresition lies below 8. With 480
		/// and precision 6, the unit is 120: 700 doubles up to 480, and 480 + 240 = 720 is too
		/// long, so it gives 480; 750 gives 720. Lengths below the unit return the unit itself.
		/// Results are capped at eight quarters.
		/// </summary>
		public double getRoundedDuration(double duration, int ticksPerQuarter, int indexPresition) {
			//keep duration equal or less than max
			double newMin = ticksPerQuarter;
			for (int i = 8; i > indexPresition; i--) {
				newMin /= 2;
			}
			while (newMin * 2 <= duration) {
				newMin = newMin * 2;
			}
			if (newMin + newMin / 2 <= duration) {
				newMin = newMin + newMin / 2;
			}

			return Math.Min(newMin, ticksPerQuarter * 8);
		}
		/// <summary>
		/// Like getRoundedDuration, but lengths below the unit give 0, and up to dots dots are
		/// added only when a dot is at least one unit. With 480, precision 6 (unit 120) and length
		/// 840, the base is 480; one dot gives 720 and a second dot of 120 gives 840. With dots = 1
		/// the result is 720. Results are capped at eight quarters.
		/// </summary>
		public double getRoundedDurationWithDots(double duration, int ticksPerQuarter, int indexPresition, int dots) {
			//keep duration equal or less than max
			double newMin = ticksPerQuarter;
			for (int i = 8; i > indexPresition; i--) {
				newMin /= 2;
			}
			if (newMin > duration) {
				newMin = 0;
			} else {
				//já arredondo em cima depois do dois maior por 2 arredondar pra baixo
				double smaller = newMin;
				while (newMin * 2 <= duration) {
					newMin = newMin * 2;
				}
				double dot = newMin / 2;
				if (dot >= smaller) {
					if (dots >= 1 && newMin + dot <= duration) {
						newMin = newMin + dot;
						if (dots >= 2) {
							dot = dot / 2;
							if (newMin + dot <= duration) {
								newMin = newMin + dot;
							}
						}
					}
				}
			}
			return Math.Min(newMin, ticksPerQuarter * 8);
		}
		/// <summary>
		/// All three wedge builders go through createWedge; a stop should use the same number as
		/// the wedge it ends.
		/// </summary>
		public direction createWedgeCrescendo(int number, abovebelow placement, int staffN) {
			return createWedge(number, wedgetype.crescendo, staffN, placement);
		}
		public direction createWedgeDiminuendo(int number, abovebelow placement, int staffN) {
			return createWedge(number, wedgetype.diminuendo, staffN, placement);
		}
		public direction createWedgeStop(int number, abovebelow placement, int staffN) {
			return createWedge(number, wedgetype.stop, staffN, placement);
		}
		/// <summary>
		/// Wedge direction on the given staff, with number and staff written as text.
		/// </summary>
		private direction createWedge(int number, wedgetype wedType, int staffN, abovebelow placement) {
			direction direction = new direction();
			direction.placement = placement;
			direction.staff = "" + staffN;
			directiontype directiontype = new directiontype();
			wedge wedge = new wedge();
			wedge.type = wedType;
			wedge.number = "" + number;
			directiontype.Items = new object[1];
			directiontype.Items[0] = wedge;
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			directiontype.ItemsElementName[0] = ItemsChoiceType7.wedge;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;
			return direction;
		}
		public notations createSlurStart(abovebelow placement, int number) {
			return createSlur(startstopcontinue.start, number, placement);
		}

		public notations createSlurStop(abovebelow placement, int number) {
			return createSlur(startstopcontinue.stop, number, placement);
		}
		/// <summary>
		/// Slur in a new notations block; start and stop builders share this, differing only in
		/// type.
		/// </summary>
		private notations createSlur(startstopcontinue slurStartStop, int number, abovebelow placement) {
			notations notations = new notations();
			slur slur = new slur();
			slur.placement = placement;
			slur.type = slurStartStop;
			slur.number = "" + number;
			notations.Items = new object[1];
			notations.Items[0] = slur;
			return notations;
		}
		public direction createOctaveStart(int number, int size, int staffN, updownstopcontinue updown, abovebelow placement) {
			return createOctaveShift(number, size, staffN, updown, placement);
		}

		public direction createOctaveEnd(int number, int size, int staffN, abovebelow placement) {
			return createOctaveShift(number, size, staffN, updownstopcontinue.stop, placement);
		}
		/// <summary>
		/// Octave-shift direction with size, number and staff written as text; createOctaveEnd
		/// passes type stop.
		/// </summary>
		private direction createOctaveShift(int number, int size, int staffN, updownstopcontinue updown, abovebelow placement) {
			direction direction = new direction();
			direction.placement = placement;
			direction.staff = "" + staffN;
			directiontype directiontype = new directiontype();
			octaveshift octave = new octaveshift();
			octave.type = updown;
			octave.size = "" + size;
			octave.number = "" + number;
			directiontype.Items = new object[] { octave };
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			directiontype.ItemsElementName[0] = ItemsChoiceType7.octaveshift;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;
			return direction;
		}
		public barline createEndingStart(int number) {
			return createEnding(rightleftmiddle.left, startstopdiscontinue.start, number);
		}
		public barline createEndingStop(int number) {
			return createEnding(rightleftmiddle.right, startstopdiscontinue.stop, number);
		}
		/// <summary>
		/// Start endings sit on a left barline and stop endings on a right one.
		/// saveEndingsOnFirstTrack uses the type to decide where a moved ending goes.
		/// </summary>
		public barline createEnding(rightleftmiddle rightMiddle, startstopdiscontinue startStop, int number) {
			barline barline = new barline();
			barline.location = rightMiddle;
			ending ending = new ending();
			ending.number = "" + number;
			ending.type = startStop;
			barline.ending = ending;
			return barline;
		}
		public direction createPedalStart(abovebelow placement, int staffN) {
			return createPedal(startstopchangecontinue.start, yesno.yes, placement, staffN);
		}
		public direction createPedalStop(abovebelow placement, int staffN) {
			return createPedal(startstopchangecontinue.stop, yesno.yes, placement, staffN);
		}

		/// <summary>
		/// Start and stop both set line to yes, so the pedal is drawn with a line.
		/// </summary>
		private direction createPedal(startstopchangecontinue pedalType, yesno yesnoLine, abovebelow placement, int staffN) {
			direction direction = new direction();
			direction.placement = placement;
			direction.staff = "" + staffN;
			directiontype directiontype = new directiontype();
			pedal pedal = new pedal();
			pedal.type = pedalType;
			pedal.line = yesnoLine;
			directiontype.Items = new object[1];
			directiontype.Items[0] = pedal;
			directiontype.ItemsElementName = new ItemsChoiceType7[1];
			directiontype.ItemsElementName[0] = ItemsChoiceType7.pedal;
			direction.directiontype = new directiontype[1];
			direction.directiontype[0] = directiontype;
			return direction;
		}
		/// <summary>
		/// The bracket setting applies only to the start; the stop sets only its type.
		/// </summary>
		public tuplet createTupletStart(yesno tupletYesNo) {
			tuplet tuplet = new tuplet();
			tuplet.type = startstop.start;
			tuplet.bracket = tupletYesNo;
			return tuplet;
		}
		public tuplet createTupletStop() {
			tuplet tuplet = new tuplet();
			tuplet.type = startstop.stop;
			return tuplet;
		}
		/// <summary>
		/// Both counts are written as text. getDurationTimeModification reads them back and raises
		/// values of 1 or less to 1.
		/// </summary>
		public timemodification createTimeModification(int actualNotes, int normalNotes) {
			timemodification timemodification = new timemodification();
			timemodification.actualnotes = "" + actualNotes;
			timemodification.normalnotes = "" + normalNotes;
			return timemodification;
		}

		/// <summary>
		/// Scaling is 7.05556 mm per 40 tenths. The page size and margins are in tenths, with the
		/// same margins for even and odd pages.
		/// </summary>
		public defaults createDefaults() {
			defaults defaults = new defaults();
			defaults.scaling = createScalling();
			defaults.pagelayout = createPageLayout();
			return defaults;
		}
		private scaling createScalling() {
			scaling scaling = new scaling();
			scaling.millimeters = (decimal)7.05556;
			scaling.tenths = (decimal)40;
			return scaling;
		}
		private pagelayout createPageLayout() {
			pagelayout pagelayout = new pagelayout();
			pagelayout.pagewidth = (decimal)1233.87;
			pagelayout.pageheight = (decimal)1596.77;
			pagelayout.pagemargins = new pagemargins[2];
			pagelayout.pagemargins[0] = createPageMargins(margintype.even);
			pagelayout.pagemargins[1] = createPageMargins(margintype.odd);
			return pagelayout;
		}
		private pagemargins createPageMargins(margintype margtype) {
			pagemargins pagemargins = new pagemargins();
			pagemargins.type = margtype;
			pagemargins.leftmargin = (decimal)80;
			pagemargins.rightmargin = (decimal)60;
			pagemargins.topmargin = (decimal)85;
			pagemargins.bottommargin = (decimal)125;
			return pagemargins;
		}
		/// <summary>
		/// Numbers each part's measures 1, 2, 3 and so on in order. Implicit measures keep their
		/// old number and do not advance the count. A measure counts when implicit is unspecified
		/// or no. score.part and each part's measure array must not be null.
		/// </summary>
		public void rewriteMeasureNumbers(scorepartwise score) {
			scorepartwisePart[] parts = score.part;
			foreach (scorepartwisePart scorepartwisePart in parts) {
				int count = 1;
				foreach (scorepartwisePartMeasure measure1 in scorepartwisePart.measure) {
					if (!measure1.implicitSpecified || measure1.@implicit == yesno.no) {
						measure1.number = "" + count;
						count++;
					}
				}
			}
		}
		/// <summary>
		/// Looks both fifths values up in keysSharp, falling back to keysFlat, and returns the
		/// forward position difference wrapped into 0 to 11. Fifths 0 to -1 gives 5 - 0 = 5; fifths
		/// 1 to 0 gives 0 - 7 = -7, wrapped to 5. A value found in neither table gives 0.
		/// </summary>
		public int getSemitonesToTranspose(int keyFifthsStart, int keyFifthsEnd) {
			int indexStart = Array.IndexOf(keysSharp, keyFifthsStart);
			if (indexStart < 0) {
				indexStart = Array.IndexOf(keysFlat, keyFifthsStart);
			}
			int indexEnd = Array.IndexOf(keysSharp, keyFifthsEnd);
			if (indexEnd < 0) {
				indexEnd = Array.IndexOf(keysFlat, keyFifthsEnd);
			}
			if (indexStart >= 0 && indexEnd >= 0) {
				int distance = indexEnd - indexStart;
				if (distance < 0) {
					distance = 12 + distance;
				}
				return distance;
			} else {
				return 0;
			}
		}
		/// <summary>
		/// Works on a clone of the key. Negative fifths are looked up in keysFlat first, others in
		/// keysSharp first, and the new fifths come from the same table. Fifths 0 moved by -2 lands
		/// on keysSharp position 10, which is -2. Fifths -5, found only in keysFlat at position 1,
		/// moved by +2 lands on position 3, which is -3. Fifths in neither table are left
		/// unchanged.
		/// </summary>
		public key getTransposedKey(key originalKey, int transposeValue) {
			key keyCopied = (key)originalKey.Clone();
			int indexFlats = Array.IndexOf(keysFlat, originalKey.getFifthsInt());
			int indexSharps = Array.IndexOf(keysSharp, originalKey.getFifthsInt());
			if (originalKey.getFifthsInt() < 0) {
				if (indexFlats >= 0) {
					transposeKey(keyCopied, keysFlat, indexFlats, transposeValue);
				} else if (indexSharps >= 0) {
					transposeKey(keyCopied, keysSharp, indexSharps, transposeValue);
				}
			} else {
				if (indexSharps >= 0) {
					transposeKey(keyCopied, keysSharp, indexSharps, transposeValue);
				} else if (indexFlats >= 0) {
					transposeKey(keyCopied, keysFlat, indexFlats, transposeValue);
				}
			}
			return keyCopied;
		}
		/// <summary>
		/// Wraps the shifted position into 0 to 11 in both directions, so +14 from 0 gives 2 and
		/// -13 from 0 gives 11.
		/// </summary>
		private void transposeKey(key keyCopied, int[] keysAccidental, int indexAccidental, int transposeValue) {
			int fifth2 = indexAccidental + transposeValue;
			if (fifth2 >= 12) {
				fifth2 = fifth2 % 12;
			}
			while (fifth2 < 0) {
				fifth2 = 12 + fifth2;
			}
			keyCopied.setFifthsInt(keysAccidental[fifth2], null);
		}
		/// <summary>
		/// Picks the largest diatonic step whose natural semitone count fits in the chromatic size,
		/// and keeps the sign. So -2 gives "-1", -7 gives "-4" and -9 gives "-5", the pairs used by
		/// getTranspose. Sizes of 11 or more give 6. The value is written through Edit with the
		/// undo list.
		/// </summary>
		public void calculateDiatonic(transpose transpose0, List<UndoRedoAction> undoRedoActionsCache) {
			int[] naturalDiatonics = { 0, 2, 4, 5, 7, 9, 11 };
			int diatonic = 0;
			for (int i = 0; i < naturalDiatonics.Length; i++) {
				if (Math.Abs(transpose0.chromatic) >= naturalDiatonics[i]) {
					diatonic = i;
				}
			}
			string diaotonicToSet = "" + (Math.Sign(transpose0.chromatic) * diatonic);
			transpose0.Edit("diatonic", diaotonicToSet, undoRedoActionsCache);
		}

		/// <summary>
		/// The string index is zero-based on input and written one higher, so (0, 3) gives string
		/// "1" and fret "3". A negative string or fret returns null.
		/// </summary>
		public technical createTechnical(int stringN, int fret) {
			if (stringN >= 0 && fret >= 0) {
				technical tech = new technical();
				List<object> items = new List<object>();
				@string stringNote = new @string();
				stringNote.Value = "" + (stringN + 1);
				fret freting = new fret();
				freting.Value = "" + fret;
				items.Add(stringNote);
				items.Add(freting);
				tech.Items = items.ToArray();
				List<ItemsChoiceType3> items2 = new List<ItemsChoiceType3>();
				items2.Add(ItemsChoiceType3.@string);
				items2.Add(ItemsChoiceType3.fret);
				tech.ItemsElementName = items2.ToArray();
				return tech;
			}
			return null;
		}
		//usar apenas na possibilidade de clave ser vazia
		public int getClefNoteFirstLine(clef clef) {
			int startClefInt = 0;
			if (clef.sign.Equals(clefsign.G) || clef.sign.Equals(clefsign.percussion)) {
				startClefInt = 32;
			}
			if (clef.sign.Equals(clefsign.C)) {
				startClefInt = 28;
			}
			if (clef.sign.Equals(clefsign.F)) {
				startClefInt = 24;
			}
			if ((clef.line != null)) {
				startClefInt -= (2 * (int.Parse(clef.line) - 1));
				if (clef.clefoctavechange != null) {
					startClefInt += (int.Parse(clef.clefoctavechange) * 7);
				}
			}
			return startClefInt;
		}
		/// <summary>
		/// Splits a step count into octave (value / 7) and step index (value % 7), reversing
		/// getPitchInt for non-negative values; 30 gives octave 4 and step index 2. Alter is not
		/// set.
		/// </summary>
		public pitch getPitchIntInv(int pitchVal) {
			pitch pitch = new pitch();
			pitch.octave = "" + (int)(pitchVal / 7);
			int stepChar = pitchVal % 7;
			pitch.step = MusicXMLConstants.musicXMLPitches[stepChar];
			return pitch;
		}
		/// <summary>
		/// Counts octave × 7 plus the step's index in musicXMLPitches. A null pitch or octave gives
		/// 0.
		/// </summary>
		public int getPitchInt(pitch pitch) {
			if (pitch != null && pitch.octave != null) {
				int step = MusicXMLConstants.musicXMLPitches.IndexOf(pitch.step);
				int octave = int.Parse(pitch.octave);
				return (octave * 7) + step;
			}
			return 0;
		}
	}
}
