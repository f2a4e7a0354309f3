/*
 * Pastes copied staff content into a score at a cursor, and prepares that content beforehand.
 * Copied content is held as one item list per staff. deleteIncompleteInformation strips wedges,
 * octave shifts, slurs, ties and tuplets that have no partner inside each list, and pasteMeasures
 * can also drop attributes, barlines and tempos. Writing goes one staff at a time: each
 * destination measure is split into one measure per staff, and the copied items are joined with
 * the destination content before and after the pasted span. The result is cut to the measure
 * length, merged back and stored through undoRedoActionsCache. Time positions are running sums of
 * note durations, moved back by backup elements and ahead by forward elements.
 */
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using static WelteRix.musicxml.scoreheaderGroup;

namespace WelteRix.viewers {
	/// <summary>
	/// Class that allows score edit
	/// </summary>
	public partial class ScoreEditor {

		/// <summary>
		/// Returns the items whose start position falls in [durationStart, durationEnd); a
		/// durationEnd of -1 means there is no upper bound. When the first kept item starts after
		/// durationStart, a rest filling the gap is put in front, using the voice and staff of the
		/// first normal note, and only if both are at least 1. Example: with durationStart 480 and
		/// notes of 960 and 480, the first note starts at 0 and is skipped; the second starts at
		/// 960, so a 480 rest is prepended.
		/// </summary>
		private List<object> getItems(object[] items, decimal durationStart, decimal durationEnd) {
			List<object> itemsList = new List<object>();
			decimal durAtBegining = 0;
			decimal duration = 0;
			decimal difference = 0;
			int voice = -1;
			int staffN = -1;
			for (int i = 0; i < items.Length; i++) {
				var item = items[i];
				if (item.GetType() == typeof(note)) {
					note n = (note)item;
					if (dataReader.isNormalNote(n)) {
						// Voice and staff come only from the first normal note; they stay -1 until
						// one is seen, and -1 blocks the leading rest.
						if (staffN == -1) {
							voice = n.getVoice();
							staffN = n.getStaffN();
						}
						if (!n.hasChord()) {
							if (n.getDuration() != null) {
								// The previous note's length is added here rather than when that
								// note was read, so durAtBegining is the start of this note; chord
								// members skip this step and share their base note's start.
								durAtBegining += duration;
								duration = n.getDuration().Value;
							}
						}
					}
				}
				if (item.GetType() == typeof(backup)) {
					backup n = (backup)item;
					// The pending note length is flushed first, so the backup is measured from the
					// end of the last note.
					durAtBegining += duration;
					duration = 0;
					durAtBegining -= n.duration;
				}
				if (item.GetType() == typeof(forward)) {
					forward n = (forward)item;
					durAtBegining += n.duration;
				}

				if (durationStart <= durAtBegining) {
					if (durationEnd == -1 || durationEnd > durAtBegining) {
						// Only the first kept item sets the gap, so difference is the distance
						// from durationStart to the first included position.
						if (itemsList.Count == 0 && durAtBegining > durationStart) {
							difference = durAtBegining - durationStart;
						}
						itemsList.Add(item);
					}
				}
			}

			if (difference > 0 && voice >= 1 && staffN >= 1) {
				var note = dataWriter.createNoteRest(voice);
				note.staff = staffN + "";
				dataWriter.setDuration(note, difference, null);
				itemsList.Insert(0, note);
			}

			return itemsList;
		}

		/// <summary>
		/// Returns the time position reached just before the item at index pos, by summing normal
		/// non-chord note durations and applying backups and forwards; it returns 0 when the
		/// measure has no items. pos must not exceed the item count. pasteMeasures uses it to turn
		/// the cursor's note index into an offset within the measure.
		/// </summary>
		private float getDurationAtPos(scorepartwisePartMeasure measureStart, int pos) {
			if (measureStart.Items != null) {
				float durAtBegining = 0;
				for (int i = 0; i < pos; i++) {
					var item = measureStart.Items[i];
					if (item.GetType() == typeof(backup)) {
						backup n = (backup)item;
						durAtBegining -= (float)n.duration;
					}
					else if (item.GetType() == typeof(forward)) {
						forward n = (forward)item;
						durAtBegining += (float)n.duration;
					}
					else if (item.GetType() == typeof(note)) {
						note n = (note)item;
						if (dataReader.isNormalNote(n)) {
							if (n.getDuration() != null && !n.hasChord()) {
								durAtBegining += (float)n.getDuration().Value;
							}
						}
					}
				}
				return durAtBegining;
			}
			return 0;
		}

		/// <summary>
		/// Finds the clef for zero-based staffN in the attributes of the part's first measure,
		/// matching clef number staffN + 1. Returns null when the first measure has no clef for
		/// that staff.
		/// </summary>
		private clef getFirstClef(scorepartwisePart currentPart, int staffN) {
			if (currentPart.measure != null && currentPart.measure.Length > 0) {
				scorepartwisePartMeasure measure0 = currentPart.measure[0];
				if (measure0.Items != null) {
					foreach (var item in measure0.Items) {
						if (item.GetType() == typeof(attributes)) {
							attributes attributes = (attributes)item;
							if (attributes.clef != null) {
								foreach (clef c in attributes.clef) {
									if (c.getNumberInt() == staffN + 1) {
										return c;
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the staff line count for zero-based staffN from the first measure's staff details,
		/// matched by number staffN + 1. A value that fails to parse is skipped and the search goes
		/// on; 5 is returned when nothing usable is found.
		/// </summary>
		private int getStaffLines(scorepartwisePart currentPart, int staffN) {
			if (currentPart.measure != null && currentPart.measure.Length > 0) {
				scorepartwisePartMeasure measure0 = currentPart.measure[0];
				if (measure0.Items != null) {
					foreach (var item in measure0.Items) {
						if (item.GetType() == typeof(attributes)) {
							attributes attributes = (attributes)item;
							if (attributes.staffdetails != null) {
								foreach (staffdetails sd in attributes.staffdetails) {
									if (sd.getNumber() == staffN + 1 && sd.stafflines != null) {
										try {
											int n = int.Parse(sd.stafflines);
											return n;
										}
										catch (Exception) {

										}
									}
								}
							}
						}
					}
				}
			}
			return 5;
		}


		/// <summary>
		/// Runs every incomplete-element cleanup on each stored copied list, changing the lists in
		/// place.
		/// </summary>
		private void deleteIncompleteInformation() {
			foreach (var itmesList in itemsFromMeasureCopied) {
				deleteIncompleteWedges(itmesList);
				deleteIncompleteOctaveShifts(itmesList);
				deleteIncompleteSlurs(itmesList);
				deleteIncompleteNoteTies(itmesList);
				deleteIncompleteTuplets(itmesList);
			}
		}

		/// <summary>
		/// Removes wedges that are not both opened and closed inside the list. Crescendo and
		/// diminuendo starts wait in two parallel lists that hold the wedge and its direction. A
		/// stop pairs with the earliest waiting start of the same number and staff. An unpaired
		/// stop is removed, a continue is always removed, and any start still waiting after the
		/// scan is removed at the end.
		/// </summary>
		private void deleteIncompleteWedges(List<object> itmesList) {
			List<wedge> startElements = new List<wedge>();
			List<object> startObjects = new List<object>();
			for (int i = 0; i < itmesList.Count; i++) {
				var obj = itmesList[i];
				if (obj.GetType() == typeof(direction)) {
					var dir = (direction)obj;
					var wedges = dataReader.getWedge(dir);
					foreach (var w in wedges) {
						if (w.type == wedgetype.stop) {
							bool found = false;
							for (int j = 0; j < startElements.Count; j++) {
								var element = startElements[j];
								if (element.getNumberInt() == w.getNumberInt() && element.staff == w.staff) {
									found = true;
									startElements.RemoveAt(j);
									startObjects.RemoveAt(j);
									j--;
									break;
								}
							}
							if (!found) {
								removeWedge(i, itmesList, null, w.getNumberInt(), wedgetype.stop);
								// removeWedge may take the whole direction out of the list;
								// stepping i back then keeps the next item from being skipped.
								if (!itmesList.Contains(obj)) {
									i--;
								}
							}
						}
						else if (w.type == wedgetype.@continue) {
							removeWedge(i, itmesList, null, w.getNumberInt(), wedgetype.@continue);
							if (!itmesList.Contains(obj)) {	i--; }
						}
						else if (w.type == wedgetype.crescendo || w.type == wedgetype.diminuendo) {
							startElements.Add(w);
							startObjects.Add(obj);
						}
					}
				}
			}

			// Indexes are looked up again because removals during the scan shift positions; a
			// direction that is no longer in the list is ignored.
			for (int i = 0; i < startElements.Count; i++) {
				var obj = startObjects[i];
				var wedge = startElements[i];
				var index = itmesList.IndexOf(obj);
				if (index >= 0) {
					removeWedge(index, itmesList,null, wedge.getNumberInt(), wedge.type);
				}
			}
		}

		/// <summary>
		/// Uses the same pairing as deleteIncompleteWedges for octave shifts. Up and down open a
		/// shift, and a stop closes the first waiting one with equal number and staff. Unpaired
		/// stops, every continue and unclosed openings are removed.
		/// </summary>
		private void deleteIncompleteOctaveShifts(List<object> itmesList) {
			List<octaveshift> startElements = new List<octaveshift>();
			List<object> startObjects = new List<object>();
			for (int i = 0; i < itmesList.Count; i++) {
				var obj = itmesList[i];
				if (obj.GetType() == typeof(direction)) {
					var dir = (direction)obj;
					var octaves = dataReader.getOctaveShift(dir);
					foreach (var o in octaves) {
						if (o.type == updownstopcontinue.stop) {
							bool found = false;
							for (int j = 0; j < startElements.Count; j++) {
								var element = startElements[j];
								if (element.getNumberInt() == o.getNumberInt() && element.staff == o.staff) {
									found = true;
									startElements.RemoveAt(j);
									startObjects.RemoveAt(j);
									j--;
									break;
								}
							}
							if (!found) {
								removeOctave(i, itmesList,null, o.getNumberInt(), updownstopcontinue.stop);
								if (!itmesList.Contains(obj)) { 
									i--; 
								}
							}
						}
						else if (o.type == updownstopcontinue.@continue) {
							removeOctave(i, itmesList, null, o.getNumberInt(), updownstopcontinue.@continue);
							if (!itmesList.Contains(obj)) { i--; }
						}
						else if (o.type == updownstopcontinue.up || o.type == updownstopcontinue.down) {
							startElements.Add(o);
							startObjects.Add(obj);
						}
					}
				}
			}

			for (int i = 0; i < startElements.Count; i++) {
				var wedge = startElements[i];
				var obj = startObjects[i];
				var index = itmesList.IndexOf(obj);
				if (index >= 0) {
					removeOctave(index, itmesList, null, wedge.getNumberInt(), wedge.type);
				}
			}
		}

		/// <summary>
		/// Uses the same pairing for slurs on notes, keyed by number and staff. removeSlur takes
		/// the slur off the note, and the note itself stays in the list; unclosed starts are
		/// removed only if their note is still present.
		/// </summary>
		private void deleteIncompleteSlurs(List<object> itmesList) {
			List<slur> startElements = new List<slur>();
			List<object> startObjects = new List<object>();
			for (int i = 0; i < itmesList.Count; i++) {
				var obj = itmesList[i];
				if (obj.GetType() == typeof(note)) {
					var note = (note)obj;
					var slurs = dataReader.getSlurs(note);
					foreach (var s in slurs) {
						if (s.type == startstopcontinue.stop) {
							bool found = false;
							for (int j = 0; j < startElements.Count; j++) {
								var element = startElements[j];
								if (element.getNumberInt() == s.getNumberInt() && element.staff == s.staff) {
									found = true;
									startElements.RemoveAt(j);
									startObjects.RemoveAt(j);
									j--;
									break;
								}
							}
							if (!found) {
								removeSlur(note, s.getNumberInt(), startstopcontinue.stop);
							}
						}
						else if (s.type == startstopcontinue.@continue) {
							removeSlur(note, s.getNumberInt(), startstopcontinue.@continue);
							if (!itmesList.Contains(obj)) { i--; }
						}
						else if (s.type == startstopcontinue.start) {
							startElements.Add(s);
							startObjects.Add(obj);
						}
					}
				}
			}

			for (int i = 0; i < startElements.Count; i++) {
				var wedge = startElements[i];
				var obj = startObjects[i];
				var index = itmesList.IndexOf(obj);
				if (index >= 0) {
					if (obj.GetType() == typeof(note)) {
						var note = (note)obj;
						removeSlur(note, wedge.getNumberInt(), wedge.type);
					}
				}
			}
		}

		/// <summary>
		/// Removes ties that cross the edge of the list, recording each change through
		/// undoRedoActionsCache. Notes with a tie start wait in startNotes. A note with a tie stop
		/// clears every waiting note that canNotesBeTied accepts, and loses its own stop if there
		/// was none. A new start drops the start tie of any waiting note it could be tied to, since
		/// this note did not close it. Starts still waiting at the end lose their tie.
		/// </summary>
		private void deleteIncompleteNoteTies(List<object> itmesList) {
			List<object> startNotes = new List<object>();
			for (int i = 0; i < itmesList.Count; i++) {
				var obj = itmesList[i];
				if (obj.GetType() == typeof(note)) {
					var note = (note)obj;
					var startTied = dataReader.getTiedFromNote(note, startstopcontinue.start);
					var endTied = dataReader.getTiedFromNote(note, startstopcontinue.stop);

					// The stop is handled before the start, so a note that both ends and begins a
					// tie first closes the earlier one and then waits itself.
					if (endTied != null) {
						bool found = false;
						for (int j = 0; j < startNotes.Count; j++) {
							var n = (note)startNotes[j];
							if (dataReader.canNotesBeTied(n, note)) {
								found = true;
								startNotes.RemoveAt(j);
								j--;
							}
						}
						if (!found) {
							dataWriter.removeNoteTie(note, startstopcontinue.stop, undoRedoActionsCache);
						}
					}
					if (startTied != null) {
						for (int j = 0; j < startNotes.Count; j++) {
							if (dataReader.canNotesBeTied((note)startNotes[j], note)) {
								dataWriter.removeNoteTie((note)startNotes[j], startstopcontinue.start, undoRedoActionsCache);
								startNotes.RemoveAt(j);
								j--;
							}
						}
						startNotes.Add(obj);
					}
				}
			}
			for (int i = 0; i < startNotes.Count; i++) {
				var obj = startNotes[i];
				dataWriter.removeNoteTie((note)obj, startstopcontinue.start, undoRedoActionsCache);
			}

		}

		/// <summary>
		/// Removes tuplets that are not both started and stopped inside the list. Each tuplet start
		/// waits in tupletElements, and a parallel list in timeModificationNotes collects the later
		/// notes that carry only a time modification; those go to the most recently opened tuplet,
		/// whatever its staff. A stop closes every waiting start on its staff, or, if there is
		/// none, loses its own tuplet and time modification. A new start cancels the waiting starts
		/// on its staff. Starts still waiting at the end lose their tuplet and time modification,
		/// together with their collected notes.
		/// </summary>
		private void deleteIncompleteTuplets(List<object> itmesList) {
			List<object> tupletElements = new List<object>();
			List<List<note>> timeModificationNotes = new List<List<note>>();
			for (int i = 0; i < itmesList.Count; i++) {
				var obj = itmesList[i];
				if (obj.GetType() == typeof(note)) {
					var note = (note)obj;
					var tupletStart = dataReader.getTuplet(note, startstop.start);
					var tupletEnd = dataReader.getTuplet(note, startstop.stop);
					var timemodification = note.timemodification;

					if (tupletEnd != null) {
						bool found = false;
						for (int j = 0; j < tupletElements.Count; j++) {
							var n = (note)tupletElements[j];
							if (n.getStaffN() == note.getStaffN()) {
								found = true;
								tupletElements.RemoveAt(j);
								timeModificationNotes.RemoveAt(j);
								j--;
							}
						}
						if (!found) {
							deleteTuplet(note);
							deleteTimeModification(note);
						}
					} else if (tupletStart != null) {
						for (int j = 0; j < tupletElements.Count; j++) {
							var n = (note)tupletElements[j];
							if (n.getStaffN() == note.getStaffN()) {
								deleteTuplet((note)tupletElements[j]);
								deleteTimeModification((note)tupletElements[j]);
								tupletElements.RemoveAt(j);
								timeModificationNotes.RemoveAt(j);
								j--;
							}
						}
						tupletElements.Add(obj);
						timeModificationNotes.Add(new List<note>());
					}
					else if (timemodification != null) {
						if (timeModificationNotes.Count > 0) {
							timeModificationNotes[timeModificationNotes.Count - 1].Add(note);
						}
					}

				}
			}

			for (int i = 0; i < tupletElements.Count; i++) {
				var obj = tupletElements[i];
				deleteTuplet((note)obj);
				deleteTimeModification((note)obj);

				for (int j = 0; j < timeModificationNotes[i].Count; j++) {
					deleteTimeModification(timeModificationNotes[i][j]);
				}
			}
		}

		/// <summary>
		/// Strips attributes for a notation paste. Time, key, staff details, staves, transpose and
		/// divisions are cleared in place on each attributes object. The forward pass then removes
		/// attributes left empty and any that come before the first note. The backward pass removes
		/// any after the last note, so only non-empty attributes between notes remain.
		/// </summary>
		private void deleteAttributes(List<object> itmesList) {
			bool noteFound = false;
			for (int i = 0; i < itmesList.Count; i++) {
				var obj = itmesList[i];
				if (obj.GetType() == typeof(attributes)) {
					attributes att = (attributes)obj;
					att.time = null;
					att.key = null;
					att.staffdetails = null;
					att.staves = null;
					att.transpose = null;
					att.divisionsSpecified = false;
					if (dataReader.isEmptyAttributes(att) || !noteFound) {
						itmesList.RemoveAt(i);
						i--;
					}
				}
				else if (obj.GetType() == typeof(note)) {
					noteFound = true;
				}
			}

			noteFound = false;
			for (int i = itmesList.Count - 1; i >= 0; i--) {
				var obj = itmesList[i];
				if (obj.GetType() == typeof(attributes)) {
					if (!noteFound) {
						itmesList.RemoveAt(i);
					}
				}
				else if (obj.GetType() == typeof(note)) {
					noteFound = true;
				}
			}
		}

		/// <summary>
		/// Removes every barline; i steps back after each removal so the next item is not skipped.
		/// </summary>
		private void deleteBarlines(List<object> itmesList) {
			for (int i = 0; i < itmesList.Count; i++) {
				var obj = itmesList[i];
				if (obj.GetType() == typeof(barline)) {
					itmesList.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// deleteTempoFromObj strips tempo data from the object and returns true when the object is
		/// then empty; only such objects are removed from the list.
		/// </summary>
		private void deleteTempos(List<object> itmesList) {
			for (int i = 0; i < itmesList.Count; i++) {
				var obj = itmesList[i];
				if (isTempoObject(obj)) {
					bool empty = deleteTempoFromObj(obj);
					if (empty) {
						itmesList.RemoveAt(i);
						i--;
					}
				}
			}
		}

		/// <summary>
		/// Splits a measure into one measure per staff at index staff - 1, placing each item at the
		/// time position it had. The position is tracked as in getItems; grace notes, directions,
		/// harmonies, barlines, sounds and attributes first flush the pending note length. Barlines
		/// and sounds go to the first staff. Backups and forwards only move the position, because
		/// insertObject builds new ones per staff. Items of other types are dropped.
		/// </summary>
		private List<scorepartwisePartMeasure> getMeasuresDividedByStaff(scorepartwisePartMeasure currentMeasure) {
			List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>();
			List<object> items = new List<object>(currentMeasure.Items);
			decimal durAtTime = 0;
			decimal dur = 0;
			for (int i = 0; i < items.Count; i++) {
				var itemObj = items[i];
				int staff = -1;
				attributes attributes2 = null;
				if (itemObj.GetType() == typeof(note)) {
					note note = (note)itemObj;
					// getStaffN is one-based, while staff here is a list index.
					staff = note.getStaffN() - 1;
					if (!note.isGraceNote()) {
						if (!note.hasChord()) {
							durAtTime += dur;
							dur = note.getDuration().Value;
						}
					}
					else {
						//grace note not affect the position since has no duration
						durAtTime += dur;
						dur = 0;
					}
				}
				else if (itemObj.GetType() == typeof(direction)) {
					direction note = (direction)itemObj;
					staff = note.getStaffN() - 1;
					durAtTime += dur;
					dur = 0;
				}
				else if (itemObj.GetType() == typeof(barline)) {
					staff = 0;
					durAtTime += dur;
					dur = 0;
				}
				else if (itemObj.GetType() == typeof(sound)) {
					staff = 0;
					durAtTime += dur;
					dur = 0;
				}
				else if (itemObj.GetType() == typeof(harmony)) {
					harmony note = (harmony)itemObj;
					staff = note.getStaffN() - 1;
					durAtTime += dur;
					dur = 0;
				}
				else if (itemObj.GetType() == typeof(backup)) {
					durAtTime += dur;
					dur = 0;
					backup n = (backup)itemObj;
					durAtTime -= n.duration;
				}
				else if (itemObj.GetType() == typeof(forward)) {
					durAtTime += dur;
					dur = 0;
					forward n = (forward)itemObj;
					durAtTime += n.duration;
				}
				else if (itemObj.GetType() == typeof(attributes)) {
					durAtTime += dur;
					dur = 0;
					attributes att = (attributes)itemObj;
					// The rebuilt attributes are split by number. Clefs, keys and times numbered 1
					// go into a copy on the first staff, along with divisions, staves, staff
					// details and transpose. Those numbered 2 go into a separate object on the
					// second staff.
					attributes att2 = new attributes();
					if (att.divisionsSpecified) {
						att2.divisions = att.divisions;
					}

					if (att.staves != null) {
						att2.staves = att.staves;
					}
					if (att.staffdetails != null) {
						att2.staffdetails = att.staffdetails;
					}
					if (att.transpose != null) {
						att2.transpose = att.transpose;
					}
					if (att.clef != null) {
						List<clef> clefs = new List<clef>();
						List<clef> clefs2 = new List<clef>();
						foreach (clef clef in att.clef) {
							if (clef.getNumberInt() == 1) {
								clefs.Add(clef);
							}
							if (clef.getNumberInt() == 2) {
								clefs2.Add(clef);
							}
						}
						if (clefs.Count > 0) {
							att2.clef = clefs.ToArray();
							// staff is set only when a clef, key or time numbered 1 exists;
							// otherwise att2 and its divisions are not placed on any staff.
							staff = 0;
							itemObj = att2;
						}
						if (clefs2.Count > 0) {
							if (attributes2 == null) {
								attributes2 = new attributes();
							}
							attributes2.clef = clefs2.ToArray();
						}
					}
					if (att.key != null) {
						List<key> keys = new List<key>();
						List<key> keys2 = new List<key>();
						foreach (key key in att.key) {
							if (key.getNumberInt() == 1) {
								keys.Add(key);
							}
							if (key.getNumberInt() == 2) {
								keys2.Add(key);
							}
						}
						if (keys.Count > 0) {
							att2.key = keys.ToArray();
							staff = 0;
							itemObj = att2;
						}
						if (keys2.Count > 0) {
							if (attributes2 == null) {
								attributes2 = new attributes();
							}
							attributes2.key = keys2.ToArray();
						}
					}
					if (att.time != null) {
						List<time> times = new List<time>();
						List<time> times2 = new List<time>();
						
						foreach (time time in att.time) {
							if (time.getNumberInt() == 1) {
								times.Add(time);
							}
							if (time.getNumberInt() == 2) {
								times2.Add(time);
							}
						}
						if (times.Count > 0) {
							att2.time = times.ToArray();
							staff = 0;
							itemObj = att2;
						}
						if (times2.Count > 0) {
							if (attributes2 == null) {
								attributes2 = new attributes();
							}
							attributes2.time = times2.ToArray();
						}
					}
				}

				if (staff >= 0) {
					// Missing staff measures are created empty, so an item on staff 3 can be
					// placed even if staff 2 has no items yet.
					while (staff >= measures.Count) {
						scorepartwisePartMeasure measure = new scorepartwisePartMeasure();
						measure.Items = new object[0];
						measures.Add(measure);
					}
					scorepartwisePartMeasure measure00 = measures[staff];
					insertObject(measure00, durAtTime, itemObj);
				}
				if (attributes2 != null) {
					staff = 1;
					while (staff >= measures.Count) {
						scorepartwisePartMeasure measure = new scorepartwisePartMeasure();
						measure.Items = new object[0];
						measures.Add(measure);
					}
					scorepartwisePartMeasure measure01 = measures[staff];
					insertObject(measure01, durAtTime, attributes2);
				}
			}
			return measures;
		}

		/// <summary>
		/// Appends objItem to the measure at time position accumulatedDuration, first adding a
		/// backup or forward to reach that position. The measure's current end is the sum of its
		/// non-grace, non-chord note durations with its backups and forwards applied. A non-grace
		/// chord note is placed at the start of the last note instead of at its end. Example: the
		/// measure holds one 480 note, so its end is 480; a direction at 240 gets a 240 backup
		/// before it, and one at 720 gets a 240 forward.
		/// </summary>
		private void insertObject(scorepartwisePartMeasure measure00, decimal accumulatedDuration, object objItem) {
			decimal durAtTime = 0;
			decimal dur = 0;
			List<object> items = new List<object>(measure00.Items);

			foreach (var objItem00 in items) {
				if (objItem00.GetType() == typeof(note)) {
					var note = (note)objItem00;
					if (!note.isGraceNote() && !note.hasChord()) {
						dur = note.getDuration().Value;
						durAtTime += dur;
					}
				}
				if (objItem00.GetType() == typeof(backup)) {
					backup n = (backup)objItem00;
					durAtTime -= n.duration;
					dur = 0;
				}
				if (objItem00.GetType() == typeof(forward)) {
					forward n = (forward)objItem00;
					durAtTime += n.duration;
					dur = 0;
				}
			}

			if (objItem.GetType() == typeof(note)) {
				var note = (note)objItem;
				if (!note.isGraceNote() && note.hasChord()) {
					// dur is reset by backups and forwards, so a chord note right after one of
					// them is not moved back.
					durAtTime -= dur;
				}
			}

			var difference = accumulatedDuration - durAtTime;
			if (difference < 0) {
				backup backup = new backup();
				backup.duration = Math.Abs(difference);
				items.Add(backup);
			}
			else if (difference > 0) {
				forward forward = new forward();
				forward.duration = Math.Abs(difference);
				items.Add(forward);
			}
			items.Add(objItem);

			measure00.Items = items.ToArray();
		}

		/// <summary>
		/// Pastes the stored copied staffs at the cursor, one copied list per staff. It starts at
		/// the cursor's staff and moves on through the following staffs and showable parts. A
		/// copied list is written only when its clef and staff line count match the destination's
		/// first clef and line count; otherwise that destination staff is skipped. Measure numbers
		/// are rewritten, graphics refreshed and undo operations saved even when the cursor's part
		/// is not showable.
		/// </summary>
		public void pasteMeasures(CursorPosition cursorPosition) {

			if (itemsFromMeasureCopied != null) {

				List<scorepartwisePart> partList = new List<scorepartwisePart>(scoreViewer.getScore().part);

				// IndexTrack indexes all parts of the score, while currentPartIndex indexes only
				// the showable ones; later staffs are taken from showableParts.
				var partToPaste = scoreViewer.getScore().part[cursorPosition.IndexTrack];
				var showableParts = dataReader.getShowableParts(scoreViewer.getScore());
				var currentPartIndex = showableParts.IndexOf(partToPaste);
				
				if (currentPartIndex >= 0) {

					int currentTrackIndex = currentPartIndex; //track index
					// Cursor staff numbers are one-based, while curStaffInPart is zero-based.
					int curStaffInPart = cursorPosition.Staff - 1;

					// For a notation paste, attributes, barlines and tempos are stripped from each
					// copied list before it is written.
					bool isNotationPasteOperation = isNotationPaste(partList, showableParts, cursorPosition.IndexTrack, cursorPosition.Staff);
					
					int minEndPosition = -1;// the minimun lentgh that the operation involves
					bool correctMeasureDivision = false;

					var measureStart = partToPaste.measure[cursorPosition.IndexMeasure];

					float durAtPosBegining = 0;
					// The cursor's offset within its measure is taken from the first voice
					// position's start note; it is 0 when there is none.
					if (cursorPosition.VoicePositions.Count > 0) {
						var voicePos = cursorPosition.VoicePositions[0];
						durAtPosBegining = getDurationAtPos(measureStart, voicePos.StartIndexNote);
					}


					for (int j = 0; j < itemsFromMeasureCopied.Count; j++) {
						List<object> items = cloneList(itemsFromMeasureCopied[j]);

						if (isNotationPasteOperation) {
							deleteAttributes(items);
							deleteBarlines(items);
							deleteTempos(items);
						}

						var newPartToPaste = showableParts[currentTrackIndex];


						var clefCopied = clefsFromItems[j];
						var clefStaffLines = clefsFromItemsStaffLines[j];
						var clefdest = getFirstClef(newPartToPaste, curStaffInPart);
						var clefdestStaffLines = getStaffLines(newPartToPaste, curStaffInPart);


						if (isSameTypeOfClef(clefCopied, clefdest, clefStaffLines, clefdestStaffLines)) {

							//remove clef and time
							int measDur = (int)dataReader.getExpectedMeasureDurationAcordingToTimeMeasure(scoreViewer.getScore(), cursorPosition.IndexMeasure);
							var clef = getCurClef(newPartToPaste, cursorPosition.IndexMeasure, curStaffInPart + 1);
							var key = getCurKey(newPartToPaste, cursorPosition.IndexMeasure);
							var itemTime1 = getCurTime(newPartToPaste, 0, cursorPosition.IndexMeasure);
							var itemTime2 = getCurTime(newPartToPaste, 0, cursorPosition.IndexMeasure + 1);
							deleteRepeatedClefTimeKey(items, clef, key, itemTime1);

							int newPosition = -1;
							// itemsDuration is the copied length still to place; it falls by one
							// measure length for each measure written.
							decimal itemsDuration = getItemsDuration(items);

							//loop each measure to paste
							for (int i = cursorPosition.IndexMeasure; i < newPartToPaste.measure.Length && items.Count > 0; i++) {
								newPosition = i + 1;
								var mtim = getCurTime(newPartToPaste, i, i + 1);
								if (mtim != null) {
									itemTime2 = mtim;
								}
								// measDur keeps a time signature found in the items for later
								// passes, unless another one is found.
								decimal tmeasDur = getTimeDuration(items);
								if (tmeasDur >= 0) {
									measDur = (int)tmeasDur;
								// there are a time signature in the items
								}
								var measure = newPartToPaste.measure[i];

								var indexOfPart = partList.IndexOf(newPartToPaste);

								//erase octaveshifts, slurs and wedges
								deleteWedgeSlurOctaveShifts(newPartToPaste.measure, measure,
									i, indexOfPart, cursorPosition.Staff);

								//split measure according staff
								var measures = getMeasuresDividedByStaff(measure);
								// Only the cursor staff's split measure is rebuilt; the other
								// staffs' split measures are passed back as they are through
								// getMixedItems.
								var measGet = measures[curStaffInPart];

								// The clone keeps this staff's destination content for mixMeasures
								// after measGet is overwritten.
								var oldMeasure = (scorepartwisePartMeasure)measGet.Clone();

								//process
								addtItemsFromMeasureAtEnd(new List<object>(measGet.Items), items, (decimal)durAtPosBegining, itemsDuration);

								// Destination content after the pasted span was appended just
								// above. Here, in the cursor's measure only, content before the
								// cursor goes in front, and every note in items takes that staff's
								// staff and voice.
								if (i == cursorPosition.IndexMeasure) {
									addtItemsFromMeasureAtStart(new List<object>(measGet.Items), items,
									(decimal)durAtPosBegining, measDur);
								}

								// Example: 1920 of copied content with measDur 1920 leaves 0,
								// which moves the end point used by addtItemsFromMeasureAtEnd in
								// the next measure.
								itemsDuration -= measDur;

								measGet.Items = items.ToArray();

								//adjust measure
								items = adjustMeasureDuration(null, measGet, measDur, true, false);

								// items now holds what adjustMeasureDuration returned, which is
								// carried into the next measure. The rebuilt staff is merged with
								// its saved old content, updateStaff runs on it, and all staff
								// measures are joined and stored through the undo cache.
								measGet.Items = mixMeasures(oldMeasure, measGet, isNotationPasteOperation, i).ToArray();

								updateStaff(curStaffInPart, measGet);
								measure.Edit("Items",getMixedItems(measures), undoRedoActionsCache);

								//create measure if it is needed
								if (i + 1 == newPartToPaste.measure.Length && items.Count > 0) {
									addMeasure(i + 1,false,scoreViewer.getScore());
								}
							}

							// minEndPosition is the largest index just past the last measure
							// written by any staff.
							if (newPosition >= 0) {
								if (minEndPosition == -1) {
									minEndPosition = newPosition;
								} else {
									minEndPosition = Math.Max(newPosition, minEndPosition);
								}
							}

							// If the measure length used differs from the time signature in force
							// at the last measure reached, measure contents from the cursor
							// measure to minEndPosition are redistributed after all staffs are
							// pasted.
							int tmeasDur2 = (int)dataReader.getTimeDuration(itemTime2);
							if (measDur != tmeasDur2) {
								correctMeasureDivision = true;
							}
						}
						
						//next staff or track
						curStaffInPart++;
						// Moves to the next staff, or to the first staff of the next showable
						// part; pasting stops when no showable part is left.
						if (curStaffInPart >= newPartToPaste.staffs) {
							currentTrackIndex++;
							curStaffInPart = 0;
						}
						if (currentTrackIndex >= showableParts.Count) {
							break;
						}
					}
					addLastBarline(partList);
					if (correctMeasureDivision && minEndPosition >= 0) {
						updateMeasureItemsDuration(cursorPosition.IndexMeasure, minEndPosition, scoreViewer.getScore());
					}
				}

				dataWriter.rewriteMeasureNumbers(scoreViewer.getScore());

				updateGraphicData();
				saveUndoRedoOperations();
			}

		}

		/// <summary>
		/// Prepends to items the destination content that starts before durAtPos, tracking
		/// positions as in getItems. A note that starts before durAtPos but ends after it, chord
		/// members included, is shortened to the part before durAtPos, rounded by
		/// getRoundedDurationWithDots. The largest remainder lost to rounding is refilled with
		/// rests after the kept content. Example: with durAtPos 720, a 480 note starting at 480
		/// ends at 960, so difference is 240 and the note is set to the rounded value of 240.
		/// </summary>
		private void addtItemsFromMeasureAtStart(List<object> measureItems, List<object> items,
			decimal durAtPos, decimal itemsDur) {
			List<object> itemsFromMeasureStart = new List<object>();

			decimal durAtBegining = 0;
			decimal difference1 = 0;

			int staffN = 1;
			int voice = 1;

			decimal durationStaff1 = 0;

			for (int i = 0; i < measureItems.Count; i++) {
				var item = measureItems[i];
				if (item.GetType() == typeof(note)) {
					note n = (note)item;
					if (dataReader.isNormalNote(n)) {
						staffN = n.getStaffN();
						voice = n.getVoice();
						if (!n.hasChord()) {
							if (n.getDuration() != null) {
								durAtBegining += difference1;
								difference1 = n.getDuration().Value;
							}
						}
					}
				}


				// Every item whose position lies before durAtPos is kept, whether or not it is a
				// note.
				if (durAtPos > durAtBegining) {
					var difference = durAtBegining + difference1 - durAtPos;
					if (difference > 0 && item.GetType() == typeof(note) && ((note)item).getDuration() != null) {
						note n = (note)item;
						decimal diff1 = n.getDuration().Value - difference;
						decimal newDuration = (decimal)dataWriter.getRoundedDurationWithDots((double)diff1, 480, 4, 1);
						dataWriter.setDuration(n, newDuration, undoRedoActionsCache);

						durationStaff1 = Math.Max(diff1 - newDuration, durationStaff1);
					}
					itemsFromMeasureStart.Add(item);
				}
			}

			// Rests are made in rounded chunks until the remainder is used up; each one takes the
			// last normal destination note's staff and voice, or 1 and 1 if there is none.
			while (durationStaff1 > 0) {
				decimal newDuration = (decimal)dataWriter.getRoundedDurationWithDots((double)durationStaff1, 480, 4, 1);
				var note2 = dataWriter.createNoteRest(1);
				note2.staff = staffN + "";
				note2.voice = voice + "";
				dataWriter.setDuration(note2, newDuration, null);
				itemsFromMeasureStart.Add(note2);
				durationStaff1 -= newDuration;
			}

			// Every note in items takes the same staff and voice, including any appended by
			// addtItemsFromMeasureAtEnd.
			foreach (object obj in items) {
				if (obj.GetType() == typeof(note)) {
					note n = (note)obj;
					n.staff = staffN + "";
					n.voice = voice + "";
				}
			}

			items.InsertRange(0, itemsFromMeasureStart);
		}

		/// <summary>
		/// Appends to items the destination content that starts at or after durAtEnd, the end of
		/// the pasted span; nothing is appended when durAtEnd is 0 or less. Before the first such
		/// item, the gap up to its position is filled with rests in rounded chunks. Example: with
		/// durAtPos 240 and itemsDur 480, durAtEnd is 720, so a destination note starting at 960
		/// gets 240 of rest before it.
		/// </summary>
		private void addtItemsFromMeasureAtEnd(List<object> measureItems, List<object> items,
			decimal durAtPos, decimal itemsDur) {
			decimal durAtBegining = 0;
			decimal difference = 0;

			decimal durAtEnd = durAtPos + itemsDur;

			note nextNote = null;

			int staffN = 1;
			int voice = 1;

			int itemsCount = items.Count;

			for (int i = 0; i < measureItems.Count; i++) {
				var item = measureItems[i];
				if (item.GetType() == typeof(note)) {
					note n = (note)item;
					staffN = n.getStaffN();
					voice = n.getVoice();
					if (dataReader.isNormalNote(n) && !n.hasChord()) {
						if (n.getDuration() != null) {
							durAtBegining += difference;
							difference = n.getDuration().Value;
						}
					}
				}

				if (durAtEnd > 0 && durAtBegining >= durAtEnd) {
					var difference1 = durAtBegining - durAtEnd;

					// The count check lets the gap be filled only before the first item is
					// appended.
					if (items.Count == itemsCount) {
						while (difference1 > 0) {
							decimal newDuration = (decimal)dataWriter.getRoundedDurationWithDots((double)difference1, 480, 4, 1);
							nextNote = dataWriter.createNoteRest(1);
							dataWriter.setDuration(nextNote, newDuration, null);
							items.Add(nextNote);
							difference1 -= newDuration;
						}
					}
					items.Add(item);
				}
			}
			// Only the last rest created gets the staff and voice of the last destination note
			// read.
			if (nextNote != null) {
				nextNote.staff = staffN + "";
				nextNote.voice = voice + "";
			}
		}

		/// <summary>
		/// Sums normal, non-chord note durations, rewinding at backups, and returns the furthest
		/// position reached, so two voices of equal length count only once.
		/// </summary>
		private decimal getItemsDuration(List<object> items) {
			// Example: notes of 480 and 480 bring dur to 960, a 960 backup brings it to 0, and a
			// 960 note in another voice brings it back to 960, so the result is 960, not 1920.
			decimal dur = 0;
			decimal maxDur = 0;
			for (int i = 0; i < items.Count; i++) {
				var item = items[i];
				if (item.GetType() == typeof(note)) {
					note n = (note)item;
					if (dataReader.isNormalNote(n) && !n.hasChord()) {
						if (n.getDuration() != null) {
							dur += n.getDuration().Value;
							maxDur = Math.Max(maxDur, dur);
						}
					}
				}
				else if (item.GetType() == typeof(backup)) {
					dur -= ((backup)item).duration;
				}
				else if (item.GetType() == typeof(forward)) {
					dur += ((forward)item).duration;
					maxDur = Math.Max(maxDur, dur);
				}
			}
			return maxDur;
		}
	}
}
