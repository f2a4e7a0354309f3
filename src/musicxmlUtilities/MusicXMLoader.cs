/*
 * Adjusts a parsed MusicXML score in place before playback. updateShowParts and setPlayMode set
 * each part's show and playMode flags, treating identification miscellaneous fields named
 * "hide/show" as holding part ids. makeCConsistent runs a fixed pipeline: it strips print items,
 * rescales every duration to 480 divisions and raises low banks of channel-10 parts to 128. It
 * then moves barlines, fixes voices and pitches, fills in missing first-measure clefs, keys and
 * times per staff, marks a short first measure as a pickup and rewrites measure numbers. Part
 * lookups and MIDI settings go through the shared reader and writer fields.
 */
using System;
using System.Collections.Generic;

namespace WelteRix.musicxmlUtilities
{
	public class MusicXMLoader
	{
		MusicXMLDataWriter musicXMLDataWriter = new MusicXMLDataWriter();

		MusicXMLDataReader musicXMLDataReader = new MusicXMLDataReader();

		/// <summary>
		/// All parts are hidden first; then each part whose id a "hide/show" field holds is shown
		/// again, and ids not found in the part list are ignored.
		/// </summary>
		public void updateShowParts(scorepartwise scorePartwise)
		{
			if (scorePartwise != null && scorePartwise.partlist != null && scorePartwise.partlist.Items != null)
			{
				foreach (object o in scorePartwise.partlist.Items)
				{
					if (o.GetType() == typeof(scorepart))
					{
						scorepart sp = (scorepart)o;
						sp.show = false;
					}
				}
				if (scorePartwise.identification != null && scorePartwise.identification.miscellaneous != null)
				{
					foreach (miscellaneousfield miscellaneousField in scorePartwise.identification.miscellaneous)
					{
						if (miscellaneousField.name != null && miscellaneousField.name.Equals("hide/show"))
						{
							scorepart sp = musicXMLDataReader.getPartInHeader(scorePartwise, miscellaneousField.Value);
							if (sp != null)
							{
								sp.show = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows every part unconditionally, without consulting the "hide/show" fields.
		/// </summary>
		public void showAllParts(scorepartwise scorePartwise1)
		{
			if (scorePartwise1 != null && scorePartwise1.partlist != null && scorePartwise1.partlist.Items != null)
			{
				foreach (object o in scorePartwise1.partlist.Items)
				{
					if (o.GetType() == typeof(scorepart))
					{
						scorepart sp = (scorepart)o;
						sp.show = true;
					}
				}
			}
		}

		/// <summary>
		/// playMode: 0=soloParts, 1=accompaniment, 2=soloParts+accompaniment
		/// </summary>
		public void setPlayMode(scorepartwise scorePartwise1, int playMode)
		{
			// Every part first gets 2 when soloParts holds, else 1; the parts named by "hide/show"
			// fields then get 2 when accompaniment holds, else 1. Mode 0 leaves the named parts at
			// 1 and the rest at 2, mode 1 is the reverse, and mode 2 sets all parts to 2.
			bool soloParts = true;
			bool accompaniment = true;
			if (playMode == 0)
			{
				accompaniment = false;
			}
			if (playMode == 1)
			{
				soloParts = false;
			}
			if (scorePartwise1.partlist.Items != null)
			{
				foreach (object o in scorePartwise1.partlist.Items)
				{
					if (o.GetType() == typeof(scorepart))
					{
						scorepart sp = (scorepart)o;
						if (soloParts)
						{
							sp.playMode = 2;
						}
						else
						{
							sp.playMode = 1;
						}
					}
				}
			}
			if (scorePartwise1.identification != null && scorePartwise1.identification.miscellaneous != null)
			{
				foreach (miscellaneousfield miscellaneousField in scorePartwise1.identification.miscellaneous)
				{
					if (miscellaneousField.name != null && miscellaneousField.name.Equals("hide/show"))
					{
						scorepart sp = musicXMLDataReader.getPartInHeader(scorePartwise1, miscellaneousField.Value);
						if (sp != null)
						{
							if (accompaniment)
							{
								sp.playMode = 2;
							}
							else
							{
								sp.playMode = 1;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The order matters: durations are rescaled to 480 divisions before completeAttributes and
		/// the pickup check sum them. completeAttributes also runs before the pickup check, so each
		/// part's first measure carries a time signature for the check to measure against.
		/// </summary>
		public void makeCConsistent(scorepartwise score)
		{
			deletePrintObjects(score);

			convertDivisionsToTQN(score);

			// Avoid muted channel 10
			createPercussionInstrumentsIfNoExist(score);

			// Different correction of measures contents and voices
			makeMeasureItemsConsistent(score);

			// Complete with all the attributes possible (to be consistent for the interpreter semiautomatic tracking)
			completeAttributes(score);

			makePickupMeasureConsistent(score);

			musicXMLDataWriter.rewriteMeasureNumbers(score);
		}

		/// <summary>
		/// Runs two passes over the parts. The first finds a default time and key from the first
		/// measures. The second gives every staff of each part's first measure a clef, key and time
		/// where it lacks one, adding them to the first attributes element found at position 0, or
		/// to a new one placed at the start of the measure.
		/// </summary>
		private void completeAttributes(scorepartwise scorePartwise1)
		{
			var scorepartwisePartList = scorePartwise1.part;

			time initial = musicXMLDataWriter.createTime(4, 4);
			key initialKey = musicXMLDataWriter.createKey(0, "major");

			//Find initial key and time signatures (to complete for the next measures 
			foreach (scorepartwisePart p in scorepartwisePartList)
			{
				if (p.measure != null && p.measure.Length > 0)
				{
					transpose transpose1 = null;
					key initialKey1 = null;
					scorepartwisePartMeasure scorepartwisePartMeasure1 = p.measure[0];
					// Null Items become an empty array here because the second pass copies Items
					// into a list, which would throw on null.
					if (scorepartwisePartMeasure1.Items == null)
					{
						scorepartwisePartMeasure1.Items = new object[0];
					}
					List<Object> itemsNew = new List<object>(scorepartwisePartMeasure1.Items);
					// current tracks the position in the measure: non-grace, non-chord notes and
					// forward advance it, and backup rewinds it. Only attributes met while it is 0
					// count; e.g. after a 480 note, attributes are skipped until a backup of 480.
					decimal current = 0;
					for (int i = 0; i < itemsNew.Count; i++)
					{
						object itemMeasure = itemsNew[i];
						if (itemMeasure.GetType() == typeof(note))
						{
							note note = (note)itemMeasure;
							//Only sum new notes
							if (!note.isGraceNote() && !note.hasChord())
							{
								if (note.getDuration().HasValue)
								{
									current += note.getDuration().Value;
								}
							}
						}
						else
						if (itemMeasure.GetType() == typeof(backup))
						{
							backup backupVar = (backup)itemMeasure;
							current -= backupVar.duration;
						}
						else
						if (itemMeasure.GetType() == typeof(forward))
						{
							forward forwardVar = (forward)itemMeasure;
							current += forwardVar.duration;
						}
						else
							// First in the measure
							if (itemMeasure.GetType() == typeof(attributes) && current == 0)
						{
							attributes attr = (attributes)itemMeasure;
							if (attr.time != null)
							{
								foreach (time t in attr.time)
								{
									// The last time wins, and because initial spans all parts, the
									// last part carrying a time sets the default used where a part
									// has none; otherwise the default stays 4/4.
									initial = (time)t.Clone();
								}
							}
							if (attr.key != null)
							{
								foreach (key k in attr.key)
								{
									initialKey1 = (key)k.Clone();
								}
							}
							if (attr.transpose != null)
							{
								foreach (transpose t in attr.transpose)
								{
									transpose1 = t;
								}
							}
						}
					}
					if (initialKey1 != null)
					{
						if (transpose1 != null)
						{
							//Convert to C in order to read it well
							initialKey1 = musicXMLDataWriter.getTransposedKey(initialKey1, (int)transpose1.chromatic);
						}
						// initialKey is likewise overwritten per part, so the last part with a key
						// decides.
						initialKey = (key)initialKey1.Clone();
					}
				}
			}

			//Copy first attributes to sheets without attributes in the first measure
			foreach (scorepartwisePart p in scorepartwisePartList)
			{
				attributes firstAttributes = null;
				List<clef> clefs = new List<clef>();
				List<key> keys = new List<key>();
				List<time> times = new List<time>();
				transpose transpose = null;

				if (p.measure != null && p.measure.Length > 0)
				{
					scorepartwisePartMeasure scorepartwisePartMeasure = p.measure[0];
					List<Object> itemsNew = new List<object>(scorepartwisePartMeasure.Items);
					decimal current = 0;
					// Defaults to one staff unless attributes at position 0 give staves.
					int staffN = 1;
					for (int i = 0; i < itemsNew.Count; i++)
					{
						object itemMeasure = itemsNew[i];
						if (itemMeasure.GetType() == typeof(note))
						{
							note note = (note)itemMeasure;
							//Only sum new notes
							if (!note.isGraceNote() && !note.hasChord())
							{
								if (note.getDuration().HasValue)
								{
									current += note.getDuration().Value;
								}
							}
						}
						else
						if (itemMeasure.GetType() == typeof(backup))
						{
							backup backupVar = (backup)itemMeasure;
							current -= backupVar.duration;
						}
						else
						if (itemMeasure.GetType() == typeof(forward))
						{
							forward forwardVar = (forward)itemMeasure;
							current += forwardVar.duration;
						}
						else
							// First in the measure
							if (itemMeasure.GetType() == typeof(attributes) && current == 0)
						{
							attributes attr = (attributes)itemMeasure;
							if (attr.getStaves() != null)
							{
								staffN = attr.getStaves().Value;
							}
							if (firstAttributes == null)
							{
								firstAttributes = attr;
							}
							if (attr.time != null)
							{
								foreach (time t in attr.time)
								{
									// Unlike the first pass, this pass keeps everything found at
									// position 0 for the per-staff checks below.
									times.Add(t);
								}
							}
							if (attr.key != null)
							{
								foreach (key k in attr.key)
								{
									keys.Add(k);
								}
							}
							if (attr.clef != null)
							{
								foreach (clef c in attr.clef)
								{
									clefs.Add(c);
								}
							}
							if (attr.transpose != null)
							{
								foreach (transpose t in attr.transpose)
								{
									transpose = t;
								}
							}
						}
					}
					// There aren't attributes in the first measure
					if (firstAttributes == null)
					{
						// A new empty attributes element is placed at index 0 so the defaults
						// below have somewhere to go.
						firstAttributes = new attributes();
						List<Object> items = new List<Object>(scorepartwisePartMeasure.Items);
						items.Insert(0, firstAttributes);
						scorepartwisePartMeasure.Items = items.ToArray();
					}
					for (int staffNumber = 1; staffNumber <= staffN; staffNumber++)
					{
						//Set clef in staffNumber if it doesn't exist
						bool existsClef = false;
						foreach (clef c in clefs)
						{
							if (c.getNumberInt() == staffNumber)
							{
								existsClef = true;
							}
						}
						if (!existsClef)
						{
							if (firstAttributes.clef == null)
							{
								firstAttributes.clef = new clef[] { };
							}
							List<clef> clefsTemp = new List<clef>(firstAttributes.clef);
							bool isPercussion = false;
							scorepart scorepart1 = musicXMLDataReader.getPartInHeader(scorePartwise1, p.id);
							if (scorepart1 != null && musicXMLDataReader.getMidiChannel(scorepart1) == 10)
							{
								isPercussion = true;
							}
							// Only staves 1 and 2 get a default clef, from createGClef or
							// createFClef, or a percussion clef when the part's header gives MIDI
							// channel 10; staff 3 or beyond gets none.
							if (staffNumber == 1)
							{
								clef c = musicXMLDataWriter.createGClef(staffNumber);
								if (isPercussion)
								{
									c = musicXMLDataWriter.createPercussionClef(staffNumber);
								}
								clefsTemp.Add(c);
							}
							if (staffNumber == 2)
							{
								clef c = musicXMLDataWriter.createFClef(staffNumber);
								if (isPercussion)
								{
									c = musicXMLDataWriter.createPercussionClef(staffNumber);
								}
								clefsTemp.Add(c);
							}
							firstAttributes.clef = clefsTemp.ToArray();
						}

						//Set key in staffNumber if it doesn't exist
						bool existsKey = false;
						key keyStaffN = null;
						foreach (key k in keys)
						{
							keyStaffN = (key)k.Clone();
							// A key without a number applies to all staves, so it satisfies every
							// staff. keyStaffN ends as a clone of the last key collected, whether
							// or not it matched, so a two-staff part with only key number 1 copies
							// that key as number 2.
							if (k.getNumberInt() == staffNumber || k.number == null)
							{
								existsKey = true;
							}
						}
						if (!existsKey)
						{
							if (firstAttributes.key == null)
							{
								firstAttributes.key = new key[] { };
							}
							List<key> keysTemp = new List<key>(firstAttributes.key);
							if (keyStaffN == null)
							{
								keyStaffN = (key)initialKey.Clone();
								if (transpose != null)
								{
									// The default is the key found in the first pass, turned back
									// into this part's written key by the negated chromatic
									// transpose.
									keyStaffN = musicXMLDataWriter.getTransposedKey(keyStaffN, (int)(-transpose.chromatic));
								}
							}
							// Numbering the key pins it to this staff only.
							keyStaffN.number = "" + staffNumber;
							keysTemp.Add(keyStaffN);
							firstAttributes.key = keysTemp.ToArray();
						}

						//Set time in staffNumber if it doesn't exist
						bool existsTime = false;
						time timeStaffN = null;
						foreach (time t in times)
						{
							timeStaffN = (time)t.Clone();
							if (t.getNumberInt() == staffNumber || t.number == null)
							{
								existsTime = true;
							}
						}
						if (!existsTime)
						{
							if (firstAttributes.time == null)
							{
								firstAttributes.time = new time[] { };
							}
							List<time> timesTemp = new List<time>(firstAttributes.time);
							if (timeStaffN == null)
							{
								// Times follow the same logic as keys, falling back to initial,
								// the default found in the first pass.
								timeStaffN = (time)initial.Clone();
							}
							timeStaffN.number = "" + staffNumber;
							timesTemp.Add(timeStaffN);
							firstAttributes.time = timesTemp.ToArray();
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes every print item from every measure; decrementing i after RemoveAt keeps the
		/// loop on the item that moved into that place.
		/// </summary>
		public void deletePrintObjects(scorepartwise score)
		{
			if (score != null && score.part != null)
			{
				List<scorepartwisePart> scorepartwisePartList = new List<scorepartwisePart>(score.part);
				foreach (scorepartwisePart p in scorepartwisePartList)
				{
					if (p.measure != null && p.measure.Length > 0)
					{
						foreach (scorepartwisePartMeasure scorepartwisePartMeasure in p.measure)
						{
							if (scorepartwisePartMeasure.Items != null)
							{
								List<object> itemsNew = new List<object>(scorepartwisePartMeasure.Items);
								for (int i = 0; i < itemsNew.Count; i++)
								{
									object itemMeasure = itemsNew[i];
									if (itemMeasure.GetType() == typeof(print))
									{
										itemsNew.RemoveAt(i);
										i--;
									}
								}
								scorepartwisePartMeasure.Items = itemsNew.ToArray();
							}
						}
					}
				}
			}
		}

		public void convertDivisionsToTQN(scorepartwise score)
		{
			if (score != null && score.part != null)
			{
				List<scorepartwisePart> scorepartwisePartList = new List<scorepartwisePart>(score.part);
				foreach (scorepartwisePart p in scorepartwisePartList)
				{
					if (p.measure != null && p.measure.Length > 0)
					{
						// Divisions start at 480 for each part and carry over from measure to
						// measure until an attributes element states new ones.
						decimal curDivisions = new decimal(480);
						foreach (scorepartwisePartMeasure scorepartwisePartMeasure in p.measure)
						{
							if (scorepartwisePartMeasure.Items != null)
							{
								foreach (object item in scorepartwisePartMeasure.Items)
								{
									if (item.GetType() == typeof(attributes))
									{
										attributes attr = (attributes)item;
										// The attributes element is rewritten to 480 while
										// curDivisions keeps the old value. That old value scales
										// every later item until the next change, in this measure
										// and the following ones.
										if (attr.divisionsSpecified)
										{
											curDivisions = attr.divisions;
											attr.divisions = new decimal(480);
										}
									}
									if (item.GetType() == typeof(note))
									{
										note note = (note)item;
										if (note.getDuration().HasValue)
										{
											// Each duration is rescaled as d * 480 / curDivisions;
											// e.g. with divisions 2, a quarter of 2 becomes 480
											// and an eighth of 1 becomes 240. Backup and forward
											// below get the same conversion.
											musicXMLDataWriter.setDuration(note, (decimal)getDivisionEquivalent((double)note.getDuration().Value, (double)curDivisions), null);
										}
									}
									if (item.GetType() == typeof(backup))
									{
										backup backupVar = (backup)item;
										backupVar.duration = (decimal)getDivisionEquivalent((double)backupVar.duration, (double)curDivisions);
									}
									if (item.GetType() == typeof(forward))
									{
										forward forwardVar = (forward)item;
										forwardVar.duration = (decimal)getDivisionEquivalent((double)forwardVar.duration, (double)curDivisions);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the same result as convertDivisions, which rescales a duration to 480 divisions
		/// per quarter.
		/// </summary>
		private double getDivisionEquivalent(double divisionsToConvert, double curDivisions)
		{
			return convertDivisions(divisionsToConvert, curDivisions);
		}

		private double convertDivisions(double divisionsToConvert, double curDivisions)
		{
			return divisionsToConvert * 480d / curDivisions;
		}

		/// <summary>
		/// For each part whose header gives MIDI channel 10 and a bank below 120, the writer sets
		/// bank 128; other parts are left as they are.
		/// </summary>
		private void createPercussionInstrumentsIfNoExist(scorepartwise scorepartwise1)
		{
			if (scorepartwise1 != null && scorepartwise1.part != null)
			{
				for (int partwiseI = 0; partwiseI < scorepartwise1.part.Length; partwiseI++)
				{
					scorepartwisePart scorepartwisePart1 = scorepartwise1.part[partwiseI];
					if (scorepartwise1.partlist != null)
					{
						scorepart sp = musicXMLDataReader.getPartInHeader(scorepartwise1, scorepartwisePart1.id);
						if (sp != null)
						{
							int midiChannel = musicXMLDataReader.getMidiChannel(sp);
							if (midiChannel == 10)
							{
								int midiBank = musicXMLDataReader.getMidiBank(sp);
								if (midiBank < 120)
								{
									musicXMLDataWriter.setMidiBank(scorepartwise1, sp, 128);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// In every measure, left barlines move before the first note and right barlines move to
		/// the end, while each note's voice and pitch are corrected in the same walk. Barlines with
		/// any other location stay where they are.
		/// </summary>
		private void makeMeasureItemsConsistent(scorepartwise scorepartwise1)
		{
			if (scorepartwise1.part != null)
			{
				foreach (scorepartwisePart scorepartwisePart1 in scorepartwise1.part)
				{
					if (scorepartwisePart1.measure != null)
					{
						foreach (scorepartwisePartMeasure scorepartwisePartMeasure in scorepartwisePart1.measure)
						{
							if (scorepartwisePartMeasure.Items != null)
							{
								List<object> itemsList = new List<object>(scorepartwisePartMeasure.Items);
								List<barline> barlinesOnLeft = new List<barline>();
								List<barline> barlinesOnRight = new List<barline>();
								// Recorded after earlier barlines were removed; later removals
								// only shift items after it, so it remains the right insert point.
								int indexFirstNoteInMeasure = -1;

								//searching barlines; moving barlines on right at the end
								for (int itemI = 0; itemI < itemsList.Count; itemI++)
								{
									Object itemCurrent = itemsList[itemI];
									if (itemCurrent.GetType() == typeof(barline))
									{
										barline barline1 = (barline)itemCurrent;
										if (barline1.location == rightleftmiddle.left)
										{
											barlinesOnLeft.Add(barline1);
											itemsList.RemoveAt(itemI);
											itemI--;
										}
										else
										if (barline1.location == rightleftmiddle.right)
										{
											barlinesOnRight.Add(barline1);
											itemsList.RemoveAt(itemI);
											itemI--;
										}
									}
									else
									if (itemCurrent.GetType() == typeof(note))
									{
										note note = (note)itemCurrent;
										makeVoiceConsistent(note);
										makePitchConsistent(note, scorepartwisePart1, scorepartwise1);
										if (indexFirstNoteInMeasure == -1)
										{
											indexFirstNoteInMeasure = itemI;
										}
									}
								}
								//moving barlines on left at the begin
								if (indexFirstNoteInMeasure == -1)
								{
									indexFirstNoteInMeasure = 0;
								}
								// Left barlines go back in their original order, at the start of
								// the measure when it has no note.
								for (int barlineOnLeftI = 0; barlineOnLeftI < barlinesOnLeft.Count; barlineOnLeftI++)
								{
									itemsList.Insert(indexFirstNoteInMeasure + barlineOnLeftI, barlinesOnLeft[barlineOnLeftI]);
								}
								//moving barlines on right at the end
								itemsList.AddRange(barlinesOnRight);
								scorepartwisePartMeasure.Items = itemsList.ToArray();
							}
						}
					}
				}
			}
		}

		private void makeVoiceConsistent(note note0)
		{
			int voice = note0.getVoice();
			int staffN = note0.getStaffN();
			int minVoice = (staffN - 1) * 4 + 1; //The voices are written from 1 to 4*num of staves [staff 1=1,2,3,4;staff 2=5,6,7,8]
			int maxVoice = (staffN - 1) * 4 + 4;
			if (voice < minVoice || voice > maxVoice)
			{
				// Out-of-range voices are folded into the staff's range, e.g. voice 3 on staff 2
				// becomes 4 + 3 = 7, and voice 6 on staff 1 becomes 0 + 2 = 2.
				voice = ((staffN - 1) * 4 + (voice % 4)); // Correction of '0' or more of 4 voices per stave
				note0.voice = "" + voice;
			}
		}

		/// <summary>
		/// When a note holds both a pitch and an unpitched element, one is cleared: the pitch on
		/// channel-10 parts, and the unpitched element on all others.
		/// </summary>
		private void makePitchConsistent(note note0, scorepartwisePart curPart, scorepartwise scorepartwise1)
		{
			WelteRix.musicxmlUtilities.pitch pitch1 = note0.getPitch();
			unpitched unpitched1 = note0.getUnpitched();
			if (pitch1 != null && unpitched1 != null)
			{
				scorepart scorepart1 = musicXMLDataReader.getPartInHeader(scorepartwise1, curPart.id);
				int midiChannel = musicXMLDataReader.getMidiChannel(scorepart1);
				if (midiChannel == 10)
				{
					musicXMLDataWriter.setPitch(note0, null, null);
				}
				else
				{
					musicXMLDataWriter.setUnpitched(note0, null);
				}
			}
		}

		/// <summary>
		/// Marks each part's first measure as a pickup when its content is shorter than the
		/// duration its time signature gives, setting implicit and number 0.
		/// </summary>
		private void makePickupMeasureConsistent(scorepartwise scorepartwise1)
		{
			if (scorepartwise1.part != null)
			{
				foreach (scorepartwisePart scorepartwisePart1 in scorepartwise1.part)
				{
					if (scorepartwisePart1.measure != null && scorepartwisePart1.measure.Length > 0)
					{
						scorepartwisePartMeasure scorepartwisePartMeasure0 = scorepartwisePart1.measure[0];
						if (scorepartwisePartMeasure0.Items != null)
						{
							decimal accTimeDurated = 0;
							decimal acc = 0;
							decimal maxAcc = 0;
							foreach (object itemMeasure in scorepartwisePartMeasure0.Items)
							{
								if (itemMeasure.GetType() == typeof(attributes))
								{
									attributes attributes = (attributes)itemMeasure;
									if (attributes.time != null)
									{
										foreach (time time in attributes.time)
										{
											// The last time in the measure's attributes sets the
											// expected length; without one the length stays 0 and
											// the measure is not marked.
											accTimeDurated = musicXMLDataReader.getTimeDuration(time);
										}
									}
								}
								else
									if (itemMeasure.GetType() == typeof(note))
								{
									note note = (note)itemMeasure;
									if (musicXMLDataReader.isNormalNote(note) && !note.hasChord())
									{
										if (note.getDuration().HasValue)
										{
											acc += note.getDuration().Value;
										}
									}
								}
								else
								if (itemMeasure.GetType() == typeof(backup))
								{
									backup backup = (backup)itemMeasure;
									acc -= backup.duration;
								}
								else
								if (itemMeasure.GetType() == typeof(forward))
								{
									forward forward = (forward)itemMeasure;
									acc += forward.duration;
								}
								// Taking the maximum after every item means a backup, as used to
								// write another voice, does not shorten the measured length; the
								// furthest position reached decides.
								maxAcc = Math.Max(maxAcc, acc);
							}
							// E.g. with a measure length of 1920 and content reaching only 480,
							// the measure is treated as a pickup.
							if (maxAcc < accTimeDurated)
							{
								//The piece start with pickup
								scorepartwisePartMeasure0.@implicit = yesno.yes;
								scorepartwisePartMeasure0.implicitSpecified = true;
								//The measure number to zero is important to calculate the begin of the sheet in the second measure of the sheet[1].
								scorepartwisePartMeasure0.number = "0";
							}
						}
					}
				}
			}
		}
	}
}
