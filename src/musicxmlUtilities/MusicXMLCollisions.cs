/*
 * Moves text-like score elements vertically so their estimated boxes do not overlap earlier ones
 * on the same track and staff, then enlarges per-staff vertical spacing to fit them. The elements
 * are lyrics, wedges, metronome marks, dynamics, pedal marks, octave shifts, words and harmony
 * symbols. freeTextCollisions walks each measure representation's object lists in order, builds a
 * RectF per element with getRectFromObject, and pushes it with freeCollisionRect until
 * isCollideRect finds no overlap; each push is also written into the element's defaulty through
 * increaseY. Notes are never moved: per track and staff only the highest and lowest note marks are
 * kept, and their rects are appended after all other elements. The full rect list then goes to
 * updateStaffData, which only ever raises entries of yMeasures in place.
 */
using System;
using System.Collections.Generic;
using WelteRix.utilities;
using WelteRix.viewers;

namespace WelteRix.musicxmlUtilities
{
    public class MusicXMLCollisions
    {
        //Data fields
        private MusicXMLGraphicsCalculator musicXMLGraphicsCalculator;
        /// <summary>
        /// Supplies the lyric, tempo, dynamics and harmony text and the harmony frame size used to
        /// size the boxes.
        /// </summary>
        private MusicXMLDataReader musicXMLDataReader;
        /// <summary>
        /// Created per instance; gives the glyph strings whose lengths size metronome and pedal
        /// boxes.
        /// </summary>
        private MusicFontCharacterFinder musicFontCharacterFinder = new MusicFontCharacterFinder();

        /// <summary>
        /// Both collaborators are stored as given and used by getRectFromObject; the graphics
        /// calculator provides every font size and line length used in box sizes.
        /// </summary>
        public MusicXMLCollisions(MusicXMLGraphicsCalculator musicXMLGraphicsCalculator, MusicXMLDataReader musicXMLDataReader)
        {
            this.musicXMLGraphicsCalculator = musicXMLGraphicsCalculator;
            this.musicXMLDataReader = musicXMLDataReader;

        }


        /// <summary>
        /// Works in place: element defaulty values are changed as they are pushed apart, and
        /// yMeasures is updated at the end. yExtremeNote, yMeasures and staffLengths are indexed
        /// [i][staff - 1] in updateStaffData, where i is compared with each element's track number.
        /// </summary>
        public void freeTextCollisions(List<List<List<float>>> yExtremeNote, List<MeasureRepresentation> measureRepresentations, List<List<double>> yMeasures, List<List<double>> staffLengths)
        {
            // specialObjUp* and specialObjDown* are parallel lists with one slot per (track,
            // staff) pair: the note with the highest (or lowest) mark, that mark's y, and the
            // measure x to use for its rect.
            List<note> specialObjUpMod = new List<note>();
            List<decimal> specialObjUpY = new List<decimal>();
            List<decimal> specialX = new List<decimal>();
            List<note> specialObjDownMod = new List<note>();
            List<decimal> specialObjDownY = new List<decimal>();
            List<decimal> specialObjDownX = new List<decimal>();
            // Every rect placed so far, in placement order; later rects are only tested against
            // entries that share their track and staff.
            List<RectF> previousObjects = new List<RectF>();

            for (int i = 0; i < measureRepresentations.Count; i++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentations[i];
                // Copied so that inserting the new-line data and appending the extra data does not
                // change the representation's own list.
                List<List<Object>> allMeasures = new List<List<Object>>(measureRepresentation.getMeasureData());
                allMeasures.Insert(0, measureRepresentation.getNewLineMeasureData());
                // After the loop below, measureX holds the X of the last measure in this
                // representation, or 0 if it has none, and that single offset is used for every
                // object of the representation.
                decimal measureX = 0;
                for (int j = 0; j < measureRepresentations[i].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure measure0 = measureRepresentations[i].getMeasures()[j];
                    measureX = (decimal)measure0.X;
                    // Directions are flattened into their items, so each wedge, dynamics mark and
                    // similar element becomes its own object to place.
                    allMeasures.Add(getExtraDataElements(measure0));

                }
                for (int j = 0; j < allMeasures.Count; j++)
                {
                    List<Object> objs = allMeasures[j];
                    for (int l = 0; l < objs.Count; l++)
                    {
                        Object obj = objs[l];
                        // An exact type comparison, so subclasses of note are not taken down this
                        // branch.
                        if (obj.GetType() == typeof(note))
                        {
                            note note0 = (note)obj;
                            if (note0.lyric != null)
                            {
                                foreach (lyric lyric in note0.lyric)
                                {
                                    if (lyric != null)
                                    {
                                        // A lyric has no track or staff of its own here; copying
                                        // them from the owning note lets getTrackStaffFromObject
                                        // group it with that note's staff.
                                        lyric.Track = note0.track;
                                        lyric.Staff = note0.getStaffN();
                                        RectF rectLyric = getRectFromObject(lyric, measureX);
                                        if (rectLyric != null)
                                        {
                                            string textLyric = musicXMLDataReader.getLyricsText(lyric);
                                            // Lyrics with null or empty text are neither moved nor
                                            // registered, so they never block later elements.
                                            if (textLyric != null && textLyric.Length > 0)
                                            {
                                                // Pushes the lyric away from earlier rects on its
                                                // own track and staff, then records it so later
                                                // elements avoid it.
                                                freeCollisionRect(getRectsFilteredByTrackStaff(previousObjects, lyric), rectLyric);
                                                previousObjects.Add(rectLyric);
                                            }

                                        }
                                    }
                                }

                            }
                            // Notes of the same track and staff share one slot in each special
                            // list; a note with an unlisted type combination falls back to track
                            // 0, staff 1.
                            List<int> trackStaff = getTrackStaffFromObject(note0);
                            int track = trackStaff[0];
                            int staff = trackStaff[1];
                            bool trobat = false;
                            decimal yNote = getYNote(note0, 1);
                            // Linear search for the slot of this track and staff; on a match the
                            // slot is replaced only if this note's upper mark is higher, with a 30
                            // beating 25 for example.
                            for (int m = 0; m < specialObjUpMod.Count; m++)
                            {
                                note note1 = specialObjUpMod[m];
                                if (note1.track == track && note1.getStaffN() == staff)
                                {
                                    if (yNote > specialObjUpY[m])
                                    {
                                        specialObjUpY[m] = yNote;
                                        specialObjUpMod[m] = note0;
                                        specialX[m] = measureX;
                                    }
                                    trobat = true;
                                    break;
                                }
                            }
                            // First note seen on this track and staff opens a new slot.
                            if (!trobat)
                            {
                                specialObjUpY.Add(yNote);
                                specialObjUpMod.Add(note0);
                                specialX.Add(measureX);
                            }
                            trobat = false;
                            // Same search for the lowest mark, where a smaller y wins.
                            yNote = getYNote(note0, -1);
                            for (int m = 0; m < specialObjDownMod.Count; m++)
                            {
                                note note1 = specialObjDownMod[m];
                                if (note1.track == track && note1.getStaffN() == staff)
                                {
                                    if (yNote < specialObjDownY[m])
                                    {
                                        specialObjDownY[m] = yNote;
                                        specialObjDownMod[m] = note0;
                                        specialObjDownX[m] = measureX;
                                    }
                                    trobat = true;
                                    break;
                                }
                            }
                            if (!trobat)
                            {
                                specialObjDownY.Add(yNote);
                                specialObjDownMod.Add(note0);
                                specialObjDownX.Add(measureX);
                            }
                            // Notes skip the collision step; they are only added as obstacles
                            // after all elements have been placed.
                            continue;
                        }
                        if (obj != null)
                        {
                            // Returns null for types it cannot size, and for wedges and octave
                            // shifts without a space length; such objects are skipped.
                            RectF rectObj = getRectFromObject(obj, measureX);
                            if (rectObj != null)
                            {
                                freeCollisionRect(getRectsFilteredByTrackStaff(previousObjects, obj), rectObj);
                                previousObjects.Add(rectObj);

                            }
                        }
                    }
                }
            }

            if (specialObjUpMod != null)
            {
                for (int j = 0; j < specialObjUpMod.Count; j++)
                {
                    // The rect is built from the note's own defaulty, then its Y is replaced by
                    // the extreme mark height found for that track and staff.
                    RectF rectObj1 = getRectFromObject(specialObjUpMod[j], specialX[j]);
                    rectObj1.Y = specialObjUpY[j];
                    previousObjects.Add(rectObj1);
                }
            }
            if (specialObjDownMod != null)
            {
                for (int j = 0; j < specialObjDownMod.Count; j++)
                {
                    RectF rectObj1 = getRectFromObject(specialObjDownMod[j], specialObjDownX[j]);
                    rectObj1.Y = specialObjDownY[j];
                    previousObjects.Add(rectObj1);
                }
            }
            // Runs only after every rect, including the note extremes, is in previousObjects.
            updateStaffData(yExtremeNote, yMeasures, staffLengths, previousObjects);
        }
        /// <summary>
        /// Returns the note's defaulty widened by its marks: with maxMin 1 the largest of defaulty
        /// and each mark's defaulty + 20, with maxMin -1 the smallest of defaulty and each mark's
        /// defaulty - 20. Any other maxMin returns defaulty unchanged. Only strong accents and
        /// empty placements in articulations, fermatas, empty placements in technical, and turns,
        /// trill sounds and mordents in ornaments are counted.
        /// </summary>
        private decimal getYNote(note note0, int maxMin)
        {
            decimal yIntent = note0.defaulty;
            if (note0.notations != null)
            {
                foreach (notations notations0 in note0.notations)
                {
                    if (notations0.Items != null)
                    {
                        foreach (Object xmlObject in notations0.Items)
                        {
                            if (xmlObject.GetType() == typeof(articulations))
                            {
                                articulations articulations0 = (articulations)xmlObject;
                                if (articulations0.Items != null)
                                {
                                    foreach (Object articulation in articulations0.Items)
                                    {
                                        if (articulation.GetType() == typeof(strongaccent))
                                        {
                                            strongaccent strongaccent0 = (strongaccent)articulation;
                                            // For example, with note defaulty -30 and an accent at
                                            // defaulty 15, maxMin 1 gives max(-30, 35) = 35 and
                                            // maxMin -1 gives min(-30, -5) = -30.
                                            if (maxMin == 1)
                                                yIntent = Math.Max(yIntent, strongaccent0.defaulty + 20);
                                            if (maxMin == -1)
                                                yIntent = Math.Min(yIntent, strongaccent0.defaulty - 20);
                                        }
                                        if (articulation.GetType() == typeof(emptyplacement))
                                        {
                                            emptyplacement emptyplacement0 = (emptyplacement)articulation;
                                            if (maxMin == 1)
                                                yIntent = Math.Max(yIntent, emptyplacement0.defaulty + 20);
                                            if (maxMin == -1)
                                                yIntent = Math.Min(yIntent, emptyplacement0.defaulty - 20);
                                        }
                                    }
                                }
                            }
                            // Fermatas sit directly in the notations items, not inside an
                            // articulations group.
                            if (xmlObject.GetType() == typeof(fermata))
                            {
                                fermata fermata0 = (fermata)xmlObject;
                                if (maxMin == 1)
                                    yIntent = Math.Max(yIntent, fermata0.defaulty + 20);
                                if (maxMin == -1)
                                    yIntent = Math.Min(yIntent, fermata0.defaulty-20);
                            }

                            if (xmlObject.GetType() == typeof(technical))
                            {
                                technical technical0 = (technical)xmlObject;
                                if (technical0.Items != null)
                                { 
                                    foreach (Object technicalObj in technical0.Items)
                                    {
                                        if (technicalObj.GetType() == typeof(emptyplacement))
                                        {
                                            emptyplacement emptyplacement0 = (emptyplacement)technicalObj;
                                            if (maxMin == 1)
                                                yIntent = Math.Max(yIntent, emptyplacement0.defaulty + 20);
                                            if (maxMin == -1)
                                                yIntent = Math.Min(yIntent, emptyplacement0.defaulty - 20);
                                        }
                                    }
                                }
                            }
                            if (xmlObject.GetType() == typeof(ornaments))
                            {
                                ornaments ornaments0 = (ornaments)xmlObject;
                                if (ornaments0.Items != null)
                                {
                                    foreach (Object ornamentObj in ornaments0.Items)
                                    {
                                        if (ornamentObj.GetType() == typeof(horizontalturn))
                                        {
                                            horizontalturn horizontalturn0 = (horizontalturn)ornamentObj;
                                            if (maxMin == 1)
                                                yIntent = Math.Max(yIntent, horizontalturn0.defaulty + 20);
                                            if (maxMin == -1)
                                                yIntent = Math.Min(yIntent, horizontalturn0.defaulty - 20);
                                        }
                                        if (ornamentObj.GetType() == typeof(emptytrillsound))
                                        {
                                            emptytrillsound emptytrillsound0 = (emptytrillsound)ornamentObj;
                                            if (maxMin == 1)
                                                yIntent = Math.Max(yIntent, emptytrillsound0.defaulty + 20);
                                            if (maxMin == -1)
                                                yIntent = Math.Min(yIntent, emptytrillsound0.defaulty - 20);
                                        }
                                        if (ornamentObj.GetType() == typeof(mordent))
                                        {
                                            mordent mordent0 = (mordent)ornamentObj;
                                            if (maxMin == 1)
                                                yIntent = Math.Max(yIntent, mordent0.defaulty + 20);
                                            if (maxMin == -1)
                                                yIntent = Math.Min(yIntent, mordent0.defaulty - 20);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return yIntent;
        }

        /// <summary>
        /// Returns the measure's extra data with each direction replaced by the items of all its
        /// direction types; everything else is kept as is, in the original order.
        /// </summary>
        private List<Object> getExtraDataElements(scorepartwisePartMeasure measure)
        {
            List<Object> extraElements = new List<Object>();
            if (measure.MeasureExtraData != null)
            {
                foreach (Object obj in measure.MeasureExtraData)
                {
                    if (obj.GetType() == typeof(direction))
                    {
                        direction direction0 = (direction)obj;
                        if (direction0.directiontype != null)
                        {
                            foreach (directiontype directiontype0 in direction0.directiontype)
                            {
                                if (directiontype0.Items != null)
                                {
                                    foreach (Object objDirection in directiontype0.Items)
                                    {
                                        extraElements.Add(objDirection);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-direction entries are passed through unchanged; if
                        // getTrackStaffFromObject does not know their type they are grouped under
                        // track 0, staff 1.
                        extraElements.Add(obj);

                    }
                }
            }
            return extraElements;
        }
        /// <summary>
        /// For each measure i and staff j, finds how far placed elements reach above and below the
        /// staff and raises yMeasures[i][j] to fit them. The value is never lowered.
        /// </summary>
        private void updateStaffData(List<List<List<float>>> yExtremeNote, List<List<double>> yMeasures, List<List<double>> staffLengths, List<RectF> previousObjects)
        {
            for (int i = 0; i < yMeasures.Count; i++)
            {
                for (int j = 0; j < yMeasures[i].Count; j++)
                {
                    int staff = j + 1;
                    // Starts from the staff's own length, so boxes that reach less far than that
                    // add nothing.
                    double increaseY = staffLengths[i][j];

                    double sumaAbs = 0;
                    int newMeasure = i;
                    int newStaff = staff;
                    bool isNext = false;
                    // The following staff is the next staff of the same i if there is one,
                    // otherwise staff 1 of i + 1; the last staff of the last i has none and gets
                    // sumaAbs 0.
                    if (j + 1 < yMeasures[i].Count) { newStaff = staff + 1; isNext = true; }
                    else if (i + 1 < yMeasures.Count) { newMeasure = i + 1; newStaff = 1; isNext = true; }

                    for (int indObject = 0; indObject < previousObjects.Count; indObject++)
                    {
                        RectF object0 = previousObjects[indObject];
                        List<int> trackStaff = getTrackStaffFromObject(object0.Obj);
                        int track = trackStaff[0];
                        int staffX = trackStaff[1];

                        // Only rects with Y at or above 0 on the following staff count; their
                        // track must equal the index of yMeasures being examined.
                        if (isNext && track == newMeasure && staffX == newStaff && object0.Y >= 0)
                        {
                            // sumaAbs is the largest |Y + Height| of those rects, the room they
                            // need on that side.
                            sumaAbs = MathF.Max((float)sumaAbs, (float)Math.Abs(object0.Y + object0.Height));
                        }
                    }

                    for (int indObject = 0; indObject < previousObjects.Count; indObject++)
                    {
                        RectF object0 = previousObjects[indObject];
                        List<int> trackStaff = getTrackStaffFromObject(object0.Obj);
                        int track = trackStaff[0];
                        int staffX = trackStaff[1];

                        // Only rects of this staff with negative Y are measured against the free
                        // space of the following staff.
                        if (track == i && staffX == staff && object0.Y < 0)
                        {
                            // yFree defaults to 10. If this staff has extreme note data, yFree is
                            // the first value of the following staff's list when that list exists
                            // and is non-empty, otherwise the first value of the next i's first
                            // staff, otherwise this staff's own first value.
                            double yFree = 10;
                            if (i < yExtremeNote.Count && j < yExtremeNote[i].Count)
                            {
                                if (yExtremeNote[i][j].Count > 0)
                                {
                                    yFree = yExtremeNote[i][j][0];
                                    if (j + 1 < yExtremeNote[i].Count && yExtremeNote[i][j + 1].Count > 0)
                                    {
                                        yFree = yExtremeNote[i][j + 1][0];
                                    }
                                    else if (i + 1 < yExtremeNote.Count)
                                    {
                                        if (yExtremeNote[i + 1].Count > 0)
                                        {
                                            if (yExtremeNote[i + 1][0].Count > 0)
                                            {
                                                yFree = yExtremeNote[i + 1][0][0];
                                            }
                                        }
                                    }
                                }
                            }

                            // The room taken by the following staff's upper rects is subtracted,
                            // with 10 as the floor.
                            yFree -= sumaAbs;
                            if (yFree < 10)
                                yFree = 10;
                            
                            // Example: a rect with Y -50 and Height 10 and a yFree of 10 gives
                            // distance -70, so increaseY becomes at least 70.
                            float distance = (float)(object0.Y - object0.Height - (decimal)yFree);
                            increaseY = MathF.Max((float)increaseY, Math.Abs(distance));
                        }
                    }
                    // Example: with staffLengths 40, increaseY 70 and sumaAbs 0, the candidate is
                    // 30, and yMeasures keeps the larger of 30 and its old value.
                    yMeasures[i][j] = Math.Max(increaseY + sumaAbs - staffLengths[i][j], yMeasures[i][j]);
                }
            }

        }
        /// <summary>
        /// Moves currentObject away from y 0 in steps of a quarter of its height until it overlaps
        /// none of previousObjects. Each step moves both the rect and the underlying element
        /// through increaseY, so the two stay in step.
        /// </summary>
        private void freeCollisionRect(List<RectF> previousObjects, RectF currentObject)
        {
            while (isCollideRect(previousObjects, currentObject))
            {
                // A negative Y stays negative after moving down, so the second branch below does
                // not also run in the same pass; a box with Height 20 and Y -5 goes to -10, -15
                // and so on.
                if (currentObject.Y < 0)
                {
                    decimal stepY = (currentObject.Height / 4);
                    increaseY(currentObject.Obj, -stepY);
                    currentObject.Y -= stepY;
                }
                // Boxes at or above 0 move up, so an element never crosses from one side of 0 to
                // the other.
                if (currentObject.Y >= 0)
                {
                    decimal stepY = (currentObject.Height / 4);
                    increaseY(currentObject.Obj, stepY);
                    currentObject.Y += stepY;
                }
            }
        }

        /// <summary>
        /// Returns the entries of previousObjects whose track and staff match objStart's, in their
        /// original order; an empty list means currentObject is placed without moving.
        /// </summary>
        private List<RectF> getRectsFilteredByTrackStaff(List<RectF> previousObjects, Object objStart)
        {
            List<RectF> result = new List<RectF>();
            for (int i = 0; i < previousObjects.Count; i++)
            {
                Object currentObject = previousObjects[i].Obj;
                List<int> trackStaff = getTrackStaffFromObject(currentObject);
                int trackCurrent = trackStaff[0];
                int staffCurrent = trackStaff[1];

                List<int> trackStaffStart = getTrackStaffFromObject(objStart);
                int trackStart = trackStaffStart[0];
                int staffStart = trackStaffStart[1];

                if (trackCurrent == trackStart && staffCurrent == staffStart)
                {
                    result.Add(previousObjects[i]);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns a two-item list [track, staff] for the element types handled here; harmony and
        /// note take their staff from getStaffN, and lyric from the Staff set in
        /// freeTextCollisions.
        /// </summary>
        private List<int> getTrackStaffFromObject(Object obj)
        {
            List<int> trackStaff = new List<int>();
            if (obj.GetType() == typeof(wedge))
            {
                wedge wedge0 = (wedge)obj;
                trackStaff.Add((int)wedge0.track);
                trackStaff.Add((int)wedge0.staff);
            }
            if (obj.GetType() == typeof(metronome))
            {
                metronome metronome0 = (metronome)obj;
                trackStaff.Add((int)metronome0.track);
                trackStaff.Add((int)metronome0.staff);
            }
            if (obj.GetType() == typeof(dynamics))
            {
                dynamics dynamics0 = (dynamics)obj;
                trackStaff.Add((int)dynamics0.track);
                trackStaff.Add((int)dynamics0.staff);
            }
            if (obj.GetType() == typeof(pedal))
            {
                pedal pedal0 = (pedal)obj;
                trackStaff.Add((int)pedal0.track);
                trackStaff.Add((int)pedal0.staff);
            }
            if (obj.GetType() == typeof(octaveshift))
            {
                octaveshift octaveshift0 = (octaveshift)obj;
                trackStaff.Add((int)octaveshift0.track);
                trackStaff.Add((int)octaveshift0.staff);
            }
            if (obj.GetType() == typeof(formattedtext))
            {
                formattedtext formattedtext0 = (formattedtext)obj;
                trackStaff.Add((int)formattedtext0.track);
                trackStaff.Add((int)formattedtext0.staff);
            }
            if (obj.GetType() == typeof(harmony))
            {
                harmony harmony0 = (harmony)obj;
                trackStaff.Add((int)harmony0.track);
                trackStaff.Add((int)harmony0.getStaffN());
            }
            if (obj.GetType() == typeof(lyric))
            {
                lyric lyric0 = (lyric)obj;
                trackStaff.Add((int)lyric0.Track);
                trackStaff.Add((int)lyric0.Staff);
            }
            if (obj.GetType() == typeof(note))
            {
                note note0 = (note)obj;
                trackStaff.Add((int)note0.track);
                trackStaff.Add((int)note0.getStaffN());
            }
            // Any other type is grouped under track 0, staff 1.
            if (trackStaff.Count == 0) { trackStaff.Add(0); trackStaff.Add(1); }

            return trackStaff;
        }
        /// <summary>
        /// True as soon as any rect overlaps currentObject; the test is run in both orders because
        /// isCollide only checks one rect's corners and edges against the other.
        /// </summary>
        private bool isCollideRect(List<RectF> previousObjects, RectF currentObject)
        {
            for (int i = 0; i < previousObjects.Count; i++)
            {
                bool isCollide0 = isCollide(previousObjects[i], currentObject);
                bool isCollide1 = isCollide(currentObject, previousObjects[i]);

                if (isCollide0 || isCollide1)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A rect spans X to X + Width and Y - Height to Y. First tests whether a corner of object1
        /// lies strictly inside object2, then whether a vertical edge of either rect crosses a
        /// horizontal edge of the other.
        /// </summary>
        private bool isCollide(RectF object1, RectF object2)
        {
            decimal xObject1Start = object1.X;
            decimal xObject1End = object1.X + object1.Width;
            decimal yObject1Start = object1.Y - object1.Height;
            decimal yObject1End = object1.Y;
            decimal xObject2Start = object2.X;
            decimal xObject2End = object2.X + object2.Width;
            decimal yObject2Start = object2.Y - object2.Height;
            decimal yObject2End = object2.Y;

            // Corner tests catch partial overlaps; a rect completely containing the other is
            // caught by the reversed call in isCollideRect.
            if (isPointInsideRect(xObject1Start, yObject1Start, object2))
                return true;
            if (isPointInsideRect(xObject1Start, yObject1End, object2))
                return true;
            if (isPointInsideRect(xObject1End, yObject1Start, object2))
                return true;
            if (isPointInsideRect(xObject1End, yObject1End, object2))
                return true;

            // Edge tests catch crossings where no corner lies inside, such as a wide short box
            // crossing a tall narrow one.
            if (linesCollide(xObject1Start, yObject1Start, xObject1Start, yObject1End, xObject2Start, yObject2Start, xObject2End, yObject2Start))
                return true;
            if (linesCollide(xObject1Start, yObject1Start, xObject1Start, yObject1End, xObject2Start, yObject2End, xObject2End, yObject2End))
                return true;
            if (linesCollide(xObject1End, yObject1Start, xObject1End, yObject1End, xObject2Start, yObject2Start, xObject2End, yObject2Start))
                return true;
            if (linesCollide(xObject1End, yObject1Start, xObject1End, yObject1End, xObject2Start, yObject2End, xObject2End, yObject2End))
                return true;

            // The same edge tests with the roles swapped, so vertical edges of object2 are tested
            // against horizontal edges of object1.
            if (linesCollide(xObject2Start, yObject2Start, xObject2Start, yObject2End, xObject1Start, yObject1Start, xObject1End, yObject1Start))
                return true;
            if (linesCollide(xObject2Start, yObject2Start, xObject2Start, yObject2End, xObject1Start, yObject1End, xObject1End, yObject1End))
                return true;
            if (linesCollide(xObject2End, yObject2Start, xObject2End, yObject2End, xObject1Start, yObject1Start, xObject1End, yObject1Start))
                return true;
            if (linesCollide(xObject2End, yObject2Start, xObject2End, yObject2End, xObject1Start, yObject1End, xObject1End, yObject1End))
                return true;

            return false;
        }
        /// <summary>
        /// Tests a vertical segment at x1 running from y1 to y2 against a horizontal line at y3
        /// running from x3 to x4, with inclusive bounds. As a result, two boxes that only share an
        /// edge count as colliding, for example x 0–10 and x 10–20 at the same heights.
        /// </summary>
        private bool linesCollide(decimal x1, decimal y1, decimal x2, decimal y2, decimal x3, decimal y3, decimal x4, decimal y4)
        {
            if (y3 >= y1 && y3 <= y2 && x1 >= x3 && x1 <= x4)
            {
                return true;
            }
            return false;
        }
        private bool isPointInsideRect(decimal x1, decimal y1, RectF object2)
        {
            // Strict bounds, so a corner on the other rect's border is not counted as inside.
            if (x1 > object2.X && x1 < (object2.X + object2.Width) && y1 > (object2.Y - object2.Height) && y1 < object2.Y)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds the shift to defaulty for the element types that can be moved; notes and other
        /// types are left unchanged.
        /// </summary>
        private void increaseY(Object obj, decimal increaseY)
        {
            if (obj.GetType() == typeof(wedge))
            {
                wedge wedge0 = (wedge)obj;
                wedge0.defaulty += increaseY;
            }
            if (obj.GetType() == typeof(metronome))
            {
                metronome metronome0 = (metronome)obj;
                metronome0.defaulty += increaseY;
            }
            if (obj.GetType() == typeof(dynamics))
            {
                dynamics dynamics0 = (dynamics)obj;
                dynamics0.defaulty += increaseY;
            }
            if (obj.GetType() == typeof(pedal))
            {
                pedal pedal0 = (pedal)obj;
                pedal0.defaulty += increaseY;
            }
            if (obj.GetType() == typeof(octaveshift))
            {
                octaveshift octaveshift0 = (octaveshift)obj;
                octaveshift0.defaulty += increaseY;
            }
            if (obj.GetType() == typeof(formattedtext))
            {
                formattedtext formattedtext0 = (formattedtext)obj;
                formattedtext0.defaulty += increaseY;
            }
            if (obj.GetType() == typeof(harmony))
            {
                harmony harmony0 = (harmony)obj;
                harmony0.defaulty += increaseY;
            }
            if (obj.GetType() == typeof(lyric))
            {
                lyric lyrics0 = (lyric)obj;
                lyrics0.defaulty += increaseY;
            }
        }
        /// <summary>
        /// Estimates an element's box in the same units as defaulty and defaultx, offset by
        /// measureX. For most types Y is defaulty plus the box height, so the box spans defaulty to
        /// defaulty + Height in isCollide's terms. Returns null for types not listed.
        /// </summary>
        public RectF getRectFromObject(Object obj, decimal measureX)
        {

            if (obj.GetType() == typeof(wedge))
            {
                wedge wedge0 = (wedge)obj;
                // Wedges without a space length get no box; a stop wedge's box extends to the left
                // of its x by that length.
                if (!wedge0.isSpaceLenghtNull())
                {
                    decimal x = measureX + wedge0.defaultx;
                    if (wedge0.type == wedgetype.stop) x -= wedge0.spacelength;
                    // The Y offset is half the height, so the box is centred vertically on the
                    // wedge's defaulty.
                    return new RectF(x,
                        wedge0.defaulty + (decimal)musicXMLGraphicsCalculator.getLENGHT_CRESCENDO() / 2,
                        wedge0.spacelength,
                        (decimal)musicXMLGraphicsCalculator.getLENGHT_CRESCENDO(), wedge0);
                }
            }
            if (obj.GetType() == typeof(metronome))
            {
                metronome metronome0 = (metronome)obj;
                string textToDraw = musicXMLDataReader.getTempoDisplay(metronome0, musicFontCharacterFinder);
                float txtSize = getTextSize(textToDraw, (int)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS());

                // The .Value and the explicit casts require the metronome's default-x and
                // default-y to be set; a null value throws.
                return new RectF(measureX + (decimal)metronome0.defaultx,
                    (metronome0.defaulty + (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS()).Value,
                    (decimal)txtSize,
                    (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS(), metronome0);
            }
            if (obj.GetType() == typeof(dynamics))
            {
                dynamics dynamics0 = (dynamics)obj;
                string textDynamics = musicXMLDataReader.getDynamicsStr(dynamics0);
                float txtSize = getTextSize(textDynamics, (int)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS());
                // Dynamics use a fixed offset of 10 instead of their box height.
                return new RectF(measureX + dynamics0.defaultx,
                    dynamics0.defaulty + 10,
                    (decimal)txtSize,
                    (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS(), dynamics0);
            }
            if (obj.GetType() == typeof(pedal))
            {
                pedal pedal0 = (pedal)obj;
                string textValue = musicFontCharacterFinder.getCharacterPedal(pedal0.type);
                float txtSize = getTextSize(textValue, (int)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS());

                return new RectF(measureX + pedal0.defaultx,
                    pedal0.defaulty + (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS(),
                    (decimal)txtSize,
                    (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS(), pedal0);
            }
            if (obj.GetType() == typeof(octaveshift))
            {
                octaveshift octaveshift0 = (octaveshift)obj;
                if (!octaveshift0.isSpaceLenghtNull())
                {
                    decimal xO = measureX + octaveshift0.defaultx;
                    if (octaveshift0.type == updownstopcontinue.stop) xO -= octaveshift0.spacelength;
                    // An offset of 3 line lengths with a height of 6 centres the box on the octave
                    // shift's defaulty; a stop shift extends left by its space length.
                    return new RectF(xO,
                        octaveshift0.defaulty + (decimal)(3f * musicXMLGraphicsCalculator.getLENGHT_LINE_OCTAVE_SHIFT()),
                        octaveshift0.spacelength,
                        (decimal)(6f * musicXMLGraphicsCalculator.getLENGHT_LINE_OCTAVE_SHIFT()), octaveshift0);
                }
            }
            if (obj.GetType() == typeof(formattedtext))
            {
                formattedtext formattedtext0 = (formattedtext)obj;
                string txtObj = "";
                // A null Value is sized as empty text, which gives a zero-width box.
                if (formattedtext0.Value != null) txtObj = formattedtext0.Value;
                decimal txtLength = getTextSize(txtObj, (int)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS());

                decimal posx = formattedtext0.defaultx;
                // Right-justified text is shifted left by its whole width and centred text by
                // half; for example, a 7-letter word at font size 12 is 56 wide, so a centred one
                // at defaultx 100 starts at 72.
                if (formattedtext0.justify == leftcenterright.right) posx -= txtLength;
                if (formattedtext0.justify == leftcenterright.center) posx -= txtLength / 2;
                return new RectF(measureX + posx,
                    formattedtext0.defaulty + (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS(),
                    txtLength,
                    (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_WORDS(), formattedtext0);
            }
            if (obj.GetType() == typeof(harmony))
            {
                harmony harmony0 = (harmony)obj;
                string txtObj = musicXMLDataReader.getTextHarmony(harmony0);

                // Height is the larger of the frame length and the words font size, and width the
                // larger of the frame width and the text width at the harmony font size.
                float height = musicXMLDataReader.getFrameLenght(harmony0);
                height = Math.Max(height, musicXMLGraphicsCalculator.getFONT_SIZE_WORDS());
                float width = musicXMLDataReader.getFrameWidth(harmony0);
                width = Math.Max(width, getTextSize(txtObj, (int)musicXMLGraphicsCalculator.getFONT_SIZE_HARMONIC()));

                return new RectF(measureX + harmony0.defaultx,
                    harmony0.defaulty + (decimal)height,
                    (decimal)width,
                    (decimal)height, harmony0);
            }
            if (obj.GetType() == typeof(lyric))
            {
                lyric lyric0 = (lyric)obj;
                string txtObj = musicXMLDataReader.getLyricsText(lyric0);
                int txtLength = getTextSize(txtObj, (int)musicXMLGraphicsCalculator.getFONT_SIZE_LYRICS());

                return new RectF(measureX + lyric0.defaultx,
                    lyric0.defaulty + (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_LYRICS(),
                    (decimal)txtLength,
                    (decimal)musicXMLGraphicsCalculator.getFONT_SIZE_LYRICS(), lyric0);
            }
            // A note's box is one quarter-note width wide and 10 high, with Y at defaulty;
            // freeTextCollisions later replaces that Y with the note's extreme mark height.
            if (obj.GetType() == typeof(note))
            {
                note note0 = (note)obj;
                RectF rect = new RectF(measureX + note0.defaultx,
                    note0.defaulty,
                    (decimal)musicXMLGraphicsCalculator.getNEGRA_WIDTH(),
                    10, note0 );
                return rect;
            }
            return null;
        }
        private int getTextSize(string textValue, int fontSize)
        {
            // A rough width estimate with integer division: font size 12 gives 8 per character,
            // and font size 10 gives 20 / 3 = 6, so "ff" is 12 wide.
            return textValue.Length * (2 * fontSize / 3);
        }
    }

}
