/*
 * Edits a partwise score in place: it removes paired volta endings, works out a cursor position
 * from a touched Y coordinate, and deletes, inserts and copies measures. Every change to score
 * objects goes through Edit with undoRedoActionsCache, so the changes are recorded for undo. The
 * public measure operations then renumber measures, rebuild graphic data and save the undo
 * operations, either themselves or through the caller. Cursor lookup reads layout from
 * scoreViewer's graphics calculator and works on showable parts, then maps the chosen part back to
 * its index in the full part array. Measure insertion first strips the final barline style and
 * then restores a light-heavy barline on whatever measure ends up last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using Xamarin.Forms;

namespace WelteRix.viewers
{
	public partial class ScoreEditor
	{
		/// <summary>
		/// Removes the ending on the first ending barline found in indexMeasure, then walks on to
		/// find its partner and remove that too. A partner has the same number and the opposite
		/// type (start against stop or discontinue). The walk goes forward by default and backward
		/// when the first ending is a stop or discontinue. Returns true if any ending was removed.
		/// </summary>
		private bool removeEnding(int indexMeasure, scorepartwisePartMeasure[] scorepartwisePartMeasures)
		{
			ending lastEnding = null;
			int increase = 1;
			bool needsRestart = true, edited = false;

			// The bounds check stops the walk at either end of the array, so an unmatched ending
			// just runs out of measures.
			for (int i = indexMeasure; i >= 0 && i < scorepartwisePartMeasures.Length; i += increase)
			{
				scorepartwisePartMeasure curMeasure = scorepartwisePartMeasures[i];
				if (curMeasure.Items != null)
				{
					List<object> lstNewItems = new List<object>(curMeasure.Items);
					bool itemsDeleted = false;
					for (int j = 0; j < lstNewItems.Count; j++)
					{
						object curObj = lstNewItems[j];
						if (curObj.GetType() == typeof(barline))
						{
							barline curBarline = (barline)curObj;
							if (curBarline.ending != null)
							{
								bool removeEnding = false;
								// The first ending seen is removed unconditionally. It clears
								// needsRestart so the walk goes on past this measure to look for
								// the partner.
								if (lastEnding == null)
								{
									needsRestart = false;
									removeEnding = true;
									// A stop or discontinue closes a bracket whose start lies
									// earlier. For example, a "1" stop in measure 5 makes the walk
									// visit 4, 3 and so on until a "1" start is found.
									if (curBarline.ending.type == startstopdiscontinue.stop || curBarline.ending.type == startstopdiscontinue.discontinue)
									{
										increase = -1;
									}
								}
								else
								{
									// Both numbers must be non-null and equal as strings, and the
									// types must be opposite. Two starts with the same number do
									// not pair.
									if (curBarline.ending.number != null && lastEnding.number != null && curBarline.ending.number.Equals(lastEnding.number))
									{
										if ((curBarline.ending.type == startstopdiscontinue.start && (lastEnding.type == startstopdiscontinue.stop || lastEnding.type == startstopdiscontinue.discontinue)) ||
											(lastEnding.type == startstopdiscontinue.start && (curBarline.ending.type == startstopdiscontinue.stop || curBarline.ending.type == startstopdiscontinue.discontinue)))
										{
											removeEnding = true;
											needsRestart = true;
										}
									}
								}

								if (removeEnding)
								{
									edited = true;

									// lastEnding becomes the ending just removed, so later
									// barlines in the same measure are compared against it.
									lastEnding = curBarline.ending;
									curBarline.Edit("ending", null, undoRedoActionsCache);
									// The barline object is dropped only when neither a repeat nor
									// a barstyle remains on it. Otherwise it stays with just its
									// ending cleared. j-- keeps the index on the item that moved
									// into this slot.
									if (curBarline.repeat == null && curBarline.barstyle == null)
									{
										// deletes barline
										itemsDeleted = true;
										lstNewItems.RemoveAt(j);
										j--;
									}
								}
							}
						}
					}
					// Items is rewritten only when a whole barline was removed. Clearing an ending
					// alone was already recorded through the barline's own Edit.
					if (itemsDeleted)
					{
						curMeasure.Edit("Items", lstNewItems.ToArray(), undoRedoActionsCache);
					}
				}

				// needsRestart starts true, so the walk ends after indexMeasure unless that
				// measure holds an ending barline. It becomes true again once the partner has been
				// removed.
				if (needsRestart)
				{
					break;
				}
			}
			return edited;
		}

		/// <summary>
		/// Only selection values 21 and 22 produce a direction; every other value gives null.
		/// </summary>
		private updown? getUpDown(int ornamentsSelected)
		{
			if (ornamentsSelected == 21)
			{
				return updown.up;
			}
			else if (ornamentsSelected == 22)
			{
				return updown.down;
			}

			return null;
		}

		/// <summary>
		/// These three overloads fill any argument they lack from the fields changeCurPosYSaved and
		/// indexCurMeasure, then call the full overload.
		/// </summary>
		public CursorPosition getCursorPosition()
		{
			return getCursorPosition(changeCurPosYSaved, indexCurMeasure);
		}

		public CursorPosition getCursorPosition(int indexCurMeasure)
		{
			return getCursorPosition(changeCurPosYSaved, indexCurMeasure);
		}

		public CursorPosition getCursorPosition(float changeCurPosYSaved)
		{
			return getCursorPosition(changeCurPosYSaved, indexCurMeasure);
		}

		/// <summary>
		/// Builds a CursorPosition for the staff nearest to Y. Each staff is measured by its top or
		/// bottom line, whichever is closer. Returns null when the graphics calculator has no
		/// measure representations or an empty list.
		/// </summary>
		public CursorPosition getCursorPosition(float changeCurPosYSaved, int indexCurMeasure)
		{
			if (scoreViewer.getGraphicsCalculator().getMeasureRepresentations() != null)
			{
				// An index past the end is clamped to the last representation. With an empty list
				// the index becomes -1, but the count check below returns null before that index
				// is used.
				if (indexCurMeasure >= scoreViewer.getGraphicsCalculator().getMeasureRepresentations().Count)
				{
					indexCurMeasure = scoreViewer.getGraphicsCalculator().getMeasureRepresentations().Count - 1;
				}
				scorepartwisePartMeasure curMeasure = null;
				CursorPosition curPos = new CursorPosition();
				curPos.IndexMeasure = indexCurMeasure;
				curPos.IndexTrack = 0;
				if (scoreViewer.getGraphicsCalculator().getMeasureRepresentations().Count <= 0)
				{
					return null;
				}
				MeasureRepresentation measureRep = scoreViewer.getGraphicsCalculator().getMeasureRepresentations()[indexCurMeasure];
				List<scorepartwisePartMeasure> measures = measureRep.getMeasures();
				// yMinDist is a field, so after the call it still holds the distance of the chosen
				// staff. 10000 acts as a starting value larger than any staff distance.
				yMinDist = 10000;
				float curYMeasure = 0;
				for (int i = 0; i < measures.Count; i++)
				{
					scorepartwisePartMeasure curScorepartwisePartMeasure = measures[i];
					if (curScorepartwisePartMeasure.Ystaffs != null)
					{
						for (int j = 0; j < curScorepartwisePartMeasure.Ystaffs.Count; j++)
						{
							float curStaffTop = (float)(curScorepartwisePartMeasure.Y + curScorepartwisePartMeasure.Ystaffs[j]);
							float curStaffBottom = 0;
							// The staff bottom is top + (lines - 1) * separation, and tab staves
							// use their own separation. Example: 5 lines at separation 10 put the
							// bottom 40 below the top.
							if (scoreViewer.getShowableParts()[i].IsTAB[j])
							{
								curStaffBottom = curStaffTop + (scoreViewer.getShowableParts()[i].StaffLinesCount[j] - 1) * scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB();
							}
							else
							{
								curStaffBottom = curStaffTop + (scoreViewer.getShowableParts()[i].StaffLinesCount[j] - 1) * scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
							}
							float yTopDif = Math.Abs(curStaffTop - changeCurPosYSaved);
							float yBottomDif = Math.Abs(changeCurPosYSaved - curStaffBottom);
							yTopDif = Math.Min(yTopDif, yBottomDif);

							// Strict less-than means that on a tie the earlier part and staff win.
							if (yTopDif < yMinDist)
							{
								curMeasure = curScorepartwisePartMeasure;
								curPos.Staff = j + 1;
								curPos.IndexTrack = i;
								curPos.IsTab = scoreViewer.getShowableParts()[i].IsTAB[j];
								yMinDist = yTopDif;
								curYMeasure = curStaffTop;
							}
						}
					}
				}
				curPos.YMeasure = curYMeasure;

				// Up to here IndexTrack indexes showable parts. The loop converts it to the index
				// in score.part with the same id. If no id matches, it keeps the showable index.
				scorepartwisePart part = scoreViewer.getShowableParts()[curPos.IndexTrack];
				for (int i = 0; i < scoreViewer.getScore().part.Length; i++)
				{
					if (scoreViewer.getScore().part[i].id != null && scoreViewer.getScore().part[i].id.Equals(part.id))
					{
						curPos.IndexTrack = i;
						break;
					}
				}

				if (curMeasure != null && curMeasure.Items != null)
				{
					List<object> itemsMeasure = new List<object>(curMeasure.Items);
					// columnMeasureRep picks one column of the representation's measure data.
					// Outside the range, VoicePositions and placement keep the CursorPosition
					// defaults.
					if (columnMeasureRep >= 0 && columnMeasureRep < measureRep.getMeasureData().Count)
					{
						List<object> listMeasureRepNotes = measureRep.getMeasureData()[columnMeasureRep];
						List<object> upStaffVoiceNotes = new List<object>();
						int upStaffVoiceId = -1;
						List<VoicePosition> voicesPositions = new List<VoicePosition>();
						VoicePosition curVoicePosition = null;
						for (int i = 0; i < listMeasureRepNotes.Count; i++)
						{
							if (listMeasureRepNotes[i].GetType() == typeof(note))
							{
								note curNote = (note)listMeasureRepNotes[i];
								// Only normal notes that belong to this measure's Items and sit on
								// the chosen staff count toward voice ranges.
								if (dataReader.isNormalNote(curNote))
								{
									int noteIndexInItems = itemsMeasure.IndexOf(curNote);
									if (noteIndexInItems >= 0 && curNote.getStaffN() == curPos.Staff)
									{
										upStaffVoiceId = curNote.getVoice();
										upStaffVoiceNotes.Add(listMeasureRepNotes[i]);
										// A new VoicePosition starts whenever the voice differs
										// from the previous counted note. A voice that comes back
										// after another voice therefore gets a second entry rather
										// than extending the first.
										if (curVoicePosition == null || curVoicePosition.Voice != upStaffVoiceId)
										{
											curVoicePosition = new VoicePosition();
											curVoicePosition.Voice = upStaffVoiceId;
											curVoicePosition.StartIndexNote = noteIndexInItems;
											// EndIndexNote is exclusive. Notes at item indices 3
											// and 5 in one voice give Start 3 and End 6.
											curVoicePosition.EndIndexNote = noteIndexInItems + 1; // != to keep compatibility with if condition bigger and not nbigger or equals
											voicesPositions.Add(curVoicePosition);
										}
										else
										{
											curVoicePosition.StartIndexNote = Math.Min(curVoicePosition.StartIndexNote, noteIndexInItems);
											curVoicePosition.EndIndexNote = Math.Max(curVoicePosition.EndIndexNote, noteIndexInItems + 1);
										}
									}
								}
							}
						}

						curPos.VoicePositions = voicesPositions;
						// YPlacement is the staff top plus two line gaps, minus the touched Y plus
						// half a gap. With YMeasure 100, separation 10 and touch 110 the result is
						// 100 + 20 - 115 = 5, which is above. A touch at 120 gives -5, which is
						// below.
						curPos.YPlacement = (int)(curPos.YMeasure + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 2 - (scoreViewer.getScoreDrawer().getYTouchedEditor() + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2));
						curPos.Placement = abovebelow.above;
						if (curPos.YPlacement < 0)
						{
							curPos.Placement = abovebelow.below;
						}
					}
				}
				return curPos;
			}
			return null;
		}

		/// <summary>
		/// X is the measure's X plus the smallest defaultx among the notes in the selected voice
		/// range; Y is the staff top. If there are no voice positions, or the range falls outside
		/// Items, only the measure X is used.
		/// </summary>
		private PointF getPointCursorPosition(CursorPosition cursorPosition)
		{
			scorepartwisePartMeasure curMeasure = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[cursorPosition.IndexMeasure];
			List<object> itemsMeasure = new List<object>(curMeasure.Items);

			float minDefaultXPos = 0;

			if ((cursorPosition.VoicePositions.Count > 0) && (cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote >= 0) && (cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].EndIndexNote <= itemsMeasure.Count))
			{
				for (int i = cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote; i < cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].EndIndexNote; i++)
				{
					object curObj = itemsMeasure[i];
					if (curObj.GetType() == typeof(note))
					{
						note curNote = (note)curObj;
						// The first note's defaultx seeds the minimum; every later note can only
						// lower it.
						if (minDefaultXPos == 0)
						{
							minDefaultXPos = (float)curNote.defaultx;
						}
						minDefaultXPos = Math.Min(minDefaultXPos, (float)curNote.defaultx);
					}
				}
			}

			PointF p = new PointF((float)curMeasure.X + minDefaultXPos, cursorPosition.YMeasure);
			return p;
		}

		/// <summary>
		/// Selections 0 to 4 map to whole through sixteenth; any other value falls back to quarter.
		/// </summary>
		private notetypevalue getFigureTempo()
		{
			if (figureTempoSelected == 0)
			{
				return notetypevalue.whole;
			}
			else if (figureTempoSelected == 1)
			{
				return notetypevalue.half;
			}
			else if (figureTempoSelected == 2)
			{
				return notetypevalue.quarter;
			}
			else if (figureTempoSelected == 3)
			{
				return notetypevalue.eighth;
			}
			else if (figureTempoSelected == 4)
			{
				return notetypevalue.Item16th;
			}
			return notetypevalue.quarter;
		}

		/// <summary>
		/// Deletes measures startMeasure..endMeasure over the given track and staff range. If the
		/// range covers every part from staff 1 of the first part to the last staff of the last
		/// part, the measures are removed outright. Otherwise each selected staff is cleared to a
		/// rest and the measure is kept. Ends by renumbering, redrawing and saving undo.
		/// </summary>
		public void deleteMeasures(int startMeasure, int endMeasure, int trackStart, int staffStart, int trackEnd, int staffEnd)
		{
			scorepartwisePart[] parts = scoreViewer.getScore().part;
			bool deletingWholeSong = false;
			if (trackStart == 0 && trackEnd == parts.Length - 1 && staffStart == 1 && staffEnd == parts[parts.Length - 1].staffs)
			{
				deletingWholeSong = true;
			}

			for (int numPart = trackStart; numPart <= trackEnd; numPart++)
			{
				scorepartwisePart curPart = parts[numPart];
				// measures is a working copy; the part's own array is replaced only by the Edit at
				// the end.
				List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>(curPart.measure);
				int measuresDeleted = endMeasure - startMeasure + 1;
				barline originalFinalBarline = null;
				List<object> infoAndAttributesFromFirstMeasure = null;
				// getCurTime is first called over measures 0 to startMeasure and then for each
				// deleted measure. Any non-null result replaces curTime, so each cleared measure
				// is sized by the latest time found so far.
				time curTime = getCurTime(curPart, 0, startMeasure + 1);

				for (int curMeasureIndex = startMeasure; curMeasureIndex <= endMeasure; curMeasureIndex++)
				{
					time curTimeTmp = getCurTime(curPart, curMeasureIndex, curMeasureIndex + 1);
					if (curTimeTmp != null)
					{
						curTime = curTimeTmp;
					}

					scorepartwisePartMeasure curMeasure = curPart.measure[curMeasureIndex];
					// The right barline is captured only while startMeasure is the last index of
					// the working list. That is the case when the deletion reaches the end of the
					// part. The barline is then carried to the new last measure.
					if (curMeasure.Items != null && startMeasure == measures.Count - 1)
					{
						List<object> lstNewItems = new List<object>(curMeasure.Items);
						foreach (object item in lstNewItems)
						{
							if (item.GetType() == typeof(barline))
							{
								barline curBarline = (barline)item;
								if (curBarline.location == rightleftmiddle.right)
								{
									originalFinalBarline = curBarline;
								}
							}
						}
					}

					// transfers info from first measure
					if (curMeasureIndex == 0 && startMeasure == 0)
					{
						// When measure 0 is deleted, its opening attributes, sounds and sound
						// directions are taken out of it here. They are re-inserted later at the
						// start of whatever measure is first.
						infoAndAttributesFromFirstMeasure = getInfoAndAttributesFromFirstMeasure(curMeasure);
					}

					if (deletingWholeSong)
					{
						List<scorepartwisePartMeasure> lstMeasuresDividedByStaff = getMeasuresDividedByStaff(measures[startMeasure]);
						for (int j = 0; j < lstMeasuresDividedByStaff.Count; j++)
						{
							// Wedges, slurs and octave shifts are handled once per staff, with
							// staff numbers starting at 1, before the measure leaves the list.
							deleteWedgeSlurOctaveShifts(measures.ToArray(), measures[startMeasure], startMeasure, numPart, j + 1);
						}

						// The index is always startMeasure because each removal shifts the next
						// measure down. Deleting 2..4 removes index 2 three times.
						measures.RemoveAt(startMeasure);
					}
					else
					{
						List<scorepartwisePartMeasure> lstMeasuresDividedByStaff = getMeasuresDividedByStaff(curMeasure);

						int staffStartTmp = 0;
						// only deletes from staff start number because it's the second or more (earlier) track and so, is not deleting the whole track
						if (numPart == trackStart)
						{
							staffStartTmp = staffStart - 1;
						}

						int staffEndTmp = lstMeasuresDividedByStaff.Count - 1;
						// deletes until staff end number because it's parting (afterwards) a track and so, is not deleting the whole track
						if (numPart == trackEnd)
						{
							staffEndTmp = Math.Min(staffEndTmp, staffEnd - 1);
						}

						// Staff indices are zero-based here, while deleteWedgeSlurOctaveShifts and
						// eraseItems take one-based staff numbers.
						for (int i = staffStartTmp; i <= staffEndTmp; i++)
						{
							deleteWedgeSlurOctaveShifts(curPart.measure, curMeasure, curMeasureIndex, numPart, i + 1);
							lstMeasuresDividedByStaff[i].Items = eraseItems(lstMeasuresDividedByStaff[i].Items, i + 1);
						}

						// updates measure items after (only) finishing to work on staffs
						curMeasure.Edit("Items", getMixedItems(lstMeasuresDividedByStaff), undoRedoActionsCache);

						// adjust measure duration
						decimal durationCurTimeMeasure = dataReader.getTimeDuration(curTime);
						// The cleared measure is resized to the duration of the time signature in
						// effect, so the one rest per staff fits that signature.
						adjustMeasureDuration(null, curMeasure, durationCurTimeMeasure, false, true);
					}
				}

				// last barline related to last measure (could be a transfer from another one)
				if (originalFinalBarline != null && measures.Count > 0)
				{
					// The saved barline is appended to the last measure left in the list, which
					// may be a different measure from the one it came from.
					int lastIndex = measures.Count - 1;
					scorepartwisePartMeasure lastMeasure = measures[lastIndex];

					List<object> lstNewItems = new List<object>(lastMeasure.Items);
					lstNewItems.Add(originalFinalBarline);
					lastMeasure.Edit("Items", lstNewItems.ToArray(), undoRedoActionsCache);
				}

				if (infoAndAttributesFromFirstMeasure != null && measures.Count > 0)
				{
					// transfers info and attributes from first measure
					int firstIndex = 0;
					scorepartwisePartMeasure firstMeasure = measures[firstIndex];
					// The new first measure's own opening objects are stripped as well.
					// mixInfoAttributesMeasure merges them into the saved list, so the measure
					// ends up with a single merged set at its front.
					List<object> firstObjects = getInfoAndAttributesFromFirstMeasure(firstMeasure);
					mixInfoAttributesMeasure(infoAndAttributesFromFirstMeasure, firstObjects);

					List<object> firstMeasureAllPartsObjects = new List<object>(firstMeasure.Items);
					// first inserts at start in main object
					for (int i = 0; i < infoAndAttributesFromFirstMeasure.Count; i++)
					{
						firstMeasureAllPartsObjects.Insert(i, infoAndAttributesFromFirstMeasure[i]);
					}

					// saves main object
					firstMeasure.Edit("Items", firstMeasureAllPartsObjects.ToArray(), undoRedoActionsCache);
				}

				// This holds whenever endMeasure >= startMeasure. The part's measure array is then
				// replaced even when only staves were cleared.
				if (measuresDeleted > 0)
				{
					curPart.Edit("measure", measures.ToArray(), undoRedoActionsCache);
				}
			}

			if (deletingWholeSong)
			{
				// After removing measures from every part, only the measure now at startMeasure
				// has its item durations updated.
				updateMeasureItemsDuration(startMeasure, startMeasure + 1, scoreViewer.getScore());
			}

			dataWriter.rewriteMeasureNumbers(scoreViewer.getScore());
			updateGraphicData();
			saveUndoRedoOperations();
		}

		/// <summary>
		/// Keeps only attributes objects and appends one rest for the given staff with duration
		/// 480. Example: staff 2 gets the rest argument (2 - 1) * 4 + 2 = 6 and staff text "2".
		/// </summary>
		private object[] eraseItems(object[] items, int staff)
		{
			List<object> lstItems = new List<object>(items);
			for (int i = 0; i < lstItems.Count; i++)
			{
				if (lstItems[i].GetType() != typeof(attributes))
				{
					lstItems.RemoveAt(i);
					i--;
				}
			}

			note rest = dataWriter.createNoteRest((staff - 1) * 4 + (staff));
			rest.staff = staff + "";
			dataWriter.setDuration(rest, 480, null);
			lstItems.Add(rest);

			return lstItems.ToArray();
		}

		/// <summary>
		/// firstObjects holds the objects saved from the deleted first measure; firstObjectsAtStart
		/// holds those stripped from the new first measure. All attributes collapse into the first
		/// attributes object found, with later values overriding earlier ones. Directions and
		/// sounds from the new first measure replace the saved ones, and the saved ones stay only
		/// if the new measure has none.
		/// </summary>
		private void mixInfoAttributesMeasure(List<object> firstObjects, List<object> firstObjectsAtStart)
		{
			attributes firstAttributes = null;
			for (int i = 0; i < firstObjects.Count; i++)
			{
				object curObj = firstObjects[i];
				if (curObj.GetType() == typeof(attributes))
				{
					attributes curAttributes = (attributes)curObj;
					if (firstAttributes == null)
					{
						firstAttributes = curAttributes;
					}
					else
					{
						// mix attributes
						mixAttributes(firstAttributes, curAttributes);

						// divisions required, must have one in attributes
						if (curAttributes.divisionsSpecified)
						{
							firstAttributes.divisions = curAttributes.divisions;
						}

						// staves
						if (curAttributes.getStaves() != null)
						{
							firstAttributes.staves = curAttributes.staves;
						}

						// removes attributes duplicated
						firstObjects.RemoveAt(i);
						i--;
					}
				}
			}

			foreach (object curObj in firstObjectsAtStart)
			{
				if (curObj.GetType() == typeof(attributes))
				{
					attributes curAttributes = (attributes)curObj;
					if (firstAttributes == null)
					{
						// If the saved list has no attributes, the new measure's attributes object
						// itself is added to the list.
						firstAttributes = curAttributes;
						firstObjects.Add(firstAttributes);
					}
					else
					{
						// mix attributes
						mixAttributes(firstAttributes, curAttributes);

						// divisions required, must have one in attributes
						if (curAttributes.divisionsSpecified)
						{
							firstAttributes.divisions = curAttributes.divisions;
						}

						// staves
						if (curAttributes.getStaves() != null)
						{
							firstAttributes.staves = curAttributes.staves;
						}
					}
				}
			}

			// gets directions and sounds from start in first measure
			foreach (object curObj in firstObjectsAtStart)
			{
				if (curObj.GetType() == typeof(direction) || curObj.GetType() == typeof(sound))
				{
					// removes objects with same type
					for (int i = 0; i < firstObjects.Count; i++)
					{
						object curObj2 = firstObjects[i];
						// Only saved directions and sounds are removed. Those that came from the
						// new first measure are kept, so several of them can coexist.
						if ((curObj2.GetType() == typeof(direction) || curObj2.GetType() == typeof(sound)) && !firstObjectsAtStart.Contains(curObj2))
						{
							firstObjects.RemoveAt(i);
							i--;
						}
					}

					// insert new one
					firstObjects.Add(curObj);
				}
			}
		}


		/// <summary>
		/// Merges time, key and clef arrays from attributes1 into attributes0, matching entries by
		/// getNumberInt. A matching entry is replaced by the attributes1 entry and an unmatched one
		/// is appended. attributes0 keeps entries that attributes1 does not mention.
		/// </summary>
		private void mixAttributes(attributes attributes0, attributes attributes1)
		{
			if (attributes1.time != null && attributes1.time.Length != 0)
			{
				if (attributes0.time == null)
				{
					attributes0.time = new time[0];
				}

				List<time> lstTimes = new List<time>(attributes0.time);
				foreach (var curTime in attributes1.time)
				{
					// attributes0 dont have this time, then we only add to list
					bool timeFound = false;
					for (int k = 0; k < lstTimes.Count; k++)
					{
						// If several entries share a number, each of them is replaced by the same
						// incoming time.
						if (lstTimes[k].getNumberInt() == curTime.getNumberInt())
						{
							// attributes0 have this time, so only place the new one in current position
							lstTimes[k] = curTime;
							timeFound = true;
						}
					}

					if (!timeFound)
					{
						lstTimes.Add(curTime);
					}
				}
				attributes0.time = lstTimes.ToArray();
			}

			if (attributes1.key != null && attributes1.key.Length != 0)
			{
				if (attributes0.key == null)
				{
					attributes0.key = new key[0];
				}

				List<key> lstKeys = new List<key>(attributes0.key);
				foreach (var curKey in attributes1.key)
				{
					// attributes0 dont have this staff, then we only add to list
					// multiple staffs, key with number for each staff
					// if doesnt have number, erase others
					if (curKey.number == null)
					{
						// A key with no number applies to every staff, so it discards all
						// collected keys and stands alone. A numbered key later in the same array
						// is then added next to it.
						lstKeys = new List<key>();
					}

					bool staffFound = false;
					for (int k = 0; k < lstKeys.Count; k++)
					{
						if (lstKeys[k].getNumberInt() == curKey.getNumberInt())
						{
							// attributes0 have this staff, so only place the new one in current position
							lstKeys[k] = curKey;
							staffFound = true;
						}
					}

					if (!staffFound)
					{
						lstKeys.Add(curKey);
					}
				}
				attributes0.key = lstKeys.ToArray();
			}

			if (attributes1.clef != null && attributes1.clef.Length != 0)
			{
				if (attributes0.clef == null)
				{
					attributes0.clef = new clef[0];
				}

				List<clef> lstClefs = new List<clef>(attributes0.clef);
				for (int k = 0; k < attributes1.clef.Length; k++)
				{
					clef curClef = attributes1.clef[k];

					int indexClefMeasure0 = -1;
					// If several clefs match, the last matching index is the one replaced.
					for (int i = 0; i < lstClefs.Count; i++)
					{
						if (lstClefs[i].getNumberInt() == curClef.getNumberInt())
						{
							indexClefMeasure0 = i;
						}
					}

					if (indexClefMeasure0 >= 0)
					{
						// attributes0 have this staff, so only place the new one in current position
						lstClefs[indexClefMeasure0] = curClef;
					}
					else
					{
						// attributes0 dont have this staff, then we only add to list
						lstClefs.Add(curClef);
					}
				}
				attributes0.clef = lstClefs.ToArray();
			}
		}

		//add measure
		public void addMeasure(int indexAddMeasure, bool saveUndoRedo, scorepartwise scorePartwise)
		{
			// The new measure takes its duration from the measure before it. At index 0 it uses
			// measure 0's expected duration.
			int indexMeasureBefore = indexAddMeasure - 1;
			if (indexMeasureBefore < 0)
			{
				indexMeasureBefore = 0;
			}

			decimal durationTimeMeasureBefore = dataReader.getExpectedMeasureDurationAcordingToTimeMeasure(scorePartwise, indexMeasureBefore);
			addMeasure(indexAddMeasure, durationTimeMeasureBefore, scorePartwise);

			// Without saveUndoRedo, neither undo saving nor redraw happens, and the caller must do
			// both.
			if (saveUndoRedo)
			{
				saveUndoRedoOperations();
				updateGraphicData();
			}
		}

		/// <summary>
		/// Inserts a new measure at indexAddMeasure in every part that has measures. Each staff
		/// gets a whole-measure rest, and staves are separated by a backup of the same duration.
		/// Example: 2 staves and duration 4 give rest(staff 1, 4), backup 4, rest(staff 2, 4).
		/// </summary>
		public void addMeasure(int indexAddMeasure, decimal timeMeasureDuration, scorepartwise score)
		{
			scorepartwisePart[] realParts = score.part;
			List<scorepartwisePart> lstDataCompleteParts = new List<scorepartwisePart>(realParts);

			// The final barline style is stripped before insertion and restored afterwards. When
			// inserting at the end, this keeps the light-heavy barline on the real last measure.
			deleteLastBarlines(lstDataCompleteParts);
			for (int numPart = 0; numPart < realParts.Length; numPart++)
			{
				List<scorepartwisePartMeasure> lstMeasures = new List<scorepartwisePartMeasure>(realParts[numPart].measure);

				if (lstMeasures.Count > 0)
				{
					// gets only parameters of start measure (time, key, divisions and etc)
					scorepartwisePartMeasure firstMeasureWithParams = lstMeasures[0];
					scorepartwisePartMeasure newMeasure = dataWriter.createMeasure(indexAddMeasure);

					List<object> lstParams = new List<object>(newMeasure.Items);

					// The staff count comes from each part's first measure, not from the measure
					// being replaced.
					int staves = getStaves(firstMeasureWithParams);
					for (int i = 1; i <= staves; i++)
					{
						note res = dataWriter.createNoteRest((i - 1) * 4 + 1);
						res.staff = i + "";
						res.setRestMeasure(yesno.yes);
						dataWriter.setDuration(res, timeMeasureDuration, null);
						lstParams.Add(res);

						// No backup follows the last staff, so the measure's position ends at the
						// full duration.
						if (i != staves)
						{
							// adds backup
							backup bup = new backup();
							bup.duration = timeMeasureDuration;
							lstParams.Add(bup);
						}
					}

					// saves notes
					newMeasure.Edit("Items", lstParams.ToArray(), undoRedoActionsCache);

					// adjust duration
					adjustMeasureDuration(null, newMeasure, timeMeasureDuration, false, false);

					addMeasure(realParts[numPart], newMeasure, indexAddMeasure, numPart);
				}
			}
			addLastBarline(lstDataCompleteParts);
			dataWriter.rewriteMeasureNumbers(score);
		}

		/// <summary>
		/// Prefers the layout's staff count (Ystaffs). Otherwise it reads the staves text of the
		/// last attributes object that has one, and defaults to 1. Text that fails to parse yields
		/// 0, because TryParse writes 0 on failure.
		/// </summary>
		private int getStaves(scorepartwisePartMeasure firstMeasure)
		{
			if (firstMeasure.Ystaffs != null)
			{
				return firstMeasure.Ystaffs.Count;
			}
			else
			{
				int staves = 1;
				if (firstMeasure.Items != null)
				{
					foreach (object curObj in firstMeasure.Items)
					{
						if (curObj.GetType() == typeof(attributes))
						{
							attributes _attributes = (attributes)curObj;
							if (_attributes.staves != null)
							{
								int.TryParse(_attributes.staves, out staves);
							}
						}
					}
				}
				return staves;
			}
		}

		public void addMeasure(scorepartwisePart curPart, scorepartwisePartMeasure newMeasure, int indexAddMeasure, int indexTrack)
		{
			List<object> itemsAdd = new List<object>(newMeasure.Items);

			// When inserting before the first measure, the current first measure's opening
			// attributes, sounds and directions move into the new measure, so they stay at the
			// start of the part.
			if (indexAddMeasure == 0)
			{
				scorepartwisePartMeasure firstMeasure = curPart.measure[indexAddMeasure];
				List<object> firstObjects = getInfoAndAttributesFromFirstMeasure(firstMeasure);
				for (int i = 0; i < firstObjects.Count; i++)
				{
					itemsAdd.Insert(i, firstObjects[i]);
				}
			}

			newMeasure.Edit("Items", itemsAdd.ToArray(), undoRedoActionsCache);

			List<scorepartwisePartMeasure> lstMeasures = new List<scorepartwisePartMeasure>(curPart.measure);
			lstMeasures.Insert(indexAddMeasure, newMeasure);
			curPart.Edit("measure", lstMeasures.ToArray(), undoRedoActionsCache);
		}

		/// <summary>
		/// Removes from the measure, and returns, the attributes, the directions that carry a
		/// sound, and the sounds found while the running position is 0. The position adds non-chord
		/// note durations and forwards and subtracts backups. Example: attributes, note(4), backup
		/// 4, attributes would extract both attributes objects. This changes the measure through
		/// Edit whenever Items is non-null, even if nothing was extracted.
		/// </summary>
		private List<object> getInfoAndAttributesFromFirstMeasure(scorepartwisePartMeasure firstMeasure)
		{
			decimal compass = 0;
			List<object> firstObjectsFirstMeasure = new List<object>();

			if (firstMeasure.Items != null)
			{
				List<object> itemsFirstMeasure = new List<object>(firstMeasure.Items);

				// gets attributes from first measure
				for (int j = 0; j < itemsFirstMeasure.Count; j++)
				{
					object curObj = itemsFirstMeasure[j];
					if (curObj.GetType() == typeof(note))
					{
						note curNote = (note)curObj;
						if (!curNote.hasChord() && curNote.getDuration() != null)
						{
							compass += curNote.getDuration().Value;
						}
					}
					else if (curObj.GetType() == typeof(attributes))
					{
						attributes att = (attributes)curObj;
						if (compass == 0)
						{
							firstObjectsFirstMeasure.Add(att);
							itemsFirstMeasure.RemoveAt(j);
							j--;
						}
					}
					else if (curObj.GetType() == typeof(backup))
					{
						backup backup = (backup)curObj;
						compass -= backup.duration;
					}
					else if (curObj.GetType() == typeof(forward))
					{
						forward forward = (forward)curObj;
						compass += forward.duration;
					}
					else if (curObj.GetType() == typeof(direction))
					{
						direction dir = (direction)curObj;
						// first position, and is kind of sound
						// only valid for sound kinds
						if (dir.sound != null && compass == 0)
						{
							firstObjectsFirstMeasure.Add(dir);
							itemsFirstMeasure.RemoveAt(j);
							j--;
						}
					}
					else if (curObj.GetType() == typeof(sound))
					{
						sound s = (sound)curObj;
						// first position, and is kind of sound
						if (compass == 0)
						{
							firstObjectsFirstMeasure.Add(s);
							itemsFirstMeasure.RemoveAt(j);
							j--;
						}
					}
				}

				firstMeasure.Edit("Items", itemsFirstMeasure.ToArray(), undoRedoActionsCache);
			}

			return firstObjectsFirstMeasure;
		}

		/// <summary>
		/// In each part's last measure, clears the barstyle of every right barline. The barline is
		/// removed only if it has no repeat and no ending left. Items becomes null rather than an
		/// empty array when nothing remains.
		/// </summary>
		private void deleteLastBarlines(List<scorepartwisePart> completeParts)
		{
			foreach (scorepartwisePart curPart in completeParts)
			{
				if (curPart.measure != null && curPart.measure.Length != 0)
				{
					scorepartwisePartMeasure lastMeasure = curPart.measure[curPart.measure.Length - 1];
					if (lastMeasure.Items != null)
					{
						List<object> lstNewItems = new List<object>(lastMeasure.Items);
						bool itemsDeleted = false;
						for (int j = 0; j < lstNewItems.Count; j++)
						{
							object curObj = lstNewItems[j];
							if (curObj.GetType() == typeof(barline))
							{
								barline curBarline = (barline)curObj;
								if (curBarline.location == rightleftmiddle.right)
								{
									curBarline.Edit("barstyle", null, undoRedoActionsCache);
									if (curBarline.repeat == null && curBarline.ending == null)
									{
										// deletes barline
										itemsDeleted = true;
										lstNewItems.RemoveAt(j);
										j--;
									}
								}
							}
						}
						if (itemsDeleted)
						{
							object[] items = lstNewItems.ToArray();
							if (items.Length == 0)
							{
								items = null;
							}
							lastMeasure.Edit("Items", items, undoRedoActionsCache);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gives each part's last measure a light-heavy barline. The last right barline found is
		/// reused when there is one. Otherwise a new barline with only that barstyle is appended.
		/// Measures with null Items are left unchanged.
		/// </summary>
		private void addLastBarline(List<scorepartwisePart> completeParts)
		{
			foreach (scorepartwisePart curPart in completeParts)
			{
				if (curPart.measure != null && curPart.measure.Length != 0)
				{
					scorepartwisePartMeasure lastMeasure = curPart.measure[curPart.measure.Length - 1];
					if (lastMeasure.Items != null)
					{
						List<object> lstNewItems = new List<object>(lastMeasure.Items);
						barline curBarline = null;
						bool barstyleExists = false;
						// searchs for the last right barline and edit it as final barline
						foreach (object curObj in lstNewItems)
						{
							if (curObj.GetType() == typeof(barline))
							{
								barline bar = (barline)curObj;
								if (bar.location == rightleftmiddle.right)
								{
									curBarline = bar;
									if (bar.barstyle != null && bar.barstyle.Value == barstyle.lightheavy)
									{
										barstyleExists = true;
									}
								}
							}
						}

						if (curBarline != null)
						{
							if (!barstyleExists)
							{
								// creates barstyle final
								barstylecolor barstyleFinal = new barstylecolor();
								barstyleFinal.Value = barstyle.lightheavy;
								curBarline.Edit("barstyle", barstyleFinal, undoRedoActionsCache);
							}
						}
						else
						{
							// creates barstyle final
							barstylecolor barstyleFinal = new barstylecolor();
							barstyleFinal.Value = barstyle.lightheavy;

							barline bar = new barline();
							bar.barstyle = barstyleFinal;

							lstNewItems.Add(bar);
							lastMeasure.Edit("Items", lstNewItems.ToArray(), undoRedoActionsCache);
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies a range of measures into the fields itemsFromMeasureCopied, clefsFromItems and
		/// clefsFromItemsStaffLines. There is one entry per copied staff, in part order and then
		/// staff order. Measures are cloned before trimming, so the score itself is not changed
		/// here.
		/// </summary>
		public void copyMeasures(int startMeasure, int endMeasure, int trackStart, int staffStart, int trackEnd, int staffEnd, int noteStartIndex, int noteEndIndex)
		{
			scorepartwisePart inicialPart = scoreViewer.getScore().part[trackStart];
			scorepartwisePart endPart = scoreViewer.getScore().part[trackEnd];

			itemsFromMeasureCopied = new List<List<object>>();
			clefsFromItems = new List<clef>();
			clefsFromItemsStaffLines = new List<int>();
			List<scorepartwisePart> showableParts = dataReader.getShowableParts(scoreViewer.getScore());

			// From here on, trackStart and trackEnd index the showable parts rather than
			// score.part.
			trackStart = showableParts.IndexOf(inicialPart);
			trackEnd = showableParts.IndexOf(endPart);

			// The time offsets at the start and end note indices bound what getItems takes from
			// each staff.
			float yduration = getDurationAtPos(inicialPart.measure[startMeasure], noteStartIndex);
			float xduration = getDurationAtPos(endPart.measure[endMeasure], noteEndIndex);

			for (int numPart = trackStart; numPart <= trackEnd; numPart++)
			{
				scorepartwisePart curPart = showableParts[numPart];
				List<List<object>> itemsFromMeasureCopiedThisPart = new List<List<object>>(); // is part item because in the future it will be staff items
				List<clef> clefsFromItemsThisPart = new List<clef>();
				List<int> clefsFromItemsStaffLinesThisPart = new List<int>();
				for (int curMeasureIndex = startMeasure; curMeasureIndex <= endMeasure; curMeasureIndex++)
				{
					scorepartwisePartMeasure curMeasure = (scorepartwisePartMeasure)curPart.measure[curMeasureIndex].Clone();

					// Only in measure 0 are the leading attributes, sounds and tempo directions
					// dropped. This keeps the score's opening setup out of the copied data.
					if (curMeasureIndex == 0)
					{
						// removes attributes, sounds and tempo directions at the start
						List<object> itemsFromMeasureTmp = new List<object>(curMeasure.Items);
						decimal durationNotes = 0;
						for (int i = 0; i < itemsFromMeasureTmp.Count; i++)
						{
							object curObj = itemsFromMeasureTmp[i];
							if (curObj.GetType() == typeof(note))
							{
								note curNote = (note)curObj;
								if (dataReader.isNormalNote(itemsFromMeasureTmp[i]) && !curNote.hasChord())
								{
									if (curNote.getDuration() != null)
									{
										durationNotes += curNote.getDuration().Value;
									}
								}
							}
							else if (curObj.GetType() == typeof(forward))
							{
								forward forward = (forward)curObj;
								durationNotes += forward.duration;
							}
							else if (curObj.GetType() == typeof(backup))
							{
								backup backup = (backup)curObj;
								durationNotes -= backup.duration;
							}
							else if (curObj.GetType() == typeof(attributes) || curObj.GetType() == typeof(sound))
							{
								// sound or tempo direction at the start
								if (durationNotes == decimal.Zero)
								{
									itemsFromMeasureTmp.RemoveAt(i);
									i--;
								}
							}
							else if (curObj.GetType() == typeof(direction))
							{
								// sound or tempo direction at the start
								if (durationNotes == decimal.Zero && isTempoObject(curObj))
								{
									// A tempo direction is removed only when deleteTempoFromObj
									// reports that it found a tempo.
									bool tempoFound = deleteTempoFromObj(curObj);
									if (tempoFound)
									{
										itemsFromMeasureTmp.RemoveAt(i);
										i--;
									}
								}
							}
						}

						curMeasure.Items = itemsFromMeasureTmp.ToArray();
					}

					List<scorepartwisePartMeasure> lstMeasuresDividedByStaff = getMeasuresDividedByStaff(curMeasure);

					int staffStartTmp = 0;
					// only copy from staff start number because it's the second or more (earlier) track and so, is not copying the whole track
					if (numPart == trackStart)
					{
						staffStartTmp = staffStart - 1;
					}

					int staffEndTmp = lstMeasuresDividedByStaff.Count - 1;
					// copies until staff end number because it's parting (afterwards) a track and so, is not copying the whole track
					if (numPart == trackEnd)
					{
						staffEndTmp = Math.Min(staffEndTmp, staffEnd - 1);
					}

					int diff = staffEndTmp - staffStartTmp;

					// Entry i collects staff staffStartTmp + i across all copied measures.
					// Example: staffStart 2 on the first part gives staffStartTmp 1, so entry 0
					// holds staff 2. The clef and line count are taken only the first time an
					// entry is created.
					for (int i = 0; i <= diff; i++)
					{
						if (i >= itemsFromMeasureCopiedThisPart.Count)
						{
							itemsFromMeasureCopiedThisPart.Add(new List<object>());
							// staff clef, related to notation in staves
							clefsFromItemsThisPart.Add(getFirstClef(curPart, staffStartTmp + i));
							clefsFromItemsStaffLinesThisPart.Add(getStaffLines(curPart, staffStartTmp + i));
						}
						itemsFromMeasureCopiedThisPart[i].AddRange(getItems(lstMeasuresDividedByStaff[staffStartTmp + i].Items, (decimal)yduration, (decimal)xduration));
					}
				}

				itemsFromMeasureCopied.AddRange(itemsFromMeasureCopiedThisPart);
				clefsFromItems.AddRange(clefsFromItemsThisPart);
				clefsFromItemsStaffLines.AddRange(clefsFromItemsStaffLinesThisPart);
			}
			// Runs after every part has been appended, so it sees the complete copied lists.
			deleteIncompleteInformation();
		}
	}
}
