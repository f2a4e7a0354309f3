/*
 * Removes spanning markings (wedges, pedals, slurs, tuplets and octave shifts) from the MusicXML
 * score model. Every change is written through Edit with undoRedoActionsCache. For paired markings
 * the clicked item is removed together with its partner: from a start the code walks forward
 * through the part's measures, and from a stop it walks backward. On the way it drops matching
 * continue items until the partner with the same number is removed. Helpers copy each parallel
 * Items array into a list, remove entries, store empty arrays as null and then drop any
 * directiontype, notations or direction left empty. Tuplets and octave shifts are first hit-tested
 * in the cursor's row, using changeCurPosXSaved and the editor y offset.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Widget;
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelteRix.viewers
{
	public partial class ScoreEditor
	{
		/// <summary>
		/// Removes the wedges of the direction at index together with their partners. It returns
		/// true only when a partner start or stop was found and removed; the clicked wedges are
		/// removed either way. cursorPosition supplies the part (IndexTrack) and the measure of
		/// curMeasure (IndexMeasure), so it must point at curMeasure.
		/// </summary>
		private bool removeWedgeItem(int index, scorepartwisePartMeasure curMeasure, CursorPosition cursorPosition)
		{
			bool found = false;
			if (index < curMeasure.Items.Length)
			{
				Object curMeasureItem0 = curMeasure.Items[index];
				if (curMeasureItem0.GetType() == typeof(direction))
				{
					direction direction0 = (direction)curMeasureItem0;
					// Each wedge of the direction is handled on its own and is matched to other
					// wedges only by its number.
					List<wedge> wedges = dataReader.getWedge(direction0);
					foreach (wedge wedge0 in wedges)
					{
						int number = wedge0.getNumberInt();
						if (wedge0.type == wedgetype.crescendo || wedge0.type == wedgetype.diminuendo)
						{
							bool founded = false;
							// A crescendo or diminuendo start searches forward, beginning at the
							// clicked item in its own measure and at item 0 in each later measure.
							// The search ends when the stop with the same number is removed;
							// continue wedges with that number are removed on the way.
							for (int im = cursorPosition.IndexMeasure; im < scoreViewer.getScore().part[cursorPosition.IndexTrack].measure.Length; im++)
							{
								scorepartwisePartMeasure meas = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[im];
								// A fresh copy is made for each measure; removeWedge shrinks this
								// list and writes it back to meas.Items when a direction becomes
								// empty.
								List<Object> itemsList = new List<object>(meas.Items);
								int it = 0;
								if (im == cursorPosition.IndexMeasure)
								{
									it = index;
								}
								for (; it < itemsList.Count; it++)
								{
									// Continue is removed before stop is tried, so a direction
									// that holds both loses both.
									removeWedge(it, itemsList, meas, number, wedgetype.@continue);
									founded = removeWedge(it, itemsList, meas, number, wedgetype.stop);
									// Only the first matching stop ends the search; later wedges
									// with the same number stay.
									if (founded)
									{
										break;
									}
								}
								if (founded)
								{
									found = true;
									break;
								}
							}
						}

						// A stop searches backward for a crescendo or diminuendo start with the
						// same number, beginning at the clicked item in its own measure and at the
						// last item in each earlier measure.
						if (wedge0.type == wedgetype.stop)
						{
							bool founded = false;
							for (int im = cursorPosition.IndexMeasure; im >= 0; im--)
							{
								scorepartwisePartMeasure meas = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[im];
								List<Object> itemsList = new List<object>(meas.Items);
								int it = itemsList.Count - 1;
								if (im == cursorPosition.IndexMeasure)
								{
									it = index;
								}
								for (; it >= 0; it--)
								{
									removeWedge(it, itemsList, meas, number, wedgetype.@continue);
									founded = removeWedge(it, itemsList, meas, number, wedgetype.crescendo);
									if (founded)
									{
										break;
									}
									founded = removeWedge(it, itemsList, meas, number, wedgetype.diminuendo);
									if (founded)
									{
										break;
									}
								}
								if (founded)
								{
									found = true;
									break;
								}
							}
						}

						// The clicked wedge itself is removed last. Earlier removals may have
						// dropped empty directions and shifted the items, so the clicked direction
						// is looked up again; if it is no longer in the measure, nothing more is
						// done.
						List<Object> itemsList0 = new List<Object>(curMeasure.Items);
						int indexNow = itemsList0.IndexOf(curMeasureItem0);
						if (indexNow >= 0)
						{
							index = indexNow;
							removeWedge(index, itemsList0, curMeasure, number, wedge0.type);
						}
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Removes from the direction at itemsList[it] the wedge with the given number and type, at
		/// most one per directiontype, and returns true if any was removed. Items and
		/// ItemsElementName are parallel arrays: the element name tells what Items holds at the
		/// same index, so both are cut at the same position. A non-direction item or an
		/// out-of-range it returns false with no change.
		/// </summary>
		private bool removeWedge(int it, List<Object> itemsList, scorepartwisePartMeasure curMeasure, int number, wedgetype type)
		{
			bool found = false;
			if (it < itemsList.Count)
			{
				Object item = itemsList[it];
				if (item.GetType() == typeof(direction))
				{
					direction direction0 = (direction)item;
					if (direction0.directiontype != null)
					{
						List<directiontype> direcTypeList = new List<directiontype>(direction0.directiontype);
						bool erased = false;
						for (int id = 0;id < direcTypeList.Count; id++)
						{
							directiontype direcType = direcTypeList[id];
							if (direcType.Items != null && direcType.ItemsElementName != null)
							{
								List<Object> ItemsList0 = new List<object>(direcType.Items);
								List<ItemsChoiceType7> ItemsElementName0 = new List<ItemsChoiceType7>(direcType.ItemsElementName);
								bool removed = false;
								for (int i = 0; i < ItemsElementName0.Count; i++)
								{
									if (ItemsElementName0[i] == ItemsChoiceType7.wedge)
									{
										wedge wedge0 = (wedge)direcType.Items[i];
										if (number == wedge0.getNumberInt() && wedge0.type == type)
										{
											removed = true;
											found = true;
											// Removing the same index from both lists keeps Items
											// and ItemsElementName aligned.
											ItemsElementName0.RemoveAt(i);
											ItemsList0.RemoveAt(i);
											break;
										}
										else
										{
											number = wedge0.getNumberInt();
										}
									}
								}
								if (removed)
								{
									// An emptied array is stored as null, not as a zero-length
									// array; the check below relies on that.
									object[] ItemsArray = ItemsList0.ToArray();
									if (ItemsArray.Length == 0)
									{
										ItemsArray = null;
									}

									ItemsChoiceType7[] ItemsElementNameArray = ItemsElementName0.ToArray();
									if (ItemsElementNameArray.Length == 0)
									{
										ItemsElementNameArray = null;
									}

									direcType.Edit("Items", ItemsArray, undoRedoActionsCache);
									direcType.Edit("ItemsElementName", ItemsElementNameArray, undoRedoActionsCache);
								}
							}
							// A directiontype with both arrays null holds nothing and is dropped,
							// and id-- revisits the slot the next entry moved into. This also
							// drops directiontypes that were already empty before the call.
							if (direcType.Items == null && direcType.ItemsElementName == null)
							{
								erased = true;
								direcTypeList.RemoveAt(id);
								id--;

							}
						}
						// The directiontype array is written only if something was dropped, and it
						// becomes null when none are left.
						if (erased)
						{
							directiontype[] direcArray = direcTypeList.ToArray();
							if (direcArray.Length == 0)
							{
								direcArray = null;
							}
							direction0.Edit("directiontype", direcArray, undoRedoActionsCache);
						}
					}
					// With a null curMeasure the direction's contents are edited, but the
					// direction is never removed from the measure.
					if (curMeasure != null)
					{
						if (dataReader.isEmptyDirection(direction0))  // empty direction
						{
							// The item is also taken out of the caller's list, so the caller's
							// indexes and later writes match the new Items.
							itemsList.RemoveAt(it);
							curMeasure.Edit("Items", itemsList.ToArray(), undoRedoActionsCache);
						}
					}
				}
			}
			return found;
		}
		/// <summary>
		/// Removes every pedal marking from the direction at index and returns true if any was
		/// removed. Unlike wedges and slurs, no partner is searched, so removing a start leaves its
		/// stop in place. The direction is removed from the measure if it ends up empty.
		/// </summary>
		private bool removePedalItem(int index, scorepartwisePartMeasure curMeasure)
		{
			bool found = false;
			if (index < curMeasure.Items.Length)
			{
				Object item = curMeasure.Items[index];
				if (item.GetType() == typeof(direction))
				{
					direction direction0 = (direction)item;
					if (direction0.directiontype != null)
					{
						List<directiontype> direcTypeList = new List<directiontype>(direction0.directiontype);
						bool erased = false;
						for (int id = 0; id < direcTypeList.Count; id++)
						{
							directiontype direcType = direcTypeList[id];
							if (direcType.Items != null && direcType.ItemsElementName != null)
							{
								bool removed = false;
								List<ItemsChoiceType7> ItemsElementName0 = new List<ItemsChoiceType7>(direcType.ItemsElementName);
								List<Object> ItemsList0 = new List<object>(direcType.Items);
								// i-- re-checks the slot after each removal, so every pedal entry
								// is removed, not just the first. Example: names [pedal, pedal,
								// words] leave [words].
								for (int i = 0; i < ItemsElementName0.Count; i++)
								{
									if (ItemsElementName0[i] == ItemsChoiceType7.pedal)
									{
										found = true;
										removed = true;
										ItemsElementName0.RemoveAt(i);
										ItemsList0.RemoveAt(i);
										i--;
									}
								}
								ItemsChoiceType7[] ItemsElementNameArray = ItemsElementName0.ToArray();
								if (ItemsElementNameArray.Length == 0)
								{
									ItemsElementNameArray = null;
								}
								object[] ItemsArray = ItemsList0.ToArray();
								if (ItemsList0.Count == 0)
								{
									ItemsArray = null;
								}
								if (removed)
								{
									direcType.Edit("ItemsElementName", ItemsElementNameArray, undoRedoActionsCache);
									direcType.Edit("Items", ItemsArray, undoRedoActionsCache);
								}
								// A directiontype is dropped when both arrays come out empty; one
								// with either array null is dropped in the else branch without
								// being inspected.
								if (ItemsArray == null && ItemsElementNameArray == null)
								{
									erased = true;
									direcTypeList.RemoveAt(id);
									id--;
								}
							}
							else
							{
								erased = true;
								direcTypeList.RemoveAt(id);
								id--;
							}
						}
						directiontype[] direcArray = direcTypeList.ToArray();
						if (direcArray.Length == 0)
						{
							direcArray = null;
						}
						// The new directiontype array is written only when at least one entry was
						// dropped.
						if (erased)
						{
							direction0.Edit("directiontype", direcArray, undoRedoActionsCache);
						}

					}
					// isEmptyDirection is checked even when no pedal was found, so an already
					// empty direction at index is removed as well.
					if (dataReader.isEmptyDirection(direction0))
					{
						List<Object> itemsList = new List<Object>(curMeasure.Items);
						itemsList.RemoveAt(index);
						curMeasure.Edit("Items", itemsList.ToArray(), undoRedoActionsCache);
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Removes the slurs of the note at index together with their partners, using the same
		/// forward and backward walks as removeWedgeItem, and returns true only if a partner was
		/// found. Here each slur is removed from the clicked note before the search, whereas the
		/// wedge code removes the clicked item last.
		/// </summary>
		private bool removeSlurItem(int index, scorepartwisePartMeasure curMeasure, CursorPosition cursorPosition)
		{
			bool found = false;
			if (index < curMeasure.Items.Length)
			{
				Object item = curMeasure.Items[index];
				if (item.GetType() == typeof(note))
				{
					note note0 = (note)item;
					List<slur> slurs = dataReader.getSlurs(note0);
					foreach (slur slur0 in slurs)
					{
						removeSlur(note0, slur0.getNumberInt(), slur0.type);

						if (slur0.type == startstopcontinue.start)
						{
							bool founded = false;
							// From a start, notes are searched forward across the part. Continue
							// slurs with the same number are stripped from each note, and the
							// first note that loses a matching stop ends the walk.
							for (int im = cursorPosition.IndexMeasure; im < scoreViewer.getScore().part[cursorPosition.IndexTrack].measure.Length; im++)
							{
								scorepartwisePartMeasure meas = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[im];
								List<Object> itemsList = new List<object>(meas.Items);
								int it = 0;
								if (im == cursorPosition.IndexMeasure)
								{
									it = index;
								}
								it = Math.Max(it, 0);
								for (; it < itemsList.Count; it++)
								{
									Object item0 = itemsList[it];
									// Only notes are inspected; directions and other items are
									// skipped.
									if (item0.GetType() == typeof(note))
									{
										note note1 = (note)item0;
										removeSlur(note1, slur0.getNumberInt(), startstopcontinue.@continue);
										founded = removeSlur(note1, slur0.getNumberInt(), startstopcontinue.stop);
										if (founded)
										{
											break;
										}
									}
								}
								if (founded)
								{
									found = true;
									break;
								}
							}
						}

						if (slur0.type == startstopcontinue.stop)
						{
							bool founded = false;
							// From a stop, the walk goes backward until the start with the same
							// number is removed.
							for (int im = cursorPosition.IndexMeasure; im >= 0; im--)
							{
								scorepartwisePartMeasure meas = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[im];
								List<Object> itemsList = new List<object>(meas.Items);
								int it = itemsList.Count - 1;
								if (im == cursorPosition.IndexMeasure)
								{
									it = index;
								}
								it = Math.Max(it, 0);
								for (; it >= 0; it--)
								{
									Object item0 = itemsList[it];
									if (item0.GetType() == typeof(note))
									{
										note note1 = (note)item0;
										removeSlur(note1, slur0.getNumberInt(), startstopcontinue.@continue);
										founded = removeSlur(note1, slur0.getNumberInt(), startstopcontinue.start);
										if (founded)
										{
											break;
										}
									}
								}
								if (founded)
								{
									found = true;
									break;
								}
							}

						}
					}
					
				}
			}
			return found;
		}
		/// <summary>
		/// Removes, from every notations element of note0, each slur with the given number and
		/// type, and returns true if any was removed. Notations elements left without items are
		/// dropped, including those that had none to begin with, and note0.notations becomes null
		/// when none remain.
		/// </summary>
		private bool removeSlur(note note0, int number, startstopcontinue slurType)
		{
			bool found = false;
			if (note0.notations != null)
			{
				List<notations> notationsList = new List<notations>(note0.notations);
				bool erased = false;
				for (int n = 0; n < notationsList.Count; n++)
				{
					notations notations0 = notationsList[n];
					if (notations0.Items != null)
					{
						List<Object> ItemsList0 = new List<object>(notations0.Items);
						bool removed = false;
						for (int i = 0; i < ItemsList0.Count; i++)
						{
							if (ItemsList0[i].GetType() == typeof(slur))
							{
								slur slur0 = (slur)ItemsList0[i];
								if (slur0.getNumberInt() == number && slurType == slur0.type)
								{
									removed = true;
									found = true;
									ItemsList0.RemoveAt(i);
									// i-- re-checks the slot, so two matching slurs in one
									// notations element are both removed.
									i--;
								}
							}
						}
						object[] ItemsArray = ItemsList0.ToArray();
						if (ItemsArray.Length == 0)
						{
							ItemsArray = null;
						}
						// Items is written only if a slur was removed, but the emptiness check
						// below applies either way.
						if (removed)
						{
							notations0.Edit("Items", ItemsArray, undoRedoActionsCache);
						}
						if (ItemsArray == null)
						{
							erased = true;
							notationsList.RemoveAt(n);
							n--;
						}
					}
					else
					{
						erased = true;
						notationsList.RemoveAt(n);
						n--;
					}

				}
				notations[] notationsArray = notationsList.ToArray();
				if (notationsArray.Length == 0)
				{
					notationsArray = null;
				}
				if (erased)
				{
					note0.Edit("notations", notationsArray, undoRedoActionsCache);
				}
			}
			return found;
		}

		/// <summary>
		/// Hit-tests the tuplets in the cursor's row and removes the first one whose bracket box
		/// contains the saved cursor x and the y derived from yEditor. It returns true if a tuplet
		/// was removed. scorepartwisePartMeasures are the measures of the cursor's part and supply
		/// the row layout and the y; the search itself runs over every part.
		/// </summary>
		private bool removeTupletItem(scorepartwisePartMeasure[] scorepartwisePartMeasures, CursorPosition cursorPosition, decimal yEditor)
		{
			bool founded = false;
			
			int curBeginRow = cursorPosition.IndexMeasure;
			// The row starts at the nearest measure at or before the cursor whose NewLine flag is
			// set; if there is none, it starts at the cursor measure.
			for (int im = cursorPosition.IndexMeasure; im >= 0; im--)
			{
				scorepartwisePartMeasure meas = scorepartwisePartMeasures[im];
				if (meas.NewLine)
				{
					curBeginRow = im;
					break;
				}
			}

			int curEndRow = cursorPosition.IndexMeasure;
			// The row ends at the last measure before the next NewLine measure, or at the part's
			// last measure.
			for (int im = cursorPosition.IndexMeasure+1; im < scorepartwisePartMeasures.Length; im++)
			{
				scorepartwisePartMeasure meas = scorepartwisePartMeasures[im];
				if (meas.NewLine)
				{
					break;
				}
                curEndRow = im;
            }


			for (int it = 0; it < scoreViewer.getScore().part.Length; it++)
			{
				scorepartwisePart scorepartwisePart0 = scoreViewer.getScore().part[it];
				if (scorepartwisePart0.measure != null)
				{

					// Measure indexes found in the cursor's part are reused for each part.
					for (int im = curBeginRow; im <= curEndRow; im++)
					{
						scorepartwisePartMeasure meas = scorepartwisePart0.measure[im];
						for (int i = 0; i < meas.Items.Length; i++)
						{
							Object measObj = meas.Items[i];
							if (measObj.GetType() == typeof(note))
							{
								note note0 = (note)measObj;
								tuplet tuplet0 = dataReader.getTuplet(note0, startstop.start);
								if (tuplet0 != null) 
								{
									// Only tuplet starts linked to their stop through otherTuplet
									// can be hit. The box spans from the start's default x to the
									// stop's default x, both measured from this measure's X.
									tuplet tuplet1 = tuplet0.otherTuplet;
									if (tuplet1 != null)
									{
										float beginX = meas.X + (float)tuplet0.defaultx;
										float endX = meas.X + (float)tuplet1.defaultx;
										float curY = meas.Y - (float)tuplet0.defaulty;
										// Staff counts from 1 while Ystaffs counts from 0. The box
										// accepts a y from 15 above to 5 below the bracket's y:
										// for example, curY 200 accepts 185 to 205.
										float curYEditor = scorepartwisePartMeasures[im].Y + scorepartwisePartMeasures[im].Ystaffs[cursorPosition.Staff - 1] - (float)yEditor;
										
										if (curYEditor >= curY - 15 && curYEditor <= curY + 5 && changeCurPosXSaved >= beginX && changeCurPosXSaved <= endX)
										{
											founded = removeTupletItem(i, meas);
										}
										if (founded) break;
									}
								}
							}
							if (founded) break;
						}
						if (founded) break;
					}
				}
			}

			return founded;
		}

		/// <summary>
		/// Removes the tuplet marking and the time modification from the note at index. It then
		/// walks through the same measure to the partner, stripping every note on the same staff in
		/// between. It returns true only if the partner start or stop was found; the clicked note
		/// is changed either way.
		/// </summary>
		private bool removeTupletItem(int index, scorepartwisePartMeasure curMeasure)
		{
			bool found = false;
			if (index < curMeasure.Items.Length)
			{
				Object item = curMeasure.Items[index];
				if (item.GetType() == typeof(note))
				{
					note note0 = (note)item;
					int staff = note0.getStaffN();
					startstop? type = deleteTuplet(note0);

					if (type.HasValue)
					{
						deleteTimeModification(note0);

						// Forward from a start: after the stop is reached, the walk still takes
						// chord notes that follow it (hasChord set). It ends at the next normal
						// note that does not join a chord, whatever that note's staff.
						if (type.Equals(startstop.start))
						{
							bool end = false;
							// Only the current measure is searched, so a tuplet that crosses a
							// barline is stripped only up to the measure end.
							for (int im = index + 1; im < curMeasure.Items.Length; im++)
							{
								Object itItem = curMeasure.Items[im];
								if (dataReader.isNormalNote(itItem))
								{
									note iteratedNote = (note)itItem;
									if (end && !iteratedNote.hasChord())
									{
										break;
									}
									if (iteratedNote.getStaffN() == staff)
									{
										deleteTimeModification(iteratedNote);
										type = deleteTuplet(iteratedNote);
										if (type.HasValue && type.Equals(startstop.stop))
										{
											end = true;
											found = true;
										}
									}
								}

							}
						}
						else if (type.Equals(startstop.stop))
						{
							// Backward from a stop: chord members carry hasChord on all but the
							// first note. So after the start is found, the walk continues through
							// notes with hasChord and ends at the chord's first note, which is
							// still stripped. A start on a plain note ends the walk at once.
							bool begin = false;
							for (int im = index - 1; im >= 0; im--)
							{
								Object itItem = curMeasure.Items[im];
								if (dataReader.isNormalNote(itItem))
								{
									note iteratedNote = (note)itItem;
									if (iteratedNote.getStaffN() == staff)
									{
										deleteTimeModification(iteratedNote);
										type = deleteTuplet(iteratedNote);
										if (type.HasValue && type.Equals(startstop.start))
										{
											found = true;
											begin = true;
										}
									}
									if (begin && !iteratedNote.hasChord())
									{
										break;
									}
								}

							}
						}
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Gives the note the duration from dataWriter.getDurationTimeModification and then clears
		/// timemodification; the duration is computed while the time modification is still set. A
		/// note without a time modification is left alone.
		/// </summary>
		private void deleteTimeModification(note note0)
		{
			if (note0.timemodification != null)
			{
				decimal duration = dataWriter.getDurationTimeModification(note0);
				dataWriter.setDuration(note0, duration, undoRedoActionsCache);
				note0.Edit("timemodification", null, undoRedoActionsCache);
			}
		}

		/// <summary>
		/// Removes every tuplet from the first notations element of note0 that contains one. It
		/// returns the type of the last tuplet removed, or null if no notations element has a
		/// tuplet. Once one element has been edited, later elements are not examined.
		/// </summary>
		private startstop? deleteTuplet(note note0)
		{
			if (note0.notations != null)
			{
				List<notations> notations0 = new List<notations>(note0.notations);
				for (int n = 0; n < notations0.Count; n++)
				{
					notations notat = notations0[n];

					if (notat.Items != null)
					{
						List<object> itemsList = new List<object>(notat.Items);
						// start is only a placeholder; it is returned only after a removed
						// tuplet's type has overwritten it.
						startstop type = startstop.start;
						bool removed = false;
						for (int it = 0; it < itemsList.Count; it++)
						{
							Object item0 = itemsList[it];
							if (item0.GetType() == typeof(tuplet))
							{
								tuplet tuplet0 = (tuplet)item0;
								itemsList.RemoveAt(it);
								it--;
								type = tuplet0.type;
								removed = true;

							}
						}
						if (removed)
						{
							object[] ItemsArray = itemsList.ToArray();
							if (ItemsArray.Length == 0)
							{
								ItemsArray = null;
							}
							notat.Edit("Items", ItemsArray, undoRedoActionsCache);
							return type;
						}

					}
				}

			}
			return null;
		}

		/// <summary>
		/// Hit-tests octave shifts in the cursor's row, in the same way as removeTupletItem, and
		/// removes the first shift hit together with its partner. Shifts are looked for in each
		/// measure's Items and in its MeasureExtraData.
		/// </summary>
		private bool removeOctaveItem(scorepartwisePartMeasure[] scorepartwisePartMeasures, CursorPosition cursorPosition, decimal yEditor)
		{
			bool founded = false;
			
			int curBeginRow = cursorPosition.IndexMeasure;
			for (int im = cursorPosition.IndexMeasure; im >= 0; im--)
			{
				scorepartwisePartMeasure meas = scorepartwisePartMeasures[im];
				if (meas.NewLine)
				{
                    curBeginRow = im;
                    break;
				}
			}

			int curEndRow = cursorPosition.IndexMeasure;
			for (int im = cursorPosition.IndexMeasure+1; im < scorepartwisePartMeasures.Length; im++)
			{
				scorepartwisePartMeasure meas = scorepartwisePartMeasures[im];
				if (meas.NewLine)
				{
					break;
				}
				curEndRow = im;
			}


			for (int it = 0; it < scoreViewer.getScore().part.Length; it++)
			{
				scorepartwisePart scorepartwisePart0 = scoreViewer.getScore().part[it];
				if (scorepartwisePart0.measure != null)
				{

					for (int im = curBeginRow; im <= curEndRow; im++)
					{
						scorepartwisePartMeasure meas = scorepartwisePart0.measure[im];
						for (int i = 0; i < meas.Items.Length; i++)
						{
							Object measObj = meas.Items[i];
							if (measObj.GetType() == typeof(direction))
							{
								direction direction0 = (direction)measObj;
								List<octaveshift> octaveshifts = dataReader.getOctaveShift(direction0);
								foreach (octaveshift octaveshift0 in octaveshifts)
								{
									// For a start the span runs right from the shift's own x, and
									// for a stop it runs left. Example: meas.X 100, defaultx 20
									// and spacelength 50 give 120 to 170 for an up or down shift,
									// and 70 to 120 for a stop.
									float beginX = meas.X + (float)octaveshift0.defaultx;
									float endX = beginX + (float)octaveshift0.spacelength;
									float curY = meas.Y - (float)octaveshift0.defaulty;
									float curYEditor = scorepartwisePartMeasures[im].Y + scorepartwisePartMeasures[im].Ystaffs[cursorPosition.Staff - 1] - (float)yEditor;
									if (octaveshift0.type.Equals(updownstopcontinue.stop))
									{
										endX = meas.X + (float)octaveshift0.defaultx;
										beginX = endX - (float)octaveshift0.spacelength;
									}
									// The vertical tolerance is half of getLENGHT_CRESCENDO on
									// each side of the shift's y.
									if (curYEditor >= curY - scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2 && curYEditor <= curY + scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2 &&
										changeCurPosXSaved >= beginX && changeCurPosXSaved <= endX)
									{
										// A new CursorPosition carries the part and measure where
										// the shift was hit, because removeOctaveItem walks from
										// there.
										CursorPosition cursorPosition0 = new CursorPosition();
										cursorPosition0.IndexTrack = it;
										cursorPosition0.IndexMeasure = im;
										founded = removeOctaveItem(i, meas, cursorPosition0);
									}
									if (founded) break;
								}
							}
							if (founded) break;
						}
						// Shifts held in MeasureExtraData are not in Items. When one is hit,
						// earlier measures are searched backward for a direction in Items with a
						// shift of the same number, and the walk starts from that direction
						// instead.
						if (meas.MeasureExtraData != null)
						{
							foreach (Object obj0 in meas.MeasureExtraData)
							{
								if (obj0.GetType() == typeof(direction))
								{
									direction direction0 = (direction)obj0;
									List<octaveshift> octaveshifts = dataReader.getOctaveShift(direction0);
									foreach (octaveshift octaveshift0 in octaveshifts)
									{
										float beginX = meas.X + (float)octaveshift0.defaultx;
										float endX = beginX + (float)octaveshift0.spacelength;
										float curY = meas.Y - (float)octaveshift0.defaulty;
										if (octaveshift0.type.Equals(updownstopcontinue.stop))
										{
											endX = meas.X + (float)octaveshift0.defaultx;
											beginX = endX - (float)octaveshift0.spacelength;
										}
										float curYEditor = scorepartwisePartMeasures[im].Y + scorepartwisePartMeasures[im].Ystaffs[cursorPosition.Staff - 1] - (float)yEditor;
										if (curYEditor >= curY - scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2 && curYEditor <= curY + scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2 &&
											changeCurPosXSaved >= beginX && changeCurPosXSaved <= endX)
										{
											for (int m = im - 1; m >= 0; m--)
											{
												scorepartwisePartMeasure meas0 = scorepartwisePart0.measure[m];
												for (int i0 = 0; i0 < meas0.Items.Length; i0++)
												{
													Object measObj0 = meas0.Items[i0];
													if (measObj0.GetType() == typeof(direction))
													{
														direction direction1 = (direction)measObj0;
														List<octaveshift> octaveshifts0 = dataReader.getOctaveShift(direction1);
														foreach (octaveshift octaveshift1 in octaveshifts0)
														{
															if (octaveshift1.getNumberInt() == octaveshift0.getNumberInt())
															{
																CursorPosition cursorPosition1 = new CursorPosition();
																cursorPosition1.IndexTrack = it;
																cursorPosition1.IndexMeasure = m;

																founded = removeOctaveItem(i0, meas0, cursorPosition1);
															}
															if (founded) break;
														}
													}
													if (founded) break;
												}
												if (founded) break;
											}
										}
										if (founded) break;
									}
								}
							}
						}
						if (founded) break;
					}
				}
			}

			return founded;
		}


		/// <summary>
		/// Removes the octave shifts of the direction at index together with their partners, and
		/// moves the written octave of each note on the direction's staff between them back by the
		/// shift's size. It returns true only if a partner was found. cursorPosition must point at
		/// the part and measure of curMeasure.
		/// </summary>
		private bool removeOctaveItem(int index, scorepartwisePartMeasure curMeasure, CursorPosition cursorPosition)
		{
			bool found = false;
			if (index < curMeasure.Items.Length)
			{
				Object curMeasureItem0 = curMeasure.Items[index];
				if (curMeasureItem0.GetType() == typeof(direction))
				{
					direction direction0 = (direction)curMeasureItem0;
					List<octaveshift> octaveshifts = dataReader.getOctaveShift(direction0);
					foreach (octaveshift octaveshift0 in octaveshifts)
					{
						int number = octaveshift0.getNumberInt();
						// This is computed from the clicked shift, so for a stop it is 0; that is
						// why the stop branch looks the start up again below.
						int octaveIncrease = getOctaveIncrease(octaveshift0);
						int staff = direction0.getStaffN();
						if (octaveshift0.type == updownstopcontinue.up ||  octaveshift0.type == updownstopcontinue.down)
						{
							bool founded = false;
							for (int im = cursorPosition.IndexMeasure; im < scoreViewer.getScore().part[cursorPosition.IndexTrack].measure.Length; im++)
							{
								scorepartwisePartMeasure meas = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[im];
								List<Object> itemsList = new List<object>(meas.Items);
								int it = 0;
								if (im == cursorPosition.IndexMeasure)
								{
									it = index;
								}
                                for (; it < itemsList.Count; it++)
                                {
                                    // Only notes are transposed, so the clicked direction and the
                                    // directions being removed are unaffected. Example: a down
                                    // shift of size 8 gives octaveIncrease 1, so a note with
                                    // octave "5" is rewritten as "4".
                                    transposeNote(itemsList[it], octaveIncrease, staff);
                                    int countBefore = itemsList.Count;
                                    removeOctave(it, itemsList, meas, number, updownstopcontinue.@continue);
                                    if (itemsList.Count < countBefore)
                                    {
                                        // The emptied continue was removed and the next item took its place.
                                        it--;
                                        continue;
                                    }
                                    founded = removeOctave(it, itemsList, meas, number, updownstopcontinue.stop);
                                    if (founded)
                                    {
                                        break;
                                    }
                                }
								// meas.Items is set from the working list after each measure, so
								// the measure holds exactly the sequence that was walked.
								meas.Items = itemsList.ToArray();
                                if (founded)
								{
									found = true;
									break;
								}
							}
						}

						if (octaveshift0.type == updownstopcontinue.stop)
						{
							//search for the begining
							bool startFound = false;
							// This first pass only reads. It finds the nearest earlier up or down
							// shift with this number to learn what to undo; if there is none,
							// octaveIncrease stays 0 and notes keep their octaves.
							for (int im = cursorPosition.IndexMeasure; im >= 0 && !startFound; im--)
							{
								scorepartwisePartMeasure meas = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[im];
								List<Object> itemsList = new List<object>(meas.Items);
								int it = itemsList.Count - 1;
								if (im == cursorPosition.IndexMeasure)
								{
									it = index;
								}
								for (; it >= 0 && !startFound; it--)
								{
									if (itemsList[it].GetType() == typeof(direction))
									{
										direction direction1 = (direction)itemsList[it];
										List<octaveshift> octaveshifts1 = dataReader.getOctaveShift(direction1);
										foreach (octaveshift octaveshift1 in octaveshifts1)
										{
											if (number == octaveshift1.getNumberInt())
											{
												if (octaveshift1.type == updownstopcontinue.up ||  octaveshift1.type == updownstopcontinue.down)
												{
													octaveIncrease = getOctaveIncrease(octaveshift1);
													startFound = true;
													break;
												}
											}
										}
									}


								}

							}
							bool founded = false;
							// The second pass walks the same way, transposing notes and removing
							// continue items until the start with this number is removed.
							for (int im = cursorPosition.IndexMeasure; im >= 0; im--)
							{
								scorepartwisePartMeasure meas = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[im];
								List<Object> itemsList = new List<object>(meas.Items);
								int it = itemsList.Count - 1;
								if (im == cursorPosition.IndexMeasure)
								{
									it = index;
								}
								for (; it >= 0; it--)
								{
                                    transposeNote(itemsList[it], octaveIncrease, staff);
                                    removeOctave(it, itemsList, meas, number, updownstopcontinue.@continue);
                                    founded = removeOctave(it, itemsList, meas, number, updownstopcontinue.up);
                                    if (founded)
                                    {
                                        break;
                                    }
                                    founded = removeOctave(it, itemsList, meas, number, updownstopcontinue.down);
                                    if (founded)
                                    {
                                        break;
                                    }
                                }
								meas.Items = itemsList.ToArray();
                                if (founded)
                                {
									found = true;
									break;
								}
							}
						}


						// As in removeWedgeItem, the clicked direction is looked up again because
						// earlier removals may have shifted it, and its own shift is removed last.
						List<Object> itemsList0 = new List<object>(curMeasure.Items);
						int indexNow = itemsList0.IndexOf(curMeasureItem0);
						if (indexNow >= 0)
						{
							index = indexNow;
							removeOctave(index, itemsList0, curMeasure, number, octaveshift0.type);
						}
					}
				}
			}
			return found;
		}


		/// <summary>
		/// Maps a shift to the octave change undone on removal. Down gives +1 for size "8" and +2
		/// for "15"; up gives -1 and -2. Any other size or type, including stop and continue, gives
		/// 0.
		/// </summary>
		private int getOctaveIncrease(octaveshift octaveshift0)
		{
			int octaveIncrease = 0;
			if (octaveshift0.type == updownstopcontinue.down)
			{
				if (octaveshift0.size.Equals("8"))
				{
					octaveIncrease = 1;
				}
				if (octaveshift0.size.Equals("15"))
				{
					octaveIncrease = 2;
				}
			}
			if (octaveshift0.type == updownstopcontinue.up)
			{
				if (octaveshift0.size.Equals("8"))
				{
					octaveIncrease = -1;
				}
				if (octaveshift0.size.Equals("15"))
				{
					octaveIncrease = -2;
				}
			}

			return octaveIncrease;
		}
		/// <summary>
		/// Subtracts octaveIncrese from the octave of a pitched note on the given staff. Rests,
		/// notes without a pitch, non-notes and notes on other staves are left unchanged. If the
		/// octave string does not parse, octave0 starts from 0.
		/// </summary>
		private void transposeNote(Object item, int octaveIncrese, int staff)
		{
			if (item.GetType() == typeof(note))
			{
				note note0 = (note)item;
				if (note0.getPitch() != null && note0.getStaffN() == staff)
				{
					pitch pitch0 = note0.getPitch();
					int octave0;
					Int32.TryParse(pitch0.octave, out octave0);
					octave0 -= octaveIncrese;
					pitch0.Edit("octave", octave0.ToString() ?? "", undoRedoActionsCache);
				}

			}
		}



		/// <summary>
		/// Octave-shift version of removeWedge: removes the first matching shift and drops
		/// directiontypes left with no items. Like removeWedge it removes an empty direction from
		/// the caller's itemsList too, so the caller's later writes see the removal.
		/// </summary>
		private bool removeOctave(int it, List<Object> itemsList, scorepartwisePartMeasure curMeasure, int number, updownstopcontinue type)
		{
			bool found = false;
			if (it < itemsList.Count)
			{
				Object item = itemsList[it];
				if (item.GetType() == typeof(direction))
				{
					direction direction0 = (direction)item;
					if (direction0.directiontype != null)
					{
						List<directiontype> direcTypeList = new List<directiontype>(direction0.directiontype);
						bool erased = false;
						for (int id = 0; id < direcTypeList.Count; id++)
						{
							directiontype direcType = direcTypeList[id];
							
							// Items and ItemsElementName are read as parallel lists, so the index
							// of a match removes both the octave shift and its element name.
							List<Object> ItemsList0 = new List<object>(direcType.Items);
							List<ItemsChoiceType7> ItemsElementName0 = new List<ItemsChoiceType7>(direcType.ItemsElementName);
							for (int i = 0; i < ItemsElementName0.Count; i++)
							{
								if (ItemsElementName0[i] == ItemsChoiceType7.octaveshift)
								{
									octaveshift octaveshift0 = (octaveshift)direcType.Items[i];
									if (number == octaveshift0.getNumberInt() && octaveshift0.type == type)
									{
										found = true;
										ItemsElementName0.RemoveAt(i);
										ItemsList0.RemoveAt(i);
										break;
									}
								}
							}
							if (found)
							{
								object[] ItemsArray = ItemsList0.ToArray();
								if (ItemsArray.Length == 0)
								{
									ItemsArray = null;
								}
								direcType.Edit("Items", ItemsArray, undoRedoActionsCache);

								ItemsChoiceType7[] ItemsElementNameArray = ItemsElementName0.ToArray();
								if (ItemsElementNameArray.Length == 0)
								{
									ItemsElementNameArray = null;
								}
								direcType.Edit("ItemsElementName", ItemsElementNameArray, undoRedoActionsCache);
							}
							// A directiontype whose item list is empty after this step is dropped,
							// whether or not a shift was removed from it. id-- revisits the slot
							// the next entry moved into.
							if (ItemsList0.Count == 0)
							{
								erased = true;
								direcTypeList.RemoveAt(id);
								id--;

							}
						}
						if (erased)
						{
							directiontype[] direcArray = direcTypeList.ToArray();
							if (direcArray.Length == 0)
							{
								direcArray = null;
							}
							direction0.Edit("directiontype", direcArray, undoRedoActionsCache);
						}

					}
					// With a null curMeasure the direction's contents change, but the direction
					// stays in the measure.
					if (curMeasure != null)
					{
						if (dataReader.isEmptyDirection(direction0))  // empty direction
						{
							itemsList.RemoveAt(it);
							curMeasure.Edit("Items", itemsList.ToArray(), undoRedoActionsCache);
						}
					}
				}
			}
			return found;
		}

	}
}
