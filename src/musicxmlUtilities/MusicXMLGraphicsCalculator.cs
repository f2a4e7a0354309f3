/*
 * Turns a parsed MusicXML score into drawing coordinates, written back into the score objects'
 * defaultx, defaulty and related fields. prepareGraphingData walks every showable part once: it
 * fixes note and sign heights, automatic accidentals and key signatures, and groups each part's
 * elements into MeasureRepresentation instants ordered by musical time. calculateGraphingData then
 * splits those measures into lines, assigns x positions, beams, ties, slurs, wedges, endings and
 * octave-shift spans, and stacks lines and pages vertically. updateMeasureNotes redoes the
 * horizontal pass for a range of measures. The passes share state held in fields
 * (measureRepresentations, page sizes, counters), so prepareGraphingData must run first.
 */
using WelteRix.utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelteRix.musicxmlUtilities
{
    /**
     * @class MusicXMLGraphicsCalculator
     * @brief Provides functions to calculate positions for notes, rests, and all the displayable signs.
     * @file MusicXMLGraphicsCalculator.cs
     */
    public class MusicXMLGraphicsCalculator
    {
        /*width separations*/
        private const double FACTOR_DISTANCE_END_MEASURE = 0.2; /**< Factor applied to the extra space left over at the end of a music line @brief Width factor*/

        /*width separations*/
        private const float SEPARATION_LINES_IN_STAFF = 10f; /**< Separation in pixels between each line of a Staff*/
        /// <summary>
        /// Used with StaffLinesCount to size a TAB staff: a six-line TAB spans (6 - 1) * 13 = 65
        /// pixels, against (5 - 1) * 10 = 40 for a five-line staff. calculateLyrics and
        /// calculateLineMeasuresYMusicDataPosition choose between the two spacings through
        /// part.IsTAB.
        /// </summary>
        private const float SEPARATION_LINES_IN_TAB = 13f; /**< Separation in pixels between each line of a TAB*/
        /// <summary>
        /// getMeasureWidth and calculateLineMeasuresXMusicDataPosition start the first instant of
        /// every measure at this x. assignX subtracts it again when it centres a whole-measure
        /// rest, and updateAttributes places repeated clefs at the same value, 17.
        /// </summary>
        private const float MEASURE_START_SEPARATION = 17f; /**< Pixels between the start of a measure and the first element*/
        /// <summary>
        /// Added once after the last instant in getMeasureWidth only; the stretched layout in
        /// calculateLineMeasuresXMusicDataPosition does not add it again.
        /// </summary>
        private const float MEASURE_END_SEPARATION = 5f; /**< Pixels between the end of a measure and the last element*/
        /// <summary>
        /// Part of each accidental column's cost in getInstatWidth, (width + 4) per stacked
        /// accidental, and of the clearance after key accidentals in updateXBarline.
        /// </summary>
        private const float NOTE_SEPARATION_ACCIDENTAL = 4f; /**< Pixels between an accidental and a note*/
        /// <summary>
        /// Besides an accidental's width, this is the step between key-signature accidentals in
        /// assignX, the per-accidental term of getKeyWidth, and how far left assignX moves dynamics
        /// and pedals from their instant.
        /// </summary>
        private const float ACCIDENTAL_WIDTH = 8f; /**< Accidental width in pixels*/
        /// <summary>
        /// getInstatWidth reserves CLEF_WIDTH + 17 = 42 for an instant holding a clef, and
        /// updateXBarline keeps a left barline at least clef x + 25 + 15 to the right of a
        /// line-start clef.
        /// </summary>
        private const float CLEF_WIDTH = 25f; /**< Clef width in pixels*/

        /*security areas*/
        private const float KEY_SEPARATION = 15f; /**< Area reserved for each key signature*/
        /// <summary>
        /// A time-signature instant is given TIME_WIDTH + TIME_MEASURE_SEPARATION = 37 pixels by
        /// getInstatWidth.
        /// </summary>
        private const float TIME_MEASURE_SEPARATION = 7f; /**< Separation between the time and the start of the measure*/
        private const float TIME_WIDTH = 30f; /**< Time signature width in pixels*/
        private const float NOTE_SEPARATION_DOT = 8f; /**< Separation in pixels between a note and it's duration dot*/
        /// <summary>
        /// Width of a note head. Heads in a second are pushed one full NEGRA_WIDTH sideways, dots
        /// start one NEGRA_WIDTH right of the rightmost head, and ties and slurs anchor at half of
        /// it (6.25).
        /// </summary>
        private const float NEGRA_WIDTH = 12.5f; /**< Negra width in pixels*/

        /*font sizes*/
        private const float FONT_SIZE_WORDS = 18f; /**< Word size in pixels*/
        /// <summary>
        /// The font sizes in this group are only handed out through the public getters at the end
        /// of the class; no layout step in this class reads them.
        /// </summary>
        private const float FONT_SIZE_DYMANICS = 30f; /**< Dynamic size in pixels*/
        private const float FONT_SIZE_PEDAL = 40f; /**< Pedal size in pixels*/
        private const float FONT_SIZE_HARMONIC = 10f; /**< Harmony size in pixels*/
        private const int FONT_SIZE_LYRICS = 16; /**< Lyrics size in pixels*/

        /*general separations and areas*/
        private const float MINIMUN_DISTANCE_BETWEEN_NOTES = 10f; /**< Minimun separation between to notes*/
        /// <summary>
        /// Base width of a note instant in getInstatWidth: 22.5 plus 8 per dot, so a dotted note
        /// needs 30.5; grace notes take 60 percent, 13.5.
        /// </summary>
        private float MINIMUN_NOTES_WIDTH = 22.5f; /**< Minimun width that a note will occupate*/
        /// <summary>
        /// Floor for getMeasureWidth: a measure whose content is narrower is still laid out 60
        /// pixels wide before stretching.
        /// </summary>
        private const float MINIMUN_MEASURE_LENGHT = 60f; /**< Minimun width of a measure*/

        /// <summary>
        /// Default x of a left barline inside its measure; updateXBarline only ever moves it
        /// further right.
        /// </summary>
        private const float SEPARATION_BARLINES = 7f;  /**< Separation between a barline and a note/clef/sign*/
        private const float SEPARATION_BALINES_DOTS = 4f;  /**< Separation between each dot of a barline*/

        /// <summary>
        /// Minimum clearance used for wedges and octave shifts above the staff, and the offset for
        /// their copies that continue on a new line.
        /// </summary>
        private const float SEPARATION_OBJECTS_STAFF = 30f; /**< Separation between a text or a sign to the staff*/
        /// <summary>
        /// Vertical step between successive lyric verses in calculateLyricsPos.
        /// </summary>
        private const float SEPARATION_LYRICS = 15f; /**< Separation between the lyrics and the staff*/

        /// <summary>
        /// Gap between successive duration dots in updateDots, counted from one head width past the
        /// rightmost head.
        /// </summary>
        private const float SEPARATION_DOTS = 5f; /**< Separation in pixels between each duration dot*/
        /// <summary>
        /// Stem length for regular notes (grace notes use 24, see getLENGHT_NOTES_VERTICAL_LINE).
        /// The same 40 is subtracted in the pitch-to-height formula of
        /// calculateYCoordinateNoteAccidental.
        /// </summary>
        private const float LENGHT_NOTES_VERTICAL_LINE = 40f; /**< Lenght of the vertical line in a note*/
        /// <summary>
        /// Also serves as the width of a double-flat accidental in getAccidentalWidth.
        /// </summary>
        private const float REST_WHOLE_WIDTH = 12f; /**< Rest semibreve width*/
        /// <summary>
        /// Caps the rise of a beam over its whole horizontal span in fillBeams: a beam spanning 40
        /// pixels may slope at most 10 / 40 = 0.25.
        /// </summary>
        private const float MAX_BEAM_DY = 10f; /**< Maximum inclination increase of the beams*/
        /// <summary>
        /// Length of forward and backward beam hooks; their end height follows the beam slope over
        /// this distance.
        /// </summary>
        private const float BEAM_HOOK_HORIZONTAL_LENGHT = 10f; /**< Beam hook horizontal lenght*/
        private const float BEAM_HOOK_VERTICAL_SEPARATION = 8f; /**< Beam hook vertical separation*/
        /// <summary>
        /// Multiplier for cue-size clefs in getClefSuperiorDesp and getClefInferiorDesp.
        /// </summary>
        private const float FACTOR_CLEF = 0.83f; /**< Clef size factor of grace note clefs*/
        /// <summary>
        /// Clearance added beyond the extreme note when wedges and octave shifts are lifted above
        /// or lowered below the notes of a line.
        /// </summary>
        private const float LENGHT_CRESCENDO = 20f; /**< Crescendo, diminuendo or octave shift lenght*/
        /// <summary>
        /// Per-character estimate used by getStartLeftMargin to reserve room for part names.
        /// </summary>
        private const int ESTIMATED_CHARACTER_LENGHT = 8; /**< Estimated character lenght*/
        /// <summary>
        /// Gap kept between note heads or stems and their ornaments, fermatas, articulations and
        /// technical marks in fillNoteData.
        /// </summary>
        private const int SEPARATION_NOTATIONS_NOTES = 15; /**< Separation between a note and a notation (ornament, fermata, articulation or technical)*/

        /*objects display data*/
        private const int MAX_MEASURES_IN_LINE = -1; /**< Maximum measures per line*/
        /// <summary>
        /// Only exposed through getLENGHT_LINE_OCTAVE_SHIFT.
        /// </summary>
        private const int LENGHT_LINE_OCTAVE_SHIFT = 5; /**< Octave shift line lenght*/

        /*collision attributes*/
        private List<scorepartwisePart> showableParts; /**< Parts to show in score.*/
        /// <summary>
        /// One entry per MeasureRepresentation, filled at the end of prepareGraphingData with the
        /// longest part content of that measure.
        /// </summary>
        private List<double> durationsMeasures; /**< Duration of every measure (from the start of to the end of their content)*/
        /// <summary>
        /// Rebuilt by saveTempos and kept sorted by measure index, then by position inside the
        /// measure; only tempos from the first part of the score go in.
        /// </summary>
        private List<direction> tempos; /**< List of all tempos parsed and added to the measureRepresentations*/
        /// <summary>
        /// Holds only time signatures as written in the score; the per-staff clones made for
        /// unnumbered times are not added.
        /// </summary>
        private List<time> times; /**< List of times*/
        /// <summary>
        /// Parallel to times: entry k is the measure index where times[k] was read.
        /// </summary>
        private List<int> measureNumberTimes; /**< Measure index of these times (in the same position as the times)*/
        /// <summary>
        /// Index j is measure j of the score. Within a representation, getMeasures()[i] is the
        /// measure of showable part i, as long as every showable part has measures; many later
        /// steps index by that order.
        /// </summary>
        private List<MeasureRepresentation> measureRepresentations; /**< List of measureRepresentations (measureData + missing elements duplicated)*/
        /// <summary>
        /// Filled by the data reader at the end of prepareGraphingData and only handed out by
        /// getMeasuresPlayOrder.
        /// </summary>
        private List<int> measuresPlayOrder; /**< Measures play order*/
        /// <summary>
        /// Set from the argument of prepareGraphingData, then replaced by fillAllignCredits with
        /// the page width of the defaults it creates, and set again by calculateGraphingData.
        /// </summary>
        private double pageWidth; /**< Current page width*/
        private double pageHeight; /**< Cuurent page height*/
        /// <summary>
        /// Y at which the current page begins; calculateLineMeasuresYMusicDataPosition moves it
        /// forward when a line starts a new page.
        /// </summary>
        private double yStartPage; /**< Y page start point (related to the score)*/
        /// <summary>
        /// Set by calculateGraphingData to the y after the last line plus 65.
        /// </summary>
        private double scoreHeight; /**< Score height*/
        /// <summary>
        /// Reset on each page break. A break is only allowed while this is above 0, so a line
        /// taller than a page still lands on the page it starts.
        /// </summary>
        private int linesInPage; /**< Lines in  that have been added to the page*/
        private int pageCount; /**< Total pages*/
        /// <summary>
        /// Decided per line and copied into the NewPage flag of that line's first part measure.
        /// </summary>
        private bool newPage; /**< New page*/
        /// <summary>
        /// When false, lines keep stacking downward and no page break is ever taken.
        /// </summary>
        private bool usePageDividers; /**< Go to next page when the line exceeds the active one*/

        private MusicXMLDataReader dataReader = new MusicXMLDataReader(); /**< Music XML data reader*/
        private MusicXMLDataWriter dataWriter = new MusicXMLDataWriter(); /**< Music XML data writer*/
        private MusicXMLMidiConversor musicXMLMidiConversor = new MusicXMLMidiConversor(); /**< Music XML midi conversor*/

        /**
         * Constructor.
         */
        public MusicXMLGraphicsCalculator()
        {

        }

        /**
         * Prepare score measures to get the graphing data.
         *
         * @param pieces Score part pieces that contain the score data.
         * @param showableParts Showable parts.
         * @param Width of the page the music will be displayed on
         */
        public void prepareGraphingData(scorepartwise scorePartwise1, List<scorepartwisePart> showableParts, double pageWidth)
        {
            /*add attributes*/
            measureRepresentations = new List<MeasureRepresentation>();
            // Single pass that builds every measure representation from scratch. For each showable
            // part in turn it walks measure j and places notes, clefs, keys, times, directions,
            // barlines and harmonies into measureRepresentations[j] at their start time, while
            // keys, clefs, octave shifts, hairpins, glissandos and tuplets are carried across
            // measure boundaries in per-part lists. Because each part appends one measure to every
            // representation, getMeasures()[i] is part i's measure. Must run before
            // calculateGraphingData or updateMeasureNotes.
            measureNumberTimes = new List<int>();
            times = new List<time>();
            durationsMeasures = new List<double>();
            // The width stored here does not last: fillAllignCredits reads the page size from the
            // defaults it writes into the score and overwrites both pageWidth and pageHeight.
            this.pageWidth = pageWidth;
            this.showableParts = showableParts;

            // Credits are aligned first and then fillCredits replaces the whole credit array with
            // generated credits, so alignment only touches the credits the score held on entry.
            fillAllignCredits(scorePartwise1);
            fillCredits(scorePartwise1);

            /*update note positions in the staff*/
            if (scorePartwise1.part != null)
            {
                // i is the part's index among showable parts and becomes the track stamped on
                // notes, metronomes, dynamics, wedges, pedals, harmonies and endings; later steps
                // index showableParts and getMeasures() with that track.
                for (int i= 0; i < showableParts.Count; i++) 
                {
                    scorepartwisePart part = showableParts[i];
                    // staffs starts at 1 and is only raised by a staves element in an attributes
                    // block. Since staves is read before keys and times of the same block, clones
                    // for unnumbered keys and times cover every staff when staves is in that block
                    // or an earlier one.
                    part.staffs = 1;

                    // IsTAB and StaffLinesCount are rebuilt per part, one entry per staff, and
                    // only calculateLinesStaff fills them when a clef arrives; until then the
                    // staffIndex check below skips the height calculation for notes.
                    part.IsTAB = new List<bool>();
                    part.StaffLinesCount = new List<int>();

                    // Every part is walked up to the largest measure count in the score, so
                    // shorter parts get padded with empty measures and all representations hold a
                    // measure for each part.
                    int measureNumberMax = dataReader.getMaxMeasureNumbers(scorePartwise1);
                    if (part.measure != null)
                    {
                        // These lists live for the whole part and carry state from one measure to
                        // the next: the active key and clef per staff, every clef change with its
                        // start time, and open octave shifts, hairpins, glissandos and tuplets
                        // waiting for their stop.
                        List<key> keys = new List<key>();
                        List<clef> clefs = new List<clef>();
                        List<clef> clefsReset = new List<clef>();
                        List<clef> clefsNewLine = new List<clef>();
                        List<double> clefsPositions = new List<double>();
                        List<octaveshift> octaveshifts = new List<octaveshift>();
                        List<wedge> hairpins = new List<wedge>();
                        List<glissando> glissandos = new List<glissando>();
                        List<tuplet> tuplets = new List<tuplet>();

                        // Starts from the fixed 480 of getDivisionsUsed and is replaced by any
                        // divisions value an attributes block specifies; only fillMusicXMLNoteType
                        // receives it.
                        double division = getDivisionsUsed();
                        for (int j = 0; j < measureNumberMax; j++)
                        {
                            // Snapshot of the clefs in force when the measure starts, handed to
                            // updateAttributes so they can be repeated when this measure opens a
                            // line. Each active clef is also appended again to clefsNewLine at
                            // position 0, so a clef from an earlier measure is found for notes at
                            // any time in this one.
                            clefsReset = new List<clef>();
                            foreach (clef clef in clefs)
                            {
                                clefsReset.Add(clef);
                                clefsNewLine.Add(clef);
                                clefsPositions.Add(0);
                            }

                            // Representations are shared across parts: the first part creates
                            // measure j and every later part adds its own measure to the same
                            // representation.
                            if (j >= measureRepresentations.Count)
                            {
                                measureRepresentations.Add(new MeasureRepresentation());
                            }
                            MeasureRepresentation measureRepresentation = measureRepresentations[j];

                            // A part shorter than the longest one gets an empty measure (an empty,
                            // non-null Items array) appended so index j exists; that measure still
                            // runs through the rest of the loop and gets new-line attributes.
                            List<scorepartwisePartMeasure> scorepartwisePartMeasures = new List<scorepartwisePartMeasure>(part.measure);
                            if (j >= scorepartwisePartMeasures.Count)
                            {
                                scorepartwisePartMeasure scorepartwisePartMeasure = new scorepartwisePartMeasure();
                                scorepartwisePartMeasure.Items = new object[0];
                                scorepartwisePartMeasures.Add(scorepartwisePartMeasure);
                                part.measure = scorepartwisePartMeasures.ToArray();
                            }
                            scorepartwisePartMeasure current = part.measure[j];
                            // Cleared here and again per line by resetExtraData, which fills it
                            // with repeated line-start attributes; wedge, octave-shift and ending
                            // continuations are added to it later.
                            current.MeasureExtraData = new List<object>();

                            measureRepresentation.getMeasures().Add(current);

                            // Time cursor. A note starts at duracionAcumulada while duracionNota
                            // holds its still-pending duration, so the current position is their
                            // sum. Example with 480 divisions: a quarter at 0 leaves 0 + 480; a
                            // backup of 480 gives -480 + 480 = 0; the next note commits the
                            // pending 480 and starts at 0 again. duracionAcumuladaMax keeps the
                            // furthest point reached, which becomes the measure duration.
                            double duracionAcumulada = 0;
                            double duracionNota = 0;
                            double duracionAcumuladaMax = 0;

                            // Holds per staff the only note seen so far; a second note on the same
                            // staff nulls the entry for good. Entries still set after the measure
                            // mark staves with a single note, and if that note is a rest it
                            // becomes a whole-measure rest.
                            List<note> noteMeasureLaters = new List<note>();
                            List<int> staffMeasureLaters = new List<int>();

                            // Clefs and keys this measure sets at its own start; updateAttributes
                            // leaves those staves out of the repeated line-start attributes.
                            List<key> keysCurrent = new List<key>();
                            List<clef> clefsCurrent = new List<clef>();
                            attributes atributesCurrent = null;
                            // Notes in this measure that received a printed accidental.
                            // fillAccidental compares a later note of the same pitch and staff
                            // with that accidental instead of the key; the list is new for every
                            // measure.
                            List<note> noteAccidentals = new List<note>();

                            if (current.Items != null)
                            {
                                for (int k = 0; k < current.Items.Length; k++)
                                {
                                    object obj = current.Items[k];
                                    // Each item type has its own block below; an item matching
                                    // none of them is skipped without moving the cursor.
                                    if (obj.GetType() == typeof(note))
                                    {
                                        /*place musicxml note*/
                                        note note = (note)obj;

                                        // Every note starts as not a whole-measure rest; only the
                                        // single-note check after the item loop can turn that on.
                                        note.setRestMeasure(yesno.no);

                                        // Notes without a type get one from fillMusicXMLNoteType
                                        // using the current division, so width, beam, stem and
                                        // rest-height rules that read note.type have a value.
                                        if (note.type == null)
                                        {
                                            dataWriter.fillMusicXMLNoteType(note, division, null);
                                        }

                                        // Chord notes share the start of the note before them, so
                                        // only a non-chord note commits the pending duration and
                                        // sets its own. A note without a duration leaves
                                        // duracionNota at 0, so the following note starts at the
                                        // same time.
                                        if (!note.hasChord())
                                        {
                                            duracionAcumulada += duracionNota;
                                            duracionNota = 0;
                                            if (note.getDuration().HasValue)
                                            {
                                                duracionNota = (double)note.getDuration().Value;
                                            }
                                        }
                                        // Chooses the key for the note's staff, falling back to
                                        // the first key in the list when no staff number matches;
                                        // stays null until some attributes block sets a key.
                                        key key = null;
                                        for (int l = 0; l < keys.Count; l++)
                                        {
                                            if (l == 0)
                                            {
                                                key = keys[l];
                                            }
                                            if (keys[l].getNumberInt() == note.getStaffN())
                                            {
                                                key = keys[l];
                                            }
                                        }

                                        // Among clefs for the note's staff, takes the first one
                                        // and then the last one listed whose start time is at or
                                        // before the note's start, so a clef change in mid-measure
                                        // only applies to notes after it.
                                        clef clef = null;
                                        for (int l = 0; l < clefsNewLine.Count; l++)
                                        {
                                            if (clefsNewLine[l].getNumberInt() == note.getStaffN())
                                            {
                                                if (clef == null)
                                                {
                                                    clef = clefsNewLine[l];
                                                }
                                                if (clefsPositions[l] <= duracionAcumulada)
                                                {
                                                    clef = clefsNewLine[l];
                                                }
                                            }
                                        }

                                        // Sums the transposition of every open octave shift on the
                                        // note's staff, each amount coming from
                                        // getOctaveShiftTrans; calculateYCoordinateNoteAccidental
                                        // subtracts the sum from the pitch before turning it into
                                        // a height.
                                        octaveshift octaveshift = null;
                                        int transOctave = 0;
                                        for (int l = 0; l < octaveshifts.Count; l++)
                                        {
                                            if (octaveshifts[l].staff == note.getStaffN())
                                            {
                                                octaveshift = octaveshifts[l];
                                                transOctave += dataReader.getOctaveShiftTrans(octaveshift);
                                            }
                                        }

                                        // Automatic accidentals are worked out only with a known
                                        // clef that is not TAB and a known key; notes met before
                                        // either keep whatever accidental they had.
                                        if (clef != null && clef.sign != clefsign.TAB && key != null)
                                        {
                                            fillAccidental(note, key, noteAccidentals);
                                        }

                                        // staffIndex is zero-based; a note on a staff that has no
                                        // StaffLinesCount entry yet (no clef seen for it) keeps
                                        // its existing default-y.
                                        int staffIndex = note.getStaffN() - 1;
                                        if (staffIndex >= 0 && staffIndex < part.StaffLinesCount.Count)
                                        {
                                            calculateYCoordinateNoteAccidental(note, clef, transOctave, part.StaffLinesCount[staffIndex]);
                                        }

                                        // Track is the showable-part index; insertObjectInList,
                                        // assignX and the beam, tie and slur steps group notes by
                                        // it.
                                        note.track = (short)i;

                                        // Marks the staff as used: the first note is recorded, any
                                        // later note on that staff nulls the slot so the staff no
                                        // longer qualifies for a whole-measure rest.
                                        bool isAdded = false;
                                        for (int l = 0; l < noteMeasureLaters.Count; l++)
                                        {
                                            if (staffMeasureLaters[l] == note.getStaffN())
                                            {
                                                isAdded = true;
                                                noteMeasureLaters[l] = null;
                                            }
                                        }
                                        if (!isAdded)
                                        {
                                            noteMeasureLaters.Add(note);
                                            staffMeasureLaters.Add(note.getStaffN());
                                        }
                                        // Pairs glissando and tuplet starts with their stops by
                                        // getNumberInt. The open lists outlive the measure, so a
                                        // span may close in a later measure; a stop links to every
                                        // open start with its number, both ways, and removes them.
                                        if (note.notations != null)
                                        {
                                            foreach (notations notation in note.notations)
                                            {
                                                if (notation.Items != null)
                                                {
                                                    foreach (object item in notation.Items)
                                                    {
                                                        if (item.GetType() == typeof(glissando))
                                                        {
                                                            glissando glissando = (glissando)item;
                                                            if (glissando.type.Equals(startstop.start))
                                                            {
                                                                glissandos.Add(glissando);
                                                            }
                                                            else
                                                            {
                                                                for (int index = 0; index < glissandos.Count; index++)
                                                                {
                                                                    glissando glissandoStart = glissandos[index];
                                                                    if (glissandoStart.getNumberInt() == glissando.getNumberInt())
                                                                    {
                                                                        glissando.otherGlissando = glissandoStart;
                                                                        glissandoStart.otherGlissando = glissando;
                                                                        glissandos.RemoveAt(index);
                                                                        // The decrement keeps the scan on the right entry
                                                                        // after RemoveAt shifts the rest of the list down.
                                                                        index--;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        if (item.GetType() == typeof(tuplet))
                                                        {
                                                            tuplet tuplet = (tuplet)item;
                                                            if (tuplet.type.Equals(startstop.start))
                                                            {
                                                                tuplets.Add(tuplet);
                                                            }
                                                            else
                                                            {
                                                                for (int index = 0; index < tuplets.Count; index++)
                                                                {
                                                                    tuplet tupletStart = tuplets[index];
                                                                    if (tupletStart.getNumberInt() == tuplet.getNumberInt())
                                                                    {
                                                                        tupletStart.otherTuplet = tuplet;
                                                                        tuplet.otherTuplet = tupletStart;
                                                                        tuplets.RemoveAt(index);
                                                                        index--;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Notes enter the instant of their own start time; chord
                                        // notes carry their base note's start and so join its
                                        // instant.
                                        insertObject(duracionAcumulada, note, measureRepresentation);
                                    }
                                    // An attributes block commits the pending duration first, so
                                    // its clefs, keys and times are placed at the moment the
                                    // preceding note ends.
                                    if (obj.GetType() == typeof(attributes))
                                    {
                                        duracionAcumulada += duracionNota;
                                        duracionNota = 0;

                                        attributes atributesCurrent1 = (attributes)obj;

                                        /*set division attribute*/
                                        if (atributesCurrent1.divisionsSpecified)
                                        {
                                            // Division only feeds fillMusicXMLNoteType; durations
                                            // are used as stored in the notes.
                                            division = (double)atributesCurrent1.divisions;
                                        }

                                        // staves sets how many staves the part has, and with it
                                        // how many key and time clones are made for unnumbered
                                        // keys and times below.
                                        if (atributesCurrent1.getStaves() != null)
                                        {
                                            part.staffs = atributesCurrent1.getStaves().Value;
                                        }
                                        if (atributesCurrent1.clef != null)
                                        {

                                            foreach (clef clef in atributesCurrent1.clef)
                                            {
                                                clefsNewLine.Add(clef);
                                                // The clef's start time within the measure, read by
                                                // the clef lookup for every later note of this
                                                // measure.
                                                clefsPositions.Add(duracionAcumulada + duracionNota);
                                                // Sets the clef's default-y from its line before it
                                                // is inserted (see calculateYClef).
                                                calculateYClef(clef);
                                                // clefs keeps one entry per staff number: a new clef
                                                // replaces the entry with the same number or is
                                                // appended.
                                                bool wasPreviousClef = false;
                                                for (int index = 0; index < clefs.Count; index++)
                                                {
                                                    if (clefs[index].getNumberInt() == clef.getNumberInt())
                                                    {
                                                        clefs[index] = clef;
                                                        wasPreviousClef = true;
                                                    }
                                                }
                                                if (!wasPreviousClef)
                                                {
                                                    clefs.Add(clef);
                                                }
                                                // After insertion, calculateLinesStaff records the
                                                // staff's TAB flag and line count, re-reading the
                                                // part's first measure each time.
                                                insertObject(duracionAcumulada + duracionNota, clef, measureRepresentation);

                                                /*calculate if Staff lines*/
                                                calculateLinesStaff(part, clef);
                                            }
                                            // Clefs at the very start of the measure (cursor at or
                                            // below 0) are recorded as set by this measure, so
                                            // updateAttributes will not repeat an older clef for
                                            // that staff.
                                            if (duracionAcumulada <= 0)
                                            {
                                                clefsCurrent.AddRange(atributesCurrent1.clef);
                                            }
                                        }
                                        if (atributesCurrent1.key != null)
                                        {
                                            key keyAux = null;
                                            // keyAtributed starts with the keys as written,
                                            // collects the clones, and then replaces the block's
                                            // key array.
                                            List<key> keyAtributed = new List<key>(atributesCurrent1.key);

                                            foreach (key key1 in atributesCurrent1.key)
                                            {
                                                // parseKey updates the shared keys list and computes
                                                // the accidentals to draw, including naturals
                                                // cancelling the key it replaces.
                                                parseKey(key1, keys, clefs, duracionAcumulada, measureRepresentation, current.Items);

                                                insertObject(duracionAcumulada + duracionNota, key1, measureRepresentation);

                                                // A key without a number applies to every staff: it
                                                // is renumbered 1 and cloned for staves 2 up to
                                                // staffs, each clone parsed and inserted like a
                                                // written key. Example: in a two-staff part one
                                                // unnumbered key ends up as keys numbered 1 and 2.
                                                // With several unnumbered keys only the last one is
                                                // cloned.
                                                if (key1.number == null)
                                                {
                                                    keyAux = key1;
                                                }
                                            }
                                            if (keyAux != null)
                                            {
                                                keyAux.number = "1";
                                                for (int l = 2; l <= part.staffs; l++)
                                                {
                                                    key key2 = (key)keyAux.Clone();
                                                    key2.number = l + "";
                                                    parseKey(key2, keys, clefs, duracionAcumulada, measureRepresentation, current.Items);
                                                    insertObject(duracionAcumulada + duracionNota, key2, measureRepresentation);
                                                    keyAtributed.Add(key2);
                                                }
                                            }
                                            atributesCurrent1.key = keyAtributed.ToArray();
                                            // keysCurrent records keys set by this measure, so
                                            // updateAttributes does not repeat an older key for
                                            // those staves.
                                            keysCurrent.AddRange(atributesCurrent1.key);
                                        }
                                        if (atributesCurrent1.time != null)
                                        {
                                            time timeAux = null;
                                            // Local list that shadows the times field: it gathers
                                            // the written times plus clones and replaces the
                                            // block's time array, while this.times and
                                            // measureNumberTimes receive only the written ones.
                                            List<time> times = new List<time>();

                                            foreach (time time in atributesCurrent1.time)
                                            {
                                                // A time whose isNullSymbol is true gets default-y
                                                // -10, any other -20; assignX also places the latter
                                                // 10 pixels further left.
                                                time.defaulty = -10;
                                                if (!time.isNullSymbol())
                                                {
                                                    time.defaulty = -20;

                                                }
                                                insertObject(duracionAcumulada + duracionNota, time, measureRepresentation);

                                                if (time.number == null)
                                                {
                                                    timeAux = time;
                                                }
                                                // Records the measure index next to each written
                                                // time, in step with this.times; the per-staff
                                                // clones below are not recorded.
                                                measureNumberTimes.Add(j);
                                                times.Add(time);
                                                this.times.Add(time);
                                            }
                                            // Unnumbered times are cloned for every further staff
                                            // the same way as keys, with the first renumbered 1.
                                            if (timeAux != null)
                                            {
                                                timeAux.number = "1";
                                                for (int l = 2; l <= part.staffs; l++)
                                                {
                                                    time time = (time)timeAux.Clone();
                                                    time.number = l + "";
                                                    times.Add(time);
                                                    insertObject(duracionAcumulada + duracionNota, time, measureRepresentation);
                                                }
                                            }
                                            atributesCurrent1.time = times.ToArray();
                                        }
                                    }
                                    if (obj.GetType() == typeof(direction))
                                    {
                                        // Directions commit the pending duration, so every sign
                                        // they hold is placed where the previous note ends.
                                        duracionAcumulada += duracionNota;
                                        duracionNota = 0;

                                        direction direction = (direction)obj;
                                        if (direction.directiontype != null)
                                        {
                                            metronome metronome = null;
                                            formattedtext text = null;
                                            foreach (directiontype directiontype in direction.directiontype)
                                            {
                                                // Placement defaults to below unless the direction
                                                // specifies it; dynamics can still override it with
                                                // their own placement.
                                                abovebelow placement = abovebelow.below;
                                                if (direction.placementSpecified)
                                                {
                                                    placement = direction.placement;
                                                }
                                                if (directiontype.ItemsElementName != null)
                                                {
                                                    for (int typeIndex = 0; typeIndex < directiontype.ItemsElementName.Length; typeIndex++)
                                                    {
                                                        ItemsChoiceType7 type = directiontype.ItemsElementName[typeIndex];
                                                        // Items and element names are parallel arrays;
                                                        // typeIndex reads the item that matches each element
                                                        // name.
                                                        if (type == ItemsChoiceType7.metronome)
                                                        {
                                                            metronome = (metronome)directiontype.Items[typeIndex];
                                                            metronome.track = (short)i;
                                                            metronome.staff = (short)direction.getStaffN();

                                                            // Metronome marks always start above the staff at
                                                            // 30, whatever the placement; updateFormattedText
                                                            // later snaps them again.
                                                            metronome.defaulty = 30;
                                                            insertObject(duracionAcumulada + duracionNota, metronome, measureRepresentation);
                                                            // A sound is created when absent so the computed
                                                            // tempo has a place to go. As a result every
                                                            // direction holding a metronome has a sound, which
                                                            // makes its words right-justified in the second
                                                            // pass.
                                                            if (direction.sound == null)
                                                            {
                                                                direction.sound = new sound();
                                                            }
                                                            if (metronome.Items != null)
                                                            {
                                                                // Tempo is only written when a per-minute value is
                                                                // read; otherwise tempoPerMinute stays -1. Beat unit
                                                                // defaults to quarter and each empty item counts one
                                                                // dot; getTempoFactor turns unit and dots into the
                                                                // multiplier applied to the per-minute value.
                                                                double tempoPerMinute = -1;
                                                                int numDots = 0;
                                                                notetypevalue beatUnit = notetypevalue.quarter;
                                                                foreach (object metronomeItem in metronome.Items)
                                                                {
                                                                    if (metronomeItem.GetType() == typeof(perminute))
                                                                    {
                                                                        perminute perMinute = (perminute)metronomeItem;
                                                                        if (perMinute.Value != null)
                                                                        {
                                                                            // Double.Parse reads the value with the invariant
                                                                            // culture, as MusicXML writes decimals with a point,
                                                                            // and throws on text it cannot read.
                                                                            tempoPerMinute = Double.Parse(perMinute.Value, System.Globalization.CultureInfo.InvariantCulture);
                                                                        }
                                                                    }
                                                                    if (metronomeItem.GetType() == typeof(notetypevalue))
                                                                    {
                                                                        beatUnit = (notetypevalue)metronomeItem;
                                                                    }
                                                                    if (metronomeItem.GetType() == typeof(empty))
                                                                    {
                                                                        numDots += 1;
                                                                    }
                                                                }
                                                                if (tempoPerMinute >= 0)
                                                                {
                                                                    direction.sound.tempo = (decimal)(tempoPerMinute * dataWriter.getTempoFactor(beatUnit, numDots));
                                                                }
                                                            }
                                                        }
                                                        if (type == ItemsChoiceType7.octaveshift)
                                                        {
                                                            octaveshift octaveshift = (octaveshift)directiontype.Items[typeIndex];
                                                            octaveshift.track = (short)i;
                                                            octaveshift.staff = (short)direction.getStaffN();
                                                            // A stop closes the first open shift with the same
                                                            // staff and number, copies that start's type into
                                                            // otherType and removes it, so it stops transposing
                                                            // later notes. Any other type is pushed as open.
                                                            if (octaveshift.type.Equals(updownstopcontinue.stop))
                                                            {
                                                                for (int index = 0; index < octaveshifts.Count; index++)
                                                                {
                                                                    if (octaveshifts[index].staff == direction.getStaffN() && octaveshift.getNumberInt() == octaveshifts[index].getNumberInt())
                                                                    {
                                                                        octaveshift.otherType = octaveshifts[index].type;
                                                                        octaveshifts.RemoveAt(index);
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                octaveshifts.Add(octaveshift);
                                                            }
                                                            // Above: default-y 30. Below: -getStaffLenght() - 30
                                                            // = -70. Dynamics, wedges, pedals and words use the
                                                            // same two heights.
                                                            if (placement.Equals(abovebelow.above))
                                                            {
                                                                octaveshift.defaulty = 30;
                                                            }
                                                            else
                                                            {
                                                                octaveshift.defaulty = (decimal)(-getStaffLenght() - 30);
                                                            }
                                                            insertObject(duracionAcumulada + duracionNota, octaveshift, measureRepresentation);
                                                        }
                                                        if (type == ItemsChoiceType7.dynamics)
                                                        {
                                                            dynamics dynamics = (dynamics)directiontype.Items[typeIndex];
                                                            dynamics.track = (short)i;
                                                            dynamics.staff = (short)direction.getStaffN();

                                                            // Dynamics keep their own placement when it is
                                                            // specified, overriding the direction's.
                                                            if (dynamics.placementSpecified)
                                                            {
                                                                placement = dynamics.placement;
                                                            }
                                                            if (placement.Equals(abovebelow.above))
                                                            {
                                                                dynamics.defaulty = 30;
                                                            }
                                                            else
                                                            {
                                                                dynamics.defaulty = (decimal)(-getStaffLenght() - 30);

                                                            }
                                                            insertObject(duracionAcumulada + duracionNota, dynamics, measureRepresentation);
                                                        }
                                                        if (type == ItemsChoiceType7.wedge)
                                                        {
                                                            wedge wedge = (wedge)directiontype.Items[typeIndex];
                                                            if (placement.Equals(abovebelow.above))
                                                            {
                                                                wedge.defaulty = 30;
                                                            }
                                                            else
                                                            {
                                                                wedge.defaulty = (decimal)(-getStaffLenght() - 30);
                                                            }
                                                            wedge.track = (short)i;
                                                            wedge.staff = (short)direction.getStaffN();
                                                            // The offset is kept on the wedge so assignX can
                                                            // move it right in proportion to the measure.
                                                            wedge.offset = direction.offset;
                                                            insertObject(duracionAcumulada + duracionNota, wedge, measureRepresentation);

                                                            // Crescendo and diminuendo open a hairpin; a stop
                                                            // copies the type of every open hairpin with its
                                                            // number into otherType and removes them. Wedges of
                                                            // other types are placed but not paired.
                                                            if (wedge.type.Equals(wedgetype.crescendo) || wedge.type.Equals(wedgetype.diminuendo))
                                                            {
                                                                hairpins.Add(wedge);
                                                            }
                                                            else if (wedge.type.Equals(wedgetype.stop))
                                                            {
                                                                /*search all the wedge starts in order to implement the divided parameters*/

                                                                for (int b = 0; b < hairpins.Count; b++)
                                                                {
                                                                    if (hairpins[b].getNumberInt() == wedge.getNumberInt())
                                                                    {
                                                                        wedge.otherType = hairpins[b].type;
                                                                        hairpins.RemoveAt(b);
                                                                        b--;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // Pedals follow the same placement rule and heights
                                                        // as dynamics, without their own placement override.
                                                        if (type == ItemsChoiceType7.pedal)
                                                        {
                                                            pedal pedal = (pedal)directiontype.Items[typeIndex];
                                                            pedal.track = (short)i;
                                                            pedal.staff = (short)direction.getStaffN();

                                                            if (placement.Equals(abovebelow.above))
                                                            {
                                                                pedal.defaulty = 30;
                                                            }
                                                            else
                                                            {
                                                                pedal.defaulty = (decimal)(-getStaffLenght() - 30);
                                                            }
                                                            insertObject(duracionAcumulada + duracionNota, pedal, measureRepresentation);
                                                        }
                                                    }
                                                }
                                            }
                                            // Words get a second pass over the same direction
                                            // types so the metronome found in the first pass is
                                            // known even when the words come before it in the
                                            // document.
                                            foreach (directiontype directiontype in direction.directiontype)
                                            {
                                                // Unlike the first pass, placement is read as stored
                                                // even when placementSpecified is false.
                                                abovebelow placement = direction.placement;
                                                if (directiontype.ItemsElementName != null)
                                                {
                                                    for (int typeIndex = 0; typeIndex < directiontype.ItemsElementName.Length; typeIndex++)
                                                    {
                                                        ItemsChoiceType7 type = directiontype.ItemsElementName[typeIndex];
                                                        if (type == ItemsChoiceType7.words)
                                                        {
                                                            text = (formattedtext)directiontype.Items[typeIndex];
                                                            text.track = (short)i;
                                                            text.staff = (short)direction.getStaffN();
                                                            // setFormattedText puts the words at 30 above the
                                                            // staff or -70 below it.
                                                            setFormattedText(text, placement.Equals(abovebelow.above));

                                                            // Words are left-justified unless the direction
                                                            // carries a sound, which includes every direction
                                                            // that held a metronome.
                                                            text.justify = leftcenterright.left;
                                                            if (direction.sound != null)
                                                            {
                                                                text.justify = leftcenterright.right;
                                                            }
                                                            // With a metronome present the words are not
                                                            // inserted as a separate object; after the loop they
                                                            // are attached to the metronome as its Words.
                                                            if (metronome == null)
                                                            {
                                                                insertObject(duracionAcumulada + duracionNota, text, measureRepresentation);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // When several words are read, only the last one is
                                            // attached.
                                            if (metronome != null && text != null)
                                            {
                                                metronome.Words = text;
                                            }
                                        }
                                    }
                                    if (obj.GetType() == typeof(sound))
                                    {
                                        // A standalone sound only commits the pending duration;
                                        // its tempo is handled later by saveTempos.
                                        duracionAcumulada += duracionNota;
                                        duracionNota = 0;
                                    }
                                    if (obj.GetType() == typeof(barline))
                                    {
                                        /*place barline*/
                                        measureRepresentation.getBarlines().Add((barline)obj);
                                        // Barlines are kept in a separate list per representation,
                                        // not in the timed instants; calculateBarlinesEndings
                                        // places them.
                                        barline barline = (barline)obj;

                                        // A repeat forces the bar style: backward repeats become
                                        // light-heavy and forward repeats heavy-light, replacing
                                        // any style read from the file.
                                        if (barline.repeat != null)
                                        {
                                            barstylecolor barstyleColor = new barstylecolor();

                                            if (barline.repeat.direction == backwardforward.backward)
                                            {
                                                barstyleColor.Value = barstyle.lightheavy;
                                            }
                                            else
                                            {
                                                barstyleColor.Value = barstyle.heavylight;
                                            }
                                            barline.barstyle = barstyleColor;
                                        }

                                        if (barline.ending != null)
                                        {
                                            // The ending gets the part index so updateEnding pairs
                                            // starts and stops within the same part.
                                            barline.ending.track = (short)i;
                                        }
                                    }
                                    if (obj.GetType() == typeof(backup))
                                    {
                                        /*go back*/
                                        backup backup = (backup)obj;
                                        // Moves the cursor back without touching the pending
                                        // duration; see the cursor example above.
                                        duracionAcumulada -= (double)backup.duration;
                                    }
                                    if (obj.GetType() == typeof(forward))
                                    {
                                        /*ahead*/
                                        forward forward = (forward)obj;
                                        // Forward also leaves the pending duration alone, so the
                                        // next note starts at forward end plus the previous note's
                                        // remaining duration.
                                        duracionAcumulada += (double)forward.duration;
                                    }
                                    if (obj.GetType() == typeof(harmony))
                                    {
                                        harmony harmony = (harmony)obj;
                                        harmony.track = (short)i;

                                        // Harmony symbols always go above the staff at 30.
                                        harmony.defaulty = 30;
                                        insertObject(duracionAcumulada + duracionNota, harmony, measureRepresentation);
                                    }
                                    // Tracks the furthest point of the cursor after every item,
                                    // including the pending duration of the last note.
                                    duracionAcumuladaMax = Math.Max(duracionAcumuladaMax, duracionAcumulada + duracionNota);
                                }
                                // atributesCurrent is still null here for every measure, so
                                // updateAttributes always builds a fresh attributes object with
                                // the clefs and keys to redraw if this measure opens a line.
                                atributesCurrent = updateAttributes(atributesCurrent, clefsReset, clefsCurrent, keys, keysCurrent, duracionAcumulada, measureRepresentation);

                                // The new-line data gets one attributes entry per part in part
                                // order; resetExtraData reads it back by the same index.
                                if (measureRepresentation.getNewLineMeasureData() != null)
                                {
                                    if (atributesCurrent == null)
                                    {
                                        atributesCurrent = new attributes();
                                    }
                                    measureRepresentation.getNewLineMeasureData().Add(atributesCurrent);
                                }

                                // Only staves whose slot survived the measure (exactly one note)
                                // are considered.
                                foreach (note noteLater in noteMeasureLaters)
                                {
                                    if (noteLater != null)
                                    {
                                        // A lone rest becomes a whole-measure rest: its type is
                                        // cleared and default-y set to -15, or -25 on staves with
                                        // fewer than 4 lines; assignX later centres it
                                        // horizontally.
                                        if (noteLater.isRest())
                                        {
                                            noteLater.setRestMeasure(yesno.yes);
                                            noteLater.type = null;
                                            noteLater.defaulty = -15;
                                            if (part.StaffLinesCount[noteLater.getStaffN() - 1] < 4)
                                            {
                                                noteLater.defaulty = -25;
                                            }
                                        }
                                    }
                                }
                                // Measure duration only ever grows, so it ends up as the longest
                                // part's content for this measure.
                                measureRepresentation.setMeasureDuration(Math.Max(measureRepresentation.getMeasureDuration(), duracionAcumuladaMax));
                            }
                        }
                    }

                }

                /*fill the durationsMeasures variable*/
                for (int i = 0; i < measureRepresentations.Count; i++)
                {
                    MeasureRepresentation measureRepresentation = measureRepresentations[i];
                    // durationsMeasures mirrors the representations one to one, in measure order.
                    durationsMeasures.Add(measureRepresentation.getMeasureDuration());
                }

                // saveTempos walks every part in the score, including parts that are not showable.
                saveTempos(scorePartwise1.part);
            }
            // Group symbols are prepared after the part loop because the automatic braces depend
            // on part.staffs, set while reading attributes.
            prepareGroupSymbols(scorePartwise1, showableParts);

            // The play order comes from the data reader; this class only stores and returns it.
            measuresPlayOrder = dataReader.getMeasuresPlayOrder(scorePartwise1, true);
        }

        private attributes updateAttributes(attributes attributesNewLine, List<clef> previousClefs, List<clef> currentClefs, List<key> previousKeys, List<key> currentKeys, double duracionAcumulada, MeasureRepresentation measureRepresentation)
        {
            // Builds the attributes a measure needs when it opens a line: copies of the clefs in
            // force at the measure start, at x 17 and full size, and clones of the active keys,
            // leaving out any staff whose clef or key the measure sets at its own start. A clef or
            // key of the measure without a number counts as covering every staff. A non-null
            // argument is returned unchanged.
            if (attributesNewLine == null)
            {
                attributesNewLine = new attributes();

                List<clef> clefListAux = new List<clef>();
                foreach (clef previousClef in previousClefs)
                {
                    clef clef = dataWriter.copyClef(previousClef);
                    // 17 equals MEASURE_START_SEPARATION, where the first instant of a measure
                    // begins.
                    clef.defaultx = 17;
                    clef.size = symbolsize.full;

                    bool hasClef = false;
                    foreach (clef currentClef in currentClefs)
                    {
                        // Any current clef without a number suppresses every repeated clef,
                        // because a missing number matches all staves here.
                        if (currentClef.number == null || currentClef.getNumberInt() == clef.getNumberInt())
                        {
                            hasClef = true;
                        }
                    }
                    if (!hasClef)
                    {
                        clefListAux.Add(clef);
                    }
                }
                attributesNewLine.clef = clefListAux.ToArray();

                List<key> keyListAux = new List<key>();
                foreach (key previousKey in previousKeys)
                {
                    bool hasKey = false;
                    foreach (key currentKey in currentKeys)
                    {
                        if (currentKey.number == null || currentKey.getNumberInt() == previousKey.getNumberInt())
                        {
                            hasKey = true;
                        }
                    }
                    if (!hasKey)
                    {
                        // Keys are cloned so the copy's accidentals can be computed without
                        // changing the key object drawn earlier.
                        keyListAux.Add((key)previousKey.Clone());
                    }
                }
                for (int i = 0; i < keyListAux.Count; i++)
                {
                    // parseKey puts the clone into previousKeys in place of the key with its
                    // number. The clone has the same fifths as the key it replaces, so
                    // fillAccidentalsKey adds no cancelling naturals, only the key's own signs.
                    // items is null, so previousClefs is not rescanned.
                    parseKey(keyListAux[i], previousKeys, previousClefs, duracionAcumulada, measureRepresentation, null);
                }
                attributesNewLine.key = keyListAux.ToArray();
            }
            return attributesNewLine;
        }

        /**
         * Calculate the lines to display in a Staff, given its clef.
         *
         * @param part Part where is found the Staff.
         * @param clef Clef where to extract the information about which lines Staff is in use.
         */
        private void calculateLinesStaff(scorepartwisePart part, clef clef)
        {
            // Grows IsTAB and StaffLinesCount until the clef's staff has an entry, then sets it.
            // Entries added while growing take the TAB flag and line count of the clef's own
            // staff, so a clef for staff 2 arriving first also fills staff 1 with those values
            // until a staff-1 clef overwrites them.
            bool isTAB = clef.sign == clefsign.TAB;
            int staff = clef.getNumberInt() - 1;
            while (staff >= part.IsTAB.Count)
            {
                part.IsTAB.Add(isTAB);
                part.StaffLinesCount.Add(getStaffLinesCount(part, clef.getNumberInt()));
            }
            part.IsTAB[staff] = isTAB;
            part.StaffLinesCount[staff] = getStaffLinesCount(part, clef.getNumberInt());
        }

        /**
         * Extracts the StaffLinesCount saved in the scorePartWise param given which Staff we are reading info.
         *
         * @param part Part to read Staff lines from.
         * @param staves Staff Nº to read.
         * @return Numbers of lines that the Staff has.
         */
        public int getStaffLinesCount(scorepartwisePart part, int staves)
        {
            // Only the part's first measure is searched, so staff-details in later measures never
            // change the count. The first staff-details whose number (default 1) equals staves
            // wins; values int.Parse cannot read are skipped by the empty catch. Without a match
            // the result is 5.
            if (part != null && part.measure != null && part.measure.Length > 0)
            {
                scorepartwisePartMeasure current = part.measure[0];
                if (current.Items != null)
                {
                    foreach (object obj in current.Items)
                    {
                        if (obj.GetType() == typeof(attributes))
                        {
                            attributes attributes = (attributes)obj;
                            if (attributes.staffdetails != null)
                            {
                                foreach (staffdetails staffdetails in attributes.staffdetails)
                                {
                                    if (staffdetails.stafflines != null)
                                    {
                                        try
                                        {
                                            int staffNumber = 1;
                                            if (staffdetails.number != null)
                                            {
                                                staffNumber = int.Parse(staffdetails.number);
                                            }
                                            int staffLinesCount = int.Parse(staffdetails.stafflines);
                                            if (staffNumber == staves)
                                            {
                                                return staffLinesCount;
                                            }
                                        }
                                        catch (Exception)
                                        {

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

        private void setFormattedText (formattedtext word, bool above)
        {
            // The two heights used by all directions here: 30 above the staff, or -(40 + 30) = -70
            // below it, where 40 comes from getStaffLenght.
            if (above)
            {
                word.defaulty = 30;
            } else
            {
                word.defaulty = (decimal)(-getStaffLenght () - 30);
            }
        }

        /**
         * Save the tempos from a musicxml score.
         *
         * @param parts And array containing the parts of a musicxml score.
         */
        private void saveTempos(scorepartwisePart[] parts)
        {
            // Rebuilds the tempo list from scratch. Only the first part of the score contributes
            // tempos; tempo directions and tempo sounds in every other part are removed from that
            // part's items. A standalone tempo sound is wrapped in a new direction that takes its
            // place, so all tempos share one shape. Each tempo records its measure index and
            // position, and insertTempo keeps the list sorted.
            tempos = new List<direction>();
            for (int i = 0; i < parts.Length; i++)
            {
                scorepartwisePart part = parts[i];
                if (part.measure != null)
                {
                    for (int j = 0; j < part.measure.Length; j++)
                    {
                        scorepartwisePartMeasure current = part.measure[j];
                        if (current.Items != null)
                        {
                            // Edits go to a copy of Items because the loop keeps reading the
                            // original array by k; the copy becomes the measure's Items
                            // afterwards.
                            List<Object> items = new List<object>(current.Items);
                            // removed counts the items dropped from the copy so far, turning an
                            // index k of the original array into k - removed in the copy.
                            int removed = 0;
                            // Unlike the cursor in prepareGraphingData, this one adds a non-chord
                            // note's duration at the note itself, so a tempo after a quarter note
                            // at the measure start gets position 480 with 480 divisions.
                            double durAcumulada = 0;
                            for (int k = 0; k < current.Items.Length; k++)
                            {

                                object obj = current.Items[k];
                                if (obj.GetType() == typeof(note))
                                {
                                    note note = (note)obj;

                                    if (note.getDuration().HasValue && !note.hasChord())
                                    {
                                        durAcumulada += (double)note.getDuration().Value;
                                    }
                                    // Unpitched notes are stamped with i, the index in the score's
                                    // full part array.
                                    if (note.getUnpitched() != null)
                                    {
                                        unpitched unpitched = note.getUnpitched();
                                        unpitched.track = i;
                                    }
                                }
                                if (obj.GetType() == typeof(backup))
                                {
                                    backup backup = (backup)obj;
                                    durAcumulada -= (double)backup.duration;
                                }
                                if (obj.GetType() == typeof(forward))
                                {
                                    forward forward = (forward)obj;
                                    durAcumulada += (double)forward.duration;
                                }
                                if (obj.GetType() == typeof(direction))
                                {
                                    direction direction = (direction)obj;
                                    if (direction.sound != null && direction.sound.tempoSpecified)
                                    {
                                        // measureN is what insertTempo orders by.
                                        direction.sound.measureN = j;
                                        if (i > 0)
                                        {
                                            // Removes the item from the copy. removed counts how
                                            // far the copy's indexes have moved down from the
                                            // original ones.
                                            items.RemoveAt(k - removed);
                                            removed++;
                                        }
                                        else
                                        {
                                            // Tempos of the first part are kept in the measure and
                                            // also listed, with the position reached at this item.
                                            insertTempo(direction, durAcumulada);
                                        }
                                    }
                                }
                                if (obj.GetType() == typeof(sound))
                                {
                                    sound sound = (sound)obj;
                                    if (sound.tempoSpecified)
                                    {
                                        // The sound is replaced in the copy, at the same adjusted
                                        // index, by a direction that holds it.
                                        direction dir = new direction();
                                        dir.sound = sound;
                                        sound.measureN = j;
                                        items.RemoveAt(k - removed);
                                        items.Insert(k - removed, dir);

                                        if (i > 0)
                                        {
                                            items.RemoveAt(k - removed);
                                            removed++;
                                        }
                                        else
                                        {
                                            insertTempo(dir, durAcumulada);
                                        }
                                    }
                                }
                            }
                            // Runs for every measure with items, even when nothing was removed, so
                            // Items is always the rebuilt array afterwards.
                            current.Items = items.ToArray();
                        }
                    }
                }
            }
        }

        /**
         * Insert a direction that contains a sound (tempo) in a temporal order in the tempos list.
         *
         * @param directionTempo Direction to insert.
         * @param durAcumulada Duration of the tempo instant.
         */
        private void insertTempo(direction directionTempo, double durAcumulada)
        {
            // Finds the insertion point in a list sorted by measure and then position: after every
            // tempo from an earlier measure and after same-measure tempos at or before this one.
            // Example: with tempos at (measure 0, 0), (2, 0) and (2, 960), a new one at (2, 480)
            // gets index 1, then 2, then stays 2, landing between the last two. An equal position
            // goes after the existing tempo.
            int index = 0;
            for (int i = 0; i < tempos.Count; i++)
            {
                if (tempos[i].sound.measureN == directionTempo.sound.measureN)
                {
                    if (durAcumulada >= tempos[i].sound.durAcumuladaInMeasure)
                    {
                        index = i + 1;
                    }
                    else
                    {
                        index = i;
                    }
                }
                else if (tempos[i].sound.measureN < directionTempo.sound.measureN)
                {
                    index = i + 1;
                }
            }
            // Stored so later insertions can compare positions within the same measure.
            directionTempo.sound.durAcumuladaInMeasure = durAcumulada;
            // A tempo without a metronome gets one, built from the tempo value with a quarter
            // beat, no dots and no parentheses flag, appended as an extra direction type so it can
            // be drawn.
            if (!dataReader.containsMetronome(directionTempo))
            {
                metronome metronome = dataWriter.createMetronome((double)directionTempo.sound.tempo, notetypevalue.quarter, 0, yesno.no);
                List<directiontype> directiontypes = new List<directiontype>();
                if (directionTempo.directiontype != null)
                {
                    directiontypes = new List<directiontype>(directionTempo.directiontype);
                }

                directiontype directiontype = new directiontype();

                List<object> itemsVal = new List<object>();
                List<ItemsChoiceType7> itemsType = new List<ItemsChoiceType7>();
                itemsVal.Add((object)metronome);
                itemsType.Add(ItemsChoiceType7.metronome);
                directiontype.Items = itemsVal.ToArray();
                directiontype.ItemsElementName = itemsType.ToArray();
                directiontypes.Add(directiontype);
                directionTempo.directiontype = directiontypes.ToArray();
            }
            tempos.Insert(index, directionTempo);
        }

        /**
         * Parse a key to the given imporatnt parameters (accidentals) and saved it to the key list
         *
         * @param key0 Key to parse.
         * @param previousKeys Previous key list.
         * @param previousClefs Previous clefs list.
         * @param duracionAcumulada Current accumulated duration.
         * @param measureRepresentation Current measure.
         */
        private void parseKey(key key, List<key> previousKeys, List<clef> previousClefs, double duracionAcumulada, MeasureRepresentation measureRepresentation, object[] items)
        {
            // With the measure's items given, clefs set at the very start of the measure are
            // merged into previousClefs first, so the key's accidentals are placed for the clef
            // that will precede them.
            if (items != null)
            {
                updatePreviousClefs(previousClefs, items);
            }

            bool exists = false;
            key previousKey = null;
            clef clefKey = null;
            // Replaces the key of the same staff in previousKeys, remembering the replaced one for
            // cancelling naturals, or appends the new key when the staff had none.
            for (int l = 0; l < previousKeys.Count; l++)
            {
                if (previousKeys[l].getNumberInt() == key.getNumberInt())
                {
                    previousKey = previousKeys[l];
                    previousKeys[l] = key;
                    exists = true;
                }
            }
            // The last clef listed for the key's staff decides the accidental heights; with none,
            // fillAccidentalsKey leaves the accidental list empty.
            for (int l = 0; l < previousClefs.Count; l++)
            {
                if (previousClefs[l].getNumberInt() == key.getNumberInt())
                {
                    clefKey = previousClefs[l];
                }
            }
            if (!exists)
            {
                previousKeys.Add(key);
            }
            fillAccidentalsKey(clefKey, previousKey, key);
        }

        /**
         * Update previous clefs given a set of items (notes, backup, forward i attributes)
         *
         * @param previousClefs Previous clefs list.
         * @param listItems Array of items.
         */
        private void updatePreviousClefs(List<clef> previousClefs, object[] listItems)
        {
            // Re-walks the measure from its start and only takes clefs from attributes met while
            // the cursor is exactly 0. Grace and chord notes do not move the cursor; backup and
            // forward do, so a clef after a backup to 0 still counts. Matching clefs replace the
            // entry with their number or are appended.
            decimal durAcumulada = 0;

            for (int i = 0; i < listItems.Length; i++)
            {
                object obj = listItems[i];
                if (obj.GetType() == typeof(note))
                {
                    note note = (note)obj;
                    if (!note.isGraceNote() && !note.hasChord())
                    {
                        if (note.getDuration().HasValue)
                        {
                            durAcumulada += note.getDuration().Value;
                        }
                    }
                }
                else if (obj.GetType() == typeof(backup))
                {
                    backup back = (backup)obj;
                    durAcumulada -= back.duration;
                }
                else if (obj.GetType() == typeof(forward))
                {
                    forward forw = (forward)obj;
                    durAcumulada += forw.duration;
                }
                else if (obj.GetType() == typeof(attributes))
                {
                    if (durAcumulada == 0)
                    {
                        attributes attributes = (attributes)obj;
                        if (attributes.clef != null)
                        {
                            foreach (clef clef in attributes.clef)
                            {
                                bool exists = false;
                                for (int l = 0; l < previousClefs.Count; l++)
                                {
                                    if (previousClefs[l].getNumberInt() == clef.getNumberInt())
                                    {
                                        exists = true;
                                        previousClefs[l] = clef;
                                    }
                                }
                                if (!exists)
                                {
                                    previousClefs.Add(clef);
                                }
                            }
                        }
                    }
                }
            }
        }

        /**
         * Prepare group symbols inside the scoreparwise param, to contain just the brace and square group symbols that
         * with the indexes of the parts to which they are applied. Update total with of the play order of the parts
         * added the max group symbol (brace) lenght, and update the defaultx parameter of the group symbols.
         *
         * @param scorePartwise Musicxml score data where is found the given group symbols param.
         * @param showableParts Showable parts.
         */
        private void prepareGroupSymbols(scorepartwise scorePartwise, List<scorepartwisePart> showableParts)
        {
            //Update group symbols
            if (scorePartwise.partlist != null && scorePartwise.partlist.Items != null)
            {
                //Get all the group symbols and associate them the parts
                int index = 0;
                // groupSymbols is rebuilt on every call from the part list.
                scorePartwise.groupSymbols = null;
                // A group is open from its start element to the stop with the same number; each
                // shown score-part met while it is open sets the group's start index (once) and
                // end index (every time).
                List<partgroup> partGroupStarted = new List<partgroup>();
                // Braces are held back here and appended after all other symbols.
                List<partgroup> bracesPart = new List<partgroup>();
                foreach (object obj in scorePartwise.partlist.Items)
                {
                    if (obj.GetType().Equals(typeof(scorepart)))
                    {
                        scorepart scorepart = (scorepart)obj;
                        // Hidden parts still advance index without joining any group, so indexes
                        // count every score-part in the list.
                        if (scorepart.show)
                        {
                            for (int i = 0; i < partGroupStarted.Count; i++)
                            {
                                if (partGroupStarted[i].groupsymbol.startIndex == null)
                                {
                                    partGroupStarted[i].groupsymbol.startIndex = index;
                                }
                                partGroupStarted[i].groupsymbol.endIndex = index;
                            }
                        }
                        index++;
                    }
                    else if (obj.GetType().Equals(typeof(partgroup)))
                    {
                        partgroup partGroup = (partgroup)obj;
                        if (partGroup.type.Equals(startstop.start))
                        {
                            // Groups without a group symbol are never recorded as open, so their
                            // stop matches nothing.
                            if (partGroup.groupsymbol != null)
                            {
                                partGroup.groupsymbol.startIndex = null;
                                partGroup.groupsymbol.endIndex = null;
                                // default-x starts as the symbol width (-20 for a brace, -5
                                // otherwise); calculateBeforeXCoordsGroupSymbols shifts it further
                                // left when symbols overlap.
                                partGroup.groupsymbol.defaultx = (decimal)getGroupSymbolWidth(partGroup.groupsymbol.Value);
                                partGroupStarted.Add(partGroup);
                            }
                        }
                        else if (partGroup.type.Equals(startstop.stop))
                        {
                            for (int i = 0; i < partGroupStarted.Count; i++)
                            {
                                // Groups with no number never match a stop and stay open to the
                                // end of the part list.
                                if (partGroupStarted[i].number != null && partGroup.number != null && partGroupStarted[i].number.Equals(partGroup.number))
                                {
                                    if (scorePartwise.groupSymbols == null)
                                    {
                                        scorePartwise.groupSymbols = new List<groupsymbol>();
                                    }
                                    // Non-brace symbols go into the list at once; braces wait in
                                    // bracesPart.
                                    if (!partGroupStarted[i].groupsymbol.Value.Equals(groupsymbolvalue.brace))
                                    {
                                        scorePartwise.groupSymbols.Add(partGroupStarted[i].groupsymbol);
                                    }
                                    else
                                    {
                                        bracesPart.Add(partGroupStarted[i]);
                                    }
                                    // A stop closes every open group with its number; the
                                    // decrement keeps the scan aligned after removal.
                                    partGroupStarted.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                    }
                }

                /*brace symbols are added last so they appear to the left of square symbols*/
                foreach (partgroup braceSymbol in bracesPart)
                {
                    // Appending braces last makes the overlap pass handle them after the squares
                    // already placed, which pushes them further left.
                    scorePartwise.groupSymbols.Add(braceSymbol.groupsymbol);
                }
                /*add group symbols that have not been found in the xml using a brace*/
                for (int i = 0; i < showableParts.Count; i++)
                {
                    // A two-staff showable part with no symbol starting at its index gets a
                    // one-part brace. Any symbol whose start index equals i counts, so a bracket
                    // starting at that part also suppresses the brace.
                    int staffs = showableParts[i].staffs;
                    if (staffs == 2)
                    {
                        bool exists = false;
                        if (scorePartwise.groupSymbols != null)
                        {
                            foreach (groupsymbol groupSymbol in scorePartwise.groupSymbols)
                            {
                                if (groupSymbol.startIndex != null && groupSymbol.startIndex == i)
                                {
                                    exists = true;
                                }
                            }
                        }
                        if (!exists)
                        {
                            groupsymbol groupSymbol = new groupsymbol();
                            groupSymbol.Value = groupsymbolvalue.brace;
                            groupSymbol.startIndex = i;
                            groupSymbol.endIndex = i;
                            groupSymbol.defaultx = (decimal)getGroupSymbolWidth(groupSymbol.Value);
                            if (scorePartwise.groupSymbols == null)
                            {
                                scorePartwise.groupSymbols = new List<groupsymbol>();
                            }
                            scorePartwise.groupSymbols.Add(groupSymbol);
                        }
                    }
                }
            }
            // Runs even when there is no part list, in which case groupSymbols keeps whatever it
            // held.
            calculateBeforeXCoordsGroupSymbols(scorePartwise);
        }

        /*get group symbol widths*/
        private double getGroupSymbolWidth(groupsymbolvalue groupSymbol)
        {
            /*get group symbol width*/
            if (groupSymbol.Equals(groupsymbolvalue.brace))
            {
                // Widths are negative; getMaxGroupSymbol negates the most negative default-x to
                // get the margin the symbols need.
                return (double)-20;
            }
            return (double)-5;
        }

        /**
         * Calculate before x coordinates added to the group symbols and update them for the order index of the song.
         *
         * @param scorePartwise Musicxml score reading.
         */
        private void calculateBeforeXCoordsGroupSymbols(scorepartwise scorePartwise)
        {
            // Places symbols one by one against those already placed. When a new symbol's part
            // range overlaps a placed one and does not clear it, it moves to the placed symbol's
            // default-x plus its own width minus 3. Example: a square at -5 placed first, then an
            // overlapping brace at -20: -20 < -5 - (-5) = 0, so the brace moves to -5 + (-20 - 3)
            // = -28.
            if (scorePartwise.groupSymbols != null)
            {
                List<groupsymbol> groupSymbolsOrder = new List<groupsymbol>();
                for (int i = 0; i < scorePartwise.groupSymbols.Count; i++)
                {
                    groupsymbol groupSymbol = scorePartwise.groupSymbols[i];
                    // nextGroupWidth keeps the symbol's initial width even after default-x moves,
                    // so each shift steps by that same amount.
                    float nextGroupWidth = (float)groupSymbol.defaultx;
                    for (int k = 0; k < groupSymbolsOrder.Count; k++)
                    {
                        // Symbols without both indexes never overlap anything and keep their width
                        // as default-x.
                        if ((groupSymbolsOrder[k].startIndex != null && groupSymbolsOrder[k].endIndex != null)
                            && (groupSymbol.startIndex != null && groupSymbol.endIndex != null)
                            && (groupSymbol.startIndex <= groupSymbolsOrder[k].endIndex
                            && groupSymbol.endIndex >= groupSymbolsOrder[k].startIndex))
                        {
                            double groupWidth = getGroupSymbolWidth(groupSymbolsOrder[k].Value);
                            if (groupSymbol.defaultx < groupSymbolsOrder[k].defaultx - (decimal)groupWidth)
                            {
                                groupSymbol.defaultx = groupSymbolsOrder[k].defaultx + (decimal)(nextGroupWidth - 3);
                            }
                        }
                    }
                    // Keeps groupSymbolsOrder sorted from the largest default-x, nearest the
                    // staff, to the smallest, which is the order the overlap checks walk.
                    insertGroupSymbol(groupSymbol, groupSymbolsOrder);
                }
            }
        }

        /**
         * Insert group symbol in the position it has to start (ordered by the ending position).
         *
         * @param groupSymbol Group symbol to insert.
         * @param groupSymbolsOrder Group symbols in which to insert ordered list.
         */
        private void insertGroupSymbol(groupsymbol groupSymbol, List<groupsymbol> groupSymbolsOrder)
        {
            // Inserts before the first symbol with a smaller default-x; equal values go after
            // those already present.
            bool added = false;
            for (int i = 0; i < groupSymbolsOrder.Count; i++)
            {
                if (groupSymbol.defaultx > groupSymbolsOrder[i].defaultx)
                {
                    groupSymbolsOrder.Insert(i, groupSymbol);
                    added = true;
                    break;
                }
            }
            if (!added)
            {
                groupSymbolsOrder.Add(groupSymbol);
            }
        }

        /**
         * Calculate a clef y coordinate according to its line and sign type.
         *
         * @param clef Clefto be calculated the y coordinate, given the line tag and sign tag.
         */
        private void calculateYClef(clef clef)
        {
            if (clef.line != null)
            {
                clef.defaulty = (decimal)(-10f * (5 - int.Parse(clef.line)));
            }
            if (clef.sign.Equals(clefsign.percussion))
            {
                clef.defaulty = -20.5m;
            }
        }

        /*COLLISIONS STUFF*/
        private void fillAllignCredits(scorepartwise scorePartwise)
        {
            // Writes fresh defaults into the score through dataWriter.createDefaults and takes the
            // page size from them, replacing the width passed to prepareGraphingData.
            scorePartwise.defaults = dataWriter.createDefaults();
            pageWidth = (double)scorePartwise.defaults.pagelayout.pagewidth;
            pageHeight = (double)scorePartwise.defaults.pagelayout.pageheight;

            if (pageWidth >= 0 && pageHeight >= 0)
            {
                if (scorePartwise.credit != null)
                {
                    foreach (credit credit in scorePartwise.credit)
                    {
                        if (credit.Items != null)
                        {
                            foreach (formattedtext formattedText in credit.Items)
                            {
                                // Credit text in the right half of the page is right-aligned, the
                                // rest left-aligned; text above half the page height is
                                // top-aligned, the rest bottom-aligned. Example: on a page 1200
                                // wide, a credit at x 700 becomes right-aligned. Every credit item
                                // is cast to formattedtext.
                                if ((double)formattedText.defaultx > pageWidth / 2)
                                {
                                    formattedText.halign = leftcenterright.right;
                                }
                                else
                                {
                                    formattedText.halign = leftcenterright.left;
                                }

                                if ((double)formattedText.defaulty > pageHeight / 2)
                                {
                                    formattedText.valign = valign.top;
                                }
                                else
                                {
                                    formattedText.valign = valign.bottom;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void fillCredits(scorepartwise scorePartwise)
        {
            // Replaces all credits with exactly five generated ones on page 1 (title, subtitle,
            // composer, lyricist, rights), built from the texts the data reader returns, and
            // clears work. Vertical positions are fixed values; horizontal ones are set by
            // updateXCoordinatesCredits.
            List<credit> creditsList = new List<credit>();
            /*add title on credits*/
            formattedtext titleF = dataReader.getTitle(scorePartwise);
            titleF.defaulty = 1511.77m;
            titleF.valign = valign.top;
            titleF.justify = leftcenterright.center;
            titleF.fontsize = 35;
            creditsList.Add(createCredit(titleF, "title"));

            /*add subtitle on credits*/
            formattedtext subtitle = dataReader.getSubTitle(scorePartwise);
            // The subtitle moves down 40 for each newline in the title: with one newline it sits
            // at 1596.77 - (140 + 40) = 1416.77.
            subtitle.defaulty = (decimal)(1596.77f - (140 + 40 * countNewLineOcurrences(titleF.Value)));
            subtitle.valign = valign.top;
            subtitle.justify = leftcenterright.center;
            subtitle.fontsize = 20;
            creditsList.Add(createCredit(subtitle, "subtitle"));

            /*add composer on credits*/
            formattedtext composer = dataReader.getComposer(scorePartwise);
            composer.defaulty = 1456.77m;
            composer.fontsize = 18;
            composer.valign = valign.top;
            composer.justify = leftcenterright.right;
            creditsList.Add(createCredit(composer, "composer"));

            /*add poet on credits*/
            formattedtext poet = dataReader.getPoet(scorePartwise);
            poet.defaulty = 1456.77m;
            poet.valign = valign.top;
            poet.justify = leftcenterright.left;
            poet.fontsize = 18;
            creditsList.Add(createCredit(poet, "lyricist"));

            /*add rights on credits*/
            formattedtext rights = dataReader.getRights(scorePartwise);
            rights.defaulty = 404.386m;
            rights.fontsize = 14;
            rights.valign = valign.bottom;
            rights.justify = leftcenterright.center;
            rights.fontsize = 18;
            creditsList.Add(createCredit(rights, "rights"));
            scorePartwise.credit = creditsList.ToArray();
            scorePartwise.work = null;

            // x positions depend on pageWidth, which fillAllignCredits has just taken from the
            // defaults.
            updateXCoordinatesCredits(scorePartwise);
        }

        private void updateXCoordinatesCredits(scorepartwise scorePartwise)
        {

            // Re-reads each credit through the data reader and sets x from the current pageWidth:
            // title, subtitle and rights at half the width, composer 60 from the right edge,
            // lyricist at 80. calculateGraphingData calls this again so the positions follow the
            // width given there.
            formattedtext title = dataReader.getTitle(scorePartwise);
            title.defaultx = (decimal)pageWidth / 2;

            formattedtext subtitle = dataReader.getSubTitle(scorePartwise);
            subtitle.defaultx = (decimal)pageWidth / 2;

            formattedtext composer = dataReader.getComposer(scorePartwise);
            composer.defaultx = (decimal)(pageWidth - 60); /*confort area + separation right*/

            formattedtext poet = dataReader.getPoet(scorePartwise);
            poet.defaultx = 80; /*confort area + separation left*/

            formattedtext rights = dataReader.getRights(scorePartwise);
            rights.defaultx = (decimal)(pageWidth / 2);
        }

        private int countNewLineOcurrences(string strVal)
        {
            // Returns 0 for a null string; only the newline character is counted, so text using
            // other line breaks counts as one line.
            int count = 0;
            if (strVal != null)
            {
                foreach (char character in strVal.ToCharArray())
                {
                    if (character == '\n')
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        private credit createCredit(formattedtext creditVal, string type)
        {
            // Every generated credit is on page 1 and carries one credit-type entry when a type is
            // given, plus its single text item.
            credit credit = new credit();
            credit.page = "1";
            if (type != null)
            {
                credit.credittype = new string[1];
                credit.credittype[0] = type;
            }
            credit.Items = new object[1];
            credit.Items[0] = creditVal;
            return credit;
        }

        /**
         * Fill the accidentals of a key, from the previous key and the clef selected.
         * @param clef Clef to look for the relative accidentals.
         * @param previousKey Previous key in use, so there can be sets represented in the new key.
         * @param newKey New key.
         */
        private void fillAccidentalsKey(clef clef, key previousKey, key newKey)
        {
            // A new list every time, so parsing the same key again does not pile up signs.
            newKey.açcidentals = new List<accidental>();
            // Without a clef the key gets no accidentals at all, and getKeyWidth then reserves no
            // room for it.
            if (clef != null)
            {
                // Cancelling naturals appear only when the old and new keys do not point in
                // opposite directions (product of fifths at least 0), one for each sign the new
                // key drops. From 3 sharps to 1 sharp: naturals at old positions 1 and 2. From 3
                // sharps to none: three naturals. From sharps to flats: none.
                if (previousKey != null && previousKey.getFifthsInt() * newKey.getFifthsInt() >= 0)
                {//disappear and reappear
                    float[] previousKeyDesps = getKeyPositions(clef, previousKey.getFifthsInt());
                    for (int i = Math.Abs(newKey.getFifthsInt()); i < Math.Abs(previousKey.getFifthsInt()); i++)
                    {
                        accidental accidental = new accidental();
                        accidental.Value = accidentalvalue.natural;
                        // getKeyPositions works in half-line units; multiplying by the 10-pixel
                        // line spacing and negating gives the default-y used here.
                        accidental.defaulty = (decimal)(-previousKeyDesps[i] * 10); //interline separation
                        newKey.açcidentals.Add(accidental);
                    }
                }
                float[] keyDesps = getKeyPositions(clef, newKey.getFifthsInt());
                for (int i = 0; i < Math.Abs(newKey.getFifthsInt()); i++)
                {
                    accidental accidental = new accidental();
                    // Positive fifths draw sharps, negative draw flats, one per unit of |fifths|,
                    // at the positions for the new key.
                    if (newKey.getFifthsInt() > 0)
                    {
                        accidental.Value = accidentalvalue.sharp;
                    }
                    else
                    {
                        accidental.Value = accidentalvalue.flat;
                    }
                    accidental.defaulty = (decimal)(-keyDesps[i] * 10); //interline separation

                    newKey.açcidentals.Add(accidental);
                }
            }
        }

        /**COORDENATES STUFF*/

        /**
         * Calculate the note tag y coordinate, given the clef and its lines information.
         * @param note Note that is going to be calculated the y coordinate.
         * @param clef Clef of the staff where is found the note.
         * @param transOctave Transpose factor in octaves. Used for diferenciate the written from the playable notes.
         * @param staffLinesCount Number of lines of the staff where is found the note.
         */
        public void calculateYCoordinateNoteAccidental(note note, clef clef, int transOctave, int staffLinesCount)
        {
            // Computes a note's default-y from its pitch, a rest's from its type, then copies the
            // result to the accidental.
            pitch pitch = note.getPitch();
            unpitched unpitched = note.getUnpitched();
            // Unpitched notes use their display step and octave in place of a pitch.
            if (pitch == null && unpitched != null)
            {
                pitch = new pitch();
                pitch.step = unpitched.displaystep;
                pitch.octave = unpitched.displayoctave;
            }
            if (pitch != null)
            {
                // The summed octave-shift transposition is removed so the note is drawn at its
                // written height.
                int pitchInt = dataWriter.getPitchInt(pitch) - transOctave;
                int clefNoteFirstLine = dataWriter.getClefNoteFirstLine(clef);

                //calcular interspacio
                float interspacio = pitchInt - clefNoteFirstLine;
                // Each step between the pitch and getClefNoteFirstLine is half the 10-pixel line
                // spacing, and the stem length 40 is subtracted. Example: 8 steps above that note
                // gives 10 * 8 / 2 - 40 = 0; the same note gives -40.
                float jump = (SEPARATION_LINES_IN_STAFF * interspacio) / 2f;
                double desp = jump - LENGHT_NOTES_VERTICAL_LINE;
                note.defaulty = (decimal)desp;

                /*only one line*/
                if (staffLinesCount == 1)
                {
                    // One-line staves put every pitch at -20 and three-line staves at 0, ignoring
                    // the computed height.
                    note.defaulty = -20;
                }
                /*only three lines*/
                if (staffLinesCount == 3)
                {
                    note.defaulty = 0;
                }
            }

            if (note.isRest())
            {
                // Rests default to -20, whole rests to -15, and 64th, 128th and 256th rests to
                // -30; this replaces any pitch-based value.
                double type = 20;
                if (note.type != null)
                {
                    notetypevalue noteType = note.type.Value;

                    if (noteType.Equals(notetypevalue.whole))
                    {
                        type = 15;
                    }
                    if (noteType.Equals(notetypevalue.Item64th) || noteType.Equals(notetypevalue.Item128th) || noteType.Equals(notetypevalue.Item256th))
                    {
                        type = 30;
                    }
                }
                note.defaulty = (decimal)(-type);
            }

            // The accidental sits level with its note head.
            if (note.accidental != null)
            {
                note.accidental.defaulty = note.defaulty;
            }
        }

        /**
         * Positions of the accidentals of a key signature for a given clef.
         *
         * @param clef Clef to calculate its y desp given its clef value.
         * @param fifths Which key is the current one.
         * @return Float array containing the y desp of each accidental.
         */
        private float[] getKeyPositions(clef clef, int fifths)
        {
            // Returns seven heights in half-line units, starting from 4. The clef's first-line
            // note is raised by getAddedToNoteFirstLine and every height lowered by half that
            // amount; each accidental then drops by half the number of steps from that raised note
            // up to its key step, counted modulo 7. Sharps read KEY_SIGNATURE_SHARPS from the
            // front, flats from the back.
            int[] keySignatureSharps = Constants.KEY_SIGNATURE_SHARPS;
            float[] positions = new float[] { 4f, 4f, 4f, 4f, 4f, 4f, 4f };
            int clefNoteInitLine = dataWriter.getClefNoteFirstLine(clef);

            int add = getAddedToNoteFirstLine(clefNoteInitLine, fifths);
            clefNoteInitLine += add;

            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] -= add * 0.5f;
            }


            int first = 0;
            int last = keySignatureSharps.Length - 1;
            if (fifths < 0)
            {
                // For flats i runs from -last to 0, so Math.Abs(i) walks the table from its last
                // entry to its first.
                first = -last;
                last = 0;
            }
            int index = 0;
            for (int i = first; i <= last; i++)
            {
                int position = Math.Abs(i);
                // Adding 7 before the modulo keeps the step count between 0 and 6 even when the
                // key step is below the raised note.
                positions[index] -= 0.5f * ((keySignatureSharps[position] + 7 - (clefNoteInitLine % 7)) % 7);
                index++;
            }
            return positions;
        }

        /**
         * Key clef accidental set desp.
         *
         * @param noteFirstLine Init number of line.
         * @param fifths Which key is the current one.
         * @return Lines added to the note of the first line.
         */
        private int getAddedToNoteFirstLine(int noteFirstLine, int fifths)
        {
            // Looks up an offset by the clef note's place within the octave (modulo 7), with one
            // table for sharps or no key and another for flats. Keys of seven or more signs, or a
            // negative remainder, fall back to 2.
            int currentNote = noteFirstLine % 7;
            if (Math.Abs(fifths) < 7)
            {
                if (fifths >= 0)
                {
                    int[] steps = new int[] { 3, 2, 3, 2, 1, 2, 3 };
                    if (currentNote >= 0 && currentNote < steps.Length)
                    {
                        return steps[currentNote];
                    }
                }
                else
                {
                    int[] steps = new int[] { 0, 2, 1, 0, -1, 2, 1 };
                    if (currentNote >= 0 && currentNote < steps.Length)
                    {
                        return steps[currentNote];
                    }
                }
            }
            return 2;
        }

        /**
         * Calculate a measure data given its instants.
         *
         * @param measureData Measure that is going to be calculated.
         * @return Measure width calculated.
         */
        private double getMeasureWidth(MeasureRepresentation measureRepresentation, bool newLine)
        {
            // Natural width of a measure before stretching: instants start at 17, each adds its
            // getInstatWidth, 5 is added at the end, and the result is floored at 60. Example:
            // instants 30 and 42 wide give 17 + 30 + 42 + 5 = 94. With newLine, the clefs and keys
            // repeated at a line start are included.
            List<object> data = getMeasureDataWithNewLineData(measureRepresentation, newLine);

            List<List<object>> measureData = (List<List<object>>)data[0];
            double xStartInstant = MEASURE_START_SEPARATION;
            for (int i = 0; i < measureData.Count; i++)
            {
                // assignX runs first because it may change rest heights in multi-voice measures,
                // which getInstatWidth compares. It receives the start x as measure width here, so
                // whole-measure rest positions from this trial are replaced in
                // calculateLineMeasuresXMusicDataPosition.
                assignX(measureData[i], xStartInstant, xStartInstant, measureRepresentation.getMeasureDuration(), measureData);
                double instantWidth = getInstatWidth(measureData[i]);
                xStartInstant += instantWidth;
            }
            xStartInstant += MEASURE_END_SEPARATION;

            return Math.Max(MINIMUN_MEASURE_LENGHT, xStartInstant);
        }

        /**
         * Calculate the maximum width for the notes in a measure instant.
         *
         * @param data Measure instant to calculate the width.
         * @return Measure data instant width.
         */
        private double getInstatWidth(List<object> data)
        {
            // Width of one instant: the widest single object, plus once the deepest accidental
            // stack. Clefs take 42, times 37, keys getKeyWidth; notes take their base width, more
            // when a head lies within 5 pixels of the previous note on the same track (assignX
            // shifts such heads sideways), and lyrics may widen them further.
            double max = 0;
            double previousX = -1000;
            double track = 0;

            // Accidentals stack in columns: a new accidental within 30 pixels vertically of the
            // first of the current stack on the same track adds a column, otherwise a stack
            // starts. Each column costs accidental width + 4; two sharps close together need (8 +
            // 4) * 2 = 24.
            double maxAccidentalDesp = 0;
            int currentAccidentalDesp = 0;
            double previousXAccidental = -1000;
            foreach (object obj in data)
            {
                Type type = obj.GetType();
                double margin = 0;
                if (type == typeof(note))
                {
                    /*size according to characters*/
                    note note = (note)obj;
                    int numDots = 0;
                    if (note.dot != null)
                    {
                        numDots = note.dot.Length;
                    }
                    // A note with two dots needs 22.5 + 16 = 38.5; a grace note ignores dots and
                    // takes 13.5.
                    margin = MINIMUN_NOTES_WIDTH + numDots * 8;
                    if (note.isGraceNote())
                    {
                        margin = MINIMUN_NOTES_WIDTH * 0.6;
                    }
                    if (track != note.track)
                    {
                        currentAccidentalDesp = 0;
                    }
                    double supportType = (double)note.defaulty;
                    double difY = supportType - previousX;
                    // A head in a second with the previous one is drawn one head width aside, so
                    // the instant grows by 12.5.
                    if (Math.Abs(difY) <= 5 && track == note.track)
                    {
                        margin += 12.5;
                    }


                    if (note.accidental != null)
                    {
                        double currentAccidentalDiff = Math.Abs(previousXAccidental - supportType);
                        if (currentAccidentalDiff < 30 && track == note.track)
                        {
                            currentAccidentalDesp++;
                        }
                        else
                        {
                            currentAccidentalDesp = 1;
                            previousXAccidental = (double)note.defaulty;
                        }
                        double accidentalDesp = (getAccidentalWidth(note.accidental) + NOTE_SEPARATION_ACCIDENTAL) * currentAccidentalDesp;

                        maxAccidentalDesp = Math.Max(accidentalDesp, maxAccidentalDesp);
                    }

                    previousX = supportType;
                    track = note.track;
                    // The note needs at least the width of its longest lyric.
                    margin = Math.Max(getLyricsWidth(note), margin);
                }
                if (type == typeof(clef))
                {
                    margin = CLEF_WIDTH + 17;
                }
                if (type == typeof(time))
                {
                    margin = TIME_WIDTH + TIME_MEASURE_SEPARATION;
                }
                // A key whose accidentals were never computed keeps margin 0 and takes no room.
                if (type == typeof(key))
                {
                    key key = (key)obj;
                    if (key.açcidentals != null)
                    {
                        margin = getKeyWidth(key);
                    }
                }
                max = Math.Max(max, margin);
            }
            // The accidental stack is added once for the whole instant, not per note.
            max += maxAccidentalDesp;
            return max;
        }

        /**
         * Calculate the key width, given the number of accidentals.
         *
         * @param key Key object.
         * @return Key width.
         */
        private float getKeyWidth(key key)
        {
            // 15 + 8 per accidental + 11.25: three accidentals give 15 + 24 + 11.25 = 50.25; a key
            // with no accidentals takes no space.
            if (key.açcidentals.Count > 0)
            {
                return KEY_SEPARATION + key.açcidentals.Count * ACCIDENTAL_WIDTH + 11.25f;
            }
            return 0;
        }

        /**
         * Get the width for the given accidental.
         *
         * @param accidental Accidental object to calculate the width of.
         * @return Given accidental width.
         */
        private float getAccidentalWidth(accidental accidental)
        {
            // Double flats are wider, using the value 12 of REST_WHOLE_WIDTH; every other
            // accidental, and one with no value, is 8.
            if (!accidental.isAccidentalValueNull())
            {
                if (accidental.Value.Equals(accidentalvalue.flatflat))
                {
                    return REST_WHOLE_WIDTH;
                }
            }
            return ACCIDENTAL_WIDTH;
        }

        /**
         * Calculate the lyrics lenght from a note.
         *
         * @param note Note object to calculate the lenght of.
         * @return Given note lyrics lenght.
         */
        private int getLyricsWidth(note note)
        {
            // Estimates 12 pixels per character of the longest text over all verses, with 2 extra
            // characters when isSylabicBeguinMiddle is true for the verse: 'la' then needs (2 + 2)
            // * 12 = 48.
            int width = 0;
            if (note.lyric != null)
            {
                foreach (lyric lyric in note.lyric)
                {
                    if (lyric.Items != null)
                    {
                        foreach (object obj in lyric.Items)
                        {
                            if (obj.GetType() == typeof(textelementdata))
                            {
                                textelementdata textElem = (textelementdata)obj;
                                if (textElem.Value != null)
                                {
                                    int currentLenght = textElem.Value.Length;
                                    if (dataReader.isSylabicBeguinMiddle(lyric))
                                    {
                                        currentLenght += 2;
                                    }
                                    width = Math.Max(currentLenght * 12, width);
                                }
                            }
                        }
                    }
                }
            }
            return width;
        }

        /**
         * Insert a notation by its instant and instant x coordinate in the measureData param.
         * If it has the x coordinate of a current instant, the notation will be inserted in the
         * list that corresponds for at the end of the instant insertion (inserting the notations
         * in a hierarchical order).
         *
         * @param measureRepresentation Measure to add the notation.
         * @param duracionAcumulada Notation instant.
         * @param notationObj Notation to add to the measure.
         */
        private void insertObject(double duracionAcumulada, object notationObj, MeasureRepresentation measureRepresentation)
        {
            // measureData is a list of instants, each a list of objects drawn at one x;
            // duracionesAcumuladas holds each instant's start time at the same index, in ascending
            // order. The object joins an existing instant at its time when that instant starts
            // with an object of the same type, subject to the grace rules below; otherwise a new
            // instant is inserted. The rules put clefs before keys and times, keys before times,
            // and non-notes before notes at the same time.
            List<double> duracionesAcumuladas = measureRepresentation.getDuracionesAcumuladas();
            List<List<object>> measureData = measureRepresentation.getMeasureData();

            int index = 0;
            int positionToInsert = -1;
            for (int h = 0; h < duracionesAcumuladas.Count; h++)
            {
                double duracionAcumuladaMeasure = duracionesAcumuladas[h];

                // The scan stops at the first instant that starts later; the new instant, if any,
                // goes before it.
                if (duracionAcumuladaMeasure > duracionAcumulada)
                {
                    break;
                }
                // By default a new instant goes after every instant whose time is not later.
                index = h + 1;

                if (duracionAcumuladaMeasure == duracionAcumulada && measureData[h].Count > 0)
                {
                    object currentObj = measureData[h][0];
                    if (currentObj.GetType() == notationObj.GetType())
                    {
                        bool add = true;
                        if (currentObj.GetType() == typeof(note))
                        {
                            note noteCurrent = (note)currentObj;
                            note noteAdd = (note)notationObj;
                            // A grace note joins a grace instant unless that instant already has a
                            // grace note of the same track and staff, in which case the scan goes
                            // on and a new instant follows. Meeting a regular-note instant, a
                            // grace note takes that index so its new instant comes before the
                            // regular notes, unless a later instant at the same time moves the
                            // index again. A regular note never joins a grace instant.
                            if (noteAdd.isGraceNote())
                            {
                                if (noteCurrent.isGraceNote())
                                {
                                    foreach (object obj2 in measureData[h])
                                    {
                                        note noteInList = (note)obj2;
                                        if (noteInList.track == noteAdd.track && noteInList.getStaffN() == noteAdd.getStaffN())
                                        {
                                            add = false;
                                        }
                                    }
                                }
                                else
                                {
                                    add = false;
                                    index = h;
                                }
                            }
                            else if (noteCurrent.isGraceNote())
                            {
                                add = false;
                            }
                        }
                        if (!add)
                        {
                            continue;
                        }
                        // Joining: positionToInsert names the existing instant and index -1 stops
                        // a new one being created.
                        positionToInsert = h;
                        index = -1;
                        break;
                    }
                    else if (currentObj.GetType() == typeof(note))
                    {
                        // A non-note object arriving at a time whose instant holds notes gets a
                        // new instant just before the notes.
                        index = h;
                        break;
                    }
                    else if (currentObj.GetType() == typeof(key))
                    {
                        // A clef arriving where a key instant stands goes before it; against a
                        // time instant both clefs and keys go before.
                        if (notationObj.GetType() == typeof(clef))
                        {
                            index = h;
                            break;
                        }
                    }
                    else if (currentObj.GetType() == typeof(time))
                    {
                        if (notationObj.GetType() == typeof(clef) || notationObj.GetType() == typeof(key))
                        {
                            index = h;
                            break;
                        }
                    }
                }
            }
            // A new empty instant and its start time are inserted together so the two lists stay
            // parallel.
            if (index >= 0)
            {
                duracionesAcumuladas.Insert(index, duracionAcumulada);
                measureData.Insert(index, new List<object>());
                positionToInsert = index;
            }
            if (positionToInsert >= 0)
            {
                insertObjectInList(measureData[positionToInsert], notationObj);
            }
        }

        /**
         * Insert a given object in a inside a list that contains musicxml elements, following a hierarchical order.
         *
         * @param list List where to insert object.
         * @param objToInsert Object to insert.
         */
        private void insertObjectInList(List<object> list, object objToInsert)
        {
            // Notes are ordered by track, then staff, then voice; within the same track, staff and
            // voice a note goes before the first one whose height it is not below, giving
            // descending default-y. Example: heads at -10 and -30, a new head at -20 goes between
            // them. Other objects are appended. Every entry is cast to note, so an instant with
            // notes must hold only notes.
            bool added = false;
            if (objToInsert.GetType() == typeof(note))
            {
                note note1 = (note)objToInsert;
                for (int k = 0; k < list.Count; k++)
                {
                    note noteK = (note)list[k];
                    double defaultyNoteK = (double)noteK.defaulty;
                    double defaultyNote1 = (double)note1.defaulty;
                    if (note1.track < noteK.track)
                    {
                        list.Insert(k, objToInsert);
                        added = true;
                        break;
                    }
                    else if (note1.track == noteK.track)
                    {
                        if (note1.getStaffN() < noteK.getStaffN())
                        {
                            list.Insert(k, objToInsert);
                            added = true;
                            break;
                        }
                        else if (note1.getStaffN() == noteK.getStaffN() && note1.getVoice() < noteK.getVoice())
                        {
                            list.Insert(k, objToInsert);
                            added = true;
                            break;
                        }
                    }
                    if (defaultyNote1 >= defaultyNoteK && note1.track == noteK.track && note1.getVoice() == noteK.getVoice() && note1.getStaffN() == noteK.getStaffN())
                    {
                        list.Insert(k, objToInsert);
                        added = true;
                        break;
                    }
                }
            }
            if (!added)
            {
                list.Add(objToInsert);
            }
        }

        /**
         * Calculate graphing data about multiple measures with two indexs that delimit the measures we want
         * to calculate.
         *
         * @param scorePartwise Score data were the measures are found.
         * @param showableParts Showable parts of the score.
         * @param pageWidth Width of the page the score will be shown at.
         * @param pageHeight Height of the page the score will be shown at.
         * @param usePageDividers Go to new page if there is no space left in the score.
         */
        public void calculateGraphingData(scorepartwise scorePartwise, List<scorepartwisePart> showableParts, double pageWidth, double pageHeight, bool usePageDividers)
        {
            // Second pass over the representations built by prepareGraphingData. It resets paging
            // state, splits measures into lines, and runs fixed per-line steps: extremes, widths,
            // clef sizes and x positions first, because lyrics, beams, wedges, slurs, octave
            // shifts, endings, breath marks, ties and texts all read the x values; the vertical
            // pass comes last since it needs the extremes and returns where the next line starts.
            this.pageWidth = pageWidth;
            this.pageHeight = pageHeight;
            this.usePageDividers = usePageDividers;
            // Paging starts on a new page with no lines placed and pageCount 0.
            yStartPage = 0;
            linesInPage = 0;
            pageCount = 0;
            newPage = true;
            // Credits are re-centred on the page width given here, which may differ from the one
            // used in prepareGraphingData.
            updateXCoordinatesCredits(scorePartwise);

            /*divide the measures representations readed into musicxml into lines to display in score*/
            List<List<MeasureRepresentation>> measureRepresentationsInLine = getMeasureRepresentationsDividedByLines(scorePartwise);

            /*get measures and update each x parameter given all the measures and their contents*/
            List<wedge> wedges = new List<wedge>();
            // These lists outlive a single line: a wedge, slur, octave shift or ending left open
            // at the end of one line is picked up by the next line's call, together with the x of
            // the measure where it started.
            List<double> wedgesMeasure = new List<double>();
            List<slur> noteSlurs = new List<slur>();
            List<note> noteSlursStaves = new List<note>();
            List<octaveshift> octaveShifts = new List<octaveshift>();
            List<double> octaveShiftsMeasure = new List<double>();
            List<ending> endings = new List<ending>();
            List<double> endingsMeasure = new List<double>();
            /*line margenes*/
            double xMeasureStart = getStartLeftMargin(scorePartwise);
            // The first line starts after the room for part names and group symbols; every line
            // stops 60 short of the right page edge. Example: page 1000 wide with a 135 margin
            // leaves 805.
            double lineWidth = pageWidth - xMeasureStart - 60;
            // First line's y; each line's vertical pass returns the y for the next one.
            double yMeasure = 200f;

            for (int i = 0; i < measureRepresentationsInLine.Count; i++)
            {
                // Extremes are read from note heights before any step below changes them.
                List<List<List<float>>> extremeNotes = getExtremeNotes(measureRepresentationsInLine[i]);

                // Only the last line may have its stretch capped (see
                // getDistanceToAddToEachMeasureToFillLine).
                bool isLastLine = measureRepresentationsInLine.Count == i + 1;
                double longitudeInLine = getLongitudeLine(measureRepresentationsInLine[i]);

                // Must run before wedges, octave shifts and endings, which add their continuation
                // objects to MeasureExtraData that this step clears.
                resetExtraData(measureRepresentationsInLine[i]);
                // Clef sizes are set before x positions, though nothing in the x pass reads them.
                calculateClefsSize(measureRepresentationsInLine[i]);
                calculateLineMeasuresXMusicDataPosition(measureRepresentationsInLine[i], xMeasureStart, lineWidth, longitudeInLine, isLastLine);

                // Lyrics use the note x values just assigned.
                calculateLyrics(measureRepresentationsInLine[i], showableParts);
                // Beams come before wedges and slurs; fillBeams sets stems and yAddStick, which
                // updateSlurs reads for slur heights.
                calculateBeams(measureRepresentationsInLine[i], xMeasureStart, yMeasure, lineWidth);
                calculateWedgePositions(extremeNotes, measureRepresentationsInLine[i], xMeasureStart, lineWidth, wedges, wedgesMeasure);
                calculateSlurPositions(measureRepresentationsInLine[i], xMeasureStart, lineWidth, noteSlurs, noteSlursStaves);
                calculateOctaveShifts(extremeNotes, measureRepresentationsInLine[i], xMeasureStart, lineWidth, octaveShifts, octaveShiftsMeasure);
                calculateBarlinesEndings(measureRepresentationsInLine[i], xMeasureStart, lineWidth, endings, endingsMeasure);

                calculateBreathMarkPositions(measureRepresentationsInLine[i]);
                // Ties open at the end of the line are extended to its right edge here.
                calculateNoteTies(measureRepresentationsInLine[i], xMeasureStart, true);

                calculateFormattedText(measureRepresentationsInLine[i], xMeasureStart);

                // The returned y already includes the space between this line and the next.
                yMeasure = calculateLineMeasuresYMusicDataPosition(extremeNotes, measureRepresentationsInLine[i], showableParts, yMeasure);

                /*the next line is reset*/
                xMeasureStart = 80; /*comfortable area + separation*/
                // Later lines start at 80, leaving pageWidth - 140 for music.
                lineWidth = pageWidth - xMeasureStart - 60; /*comfortable area + separation*/
                linesInPage++;
            }

            // Adds 65 of bottom space after the last line to give the score height.
            yMeasure += 65;
            scoreHeight = yMeasure;

            // Slurs still open after the last line end with a zero spacelength.
            updateSlurs(noteSlurs);
        }

        private List<List<List<float>>> getExtremeNotes(List<MeasureRepresentation> measureRepresentationsInLine)
        {
            // result[part][staff] = [highest, lowest] head height on that staff across the line;
            // staves are counted from 1 in getYExtremesNote.
            List<List<List<float>>> result = new List<List<List<float>>>();

            for (int i = 0; i < showableParts.Count; i++)
            {
                List<List<float>> staves = new List<List<float>>();
                for (int j = 0; j < showableParts[i].staffs; j++)
                {
                    List<float> yMaxMin = getYExtremesNote(measureRepresentationsInLine, i, j + 1);
                    staves.Add(yMaxMin);
                }
                result.Add(staves);
            }

            return result;
        }

        private void calculateLyrics(List<MeasureRepresentation> measureRepresentations, List<scorepartwisePart> showableParts)
        {
            // For every part measure in the line, places lyrics below the staff of each note at
            // the note's x. Lyrics on chord notes move onto the chord's first note so all verses
            // of the chord stack in one column. The part is taken as showableParts[j], relying on
            // measure j of a representation belonging to showable part j.
            for (int i = 0; i < measureRepresentations.Count; i++)
            {
                for (int j = 0; j < measureRepresentations[i].getMeasures().Count; j++)
                {
                    object[] curObjs = measureRepresentations[i].getMeasures()[j].Items;
                    // Tracks the last non-chord note, the one chord lyrics are gathered on; reset
                    // per part measure.
                    note curChordNote = null;
                    if (curObjs != null)
                    {
                        for (int k = 0; k < curObjs.Length; k++)
                        {
                            if (curObjs[k].GetType() == typeof(note))
                            {
                                note curNote = (note)curObjs[k];
                                int index = curNote.getStaffN() - 1;
                                double lyricsDesp = 0;
                                // Lyrics start below the staff, so its height counts: a five-line
                                // staff is (5 - 1) * 10 = 40, a six-line TAB (6 - 1) * 13 = 65.
                                if (showableParts[j].IsTAB[index])
                                {
                                    lyricsDesp = (showableParts[j].StaffLinesCount[index] - 1) * SEPARATION_LINES_IN_TAB;
                                }
                                else
                                {
                                    lyricsDesp = (showableParts[j].StaffLinesCount[index] - 1) * SEPARATION_LINES_IN_STAFF;
                                }


                                if (!curNote.hasChord())
                                {
                                    curChordNote = curNote;
                                    if (curNote.lyric != null)
                                    {
                                        // Order matters: verses are sorted by number, placed, then
                                        // empty lyrics and repeated syllabic or text items
                                        // removed.
                                        orderLyrics(curNote);
                                        calculateLyricsPos(curNote.lyric, (double)curNote.defaultx, lyricsDesp);
                                        deleteRepeatedLyrics(curNote);
                                    }
                                }
                                else if (curNote.lyric != null && curNote.lyric.Length > 0 && curChordNote != null)
                                {
                                    if (curChordNote.lyric == null)
                                    {
                                        curChordNote.lyric = new lyric[0];
                                    }
                                    List<lyric> lyrics = new List<lyric>(curChordNote.lyric);
                                    lyrics.AddRange(curNote.lyric);
                                    curChordNote.lyric = lyrics.ToArray();
                                    // The chord note's own lyrics are cleared after moving them,
                                    // so they are not placed twice.
                                    curNote.lyric = null;
                                    orderLyrics(curChordNote);
                                    calculateLyricsPos(curChordNote.lyric, (double)curChordNote.defaultx, lyricsDesp);
                                    deleteRepeatedLyrics(curChordNote);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void orderLyrics(note note0)
        {
            // Insertion sort by verse number: each lyric moves before the earliest earlier lyric
            // with a greater number, so equal numbers keep their order. Example: verses 2, 1, 3
            // become 1, 2, 3.
            List<lyric> list = new List<lyric>(note0.lyric);

            for (int i = 0; i < list.Count; i++)
            {
                lyric obj1 = list[i];
                int index = i;

                for (int j = i - 1; j >= 0; j--)
                {
                    lyric obj2 = list[j];
                    if (obj1.getNumberInt() < obj2.getNumberInt())
                    {
                        index = j;
                    }
                }

                if (index < i)
                {
                    list.RemoveAt(i);
                    list.Insert(index, obj1);
                }
            }
            note0.lyric = list.ToArray();
        }

        private void calculateLyricsPos(lyric[] lyrics, double x, double staffLenght)
        {
            // First verse at -(35 + staff height), each next one 15 lower: on a 40-pixel staff
            // -75, -90, -105.
            double y = 35;
            foreach (lyric lyric in lyrics)
            {
                lyric.defaultx = (decimal)x;
                lyric.defaulty = (decimal)(-y - staffLenght);
                y += SEPARATION_LYRICS;
            }
        }

        private void deleteRepeatedLyrics(note curNote)
        {
            // Drops lyrics with no items; in each remaining lyric keeps only the first syllabic
            // and first text item, removing later ones from both parallel arrays. A note left with
            // no lyrics gets null.
            List<lyric> lyricsNote = new List<lyric>(curNote.lyric);

            for (int i = 0; i < lyricsNote.Count; i++)
            {
                lyric lyric = lyricsNote[i];
                if (lyric.Items == null || lyric.Items.Length == 0)
                {
                    lyricsNote.RemoveAt(i);
                    i--;
                }
                else if (lyric.ItemsElementName != null && lyric.Items != null)
                {
                    List<ItemsChoiceType6> itemsElementName = new List<ItemsChoiceType6>(lyric.ItemsElementName);
                    List<object> items = new List<object>(lyric.Items);
                    bool syllabicRead = false, textRead = false;

                    for (int k = 0; k < itemsElementName.Count; k++)
                    {
                        if (itemsElementName[k] == ItemsChoiceType6.syllabic)
                        {
                            if (syllabicRead)
                            {
                                itemsElementName.RemoveAt(k);
                                items.RemoveAt(k);
                                k--;
                            }
                            else
                            {
                                syllabicRead = true;
                            }
                        }
                        else if (itemsElementName[k] == ItemsChoiceType6.text)
                        {
                            if (textRead)
                            {
                                itemsElementName.RemoveAt(k);
                                items.RemoveAt(k);
                                k--;
                            }
                            else
                            {
                                textRead = true;
                            }
                        }
                    }
                    lyric.ItemsElementName = itemsElementName.ToArray();
                    lyric.Items = items.ToArray();
                }
            }
            if (lyricsNote.Count == 0)
            {
                curNote.lyric = null;
            }
            else
            {
                curNote.lyric = lyricsNote.ToArray();
            }
        }

        /**
         * Update x coordinates of the slurs in a line until fill the gap in the page.
         *
         * @param noteSlurs Slurs to update from the line.
         */
        private void updateSlurs(List<slur> noteSlurs)
        {
            // Slurs still open when the whole score is done are reduced to a zero span.
            foreach (slur slur in noteSlurs)
            {
                slur.spacelength = 0;
            }
        }

        /**
         * Estimated lenght of a line based on the width of all its measures.
         * @param measureRepresentationsInLine Measures in the current line.
         */
        private double getLongitudeLine(List<MeasureRepresentation> measureRepresentationsInLine)
        {
            // Natural line length: the sum of widths stored on each measure's first part measure,
            // as written by the line split.
            double longitude = 0;
            for (int i = 0; i < measureRepresentationsInLine.Count; i++)
            {
                if (measureRepresentationsInLine[i].getMeasures().Count > 0)
                {
                    longitude += (double)measureRepresentationsInLine[i].getMeasures()[0].width;
                }
            }
            return longitude;
        }

        /*CALCULATE GRAPHING DATA METHODS*/
        /**
         * Divides the upcoming measureRepresentations given a scorepartwise (with their stored data) into
         * lines, each array containing the measureRepresentations the correponding to one line.
         *
         * @param scorePartwise Score where are found the measureRepresentations.
         * @return List of measureRepresentations in diferent lines.
         */
        private List<List<MeasureRepresentation>> getMeasureRepresentationsDividedByLines(scorepartwise scorePartwise)
        {
            //Margins left and right of the page
            double axisX = getStartLeftMargin(scorePartwise);
            double lineWidth = pageWidth - axisX - 60;

            double measureInLineWidth = 0;
            List<List<MeasureRepresentation>> measuresInLines = new List<List<MeasureRepresentation>>();
            List<MeasureRepresentation> currentMeasuresLine = new List<MeasureRepresentation>();
            for (int i = 0; i < measureRepresentations.Count; i++)
            {
                double margin = FACTOR_DISTANCE_END_MEASURE * lineWidth;
                // The width without repeated clefs and keys decides the break.
                double currentMeasureWidth = getMeasureWidth(measureRepresentations[i], false);
                if (measureInLineWidth + currentMeasureWidth + margin >= lineWidth || i == 0)
                {
                    currentMeasuresLine = new List<MeasureRepresentation>();
                    measuresInLines.Add(currentMeasuresLine);
                    measureInLineWidth = 0;
                    // A measure that opens a line is remeasured with its repeated clefs and keys,
                    // and that width is stored.
                    currentMeasureWidth = getMeasureWidth(measureRepresentations[i], true);

                    // After a break, the line width is recomputed for the standard left start of
                    // 80.
                    axisX = 80;
                    lineWidth = pageWidth - axisX - 60;
                }

                currentMeasuresLine.Add(measureRepresentations[i]);
                foreach (scorepartwisePartMeasure scorepartwisePartMeasure in measureRepresentations[i].getMeasures())
                {
                    // Every part's measure gets the same width, so measures line up vertically
                    // across parts.
                    scorepartwisePartMeasure.width = (decimal)currentMeasureWidth;
                }
                measureInLineWidth += currentMeasureWidth;
            }
            return measuresInLines;
        }

        /**
         * Get the left margin, given the current xml score. The area used for drawing the credits and
         * the group symbol width (if not left, add 30 margin at least).
         *
         * @param scorePartwise Score where are found data for looking for the pagelayout.
         * @return X math coordinates that corresponds to the left music line start.
         */
        private double getStartLeftMargin(scorepartwise scorePartwise)
        {
            // Left start of the first line: at least 110 and at most 300. Each line of each named
            // part needs 30 + 8 per character + the widest group symbol + 5. Example: a
            // 10-character name with a brace of 20 needs 30 + 80 + 20 + 5 = 135.
            double xMeasureStart = 110;

            double groupSymbolDefaultX = getMaxGroupSymbol(scorePartwise);

            if (scorePartwise.partlist != null && scorePartwise.partlist.Items != null)
            {
                foreach (object obj in scorePartwise.partlist.Items)
                {
                    if (obj.GetType() == typeof(scorepart))
                    {
                        scorepart scorepart = (scorepart)obj;
                        if (scorepart.partname != null && scorepart.partname.Value != null)
                        {
                            List<string> partNamesMultiline = dataReader.getPartNameMultiline(scorePartwise, scorepart.id);
                            foreach (string partName in partNamesMultiline)
                            {
                                double currentLenght = 30 + partName.Length * ESTIMATED_CHARACTER_LENGHT + groupSymbolDefaultX + 5;
                                xMeasureStart = Math.Max(currentLenght, xMeasureStart);
                            }
                        }
                    }
                }
            }
            return Math.Min(xMeasureStart, 300);
        }

        /**
         * Get the maximum group symbol width in a musicxml score that can be affected to the right music line start.
         *
         * @param scorePartwise Score where are found data for looking for the pagelayout.
         * @return X math coordinates that corresponds to the left music line start.
         */
        public double getMaxGroupSymbol(scorepartwise scorePartwise)
        {
            // Group symbols sit at negative default-x; the most negative, negated, is the room
            // they need. Example: symbols at -28 and -5 return 28; no symbols return 0.
            double groupSymbolDefaultX = 0;
            if (scorePartwise.groupSymbols != null)
            {
                foreach (groupsymbol groupSymbol in scorePartwise.groupSymbols)
                {
                    groupSymbolDefaultX = Math.Min(groupSymbolDefaultX, (double)groupSymbol.defaultx);
                }
            }
            return -groupSymbolDefaultX;
        }

        /**
         * Resets all the notation (in each measure for each music line) and prepare their local ones. Specially the ones
         * that have to appear when the measure is displayed in a new line.
         *
         * @param measureRepresentation Line to reset the data.
         */
        private void resetExtraData(List<MeasureRepresentation> measureRepresentation)
        {
            // Marks the first measure of the line as NewLine for every part, clears each part
            // measure's extra data, and gives the first measure its repeated clefs and keys from
            // the new-line data at the part's index.
            for (int i = 0; i < measureRepresentation.Count; i++)
            {
                for (int j = 0; j < measureRepresentation[i].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure current = measureRepresentation[i].getMeasures()[j];
                    current.NewLine = i == 0;
                    current.MeasureExtraData = new List<object>();

                    if (current.NewLine && j < measureRepresentation[i].getNewLineMeasureData().Count)
                    {
                        attributes attributes = (attributes)measureRepresentation[i].getNewLineMeasureData()[j];
                        current.MeasureExtraData.Add(attributes);
                    }
                }
            }
        }

        /**
         * Calculate clef sizes for each measure in current line; with the size normal before the
         * first note is drawn; and small after it.
         *
         * @param measureRepresentations Line where the clefs are in.
         */
        private void calculateClefsSize(List<MeasureRepresentation> measureRepresentations)
        {
            // Clefs before the line's first note are full size, every later clef in the line cue
            // size: the size switches to cue after the first note and, in any case, after the
            // first measure.
            symbolsize currentClefType = symbolsize.full;
            for (int i = 0; i < measureRepresentations.Count; i++)
            {
                for (int j = 0; j < measureRepresentations[i].getMeasureData().Count; j++)
                {
                    List<object> measureInstant = measureRepresentations[i].getMeasureData()[j];
                    for (int k = 0; k < measureInstant.Count; k++)
                    {
                        if (measureInstant[k].GetType() == typeof(clef))
                        {
                            clef clef = (clef)measureInstant[k];
                            clef.size = currentClefType;
                        }
                        if (measureInstant[k].GetType() == typeof(note))
                        {
                            currentClefType = symbolsize.cue;
                        }
                    }
                }
                currentClefType = symbolsize.cue;
            }
        }

        /**
         * Calculate the measures x positions in a line that are going to be displayed in the music score.
         *
         * @param measureRepresentationsInLine Measures data to calculate the x position for its instants.
         * @param xMeasureStart Beggining x axis point of the line.
         * @param lineWidth Line width.
         * @param longitudeInLine Longitud in the line.
         * @param lastLine Indicates if it is the last line.
         */
        private void calculateLineMeasuresXMusicDataPosition(List<MeasureRepresentation> measureRepresentationsInLine,
                                            double xMeasureStart, double lineWidth, double longitudeInLine, bool lastLine)
        {
            // Stretches every measure by the same extra distance so the line is filled, then
            // places instants left to right. Each instant moves right by its own width plus a
            // share of the extra distance proportional to the time until the next instant.
            // Example: extra 40 in a measure 1920 long: an instant followed by another 480 later
            // gets 480 * 40 / 1920 = 10 more pixels.
            double distance = getDistanceToAddToEachMeasureToFillLine(lineWidth, longitudeInLine,
                                                                            lastLine, measureRepresentationsInLine);

            double xMeasure = xMeasureStart;
            for (int h = 0; h < measureRepresentationsInLine.Count; h++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[h];
                double width = 0;
                bool newLine = false;
                for (int j = 0; j < measureRepresentation.getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    // X is the measure's start on the page; later steps add note offsets to it.
                    scorepartwisePartMeasure.X = (float)xMeasure;
                    // Adds distance to the stored width, so the stored width must be the natural
                    // one on entry, as the line split and updateMeasureNotes leave it.
                    scorepartwisePartMeasure.width += (decimal)distance;
                    width = (double)scorepartwisePartMeasure.width;
                    newLine = scorepartwisePartMeasure.NewLine;
                }

                float xStartInstant = MEASURE_START_SEPARATION;
                // The newLine flag comes from the last part measure; all parts of a representation
                // share it.
                List<object> data = getMeasureDataWithNewLineData(measureRepresentation, newLine);

                List<List<object>> measuresData = (List<List<object>>)data[0];
                List<double> durationsArr = (List<double>)data[1];
                for (int k = 0; k < measuresData.Count; k++)
                {
                    List<object> measureInstant = measuresData[k];
                    // Here assignX gets the stretched measure width, so whole-measure rests are
                    // centred in the final measure.
                    assignX(measureInstant, xStartInstant, width, measureRepresentation.getMeasureDuration(), measuresData);
                    float instantWidth = (float)getInstatWidth(measureInstant);

                    int nextInd = k + 1;
                    if (nextInd < measuresData.Count)
                    {
                        double measureDurationDif = durationsArr[nextInd] - durationsArr[k];
                        if (measureRepresentation.getMeasureDuration() > 0)
                        {
                            // Measures of zero duration get no proportional share, only the
                            // instant widths.
                            double duracionBasedWidthAux = measureDurationDif * distance / measureRepresentation.getMeasureDuration();
                            instantWidth += (float)duracionBasedWidthAux;
                        }
                    }
                    xStartInstant += instantWidth;

                }
                // Measures follow each other without gaps: the next starts at this one's stretched
                // width.
                xMeasure += width;
            }
        }


        /**
         * Gets the not repeated measure data and all data that have to appear in a new line, and store it
         * in a objects array (with the measuredata list as first element, and the duration list in the second one).
         * @param measureRepresentation MeasureRepresentation to get
         */
        private List<object> getMeasureDataWithNewLineData(MeasureRepresentation measureRepresentation, bool addNewLineData)
        {
            // Returns [instants, start times] for layout, adding on request the clefs and keys
            // repeated at a line start. The outer lists are new, but the instant lists inside are
            // the representation's own, so objects added to an existing instant stay in it.
            List<List<object>> measureData = new List<List<object>>();
            List<double> measuresDur = new List<double>();
            measureData.AddRange(measureRepresentation.getMeasureData());
            measuresDur.AddRange(measureRepresentation.getDuracionesAcumuladas());

            if (addNewLineData)
            {
                /*add new line measure data*/
                for (int k = 0; k < measureRepresentation.getNewLineMeasureData().Count; k++)
                {

                    object obj = measureRepresentation.getNewLineMeasureData()[k];
                    if (obj.GetType() == typeof(attributes))
                    {
                        attributes attributes = (attributes)obj;

                        //attributes divisions are not added
                        if (attributes.clef != null && attributes.clef.Length > 0)
                        {
                            // Repeated clefs join an existing clef instant found before the first
                            // break point or key; otherwise they get a new instant at time 0 just
                            // before that point.
                            List<object> objectList = new List<object>();
                            objectList.AddRange(attributes.clef);
                            int index = 0;
                            for (int j = 0; j < measureData.Count; j++)
                            {
                                List<object> list = measureData[j];
                                if (list.Count > 0)
                                {
                                    if (list[0].GetType() == typeof(clef))
                                    {
                                        measureData[j].AddRange(objectList);
                                        index = -1;
                                        break;
                                    }
                                    if (isBreakPoint(list) || list[0].GetType() == typeof(key))
                                    {
                                        break;
                                    }
                                }
                                index++;
                            }
                            if (index >= 0)
                            {
                                measureData.Insert(index, objectList);
                                measuresDur.Insert(index, 0);
                            }
                        }
                        // Repeated keys join an existing key instant found before the first break
                        // point; otherwise a new instant at time 0 goes before it.
                        if (attributes.key != null && attributes.key.Length > 0)
                        {
                            List<object> objectList = new List<object>();
                            objectList.AddRange(attributes.key);

                            int index = 0;
                            for (int j = 0; j < measureData.Count; j++)
                            {
                                List<object> list = measureData[j];
                                if (list.Count > 0)
                                {
                                    if (list[0].GetType() == typeof(key))
                                    {
                                        measureData[j].AddRange(objectList);
                                        index = -1;
                                        break;
                                    }
                                    if (isBreakPoint(list))
                                    {
                                        break;
                                    }
                                }
                                index++;
                            }
                            if (index >= 0)
                            {
                                measureData.Insert(index, objectList);
                                measuresDur.Insert(index, 0);
                            }
                        }
                    }
                }
            }
            // Callers unpack element 0 as instants and element 1 as start times.
            List<object> auxList = new List<object>();
            auxList.Add(measureData);
            auxList.Add(measuresDur);
            return auxList;
        }

        /**
         * Calculate and update the score measures xpositions of the ones that have been written in the desired measure indexes.
         *
         * @param startMeasure First measure to update.
         * @param endMeasure Last measure to update.
         */
        public void updateMeasureNotes(int startMeasure, int endMeasure)
        {
            // Re-lays out measures startMeasure to endMeasure, inclusive, after their content
            // changed, keeping each line's start x, y and total width. Measures are regrouped by
            // their NewLine flags, each gets its new natural width, and
            // calculateLineMeasuresXMusicDataPosition spreads the old line width over them. Beams
            // and ties are recomputed; ties leaving the range are not extended.
            List<MeasureRepresentation> measureRepresentationsChanged = measureRepresentations.GetRange(startMeasure, endMeasure - startMeasure + 1);

            /*divide the measures representations readed into musicxml into lines to display in score*/
            List<List<MeasureRepresentation>> measureRepresentationsInLines = getMeasureRepresentationsInMultipleLines(measureRepresentationsChanged);

            foreach (List<MeasureRepresentation> measureRepresentations1 in measureRepresentationsInLines)
            {
                MeasureRepresentation firstMeasure = measureRepresentations1[0];
                double axisX = firstMeasure.getMeasures()[0].X;
                double yMeasure = firstMeasure.getMeasures()[0].Y;
                // lineWidth adds up the widths stored before this update, so the regrouped
                // measures keep their old total length.
                double lineWidth = 0;
                double longitud = 0;
                for (int j = 0; j < measureRepresentations1.Count; j++)
                {
                    double currentMeasureWidth = getMeasureWidth(measureRepresentations1[j], measureRepresentations1[j].getMeasures()[0].NewLine);
                    lineWidth += (double)measureRepresentations1[j].getMeasures()[0].width;
                    foreach (scorepartwisePartMeasure scorepartwisePartMeasure1 in measureRepresentations1[j].getMeasures())
                    {
                        scorepartwisePartMeasure1.width = (decimal)currentMeasureWidth;
                    }
                    longitud += currentMeasureWidth;
                }
                // Passing false for the last line means the stretch is never capped here.
                calculateLineMeasuresXMusicDataPosition(measureRepresentations1, axisX, lineWidth, longitud, false);
                // lineWidth 0 leaves glissando line ends unset in fillNoteData.
                calculateBeams(measureRepresentations1, axisX, yMeasure, 0);
                calculateNoteTies(measureRepresentations1, axisX, false);
            }
        }

        /**
         * Divides the upcoming measureRepresentations given a a set of measure representations and his stored data into
         * lines, each array containing the measureRepresentations the correponding to one line (for the update one).
         *
         * @param measureRepresentations Measure representations in a line to split.
         * @return List of measureRepresentations in diferent lines.
         */
        private List<List<MeasureRepresentation>> getMeasureRepresentationsInMultipleLines(List<MeasureRepresentation> measureRepresentationsInLine)
        {
            // A measure flagged NewLine opens a group; the first measure always does, even without
            // the flag.
            List<List<MeasureRepresentation>> result = new List<List<MeasureRepresentation>>();
            List<MeasureRepresentation> currentLine = null;
            for (int i = 0; i < measureRepresentationsInLine.Count; i++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[i];
                if (measureRepresentation.getMeasures()[0].NewLine || currentLine == null)
                {
                    currentLine = new List<MeasureRepresentation>();
                    result.Add(currentLine);
                }
                currentLine.Add(measureRepresentation);
            }
            return result;
        }

        /**
         * Calculate the xpositions of the beams in a measure line given its starting x coordinate and the four sized note automatic group.
         *
         * @param measureRepresentationsInLine Measures in the line to calculate the beams.
         * @param xMeasureStart Measure starting x coordinate.
         * @param yMeasure Measure starting y coordinate.
         * @param lineWidth Total line width.
         */
        private void calculateBeams(List<MeasureRepresentation> measureRepresentationsInLine,
                            double xMeasureStart, double yMeasure, double lineWidth)
        {
            // For each part measure, splits notes by staff and voice, chooses per staff the voice
            // with upward stems, and builds stems and beams voice by voice. width comes from the
            // last part measure; all parts carry the same width.
            double xMeasure = xMeasureStart;

            for (int h = 0; h < measureRepresentationsInLine.Count; h++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[h];
                double width = 0;
                for (int j = 0; j < measureRepresentation.getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    width = (double)scorepartwisePartMeasure.width;
                }
                for (int j = 0; j < measureRepresentation.getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    List<List<List<List<note>>>> notesDivided = getNotesDividedByStaffsAndVoices(scorepartwisePartMeasure);
                    for (int k1 = 0; k1 < notesDivided.Count; k1++)
                    {
                        // Computed per staff, so in multi-voice staves the higher voice gets
                        // upward stems.
                        int upVoice = getUpVoice(notesDivided[k1]);
                        for (int k2 = 0; k2 < notesDivided[k1].Count; k2++)
                        {
                            List<List<note>> notesnoteList = notesDivided[k1][k2];
                            // The voice count tells fillBeams whether stem direction follows
                            // voices rather than note heights.
                            updateBeams(notesnoteList, xMeasure, yMeasure, xMeasureStart, lineWidth, notesDivided[k1].Count, upVoice);
                        }
                    }
                }
                xMeasure += width;
            }
        }

        /**
         * Calculate the xpositions of the formatted texts (words, directions or harmonies) in a measure line given its starting x coordinate.
         *
         * @param measureRepresentationsInLine Measures in the line to calculate the formatted text distribution.
         * @param xMeasureStart Measure starting x coordinate.
         */
        private void calculateFormattedText(List<MeasureRepresentation> measureRepresentationsInLine, double xMeasureStart)
        {
            // Collects metronomes and words of the line in measure order with the x of their
            // measure, then normalises their heights.
            List<object> formattedTexts = new List<object>();
            List<double> measureX = new List<double>();
            double xMeasure = xMeasureStart;

            for (int k = 0; k < measureRepresentationsInLine.Count; k++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[k];
                double width = 0;
                for (int j = 0; j < measureRepresentationsInLine[0].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    width = (double)scorepartwisePartMeasure.width;
                }

                List<List<object>> measureInstants = new List<List<object>>();
                measureInstants.AddRange(measureRepresentation.getMeasureData());

                for (int i = 0; i < measureInstants.Count; i++)
                {
                    List<object> measuresInst = measureInstants[i];
                    for (int j = 0; j < measuresInst.Count; j++)
                    {
                        Object obj = measuresInst[j];
                        // Only objects placed in the timed instants are found, so words attached
                        // to a metronome are handled with it.
                        if (obj.GetType() == typeof(metronome))
                        {
                            metronome metronome = (metronome)obj;
                            formattedTexts.Add(metronome);
                            measureX.Add(xMeasure);
                        }
                        if (obj.GetType() == typeof(formattedtext))
                        {
                            formattedtext forwordText = (formattedtext)obj;
                            formattedTexts.Add(forwordText);
                            measureX.Add(xMeasure);
                        }
                    }
                }
                xMeasure += width;
            }
            updateFormattedText(formattedTexts, measureX);
        }

        /**
         * Updates the positions of all the formatted texts. They all will track the same y axis position, and
         * are kept inside the allowed area above and below the staff.
         *
         * @param formattedTexts Formatted text to update.
         * @param measureX X coordinate where the measure that contains the music text goes.
         */
        private void updateFormattedText(List<object> formattedTexts, List<double> measureX)
        {
            // Snaps every text and metronome to 30 if it was above the staff (positive default-y)
            // or to -70 otherwise, then keeps each between highestPosition 30 + 60 = 90 and
            // lowerPosition -40 - 30 - 60 = -130, resetting values beyond them to 30 or -70.
            string defaultText = "Allegreto (d = 120)";
            int margin = 2;
            decimal highestPosition = 30 + 30 * margin;
            decimal lowerPosition = -(decimal)getStaffLenght() - 30 - 30 * margin;

            for (int i = 0; i < formattedTexts.Count; i++)
            {
                //set to true for default text position
                if (formattedTexts[i].GetType() == typeof(formattedtext))
                {
                    formattedtext formattedtext = (formattedtext)formattedTexts[i];
                    if (formattedtext.defaulty > 0)
                    {
                        formattedtext.defaulty = 30;
                    }
                    else
                    {
                        formattedtext.defaulty = (decimal)(-getStaffLenght() - 30);

                    }
                }
                if (formattedTexts[i].GetType() == typeof(metronome))
                {
                    metronome metronome = (metronome)formattedTexts[i];
                    if (metronome.defaulty > 0)
                    {
                        metronome.defaulty = 30;
                    }
                    else
                    {
                        metronome.defaulty = (decimal)(-getStaffLenght() - 30);
                    }
                }
            }

            for (int i = 1; i < formattedTexts.Count; i++)
            {
                double x1 = 0;
                string str1 = "";
                formattedtext formattedtext1 = null;
                metronome metronome1 = null;
                if (formattedTexts[i].GetType() == typeof(formattedtext))
                {
                    formattedtext1 = (formattedtext)formattedTexts[i];
                    x1 = measureX[i] + (double)formattedtext1.defaultx;
                    str1 = formattedtext1.Value;
                }
                if (formattedTexts[i].GetType() == typeof(metronome))
                {
                    metronome1 = (metronome)formattedTexts[i];
                    x1 = measureX[i] + (double)metronome1.defaultx;
                    str1 = defaultText;
                }

                for (int j = 0; j < i; j++)
                {
                    double x2 = 0;
                    string str2 = "";
                    if (formattedTexts[j].GetType() == typeof(formattedtext))
                    {
                        formattedtext formattedtext2 = (formattedtext)formattedTexts[j];
                        x2 = measureX[j] + (double)formattedtext2.defaultx;
                        str2 = formattedtext2.Value;
                    }
                    if (formattedTexts[j].GetType() == typeof(metronome))
                    {
                        metronome metronome2 = (metronome)formattedTexts[j];
                        x2 = measureX[j] + (double)metronome2.defaultx;
                        str2 = defaultText;
                    }
                }

                if (formattedtext1 != null)
                {
                    if (formattedtext1.defaulty > highestPosition)
                    {
                        formattedtext1.defaulty = 30;
                    }
                    if (formattedtext1.defaulty < lowerPosition)
                    {
                        formattedtext1.defaulty = (decimal)(-getStaffLenght() - 30);
                    }
                }
                if (metronome1 != null)
                {
                    if (metronome1.defaulty > highestPosition)
                    {
                        metronome1.defaulty = 30;
                    }
                    if (metronome1.defaulty < lowerPosition)
                    {
                        metronome1.defaulty = (decimal)(-getStaffLenght() - 30);
                    }
                }
            }
        }

        /**
         * Calculate the xpositions of the ties in a measure line given its starting x coordinate.
         *
         * @param measureRepresentationsInLine Measures in the line to calculate the ties.
         * @param xMeasureStart Measure starting x coordinate.
         */
        private void calculateNoteTies(List<MeasureRepresentation> measureRepresentationsInLine,
                            double xMeasureStart, bool calculateTiesOutOfLine)
        {
            // Matches tie starts and stops over the whole line with lists local to this call, so
            // ties open at the end of a line do not continue to the next. With
            // calculateTiesOutOfLine, each open tie is stretched to the end of the last measure.
            List<tied> noteTies = new List<tied>();
            List<note> noteTiesStaves = new List<note>();
            double xMeasure = xMeasureStart;

            for (int k = 0; k < measureRepresentationsInLine.Count; k++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[k];
                double width = 0;
                for (int j = 0; j < measureRepresentationsInLine[0].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    width = (double)scorepartwisePartMeasure.width;
                }

                List<List<object>> measureInstants = new List<List<object>>();
                List<double> measureDurations = new List<double>();
                measureInstants.AddRange(measureRepresentation.getMeasureData());
                measureDurations.AddRange(measureRepresentation.getDuracionesAcumuladas());

                for (int j = 0; j < measureRepresentation.getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    List<List<List<List<note>>>> notesDivided = getNotesDividedByStaffsAndVoices(scorepartwisePartMeasure);
                    for (int k1 = 0; k1 < notesDivided.Count; k1++)
                    {
                        for (int k2 = 0; k2 < notesDivided[k1].Count; k2++)
                        {
                            List<List<note>> notesnoteList = notesDivided[k1][k2];
                            // updateTies needs the measure x to store absolute tie starts.
                            updateTies(notesnoteList, noteTies, noteTiesStaves, xMeasure, xMeasureStart);
                        }
                    }
                }
                xMeasure += width;
            }

            /*if the ties have not be filled (their destination is not inside the line), set to the end of the line*/
            if (calculateTiesOutOfLine)
            {
                foreach (tied tieGroup in noteTies)
                {
                    // spacelength = line end - (measure x + start offset): a tie starting at 400 +
                    // 56.25 in a line ending at 1000 spans 543.75.
                    tieGroup.spacelength = (decimal)(xMeasure - (double)(tieGroup.defaultx + tieGroup.relativex));
                }
            }
        }

        /**
         * Calculate the xpositions of the breathmarks in a measure line.
         *
         * @param measureRepresentationsInLine Measures in the line to calculate the breath marks.
         */
        private void calculateBreathMarkPositions(List<MeasureRepresentation> measureRepresentationsInLine)
        {
            // A note's breath mark first goes to the measure's right edge at y 0; when a later
            // note instant of the same measure has a note on the same track, the mark moves to
            // that note's x. Marks with no later note stay at the edge, since the waiting list is
            // per measure.
            for (int k = 0; k < measureRepresentationsInLine.Count; k++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[k];
                double width = 0;
                for (int j = 0; j < measureRepresentationsInLine[0].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    width = (double)scorepartwisePartMeasure.width;
                }

                List<List<object>> measureInstants = new List<List<object>>();
                measureInstants.AddRange(measureRepresentation.getMeasureData());

                List<note> notesBreathMark = new List<note>();
                for (int i = 0; i < measureInstants.Count; i++)
                {
                    List<object> instant = measureInstants[i];
                    if (instant.Count > 0 && instant[0].GetType() == typeof(note))
                    {
                        /*set the breathmarks for each note with the new def x position*/
                        for (int j = 0; j < notesBreathMark.Count; j++)
                        {
                            note noteWB = notesBreathMark[j];
                            breathmark breathMark = dataReader.getBreathMark(noteWB);
                            for (int h = 0; h < instant.Count; h++)
                            {
                                note noteA = (note)instant[h];
                                if (noteA.track == noteWB.track)
                                {
                                    // The cast through float drops precision beyond float.
                                    breathMark.defaultx = (decimal)(float)noteA.defaultx;
                                    // Removing from the list being walked is balanced by the
                                    // decrement of j.
                                    notesBreathMark.Remove(noteWB);
                                    j--;
                                    break;
                                }
                            }
                        }

                        /*fill next breath marks*/
                        for (int j = 0; j < instant.Count; j++)
                        {
                            note note = (note)instant[j];
                            breathmark breathmark = dataReader.getBreathMark(note);
                            if (breathmark != null)
                            {
                                breathmark.defaultx = (decimal)width;
                                breathmark.defaulty = 0;
                                notesBreathMark.Add(note);
                            }
                        }
                    }
                }
            }
        }

        /**
         * Calculate the bar lines xpositions in a measure line given its starting x coordinate.
         *
         * @param measureRepresentationsInLine Measures in the line to calculate the bar lines.
         * @param xMeasureStart Measure starting x coordinate.
         * @param lineWidth Whole musical line width.
         * @param endings Repeat endings that start in a section of any of the measures line.
         * @param endingsMeasure Repeat endings that start in a section of each measure of the line.
         */
        private void calculateBarlinesEndings(List<MeasureRepresentation> measureRepresentationsInLine,
                             double xMeasureStart, double lineWidth, List<ending> endings, List<double> endingsMeasure)
        {
            // Sets each barline's x within its measure: left barlines at 7, or further right in
            // the line's first measure past the clef, key and time drawn there; right barlines at
            // the measure width. Endings on barlines are paired start to stop across lines.
            double xMeasure = xMeasureStart;
            for (int h = 0; h < measureRepresentationsInLine.Count; h++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[h];
                double width = 0;
                for (int j = 0; j < measureRepresentationsInLine[0].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    width = (double)scorepartwisePartMeasure.width;
                }

                float xBarlineStart = SEPARATION_BARLINES;

                // Only the first measure of the line has signs before the barline; updateXBarline
                // pushes past both its own attributes and the repeated line-start ones.
                if (h == 0 && measureRepresentation.getMeasures().Count > 0)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[0];
                    if (scorepartwisePartMeasure.Items != null)
                    {
                        for (int k = 0; k < scorepartwisePartMeasure.Items.Length; k++)
                        {
                            object obj = scorepartwisePartMeasure.Items[k];
                            if (obj.GetType() == typeof(attributes))
                            {
                                attributes curAttributes = (attributes)obj;
                                xBarlineStart = updateXBarline(xBarlineStart, curAttributes);
                            }
                        }
                    }
                    var newLineMeasureData = measureRepresentation.getNewLineMeasureData();
                    for (int k = 0; k < newLineMeasureData.Count; k++)
                    {
                        object obj = newLineMeasureData[k];
                        if (obj.GetType() == typeof(attributes))
                        {
                            attributes curAttributes = (attributes)obj;
                            xBarlineStart = updateXBarline(xBarlineStart, curAttributes);
                        }
                    }
                }
                for (int j = 0; j < measureRepresentation.getBarlines().Count; j++)
                {
                    float barlineX = xBarlineStart;
                    // Barlines at other locations keep the left x.
                    if (measureRepresentation.getBarlines()[j].location.Equals(rightleftmiddle.right))
                    {
                        barlineX = (float)width;
                    }
                    measureRepresentation.getBarlines()[j].X = barlineX;
                    measureRepresentation.getBarlines()[j].Y = 0;

                    ending Ending = measureRepresentation.getBarlines()[j].ending;
                    if (Ending != null)
                    {
                        // An ending starts at its barline's x and 30 above the staff.
                        Ending.defaultx = (decimal)barlineX;
                        Ending.defaulty = 30;
                        updateEnding(Ending, endings, endingsMeasure, xMeasure, xMeasureStart, width);
                    }
                }
                xMeasure += width;
            }

            /*unclosed endings*/
            for (int i = 0; i < endings.Count; i++)
            {
                // Endings still open at the end of the line: one already split gets a copy in this
                // line's first measure running from x 51 to the line end; one not yet split runs
                // to the line end and is marked split, so the next line's call makes its copy.
                if (endings[i].divided)
                {
                    ending Ending = (ending)endings[i].Clone();
                    Ending.defaultx = 51;
                    Ending.endlength = (decimal)lineWidth - Ending.defaultx;
                    // The copy goes into the extra data of the part measure named by the ending's
                    // track.
                    measureRepresentationsInLine[0].getMeasures()[(int)Ending.track].MeasureExtraData.Add(Ending);
                }
                else
                {
                    ending Ending = endings[i];
                    // Length from the ending's own start, its measure offset in the line plus its
                    // default-x, to the line end.
                    Ending.endlength = (decimal)lineWidth - ((decimal)(endingsMeasure[i] - xMeasureStart) + Ending.defaultx);
                    Ending.divided = true;
                }
            }
        }

        /**
         * Calculate the xpositions of the text containing wedges (crescendo or diminuendo) in a measure line given its starting x coordinate.
         *
         * @param measureRepresentationsInLine Measures in the line to calculate the wedges.
         * @param xMeasureStart Measure starting x coordinate.
         * @param lineWidth Whole musical line width.
         * @param wedges All wedges in this measure.
         * @param wedgesMeasure Xpositions of start for the wedges that are started already.
         */
        private void calculateWedgePositions(List<List<List<float>>> extremeNotes, List<MeasureRepresentation> measureRepresentationsInLine,
                             double xMeasureStart, double lineWidth, List<wedge> wedges, List<double> wedgesMeasure)
        {
            // Raises each wedge clear of the line's extreme notes on its staff, pairs starts and
            // stops through updateWedges, and treats hairpins crossing a line end like endings: a
            // split hairpin gets a full-line copy placed as a new direction in the line's first
            // measure.
            double xMeasure = xMeasureStart;
            for (int k = 0; k < measureRepresentationsInLine.Count; k++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[k];
                double width = 0;
                for (int j = 0; j < measureRepresentationsInLine[0].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    width = (double)scorepartwisePartMeasure.width;
                }

                for (int i = 0; i < measureRepresentation.getMeasures().Count; i++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[i];
                    if (scorepartwisePartMeasure.Items != null)
                    {
                        foreach (object obj in scorepartwisePartMeasure.Items)
                        {
                            if (obj.GetType() == typeof(direction))
                            {
                                direction direction = (direction)obj;
                                if (direction.directiontype != null)
                                {
                                    foreach (directiontype directiontype in direction.directiontype)
                                    {
                                        if (directiontype.Items != null)
                                        {
                                            foreach (object itemObj in directiontype.Items)
                                            {
                                                if (itemObj.GetType() == typeof(wedge))
                                                {
                                                    wedge wedge = (wedge)itemObj;
                                                    float wedgeDesp = SEPARATION_OBJECTS_STAFF;


                                                    // Above: at least 30, or the staff's highest note +
                                                    // 20. Example: highest note 25 gives 45.
                                                    if (wedge.defaulty >= 0)
                                                    {
                                                        int staffIndex = direction.getStaffN() - 1;
                                                        // extremeNotes is indexed by i, the part index of
                                                        // this measure, and by zero-based staff.
                                                        if (i < extremeNotes.Count && staffIndex < extremeNotes[i].Count && extremeNotes[i][staffIndex].Count > 0)
                                                        {
                                                            wedgeDesp = Math.Max(wedgeDesp, extremeNotes[i][staffIndex][0] + LENGHT_CRESCENDO);
                                                        }
                                                        wedge.defaulty = (decimal)wedgeDesp;
                                                    }
                                                    else
                                                    {
                                                        int staffIndex = direction.getStaffN() - 1;
                                                        if (i < extremeNotes.Count && staffIndex < extremeNotes[i].Count && extremeNotes[i][staffIndex].Count > 1)
                                                        {
                                                            // Below: the offset is the smaller of -30 and lowest
                                                            // note - 20 + 40, and the wedge sits 40 lower still.
                                                            // Example: lowest note -60 gives min(-30, -40) =
                                                            // -40, so -80.
                                                            wedgeDesp = Math.Min(-wedgeDesp, extremeNotes[i][staffIndex][1] - LENGHT_CRESCENDO + getStaffLenght());
                                                        }
                                                        wedge.defaulty = (decimal)(-getStaffLenght() + wedgeDesp);
                                                    }
                                                    updateWedges(wedge, wedges, wedgesMeasure, xMeasure, xMeasureStart);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                xMeasure += width;
            }

            // Hairpins still open after the line: already split ones get a copy at default-x 0
            // spanning the whole line, flagged added, with otherType set from its type; not yet
            // split ones run to the line end and become split.
            for (int i = 0; i < wedges.Count; i++)
            {
                wedge wedge = wedges[i];
                float wedgeDesp = SEPARATION_OBJECTS_STAFF;
                if (!wedge.added)
                {
                    if (wedge.divided)
                    {
                        wedge wedgeQ = (wedge)wedge.Clone();
                        if (wedgeQ.defaulty >= 0)
                        {
                            wedgeQ.defaulty = (decimal)wedgeDesp;
                        }
                        else
                        {
                            wedgeQ.defaulty = (decimal)(-getStaffLenght() - wedgeDesp);
                        }
                        wedgeQ.added = true;
                        wedgeQ.spacelength = (decimal)lineWidth;
                        wedgeQ.otherType = (wedgetype)wedgeQ.type;
                        wedgeQ.defaultx = 0;
                        wedges.Add(wedgeQ);
                        wedgesMeasure.Add(0);
                    }
                    else
                    {
                        // spacelength = line end - (start measure x + wedge default-x).
                        wedge.spacelength = (decimal)(xMeasure - ((double)wedge.defaultx + wedgesMeasure[i]));
                        wedge.divided = true;
                    }
                }
            }

            // Each copy is wrapped in a new direction with the wedge's staff, added to the extra
            // data of its part's measure at the line start, and dropped from the open lists; the
            // decrement keeps the parallel lists aligned.
            for (int i = 0; i < wedges.Count; i++)
            {
                wedge wedge = (wedge)wedges[i];
                if (wedge.added)
                {
                    direction direction = new direction();
                    direction.staff = wedge.staff + "";
                    direction.directiontype = new directiontype[1];
                    directiontype directiontype = new directiontype();
                    directiontype.Items = new object[1];
                    directiontype.ItemsElementName = new ItemsChoiceType7[1];
                    directiontype.Items[0] = wedge;
                    directiontype.ItemsElementName[0] = ItemsChoiceType7.wedge;
                    direction.directiontype[0] = directiontype;
                    measureRepresentationsInLine[0].getMeasures()[(int)wedge.track].
                                                    MeasureExtraData.Add(direction);
                    wedges.RemoveAt(i);
                    wedgesMeasure.RemoveAt(i);
                    i--;
                }
            }
        }

        /**
         * Calculate the xpositions of the slur-related notes in a measure line given its starting x coordinate.
         *
         * @param measureRepresentationsInLine Measures in the line to calculate the slurs.
         * @param xMeasureStart Measure starting x coordinate.
         * @param lineWidth Whole musical line width.
         * @param noteSlurs Slurs started already.
         * @param noteSlurStaves Notes where the started slurs are.
         */
        private void calculateSlurPositions(List<MeasureRepresentation> measureRepresentationsInLine,
                            double xMeasureStart, double lineWidth, List<slur> noteSlurs, List<note> noteSlurStaves)
        {
            // Slurs share lists across lines: updateSlurs pairs starts and stops, and after the
            // line each open slur either runs to the line end and is marked split, or, if already
            // split, gets a full-line copy flagged added that stays in the list.
            double xMeasure = xMeasureStart;

            for (int k = 0; k < measureRepresentationsInLine.Count; k++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[k];
                double width = 0;
                for (int j = 0; j < measureRepresentationsInLine[0].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    width = (double)scorepartwisePartMeasure.width;
                }
                for (int j = 0; j < measureRepresentation.getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    List<List<List<List<note>>>> notesDivided = getNotesDividedByStaffsAndVoices(scorepartwisePartMeasure);
                    for (int k1 = 0; k1 < notesDivided.Count; k1++)
                    {
                        for (int k2 = 0; k2 < notesDivided[k1].Count; k2++)
                        {
                            List<List<note>> notesnoteList = notesDivided[k1][k2];
                            updateSlurs(notesnoteList, noteSlurs, noteSlurStaves, xMeasure, xMeasureStart);
                        }
                    }
                }
                xMeasure += width;
            }

            for (int i = 0; i < noteSlurs.Count; i++)
            {
                slur noteSlur = noteSlurs[i];
                if (!noteSlur.added)
                {
                    if (noteSlur.divided)
                    {
                        slur noteSlurQ = (slur)noteSlur.Clone();
                        noteSlurQ.added = true;
                        noteSlurQ.spacelength = (decimal)lineWidth;
                        noteSlurQ.dashlength = 0;
                        noteSlurQ.defaultx = 0;
                        noteSlurs.Add(noteSlurQ);
                        // The copy reuses the start note of the slur it copies, keeping the
                        // parallel list aligned.
                        noteSlurStaves.Add(noteSlurStaves[i]);
                    }
                    else
                    {
                        // dashlength carries the vertical difference between slur ends; 0 for a
                        // slur cut at the line end.
                        noteSlur.spacelength = (decimal)xMeasure - (noteSlur.defaultx + noteSlur.relativex);
                        noteSlur.dashlength = 0;
                        noteSlur.divided = true;
                    }
                }
            }
        }

        /**
         * Calculate the xpositions of the text containing octaveShifts in a measure line given its starting x coordinate.
         *
         * @param measureRepresentationsInLine Measures in the line to calculate the octaveShifts.
         * @param xMeasureStart Measure starting x coordinate.
         * @param lineWidth Whole musical line width.
         * @param octaveShifts All octaveShifts in this measure.
         * @param octaveShiftsMeasure Xpositions of start for the octaveShifts that are started already.
         */
        private void calculateOctaveShifts(List<List<List<float>>> extremeNotes, List<MeasureRepresentation> measureRepresentationsInLine,
                             double xMeasureStart, double lineWidth, List<octaveshift> octaveShifts, List<double> octaveShiftsMeasure)
        {
            // Works like the wedges: heights clear of the extreme notes, pairing in
            // updateOctaveShifts, and line-start copies at default-x 10 for shifts crossing a line
            // end.
            double xMeasure = xMeasureStart;
            for (int k = 0; k < measureRepresentationsInLine.Count; k++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[k];
                double width = 0;
                for (int j = 0; j < measureRepresentationsInLine[0].getMeasures().Count; j++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[j];
                    width = (double)scorepartwisePartMeasure.width;
                }

                List<List<object>> measureInstants = new List<List<object>>();
                measureInstants.AddRange(measureRepresentation.getMeasureData());

                for (int i = 0; i < measureRepresentation.getMeasures().Count; i++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[i];
                    if (scorepartwisePartMeasure.Items != null)
                    {
                        foreach (object obj in scorepartwisePartMeasure.Items)
                        {
                            if (obj.GetType() == typeof(direction))
                            {
                                direction direction = (direction)obj;
                                if (direction.directiontype != null)
                                {
                                    foreach (directiontype directiontype in direction.directiontype)
                                    {
                                        if (directiontype.Items != null)
                                        {
                                            foreach (object itemObj in directiontype.Items)
                                            {
                                                if (itemObj.GetType() == typeof(octaveshift))
                                                {
                                                    octaveshift octaveShift = (octaveshift)itemObj;
                                                    float octaveShiftDesp = SEPARATION_OBJECTS_STAFF;

                                                    int staffIndex = direction.getStaffN() - 1;
                                                    // The sign of default-y set in prepareGraphingData
                                                    // (30 above, -70 below) decides which side is
                                                    // adjusted.
                                                    if (octaveShift.defaulty >= 0)
                                                    {
                                                        if (i < extremeNotes.Count && staffIndex < extremeNotes[i].Count && extremeNotes[i][staffIndex].Count > 0)
                                                        {
                                                            octaveShiftDesp = Math.Max(octaveShiftDesp, extremeNotes[i][staffIndex][0] + LENGHT_CRESCENDO);
                                                        }
                                                        octaveShift.defaulty = (decimal)octaveShiftDesp;
                                                    }
                                                    else
                                                    {
                                                        if (i < extremeNotes.Count && staffIndex < extremeNotes[i].Count && extremeNotes[i][staffIndex].Count > 1)
                                                        {
                                                            octaveShiftDesp = Math.Min(-octaveShiftDesp, extremeNotes[i][staffIndex][1] - LENGHT_CRESCENDO + getStaffLenght());
                                                        }
                                                        octaveShift.defaulty = (decimal)(-getStaffLenght() - octaveShiftDesp);
                                                    }
                                                    // Pairing is done after the height is set so copies
                                                    // made at the line end start from the adjusted
                                                    // height.
                                                    updateOctaveShifts(itemObj, octaveShifts, octaveShiftsMeasure, xMeasure, xMeasureStart);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                xMeasure += width;
            }

            for (int i = 0; i < octaveShifts.Count; i++)
            {
                octaveshift octaveShift = octaveShifts[i];
                float octaveShiftDesp = SEPARATION_OBJECTS_STAFF;
                if (!octaveShift.added)
                {
                    if (octaveShift.divided)
                    {
                        octaveshift octaveShiftQ = (octaveshift)octaveShift.Clone();
                        if (octaveShiftQ.defaulty >= 0)
                        {
                            octaveShiftQ.defaulty = (decimal)octaveShiftDesp;
                        }
                        else
                        {
                            octaveShiftQ.defaulty = (decimal)(-getStaffLenght() - octaveShiftDesp);
                        }
                        octaveShiftQ.added = true;
                        octaveShiftQ.spacelength = (decimal)lineWidth;
                        octaveShiftQ.defaultx = 10;
                        octaveShifts.Add(octaveShiftQ);
                        octaveShiftsMeasure.Add(0);
                    }
                    else
                    {
                        // spacelength = line end - (start measure x + shift default-x).
                        octaveShift.spacelength = (decimal)(xMeasure - ((double)octaveShift.defaultx + octaveShiftsMeasure[i]));
                        octaveShift.divided = true;
                    }
                }
            }

            for (int i = 0; i < octaveShifts.Count; i++)
            {
                octaveshift octaveShift = (octaveshift)octaveShifts[i];
                if (octaveShift.added)
                {
                    direction direction = new direction();
                    direction.directiontype = new directiontype[1];
                    direction.staff = octaveShift.staff + "";

                    directiontype directiontype = new directiontype();

                    directiontype.Items = new object[1];
                    directiontype.ItemsElementName = new ItemsChoiceType7[1];
                    directiontype.Items[0] = octaveShift;
                    directiontype.ItemsElementName[0] = ItemsChoiceType7.octaveshift;
                    direction.directiontype[0] = directiontype;
                    // Copies are placed like wedge copies, in the extra data of the part named by
                    // the shift's track.
                    measureRepresentationsInLine[0].getMeasures()[(int)octaveShift.track]
                                                    .MeasureExtraData.Add(direction);
                    octaveShifts.RemoveAt(i);
                    octaveShiftsMeasure.RemoveAt(i);
                    i--;
                }
            }
        }

        /**
         * Calculate line measures ypositions in the music score, depending on the content lenght of each measure.
         *
         * @param measureRepresentationsInLine Line list that contains the set of measures to calculate the measure total width
         * of the music score.
         * @param showableParts Parts to show in the scorepartwise (musicxml file readed).
         * @param yMeasure Y math coordinate position to display the measures of the line.
         * @return Real measures y position where the drawn music lines will not collide with the measures.
         */
        private double calculateLineMeasuresYMusicDataPosition(List<List<List<float>>> yExtremeNote, List<MeasureRepresentation> measureRepresentationsInLine, List<scorepartwisePart> showableParts,
                                                double yMeasure)
        {
            /*check staffs sizes*/
            List<List<double>> yMeasuresDesp = new List<List<double>>();
            // Vertical pass for one line. Each staff starts with 65 of space above it plus its own
            // height; freeTextCollisions then receives these lists with the extremes, so any space
            // it adds moves the staves. If page dividers are on and the line would pass the page
            // bottom, a new page starts. Each part measure gets its y and the offsets of its
            // staves, and the return value is where the next line starts.
            List<List<double>> staffLengths = new List<List<double>>();
            for (int i = 0; i < showableParts.Count; i++)
            {
                List<double> staffsMeasuresDesp = new List<double>();
                List<double> staffLengths1 = new List<double>();
                for (int j = 0; j < showableParts[i].staffs; j++)
                {
                    staffsMeasuresDesp.Add(65);
                    if (showableParts[i].IsTAB[j])
                    {
                        staffLengths1.Add((showableParts[i].StaffLinesCount[j] - 1) * SEPARATION_LINES_IN_TAB);
                    }
                    else
                    {
                        staffLengths1.Add((showableParts[i].StaffLinesCount[j] - 1) * SEPARATION_LINES_IN_STAFF);
                    }
                }
                yMeasuresDesp.Add(staffsMeasuresDesp);
                staffLengths.Add(staffLengths1);
            }
            // A new collision helper per line, given this calculator and the shared data reader.
            MusicXMLCollisions musicXMLCollisions = new MusicXMLCollisions(this, dataReader);
            musicXMLCollisions.freeTextCollisions(yExtremeNote, measureRepresentationsInLine, yMeasuresDesp, staffLengths);


            newPage = false;
            if (usePageDividers)
            {
                // Total line height: every staff's space plus height, plus 65.
                double staffLenghtS = getStaffLenght(yMeasuresDesp, staffLengths) + 65;
                double max = yMeasure + staffLenghtS;
                double max2 = yStartPage + pageHeight;
                // A break needs at least one line already on the page, so a line taller than a
                // page is still placed.
                if (max > max2 && linesInPage > 0)
                {
                    newPage = true;
                    linesInPage = 0;
                    // The new page starts at the old page end, or at the current y if that lies
                    // further down, and the line moves 200 + 65 below it.
                    yStartPage = Math.Max(yStartPage + pageHeight, yMeasure);
                    yMeasure = yStartPage + (200 + 65);
                }
            }

            double yAux = yMeasure;
            for (int j = 0; j < measureRepresentationsInLine.Count; j++)
            {
                MeasureRepresentation measureRepresentation = measureRepresentationsInLine[j];
                yMeasure = yAux;
                for (int i = 0; i < measureRepresentation.getMeasures().Count; i++)
                {
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[i];
                    // Only the first part measure of the line's first measure carries the NewPage
                    // flag.
                    if (i == 0 && j == 0)
                    {
                        scorepartwisePartMeasure.NewPage = newPage;
                        pageCount++;
                    }
                    else
                    {
                        scorepartwisePartMeasure.NewPage = false;
                    }
                    scorepartwisePartMeasure.Y = (float)yMeasure;
                    scorepartwisePartMeasure.Ystaffs = new List<float>();
                    double measureAcumSep = 0;
                    // Ystaffs holds each staff's offset from the part's y: 0 for staff 1, 65 + 40
                    // = 105 for staff 2 below a five-line staff. yMeasure then advances by the
                    // part's total, stacking parts downward.
                    for (int k = 0; k < showableParts[i].staffs; k++)
                    {
                        scorepartwisePartMeasure.Ystaffs.Add((float)measureAcumSep);
                        if (showableParts[i].IsTAB[k])
                        {
                            measureAcumSep += yMeasuresDesp[i][k] + (showableParts[i].StaffLinesCount[k] - 1) * SEPARATION_LINES_IN_TAB;
                        }
                        else
                        {
                            measureAcumSep += yMeasuresDesp[i][k] + (showableParts[i].StaffLinesCount[k] - 1) * SEPARATION_LINES_IN_STAFF;
                        }
                    }
                    yMeasure += measureAcumSep;
                }
            }

            // Returns the last part's bottom - 65 + 116: one part with one five-line staff at 200
            // ends at 305 and returns 356.
            return (float)yMeasure - 65 + (50d + 66); //score line comfort area + crescendo comfort area
        }

        /**
         * Get the maximum and minimum notes in a set of measures.
         *
         * @param measureRepresentationsInLine Measures to extract the max min positions.
         * @param track Musical track index to extract their notes positions.
         * @param staff Musical staff index to extract their notes positions.
         * @return List of y maximum extreme and y minimum extreme.
         */
        private List<float> getYExtremesNote(List<MeasureRepresentation> measureRepresentationsInLine, int track, int staff)
        {
            // Starts at 10 and -10 so an empty staff still reports a band; each note on the staff
            // widens it 5 past its head. Example: notes at 20 and -50 give [25, -55].
            float yNoteMax = 10, yNoteMin = -10;
            foreach (MeasureRepresentation measureRepresentation in measureRepresentationsInLine)
            {
                // track indexes getMeasures(), so part measure order must match showable-part
                // order.
                scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[track];
                if (scorepartwisePartMeasure.Items != null)
                {
                    foreach (object obj in scorepartwisePartMeasure.Items)
                    {
                        if (obj.GetType() == typeof(note))
                        {
                            note curNote = (note)obj;
                            if (curNote.getStaffN() == staff)
                            {
                                yNoteMax = Math.Max(yNoteMax, (float)curNote.defaulty + 5); // 2 extreme white spaces
                                yNoteMin = Math.Min(yNoteMin, (float)curNote.defaulty - 5);
                            }
                        }
                    }
                }
            }
            List<float> result = new List<float>();
            result.Add(yNoteMax);
            result.Add(yNoteMin);
            return result;
        }

        /**
         * Get the distance to add to each measure in order to fill the line with space.
         *
         * @param lineWidth Length of the line available to add.
         * @param longitudeInLine Total lenght of the measures in a line.
         * @param lastLine Indicates if it is the last line.
         * @param measureRepresentationsInLine Measures in the line to calculate the separation.
         * @return Separation for the measures.
         */
        private double getDistanceToAddToEachMeasureToFillLine(double lineWidth, double longitudeInLine, bool lastLine,
                                                    List<MeasureRepresentation> measureRepresentationsInLine)
        {
            double distance = (lineWidth - longitudeInLine) / (measureRepresentationsInLine.Count);
            double maxSep = lineWidth / 3;
            if (distance > maxSep && lastLine)
            {
                distance = maxSep;
            }
            return distance;
        }

        /**
         * Return the voice that requires stem up for the given set of group notes (separated for the beams functionality).
         * @param notes Notes to extract the max min positions.
         */
        private int getUpVoice(List<List<List<note>>> notes)
        {
            // Returns the voice whose pitched, non-grace notes have the highest average default-y;
            // a voice without such notes counts as -20. The first voice seeds the choice and later
            // ones must beat it strictly. Example: voice 1 averaging -30 and voice 2 averaging -10
            // gives voice 2.
            double maxPositionV = 0;
            int upVoice = 1;
            for (int a = 0; a < notes.Count; a++)
            {
                List<List<note>> notesA = notes[a];
                double positionA = 0;
                int notesActive = 0;
                int voiceA = 1;
                for (int b = 0; b < notesA.Count; b++)
                {
                    List<note> noteInstant = notesA[b];
                    for (int c = 0; c < noteInstant.Count; c++)
                    {
                        note note = noteInstant[c];
                        if (!note.isGraceNote())
                        {
                            if (note.getDuration().HasValue && !note.isRest())
                            {
                                voiceA = note.getVoice();
                                positionA += (double)note.defaulty;
                                notesActive++;
                            }
                        }
                    }
                }
                if (notesActive > 0)
                {
                    positionA /= notesActive;
                }
                else
                {
                    positionA = -20;
                }
                if (a == 0 || positionA > maxPositionV)
                {
                    maxPositionV = positionA;
                    upVoice = voiceA;
                }
            }
            return upVoice;
        }

        /**
         * Get an array from a scorepartwise part measure contaning all its notes, separated by the stff
         * and the voice that the notes are in.
         *
         * @param currentMeasure Score measure to extract notes from.
         * @return List of notes array divided by staff and voice.
         */
        private List<List<List<List<note>>>> getNotesDividedByStaffsAndVoices(scorepartwisePartMeasure currentMeasure)
        {
            /*Notes with beams*/
            List<List<List<List<note>>>> notes = new List<List<List<List<note>>>>();
            // Builds notes[staff][voice][instant] = notes sounding together, with staves and
            // voices in order of first appearance and instants ordered by start time in the
            // parallel notesBeamsTime. Chord notes join their base note's instant; a grace note
            // gets an instant of its own next to the note it shares a start with. Each instant is
            // finally sorted from highest to lowest pitch.
            List<List<List<double>>> notesBeamsTime = new List<List<List<double>>>();
            if (currentMeasure.Items != null)
            {
                /*getDuration for each note i chord and beans information saved in the measures*/
                double durAcumulada = 0;
                // durAcumuladaUsed is the start of the current note: a non-chord note with a
                // duration starts where the cursor was, chord notes keep the base note's start,
                // and backup or forward move both values.
                double durAcumuladaUsed = 0;
                foreach (object mXMLInstant in currentMeasure.Items)
                {
                    if (mXMLInstant.GetType() == typeof(note))
                    {
                        note note = (note)mXMLInstant;
                        if (note.getDuration().HasValue && !note.hasChord())
                        {
                            durAcumuladaUsed = durAcumulada;
                            durAcumulada += (double)note.getDuration().Value;
                        }
                        // Staff groups are found by comparing with the first note stored in each
                        // group.
                        int indexStaff = notes.Count;
                        for (int i = 0; i < notes.Count; i++)
                        {
                            if (notes[i].Count > 0 && notes[i][0].Count > 0 && notes[i][0][0].Count > 0)
                            {
                                note note1 = notes[i][0][0][0];
                                if (note1.getStaffN() == note.getStaffN())
                                {
                                    indexStaff = i;
                                    break;
                                }
                            }
                        }
                        if (indexStaff == notes.Count)
                        {
                            notes.Add(new List<List<List<note>>>());
                            notesBeamsTime.Add(new List<List<double>>());
                        }

                        int indexVoice = notes[indexStaff].Count;
                        for (int i = 0; i < notes[indexStaff].Count; i++)
                        {
                            if (notes[indexStaff][i].Count > 0 && notes[indexStaff][i][0].Count > 0)
                            {
                                note note0 = notes[indexStaff][i][0][0];
                                if (note0.getVoice() == note.getVoice())
                                {
                                    indexVoice = i;
                                    break;
                                }
                            }
                        }
                        if (indexVoice == notes[indexStaff].Count)
                        {
                            notes[indexStaff].Add(new List<List<note>>());
                            notesBeamsTime[indexStaff].Add(new List<double>());
                        }
                        List<List<note>> notesA = notes[indexStaff][indexVoice];
                        List<double> notesABeamsTime = notesBeamsTime[indexStaff][indexVoice];

                        int indexInstant = notesA.Count;
                        double durAcumP = 0;
                        bool add = false;
                        // Scans the voice's instants: the last one with the same start becomes the
                        // candidate; the first with a later start ends the scan and, with no
                        // candidate, receives a new instant in front of it.
                        for (int i = 0; i < notesA.Count; i++)
                        {
                            durAcumP = notesABeamsTime[i];
                            if (durAcumuladaUsed == durAcumP)
                            {
                                indexInstant = i;
                            }
                            else if (durAcumuladaUsed < durAcumP)
                            {
                                if (indexInstant != notesA.Count)
                                {
                                    break;
                                }
                                add = true;
                                indexInstant = i;
                                break;
                            }
                            else
                            {
                                if (notesA[i].Count > 0 && !notesA[i][0].isGraceNote())
                                {
                                    if (notesA[i][0].getDuration().HasValue)
                                    {
                                        durAcumP += (double)notesA[i][0].getDuration().Value;
                                    }
                                }
                            }
                        }
                        if (indexInstant == notesA.Count)
                        {
                            add = true;
                        }
                        else if (!add)
                        {
                            note note0 = notesA[indexInstant][0];
                            // A same-start candidate is joined only by a chord note of the same
                            // grace kind; anything else gets a new instant just after it. Example:
                            // C at 0 then chord E at 0 share an instant; a grace note with no
                            // duration keeps the previous note's start and gets its own instant
                            // after that note's.
                            if (note.isGraceNote() != note0.isGraceNote() || !note.hasChord())
                            {
                                add = true;
                                indexInstant = indexInstant + 1;
                            }
                        }
                        if (add)
                        {
                            notesA.Insert(indexInstant, new List<note>());
                            notesABeamsTime.Insert(indexInstant, durAcumuladaUsed);
                        }
                        // Start times are inserted with their instant, keeping both lists
                        // parallel.
                        notesA[indexInstant].Add(note);
                    }
                    if (mXMLInstant.GetType() == typeof(backup))
                    {
                        backup backUp = (backup)mXMLInstant;
                        durAcumulada -= (double)backUp.duration;
                        durAcumuladaUsed = durAcumulada;
                    }
                    if (mXMLInstant.GetType() == typeof(forward))
                    {
                        forward forward1 = (forward)mXMLInstant;
                        durAcumulada += (double)forward1.duration;
                        durAcumuladaUsed = durAcumulada;
                    }
                }
            }
            // Sorting last means notes within an instant are ordered by pitch regardless of
            // document order.
            for (int i = 0; i < notes.Count; i++)
            {
                for (int j = 0; j < notes[i].Count; j++)
                {
                    for (int k = 0; k < notes[i][j].Count; k++)
                    {
                        notes[i][j][k] = sortNotes(notes[i][j][k]);
                    }
                }
            }
            return notes;
        }

        /**
         * Check if the track of the note is assigned to a clef which is a tab clef.
         *
         * @param note0 Note with the track info.
         * @return True if it is asigned to a tab clef.
         */
        private bool isTabClef(note note0)
        {
            // Reads the TAB flag for the note's staff in the showable part named by its track.
            scorepartwisePart part = showableParts[(int)note0.track];
            if (part.IsTAB[note0.getStaffN() - 1])
            {
                return true;
            }
            return false;
        }

        /**
         * Order musicxml note list according to thier pitch value.
         *
         * @param notes List of musicxml notes.
         * @return Ordered musicxml notes.
         */
        private List<note> sortNotes(List<note> notes)
        {
            // Insertion sort by MIDI pitch among notes of the same track, then reversed, so the
            // highest pitch comes first; callers treat index 0 as the top note.
            List<note> result = new List<note>();
            for (int j = 0; j < notes.Count; j++)
            {
                note obj1 = notes[j];
                int index = 0;

                for (int i = 0; i < result.Count; i++)
                {
                    if (musicXMLMidiConversor.musicXMLPitchToMidiPitch(obj1.getPitch()) <= musicXMLMidiConversor.musicXMLPitchToMidiPitch(result[i].getPitch()) &&
                        obj1.track == result[i].track)
                    {
                        break;
                    }
                    index = i + 1;
                }
                result.Insert(index, obj1);
            }
            result.Reverse();

            return result;
        }

        /**
         * Modify all types of attributes and their x values into the biggest so
         * the xBarline can respect all the elements that will be drawn in this kind
         * of structure.
         *
         * @param xBarline X coordinate where the barline will end.
         * @param curAttributes Attributes to update the xbarline.
         */
        private float updateXBarline(float xBarline, attributes curAttributes)
        {
            // Raises the left barline x past the first clef (x + 25 + 15), every accidental of the
            // first key (x + 8 + 4 + 10) and the first time (x + 22.5). Example: a clef at 17
            // gives 57.
            if (curAttributes.clef != null && curAttributes.clef.Length > 0)
            {
                float clefXMax = (float)curAttributes.clef[0].defaultx + CLEF_WIDTH + 15;
                xBarline = Math.Max(xBarline, clefXMax);
            }
            if (curAttributes.key != null && curAttributes.key.Length > 0)
            {
                for (int j = 0; j < curAttributes.key[0].açcidentals.Count; j++)
                {
                    float auxX = (float)curAttributes.key[0].açcidentals[j].defaultx + ACCIDENTAL_WIDTH + NOTE_SEPARATION_ACCIDENTAL + 10; /*security separation*/
                    xBarline = Math.Max(xBarline, auxX);
                }
            }
            if (curAttributes.time != null && curAttributes.time.Length > 0)
            {
                float timeXMax = (float)curAttributes.time[0].defaultx + 22.5f;
                xBarline = Math.Max(xBarline, timeXMax);
            }
            return xBarline;
        }

        /**
         * Check if is the data reads a break point where the instant will have to have notes (and from
         * there separated 4 times and joined 90% after).
         *
         * @param curData Instant to check its type.
         */
        private bool isBreakPoint(List<object> curData)
        {
            // Break points are instants starting with a time, note, dynamics or wedge; repeated
            // line-start signs are inserted before them.
            if ((curData[0].GetType() == typeof(time) || curData[0].GetType() == typeof(note)) ||
                    curData[0].GetType() == typeof(dynamics) || curData[0].GetType() == typeof(wedge))
            {
                return true;
            }
            return false;
        }

        /*STAFF PARAMETERS*/

        /**
         * Get staff length according to the y desp of the measures and the lenght of the staffs.
         *
         * @param yMeasures Measures ydesp.
         * @param staffLengths Staff lenghts
         */
        private double getStaffLenght(List<List<double>> yMeasures, List<List<double>> staffLengths)
        {
            // Sum over all parts and staves of the space above each staff and its height.
            double measureStaffsLenght = 0;
            for (int i = 0; i < yMeasures.Count; i++)
            {
                for (int j = 0; j < yMeasures[i].Count; j++)
                {
                    measureStaffsLenght += yMeasures[i][j] + staffLengths[i][j];
                }
            }
            return measureStaffsLenght;
        }

        /*CALCULATE ADDITIONAL DATA METHODS*/
        /**
         * Update the ties of a list of notes, matching each tie stop with its tie start.
         *
         * @param listData List of notes that need to be parsed to be saved as ties or ignored.
         * @param noteTies Parsed notes containing their staring defaultX and a second (offsetted) defaultX that determines
         * where the line of the tie should start.
         * @param noteTiesStaves Staff data of the stating notes in the list.
         * @param xMeasure X math coordinates where the measure starts.
         * @param xMeasurestart X math coordinates where the line starts.
         */
        private void updateTies(List<List<note>> listData, List<tied> noteTies, List<note> noteTiesStaves,
                             double xMeasure, double xMeasureStart)
        {
            // For each note of a voice's instants, first closes ties that stop here, then opens
            // ties that start here, so a note tied on both sides ends the old tie before starting
            // a new one. A stop matches the first open tie from a note of the same voice, track
            // and getPitchInt12 value.
            for (int j = 0; j < listData.Count; j++)
            {
                for (int i = 0; i < listData[j].Count; i++)
                {
                    note note = listData[j][i];
                    // Ties bend under when the stem is up, over otherwise or when the note has no
                    // stem.
                    overunder tieOrientation = overunder.over;
                    if (note.stem != null)
                    {
                        if (note.stem.Value.Equals(stemvalue.up))
                        {
                            tieOrientation = overunder.under;
                        }
                    }


                    if (note.notations != null)
                    {
                        foreach (notations notations in note.notations)
                        {
                            if (notations.Items != null)
                            {
                                foreach (object item in notations.Items)
                                {
                                    if (item.GetType() == typeof(tied))
                                    {
                                        tied tieGroup = (tied)item;
                                        if (tieGroup.type.Equals(startstopcontinue.stop))
                                        {
                                            for (int s = 0; s < noteTiesStaves.Count; s++)
                                            {
                                                if (noteTiesStaves[s].getVoice() == note.getVoice() &&
                                                    noteTiesStaves[s].track == note.track &&
                                                    dataReader.getPitchInt12(noteTiesStaves[s].getPitch()) ==
                                                    dataReader.getPitchInt12(note.getPitch()))
                                                {
                                                    // The start is kept as measure x (relativex) plus
                                                    // note x + 6.25; the end is this note's absolute x +
                                                    // 6.25. Example: start 300 + 56.25, end 500 + 30 +
                                                    // 6.25, giving a spacelength of 180.
                                                    double xA = xMeasure + (double)note.defaultx + 6.25;
                                                    double xB = (double)noteTies[s].defaultx + (double)noteTies[s].relativex;
                                                    double xF = xA - xB;

                                                    noteTies[s].spacelength = (decimal)xF;
                                                    noteTies[s].orientation = tieOrientation;
                                                    // Removing at s from both lists keeps them parallel.
                                                    noteTiesStaves.RemoveAt(s);
                                                    noteTies.RemoveAt(s);

                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                foreach (object item in notations.Items)
                                {
                                    if (item.GetType() == typeof(tied))
                                    {
                                        tied tieGroup = (tied)item;
                                        if (tieGroup.type.Equals(startstopcontinue.start))
                                        {
                                            // relativex holds the start measure's x so the stop,
                                            // possibly in a later measure, can compute an absolute
                                            // span.
                                            tieGroup.relativex = (decimal)xMeasure;
                                            tieGroup.defaultx = (decimal)((float)note.defaultx + 6.25f);
                                            tieGroup.defaulty = note.defaulty;
                                            tieGroup.orientation = tieOrientation;
                                            noteTies.Add(tieGroup);
                                            noteTiesStaves.Add(note);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /**
         * Update the slurs of a list of notes, matching each slur stop with its slur start.
         *
         * @param listData List of notes that need to be parsed to be saved as slurs or ignored.
         * @param noteSlurs Parsed notes containing their staring defaultX and a second (offsetted) defaultX that determines
         * where the line of the slur should start.
         * @param noteSlursStaves Staff data of the stating notes in the list.
         * @param xMeasure X math coordinates where the measure starts.
         * @param xMeasurestart X math coordinates where the line starts.
         */
        private void updateSlurs(List<List<note>> listData, List<slur> noteSlurs, List<note> noteSlursStaves,
                                double xMeasure, double xMeasureStart)
        {
            // For each instant, first finds the chord's vertical extent, then places each slur end
            // at its top or bottom. A start replaces any open slur with the same track, number and
            // staff; a stop measures the span and vertical difference from its start or, when the
            // start was split on an earlier line, draws from the line start.
            for (int j = 0; j < listData.Count; j++)
            {
                double yMaxChord = 0;
                double yMinChord = 0;
                bool yAddStickMax = false;
                bool yAddStickMin = false;
                for (int i = 0; i < listData[j].Count; i++)
                {
                    note note = listData[j][i];
                    // Each head counts 5 above and below; a stem tip (yAddStick) reaching further
                    // becomes the extreme, and the yAddStick flags record that the extreme is a
                    // stem tip.
                    double yMaxAux = (double)note.defaulty + 5;
                    double yMinAux = (double)note.defaulty - 5;
                    if (yMaxAux > yMaxChord || i == 0)
                    {
                        yMaxChord = yMaxAux;
                    }
                    if (yMinAux < yMinChord || i == 0)
                    {
                        yMinChord = yMinAux;
                    }
                    if (yMaxAux > yMaxChord)
                    {
                        yAddStickMax = false;
                        yMaxChord = yMaxAux;
                    }
                    if (yMinAux < yMinChord)
                    {
                        yAddStickMin = false;
                        yMinChord = yMinAux;
                    }

                    if (note.yAddStick.HasValue)
                    {
                        double dif = note.yAddStick.Value;
                        yMaxAux = (double)note.defaulty + dif;
                        yMinAux = yMaxAux;
                        if (dif > 0 && yMaxAux > yMaxChord)
                        {
                            yAddStickMax = true;
                            yMaxChord = yMaxAux;
                        }
                        if (dif < 0 && yMinAux < yMinChord)
                        {
                            yAddStickMin = true;
                            yMinChord = yMinAux;
                        }
                    }
                }

                for (int i = 0; i < listData[j].Count; i++)
                {
                    note note = listData[j][i];
                    if (note.notations != null)
                    {
                        foreach (notations notations in note.notations)
                        {
                            if (notations.Items != null)
                            {
                                foreach (object item in notations.Items)
                                {
                                    if (item.GetType() == typeof(slur))
                                    {
                                        // Orientation is chosen per note from where it sits within
                                        // the chord span.
                                        overunder slurOrientation = getSlurOrientation(note, yMaxChord, yMinChord);
                                        slur slur = (slur)item;
                                        // Slur state is reset on every pass, so a slur reached
                                        // again by updateMeasureNotes is recomputed.
                                        slur.divided = false;
                                        slur.track = note.track;
                                        slur.staff = note.getStaffN();
                                        slur.spacelengthSpecified = false;
                                        slur.orientation = slurOrientation;

                                        double noteYAddSlur = 0;
                                        float noteXDesp = 6.25f;
                                        // Under: the slur end sits at the chord bottom, at x 0
                                        // when that is a stem tip; over: at the chord top, at x
                                        // 12.5 when that is a stem tip; otherwise at half a head
                                        // width, 6.25.
                                        if (slurOrientation.Equals(overunder.under))
                                        {
                                            noteYAddSlur = yMinChord;
                                            if (yAddStickMin)
                                            {
                                                noteXDesp = 0;
                                            }
                                        }
                                        else
                                        {
                                            noteYAddSlur = yMaxChord;
                                            if (yAddStickMax)
                                            {
                                                noteXDesp = NEGRA_WIDTH;
                                            }
                                        }
                                        if (slur.type.Equals(startstopcontinue.start))
                                        {
                                            for (int s = 0; s < noteSlursStaves.Count; s++)
                                            {
                                                if (noteSlursStaves[s].track == note.track && slur.getNumberInt() == noteSlurs[s].getNumberInt() &&
                                                    slur.staff == noteSlurs[s].staff)
                                                {
                                                    /*remove it from the previous lists*/
                                                    noteSlursStaves.RemoveAt(s);
                                                    noteSlurs.RemoveAt(s);
                                                }
                                            }
                                            slur.relativex = (decimal)xMeasure;

                                            slur.defaultx = (decimal)((float)note.defaultx + noteXDesp);
                                            slur.defaulty = (decimal)noteYAddSlur;

                                            noteSlurs.Add(slur);
                                            noteSlursStaves.Add(note);
                                        }
                                        else if (slur.type.Equals(startstopcontinue.stop))
                                        {
                                            bool divided = false;
                                            for (int s = 0; s < noteSlursStaves.Count; s++)
                                            {
                                                if (noteSlursStaves[s].track == note.track && slur.getNumberInt() == noteSlurs[s].getNumberInt() &&
                                                    slur.staff == noteSlurs[s].staff && !slur.added)
                                                {
                                                    // On the same line, spacelength is the horizontal
                                                    // span and dashlength the vertical rise from start
                                                    // to end.
                                                    if (!noteSlurs[s].divided)
                                                    {
                                                        noteXDesp = 6.25f;
                                                        if (noteSlurs[s].orientation.Equals(overunder.under))
                                                        {
                                                            noteYAddSlur = yMinChord;
                                                            if (yAddStickMin)
                                                            {
                                                                noteXDesp = 0;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            noteYAddSlur = yMaxChord;
                                                            if (yAddStickMax)
                                                            {
                                                                noteXDesp = NEGRA_WIDTH;
                                                            }
                                                        }
                                                        double xA = xMeasure + (double)note.defaultx + noteXDesp;
                                                        double xB = (double)(noteSlurs[s].defaultx + noteSlurs[s].relativex);
                                                        double xF = xA - xB;
                                                        noteSlurs[s].spacelength = (decimal)xF;
                                                        double yA = noteYAddSlur - (double)noteSlurs[s].defaulty;
                                                        noteSlurs[s].dashlength = (decimal)yA;
                                                    }
                                                    else
                                                    {
                                                        divided = true;
                                                    }
                                                    /*remove it from the previous lists*/
                                                    noteSlursStaves.RemoveAt(s);
                                                    noteSlurs.RemoveAt(s);
                                                }
                                            }
                                            if (divided)
                                            {
                                                //when the start note and end note are in a different line
                                                double xA = xMeasure + (double)note.defaultx + 6.25 - xMeasureStart;
                                                // Split slur: this note's piece starts at the line
                                                // start. Example: line start 80, measure at 300,
                                                // note at 50: span 300 + 56.25 - 80 = 276.25 and
                                                // default-x 56.25 - 276.25 = -220, which is 80 - 300
                                                // relative to the measure.
                                                slur.defaultx = (decimal)((double)note.defaultx + 6.25 - xA);
                                                slur.defaulty = (decimal)noteYAddSlur;
                                                slur.spacelength = (decimal)xA;
                                                slur.dashlength = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /**
         * Get the orientation of a given note, given the maximum yMax and minimum yMin allowed orientations.
         *
         * @param note Note to check the orientation value.
         * @param yMax Maximum acceptable value.
         * @param yMin Minimum acceptable value.
         * @return Over or under orientation depending of the limits.
         */
        private overunder getSlurOrientation(note note, double yMax, double yMin)
        {
            // Under when the note is nearer the bottom of the span, over otherwise, including
            // ties. Example: span 20 to -30 and a note at -25: 45 > 5, so under.
            double maxDiff = yMax - (double)note.defaulty;
            double minDiff = yMin - (double)note.defaulty;
            if (Math.Abs(maxDiff) > Math.Abs(minDiff))
            {
                return overunder.under;
            }
            return overunder.over;
        }

        /**
         * Update the parameters of a given ending (divided or not divided)
         *
         * @param ending Ending to update its properties (add corresponding value to the endlenght and divided).
         * @param endingsStart Lists of endings going to list in the new line.
         * @param endingsMeasure List where the xpositions of all the endings are saved for those that are going to be on the new line.
         * @param xMeasure x coordinate where the measure starts for this ending.
         * @param xMeasureStart X coordinate where the music line starts.
         * @param measureWidth Width of this measure.
         */
        private void updateEnding(ending ending, List<ending> endingsStart, List<double> endingsMeasure, double xMeasure,
                                    double xMeasureStart, double measureWidth)
        {
            /*Starting contains the initial properties*/
            ending.divided = false;
            if (ending.type.Equals(startstopdiscontinue.start))
            {
                endingsStart.Add(ending);
                endingsMeasure.Add(xMeasure);
            }
            else if (ending.type.Equals(startstopdiscontinue.stop) || ending.type.Equals(startstopdiscontinue.discontinue))
            {
                bool divided = false;
                for (int j = 0; j < endingsStart.Count; j++)
                {
                    ending endingStart = endingsStart[j];
                    if (ending.number != null && endingStart.number != null && ending.track == endingStart.track &&
                        ending.number.Equals(endingStart.number))
                    {
                        if (!endingStart.divided)
                        {
                            endingStart.endlength = (decimal)(xMeasure + measureWidth - (endingsMeasure[j] + (double)endingStart.defaultx));
                            divided = true;
                        }
                        /*remove it from the previous lists*/
                        endingsStart.RemoveAt(j);
                        endingsMeasure.RemoveAt(j);
                        j--;
                    }
                }
                if (!divided)
                {
                    ending.endlength = (decimal)(xMeasureStart - xMeasure - (double)ending.defaultx) + (decimal)51; /*51 is the endings x start*/
                    ending.divided = true;
                }
            }
        }

        /**
         * Update the parameters of a given wedge (divided or not divided).
         *
         * @param wedge1 Wedge to be modified updating the spacelength parameter.
         * @param wedgesStart Lists of wedges that they are created in a measure line.
         * @param wedgesMeasure List of x positions of the start of all the wedges listed in the previous list.
         * @param xMeasure X math coordinates of the measure start.
         * @param xMeasureStart X math coordinates of the music line start.
         */
        private void updateWedges(wedge wedge1, List<wedge> wedgesStart, List<double> wedgesMeasure,
                                    double xMeasure, double xMeasureStart)
        {
            wedge1.spacelength = 0;
            wedge1.divided = false;
            if (wedge1.type.Equals(wedgetype.crescendo) || wedge1.type.Equals(wedgetype.diminuendo))
            {
                wedgesStart.Add(wedge1);
                wedgesMeasure.Add(xMeasure);
            }
            else if (wedge1.type.Equals(wedgetype.stop))
            {
                bool divided = false;
                for (int j = 0; j < wedgesStart.Count; j++)
                {
                    wedge wedge = wedgesStart[j];
                    if (wedge.getNumberInt() == wedge1.getNumberInt() && wedge.track == wedge1.track &&
                        wedge.staff == wedge1.staff)
                    {
                        if (!wedge.divided)
                        {
                            wedge.spacelength = (decimal)(xMeasure + (float)wedge1.defaultx - (wedgesMeasure[j] + (float)wedge.defaultx));
                            divided = true;
                        }
                        /*remove it from the previous lists*/
                        wedgesStart.RemoveAt(j);
                        wedgesMeasure.RemoveAt(j);
                        break;
                    }
                }
                if (!divided)
                {
                    wedge1.spacelength = (decimal)(xMeasure + (double)wedge1.defaultx - xMeasureStart);
                    wedge1.divided = true;
                }
            }
        }

        /**
         * Update the parameters of a given octaveShift (divided or not divided).
         *
         * @param curObj OctaveShift to be modified updating the spacelength parameter.
         * @param octaveShiftsStart Lists of octaveShifts that they are created in a measure line.
         * @param octaveShiftsMeasure List of x positions of the start of all the octaveShifts listed in the previous list.
         * @param xMeasure X math coordinates of the measure start.
         * @param xMeasureStart X math coordinates of the music line start.
         */
        private void updateOctaveShifts(object curObj, List<octaveshift> octaveShiftsStart, List<double> octaveShiftsMeasure,
                                    double xMeasure, double xMeasureStart)
        {
            if (curObj.GetType() == typeof(octaveshift))
            {
                octaveshift octaveShift = (octaveshift)curObj;
                octaveShift.spacelength = 0;
                octaveShift.divided = false;
                if (octaveShift.type.Equals(updownstopcontinue.stop))
                {
                    bool divided = false;
                    for (int j = 0; j < octaveShiftsStart.Count; j++)
                    {
                        octaveshift octaveWedge = octaveShiftsStart[j];
                        if (octaveWedge.getNumberInt() == octaveShift.getNumberInt() && octaveWedge.track == octaveShift.track)
                        {
                            if (!octaveWedge.divided)
                            {
                                octaveWedge.spacelength = (decimal)(xMeasure + (float)octaveShift.defaultx - (octaveShiftsMeasure[j] + (float)octaveWedge.defaultx));
                                divided = true;
                            }
                            /*remove it from the previous lists*/
                            octaveShiftsStart.RemoveAt(j);
                            octaveShiftsMeasure.RemoveAt(j);
                            break;
                        }
                    }
                    if (!divided)
                    {
                        octaveShift.spacelength = (decimal)(xMeasure + (float)octaveShift.defaultx - xMeasureStart) - 10;
                    }
                }
                else
                {
                    octaveShiftsStart.Add(octaveShift);
                    octaveShiftsMeasure.Add(xMeasure);
                }

            }
        }

        /*X CHECK METHODS*/
        /**
         * Write x math coordinate to each element in a measure instant, taking into account the total instant width and the initial
         * x math coordinate.
         *
         * @param data Measure instant list data to parse.
         * @param xStart A Measure instant X math coordinate start point.
         * @param measureWidth Measure total width.
         * @param measureDuration Measure total duration.
         * @param measureData All the measureData list (instantiated list of musicxml objects).
         */
        private void assignX(List<object> data, double xStart, double measureWidth, double measureDuration, List<List<object>> measureData)
        {
            double previous = -1000;
            double previousAccidental = -1000;
            double currentTrack = 0;
            double currentStaff = 0;
            double signVerify = -1;
            double maxAccidentalDesp = 0;
            int maxNotes = 0;

            List<int> voiceList = new List<int>();
            List<int> staffList = new List<int>();

            /*Clussure tables*/
            List<List<int>> voicesToAdd = new List<List<int>>();
            List<List<double>> deltaYTotal = new List<List<double>>();
            List<List<double>> deltaYMax = new List<List<double>>();
            List<List<double>> deltaYMin = new List<List<double>>();
            List<List<int>> notesCount = new List<List<int>>();

            foreach (List<object> measureInstant in measureData)
            {
                for (int i = 0; i < measureInstant.Count; i++)
                {
                    if (measureInstant[i].GetType() == typeof(note))
                    {
                        note note = (note)measureInstant[i];

                        if (!note.isGraceNote())
                        {
                            int indexKey = -1;
                            for (int j = 0; j < voiceList.Count; j++)
                            {
                                if (voiceList[j] == note.track && staffList[j] == note.getStaffN())
                                {
                                    indexKey = j;
                                    break;
                                }
                            }

                            if (indexKey == -1)
                            {
                                voiceList.Add((int)note.track);
                                staffList.Add(note.getStaffN());

                                voicesToAdd.Add(new List<int>());
                                deltaYTotal.Add(new List<double>());
                                notesCount.Add(new List<int>());
                                deltaYMax.Add(new List<double>());
                                deltaYMin.Add(new List<double>());

                                indexKey = staffList.Count - 1;
                            }

                            if (!voicesToAdd[indexKey].Contains(note.getVoice()))
                            {
                                voicesToAdd[indexKey].Add(note.getVoice());
                                deltaYTotal[indexKey].Add(0);
                                notesCount[indexKey].Add(0);
                                deltaYMax[indexKey].Add(-40);
                                deltaYMin[indexKey].Add(0);
                            }

                            int indexVoice = voicesToAdd[indexKey].IndexOf(note.getVoice());
                            decimal restDY = -20;
                            if (!note.isRest())
                            {
                                restDY = note.defaulty;
                            }

                            deltaYTotal[indexKey][indexVoice] += (double)restDY;
                            notesCount[indexKey][indexVoice]++;

                            deltaYMax[indexKey][indexVoice] = Math.Max(deltaYMax[indexKey][indexVoice], (double)restDY);
                            deltaYMin[indexKey][indexVoice] = Math.Min(deltaYMin[indexKey][indexVoice], (double)restDY);
                        }
                    }
                }
            }

            for (int i = 0; i < deltaYTotal.Count; i++)
            {
                for (int j = 0; j < deltaYTotal[i].Count; j++)
                {
                    if (notesCount[i][j] > 0)
                    {
                        deltaYTotal[i][j] /= notesCount[i][j];
                    }
                }
            }

            /*save all notes in data temporally*/
            List<note> notes = new List<note>();
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].GetType() == typeof(note))
                {
                    notes.Add((note)data[i]);
                }
            }
            if (notes.Count > 0)
            {
                data = new List<object>();
                for (int i = 0; i < notes.Count; i++)
                {
                    data.Add(notes[i]);
                }
            }
            /*assign x coordinates*/
            for (int i = 0; i < data.Count; i++)
            {
                object music = data[i];
                if (music.GetType() == typeof(note))
                {
                    note note = (note)music;

                    int indexKey = -1;
                    for (int j = 0; j < voiceList.Count; j++)
                    {
                        if (voiceList[j] == note.track && staffList[j] == note.getStaffN())
                        {
                            indexKey = j;
                            break;
                        }
                    }

                    if (indexKey >= 0 && voicesToAdd[indexKey].Count > 1)
                    {
                        int currentVoice = voicesToAdd[indexKey].IndexOf(note.getVoice());
                        double deltaYMaxAux = -10000;
                        int deltaMaxIndex = 0;
                        for (int j = 0; j < deltaYTotal[indexKey].Count; j++)
                        {
                            double deltaYTotalAux = deltaYTotal[indexKey][j];
                            if (deltaYTotalAux > deltaYMaxAux)
                            {
                                deltaYMaxAux = deltaYTotalAux;
                                deltaMaxIndex = j;
                            }
                        }
                        if (currentVoice == deltaMaxIndex)
                        {
                            if (note.isRest())
                            {
                                decimal desp = 0;
                                for (int j = 0; j < deltaYMax[indexKey].Count; j++)
                                {
                                    if (j != currentVoice)
                                    {
                                        desp = Math.Max((decimal)deltaYMax[indexKey][j] + 25, desp);
                                    }
                                }
                                note.defaulty = desp;
                            }
                        }
                        else
                        {
                            if (note.isRest())
                            {
                                decimal desp = -40;
                                for (int j = 0; j < deltaYMin[indexKey].Count; j++)
                                {
                                    if (j != currentVoice)
                                    {
                                        desp = Math.Min((decimal)deltaYMin[indexKey][j] - 25, desp);
                                    }
                                }
                                note.defaulty = desp;
                            }
                        }
                    }

                    if (currentTrack != note.track || currentStaff != note.getStaffN())
                    {
                        signVerify = -1;
                        maxNotes = 0;
                    }
                    double auxDY = (double)note.defaulty;
                    double dif = Math.Abs(previous - auxDY);
                    if (dif <= 5 && currentTrack == note.track && currentStaff == note.getStaffN())
                    {
                        signVerify *= -1;
                    }
                    else
                    {
                        signVerify = -1;
                    }
                    if (isTabClef(note))
                    {
                        signVerify = -1;
                    }

                    if (!note.isRest())
                    {
                        previous = auxDY;
                    }
                    if (note.accidental != null)
                    {
                        double currentAccidentalDiff = Math.Abs(previousAccidental - auxDY);
                        if (currentAccidentalDiff < 30 && currentTrack == note.track && currentStaff == note.getStaffN())
                        {
                            maxNotes++;
                        }
                        else
                        {
                            maxNotes = 1;
                            previousAccidental = (double)note.defaulty;
                        }
                        float accidentalWidth = getAccidentalWidth(note.accidental);
                        double accidentalDesp = (accidentalWidth + 4) * maxNotes;
                        double accidentalDespPrevious = (accidentalWidth + 4) * (maxNotes - 1);
                        maxAccidentalDesp = Math.Max(accidentalDesp, maxAccidentalDesp);
                        note.accidental.defaultx = (decimal)(xStart + accidentalDespPrevious);
                    }

                    currentTrack = note.track;
                    currentStaff = note.getStaffN();
                    note.defaultx = (decimal)(xStart + NEGRA_WIDTH / 2 + signVerify * NEGRA_WIDTH / 2);
                    if (note.isRestMeasureYes())
                    {
                        double xAux = xStart - MEASURE_START_SEPARATION;
                        note.defaultx = (decimal)(xAux + (measureWidth - xAux) / 2 - 6);
                    }
                }
                if (music.GetType() == typeof(clef))
                {
                    clef clef = (clef)music;
                    clef.defaultx = (decimal)xStart;
                }
                if (music.GetType() == typeof(key))
                {
                    key key = (key)music;
                    if (key.açcidentals != null)
                    {
                        for (int k = 0; k < key.açcidentals.Count; k++)
                        {
                            key.açcidentals[k].defaultx = (decimal)(xStart + k * ACCIDENTAL_WIDTH);
                        }
                    }
                }
                if (music.GetType() == typeof(time))
                {
                    time time = (time)music;
                    time.defaultx = (decimal)xStart;
                    if (!time.isNullSymbol())
                    {
                        time.defaultx = (decimal)(xStart - 10);
                    }
                }
                if (music.GetType() == typeof(wedge))
                {
                    wedge wedge = (wedge)music;
                    wedge.defaultx = (decimal)xStart;
                    if (wedge.offset != null)
                    {
                        double wedgeOffset = (double)wedge.offset.Value * measureWidth / measureDuration;
                        wedge.defaultx = (decimal)(xStart + wedgeOffset);
                    }
                }
                if (music.GetType() == typeof(metronome))
                {
                    metronome metronome = (metronome)music;
                    metronome.defaultx = (decimal)xStart;
                }
                if (music.GetType() == typeof(dynamics))
                {
                    dynamics dynamics = (dynamics)music;
                    dynamics.defaultx = (decimal)(xStart - ACCIDENTAL_WIDTH);
                }
                if (music.GetType() == typeof(pedal))
                {
                    pedal dynamics = (pedal)music;
                    dynamics.defaultx = (decimal)(xStart - ACCIDENTAL_WIDTH);
                }
                if (music.GetType() == typeof(octaveshift))
                {
                    octaveshift octaveshift = (octaveshift)music;
                    octaveshift.defaultx = (decimal)xStart;
                }
                if (music.GetType() == typeof(formattedtext))
                {
                    formattedtext forwordtext = (formattedtext)music;
                    forwordtext.defaultx = (decimal)xStart;
                }
                if (music.GetType() == typeof(harmony))
                {
                    harmony harmony = (harmony)music;
                    harmony.defaultx = (decimal)xStart;
                }
            }

            /*update note positions in the line*/
            updateNoteRestPositionsX(notes, maxAccidentalDesp);

            /*update dot x positions in the line*/
            updateDots(notes);
        }

        /**
         * Update note and rest coordinates accordign to their previous
         * number of notes and possible accidentals.
         *
         * @param notes Notes to update their xpositions.
         * @param maxAccidentalDesp Accidental maximum distance from their notes.
         */
        private void updateNoteRestPositionsX(List<note> notes, double maxAccidentalDesp)
        {
            for (int i = 0; i < notes.Count; i++)
            {
                note note = notes[i];
                /*rest is positioned at the end of measure and notes depending on their accidentals*/
                if (!note.isRestMeasureYes())
                {
                    note.defaultx = (decimal)((double)note.defaultx + maxAccidentalDesp);
                }
            }
        }

        /**
         * Update a group of notes dots x positions to fit the note with the furthest x position.
         *
         * @param notes Notes list with dots to update.
         */
        private void updateDots(List<note> notes)
        {
            decimal xMax = 0;
            foreach (note note in notes)
            {
                xMax = Math.Max(xMax, note.defaultx);
            }
            foreach (note note in notes)
            {
                if (note.dot != null)
                {
                    for (int i = 0; i < note.dot.Length; i++)
                    {
                        note.dot[i].defaultx = (decimal)((double)xMax + NEGRA_WIDTH + SEPARATION_DOTS * (i + 1));
                        note.dot[i].defaulty = note.defaulty;
                    }
                }
            }
        }

        /**
         * Update beams according to the xpositions and durations of each note, plus
         * the active voice that is in the beam, and the number of voices available to
         * know if the stem must be upwards or downwards.
         *
         * @param notesnoteList Lists of notes to calculate.
         * @param xMeasure X math coordinates where the measure starts.
         * @param yMeasure Y math coordinates where the stick will hold the highest and lowest notes.
         * @param xMeasureStart X math coordinates of the beginning of the line.
         * @param lineWidth Line width.
         * @param voices Number of voices available in a list of beams in the same staff.
         * @param upVoice Main voice, that needs to be the one with the upwards stem.
         */
        private void updateBeams(List<List<note>> notesnoteList, double xMeasure,
                                double yMeasure, double xMeasureStart, double lineWidth, int voices, int upVoice)
        {
            double dur = 0;
            int start = 0;
            for (int i = 0; i < notesnoteList.Count; i++)
            {
                int end = -1;
                bool notRest = false;

                note firstNote = null;
                if (notesnoteList[i].Count > 0)
                {
                    firstNote = notesnoteList[i][0];
                    if (firstNote.getDuration().HasValue)
                    {
                        dur += (double)firstNote.getDuration().Value;
                    }
                    if (firstNote.isRest())
                    {
                        end = i;
                    }
                    if (i + 1 < notesnoteList.Count)
                    {
                        List<note> nextList = notesnoteList[i + 1];
                        if (nextList.Count > 0)
                        {
                            note note = nextList[0];
                            int indexType = getIndexTypeNote(note);
                            bool grace1 = false;
                            if (note.isGraceNote())
                            {
                                grace1 = true;
                            }
                            bool grace2 = false;
                            if (firstNote.isGraceNote())
                            {
                                grace2 = true;
                            }
                            if (indexType >= 8 || note.isRest() || note.getStaffN() != firstNote.getStaffN() || grace2 != grace1 || note.voice != firstNote.voice)
                            {
                                end = i;
                            }
                            if (Math.Abs(note.defaultx - firstNote.defaultx) <= 12.5m)
                            {
                                end = i;
                            }
                        }
                    }
                }
                if (dur >= (480 / 1) && !notRest || i + 1 == notesnoteList.Count)
                {
                    end = i;
                }
                if (end >= 0)
                {
                    fillBeams(notesnoteList, start, end, xMeasure, yMeasure, xMeasureStart, lineWidth, voices, upVoice);
                    start = i + 1;
                    dur = 0;
                }
            }
        }

        /**
         * Fill beams for a set of notes one by one, separated by type (sixtyfour multiple
         * separated for eight times taken high and low).
         *
         * @param notes Notes to update with beams.
         * @param startIndex Start note index.
         * @param endIndex Last note index.
         * @param xMeasure X math coordinates where the measure starts.
         * @param yMeasure Y math coordinates where the stick will hold the highest and lowest notes.
         * @param lineWidth Line width.
         * @param voice Number of voices available in a list of beams in the same staff.
         * @param upVoice Main voice, that needs to be the one with the upwards stem.
         */
        private void fillBeams(List<List<note>> notes, int startIndex, int endIndex, double xMeasure,
                     double yMeasure, double xMeasureStart, double lineWidth, int voice, int upVoice)
        {
            stemvalue stem = getSteamNotes(notes, startIndex, endIndex, voice, upVoice);

            note currentMaxNote = null;
            note currentMinNote = null;

            note limitNote = null;

            List<note> currentEndsNotes = new List<note>();
            List<note> currentStartsNotes = new List<note>();
            for (int a = startIndex; a <= endIndex; a++)
            {
                note maxNote = null;
                note minNote = null;
                double xMin = 0, xMax = 0;
                if (notes[a].Count > 0)
                {
                    for (int b = 0; b < notes[a].Count; b++)
                    {
                        note note = notes[a][b];
                        stem noteStem = new stem();
                        noteStem.Value = stem;
                        note.stem = noteStem;
                        note.corcheas = 0;
                        note.beam = null;
                        note.xAddStick = 0;
                        note.yAddStick = null;
                        if (b == 0)
                        {
                            maxNote = note;
                            minNote = note;
                            xMin = (double)note.defaultx;
                            xMax = (double)note.defaultx;
                        }
                        if (note.defaulty > maxNote.defaulty)
                        {
                            maxNote = note;
                        }
                        if (note.defaulty < minNote.defaulty)
                        {
                            minNote = note;
                        }
                        xMin = Math.Min((double)note.defaultx, xMin);
                        xMax = Math.Max((double)note.defaultx, xMax);
                    }
                    adjustXNoteCoordinatesAccordingStem(stem, notes[a], xMin, xMax);
                    currentEndsNotes.Add(maxNote);
                    currentStartsNotes.Add(minNote);
                    if (currentMaxNote == null)
                    {
                        currentMaxNote = maxNote;
                        currentMinNote = minNote;
                    }

                    if (maxNote.defaulty > currentMaxNote.defaulty)
                    {
                        currentMaxNote = maxNote;
                    }
                    if (minNote.defaulty < currentMinNote.defaulty)
                    {
                        currentMinNote = minNote;
                    }

                    int type = -1;
                    if (minNote.type != null)
                    {
                        type = MusicXMLConstants.musicXMLTypes.IndexOf(minNote.type.Value);
                    }

                    double corcheas = 8 - type;

                    if (type <= 9 && type >= 0)
                    {
                        if (stem.Equals(stemvalue.up))
                        {
                            double frac = 1;
                            if (minNote.isGraceNote())
                            {
                                frac = 0.6;
                            }
                            if (xMin == (double)minNote.defaultx)
                            {
                                minNote.xAddStick = 12.5 * frac;
                            }
                            else
                            {
                                minNote.xAddStick = 0;
                            }
                            minNote.yAddStick = (double)maxNote.defaulty + getLENGHT_NOTES_VERTICAL_LINE(minNote) - (double)minNote.defaulty;
                            if (type < 8 && startIndex == endIndex)
                            {
                                minNote.corcheas = (int)corcheas;
                            }
                        }
                        else
                        {
                            double frac = 1;
                            if (maxNote.isGraceNote())
                            {
                                frac = 0.6;
                            }
                            if (xMax == (double)maxNote.defaultx)
                            {
                                maxNote.xAddStick = 0;
                            }
                            else
                            {
                                maxNote.xAddStick = 12.5 * frac;
                            }
                            maxNote.yAddStick = (double)minNote.defaulty - getLENGHT_NOTES_VERTICAL_LINE(maxNote) - (double)maxNote.defaulty;
                            if (type < 8 && startIndex == endIndex)
                            {
                                maxNote.corcheas = (int)corcheas;
                            }
                        }
                    }
                }
            }


            int frac1 = 1;
            List<note> currentNotes = new List<note>();
            if (stem.Equals(stemvalue.up))
            {
                limitNote = currentMaxNote;
                currentNotes = currentEndsNotes;
            }
            else
            {
                limitNote = currentMinNote;
                currentNotes = currentStartsNotes;
                frac1 = -1;
            }
            /*calculate group of notes the stick adjustment*/
            if (limitNote != null)
            {
                /*get stem lenght minimum*/
                double maxStick = 10000;

                float limitNoteX = (float)limitNote.defaultx + (float)limitNote.xAddStick.Value;
                float limitNoteY = (float)limitNote.defaulty;
                float firstNoteX = 0;
                float lastNoteX = 0;
                for (int j = 0; j < currentNotes.Count; j++)
                {
                    float noteX = (float)currentNotes[j].defaultx + (float)currentNotes[j].xAddStick.Value;
                    float noteY = (float)currentNotes[j].defaulty;
                    float dx = noteX - limitNoteX;
                    float dy = noteY - limitNoteY;
                    float slope = dy / dx;
                    if (dx != 0)
                    {
                        if (Math.Abs(slope) < Math.Abs(maxStick))
                        {
                            maxStick = slope;
                        }
                    }
                    if (j == 0)
                    {
                        firstNoteX = noteX;
                    }
                    lastNoteX = noteX;
                }
                /*adapt to seno function behaviour stick distance*/
                if (stem.Equals(stemvalue.up))
                {
                    currentNotes = currentStartsNotes;
                }
                else
                {
                    currentNotes = currentEndsNotes;
                }
                if (currentNotes.Count > 1)
                {
                    float maxYStick = lastNoteX - firstNoteX;
                    float maxYValue = Math.Abs(MAX_BEAM_DY / maxYStick);
                    if (maxYValue < Math.Abs(maxStick))
                    {
                        maxStick = maxYValue * Math.Sign((float)maxStick);
                    }

                    /*calculate notes ylength*/
                    for (int a = 0; a < currentNotes.Count; a++)
                    {
                        double noteX = (float)currentNotes[a].defaultx + currentNotes[a].xAddStick.Value;
                        double dif = maxStick * (noteX - ((float)limitNote.defaultx + (float)limitNote.xAddStick.Value)) + (double)limitNote.defaulty;
                        dif += frac1 * getLENGHT_NOTES_VERTICAL_LINE(currentNotes[a]);
                        currentNotes[a].yAddStick = dif - (double)currentNotes[a].defaulty;
                    }
                    /*adjust beams for each different group*/
                    List<PointF> positions = new List<PointF>();
                    for (int a = startIndex; a <= endIndex; a++)
                    {
                        int indexNote = a - startIndex;
                        if (notes[a].Count > 0 && indexNote < currentNotes.Count)
                        {
                            int beamsBack = 0;
                            if ((a - 1 >= startIndex) && notes[a - 1].Count > 0)
                            {
                                beamsBack = getBeamsNote(notes[a - 1][0]);
                            }
                            int beamsNext = 0;
                            if ((a + 1 <= endIndex) && notes[a + 1].Count > 0)
                            {
                                beamsNext = getBeamsNote(notes[a + 1][0]);
                            }
                            int beamsCurrent = getBeamsNote(notes[a][0]);

                            List<beam> currentBeams = new List<beam>();
                            int minBeam = Math.Min(beamsBack, beamsNext);
                            minBeam = Math.Min(minBeam, beamsCurrent);
                            for (int a1 = 0; a1 < minBeam; a1++)
                            {
                                beam beam = new beam();
                                beam.number = (a1 + 1) + "";
                                beam.Value = beamvalue.@continue;
                                currentBeams.Add(beam);
                            }

                            int positionCountIni = positions.Count;
                            int minBeamBeginEnd = Math.Min(beamsCurrent, beamsNext);
                            for (int a1 = minBeam; a1 < minBeamBeginEnd; a1++)
                            {
                                beam beam = new beam();
                                beam.number = (a1 + 1) + "";
                                beam.Value = beamvalue.begin;
                                currentBeams.Add(beam);
                                double xPoint = (double)currentNotes[indexNote].defaultx + currentNotes[indexNote].xAddStick.Value;
                                double yPoint = (double)currentNotes[indexNote].defaulty + currentNotes[indexNote].yAddStick.Value;
                                PointF point = new PointF((float)xPoint, (float)yPoint);
                                positions.Add(point);
                            }
                            int positionCountEnd = positions.Count;

                            int minBeamEndLimit = Math.Min(beamsCurrent, beamsBack);

                            double gracenotesfrac = 8;
                            if (notes[a][0].isGraceNote())
                            {
                                gracenotesfrac *= 0.6;
                            }
                            for (int a1 = minBeam; a1 < minBeamEndLimit; a1++)
                            {
                                beam beam = new beam();
                                beam.number = (a1 + 1) + "";
                                beam.Value = beamvalue.end;
                                currentBeams.Add(beam);
                                int index = positions.Count - 1;
                                if (positions.Count > 0)
                                {
                                    /*create a gap between each beam leaving*/
                                    PointF lastPoint = positions[positions.Count - 1];
                                    positions.RemoveAt(positions.Count - 1);
                                    lastPoint.y -= (float)(frac1 * gracenotesfrac * index);
                                    beam.startPoint = lastPoint;
                                }
                                double xBeam = (double)currentNotes[indexNote].defaultx + currentNotes[indexNote].xAddStick.Value;
                                double yBeam = (double)currentNotes[indexNote].defaulty + currentNotes[indexNote].yAddStick.Value - frac1 * gracenotesfrac * index;
                                PointF point1 = new PointF((float)xBeam, (float)yBeam);
                                beam.endPoint = point1;
                            }

                            if (beamsNext >= beamsBack && a + 1 <= endIndex)
                            {
                                for (int a1 = beamsNext; a1 < beamsCurrent; a1++)
                                {
                                    beam beam = new beam();
                                    beam.number = (a1 + 1) + "";
                                    beam.Value = beamvalue.forwardhook;
                                    currentBeams.Add(beam);
                                    int beamPositionIndex = positionCountEnd + (a1 - beamsNext);
                                    double xHook = (double)currentNotes[indexNote].defaultx + (double)currentNotes[indexNote].xAddStick.Value;
                                    double yHook = (double)currentNotes[indexNote].defaulty + (double)currentNotes[indexNote].yAddStick.Value - frac1 * gracenotesfrac * beamPositionIndex;
                                    PointF startPoint = new PointF((float)xHook, (float)yHook);
                                    beam.startPoint = startPoint;
                                    double xHookE = xHook + BEAM_HOOK_HORIZONTAL_LENGHT;
                                    double yHookE = maxStick * (xHookE - xHook) + yHook;
                                    PointF endPoint = new PointF((float)xHookE, (float)yHookE);
                                    beam.endPoint = endPoint;
                                }
                            }
                            else if (a - 1 >= startIndex)
                            {
                                for (int a1 = beamsBack; a1 < beamsCurrent; a1++)
                                {
                                    beam beam = new beam();
                                    beam.number = (a1 + 1) + "";
                                    beam.Value = beamvalue.backwardhook;
                                    currentBeams.Add(beam);
                                    int beamPositionIndex = positionCountIni + (a1 - beamsBack);
                                    double xHook = (double)currentNotes[indexNote].defaultx + (double)currentNotes[indexNote].xAddStick.Value;
                                    double yHook = (double)currentNotes[indexNote].defaulty + (double)currentNotes[indexNote].yAddStick.Value - frac1 * gracenotesfrac * beamPositionIndex;
                                    PointF startPoint = new PointF((float)xHook, (float)yHook);
                                    beam.startPoint = startPoint;
                                    double xHookE = xHook - BEAM_HOOK_HORIZONTAL_LENGHT;
                                    double yHookE = maxStick * (xHookE - xHook) + yHook;
                                    PointF endPoint = new PointF((float)xHookE, (float)yHookE);
                                    beam.endPoint = endPoint;
                                }
                            }
                            if (currentBeams.Count > 0)
                            {
                                for (int j = 0; j < notes[a].Count; j++)
                                {
                                    note note = notes[a][j];
                                    if (!note.hasChord())
                                    {
                                        note.beam = currentBeams.ToArray();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                /*update notes beam desp*/
                for (int i = 0; i < currentNotes.Count; i++)
                {
                    List<double> extremesPrevious = null;
                    for (int j = 0; j < notes[startIndex + i].Count; j++)
                    {
                        note noteJ = notes[startIndex + i][j];

                        extremesPrevious = fillNoteData(extremesPrevious, noteJ, notes[startIndex + i], notes, startIndex + i,
                                (double)currentEndsNotes[i].defaulty, (double)currentEndsNotes[i].defaultx,
                                        (double)currentStartsNotes[i].defaulty, xMeasure, yMeasure, xMeasureStart, lineWidth);
                    }
                }
            }
        }

        private float getLENGHT_NOTES_VERTICAL_LINE(note note0)
        {
            if (note0.isGraceNote())
            {
                return 24f;
            }
            return LENGHT_NOTES_VERTICAL_LINE;
        }

        private void adjustXNoteCoordinatesAccordingStem(stemvalue stem, List<note> notes, double minX, double maxX)
        {
            if (stem == stemvalue.down)
            {
                for (int a = 0; a < notes.Count; a++)
                {
                    note note = notes[a];
                    if (note.defaultx == (decimal)minX)
                    {
                        note.defaultx = (decimal)maxX;
                    }
                    else if (note.defaultx == (decimal)maxX)
                    {
                        note.defaultx = (decimal)minX;
                    }
                }
            }
            else
            {
                double previousDefY = -1000;
                double previousTrack = 0;
                double previousStaff = 0;
                double signVerify1 = -1;
                for (int a = notes.Count - 1; a >= 0; a--)
                {
                    note note = notes[a];
                    if (previousTrack != note.track || previousStaff != note.getStaffN())
                    {
                        signVerify1 = -1;
                    }
                    double auxDefY = (double)note.defaulty;
                    double dif = Math.Abs(previousDefY - auxDefY);
                    if (dif <= 5 && previousTrack == note.track && previousStaff == note.getStaffN())
                    {
                        signVerify1 *= -1;
                    }
                    else
                    {
                        signVerify1 = -1;
                    }
                    if (signVerify1 == 1)
                    {
                        note.defaultx = (decimal)(minX + NEGRA_WIDTH);
                    }
                    else
                    {
                        note.defaultx = (decimal)minX;
                    }
                    previousTrack = note.track;
                    previousStaff = note.getStaffN();
                    previousDefY = auxDefY;
                }
            }
            updateDots(notes);
        }

        private stemvalue getSteamNotes(List<List<note>> notes, int startIndex, int endIndex, int voices, int upVoice)
        {
            stemvalue stem = stemvalue.up;
            double maxSep = 0;
            for (int a = startIndex; a <= endIndex; a++)
            {
                double maximumYSeparationNote = 0;
                foreach (note note in notes[a])
                {
                    double lenghtDY = 20 /*default value in interline*/;
                    note.beam = null;
                    maximumYSeparationNote = lenghtDY + (double)note.defaulty;
                    if (Math.Abs(maximumYSeparationNote) >= maxSep)
                    {
                        if (maximumYSeparationNote >= 0)
                        {
                            stem = stemvalue.down;
                        }
                        else
                        {
                            stem = stemvalue.up;
                        }
                        if (voices > 1)
                        {
                            if (note.getVoice() == upVoice)
                            {
                                stem = stemvalue.up;
                            }
                            else
                            {
                                stem = stemvalue.down;
                            }
                        }
                        maxSep = Math.Abs(maximumYSeparationNote);
                    }
                    if (note.isGraceNote())
                    {
                        stem = stemvalue.up;
                    }
                }
            }
            return stem;
        }

        /**
         * Get the number of beams of a note given its type.
         *
         * @param note Note to get number of beams
         * @return Numbers of beams for the given note.
         */
        private int getBeamsNote(note note)
        {
            int type = getIndexTypeNote(note);
            return Math.Max(0, 8 - type);
        }

        /**
         * Get the index of the type of a note in the musicxml types list.
         *
         * @param note Note to get type index
         * @return Note type index
         */
        private int getIndexTypeNote(note note)
        {
            int type = 8;
            if (note.type != null)
            {
                type = MusicXMLConstants.musicXMLTypes.IndexOf(note.type.Value);
            }
            return type;
        }

        /**
         * Fill note data of a set of notes with the xY Positions of the beams or fermata, articulations, technicals
         * and arpegios. Also update the y max and y min to consider the beams to not collide with the beams.
         *
         * @param extremesPrevious Previous x and y extrems positions.
         * @param note Note to fill notation data.
         * @param notes All notes in the instant.
         * @param notesInstants All the notes in the measure, separated by instants.
         * @param index Instant Nº in the current measure.
         * @param yExtremeUp Upper y stem extreme.
         * @param xExtremeUp Upper x stem extreme.
         * @param yExtremeDown Lower y beam extreme.
         * @param xMeasure X math coordinates where the measure starts.
         * @param yMeasure Y math coordinates where the measure starts.
         * @param xMeasureStart X math coordinates where the line starts.
         * @param lineWidth Line width.
         */
        private List<double> fillNoteData(List<double> extremesPrevious, note note, List<note> notes,
                                List<List<note>> notesInstants, int index, double yExtremeUp,
                                 double xExtremeUp, double yExtremeDown, double xMeasure, double yMeasure, double xMeasureStart, double lineWidth)
        {
            /*add stick size*/
            double maxXStick = 0;
            foreach (note note0 in notes)
            {
                if (note0.xAddStick.HasValue)
                {
                    maxXStick = Math.Max(note0.xAddStick.Value, maxXStick);
                }
            }

            double yMax = SEPARATION_NOTATIONS_NOTES;
            double yMin = -getStaffLenght() - SEPARATION_NOTATIONS_NOTES;
            double noteYMax = (double)note.defaulty;
            double noteYMin = (double)note.defaulty;
            if (note.yAddStick.HasValue)
            {
                noteYMax = Math.Max(noteYMax, noteYMax + note.yAddStick.Value);
                noteYMin = Math.Min(noteYMin, noteYMin + note.yAddStick.Value);
            }

            double yMaxSt = Math.Max(yExtremeUp + SEPARATION_NOTATIONS_NOTES, yMax + SEPARATION_NOTATIONS_NOTES);
            yMaxSt = Math.Max(yMaxSt, noteYMax + SEPARATION_NOTATIONS_NOTES);
            double yMinSt = Math.Min(yExtremeDown - SEPARATION_NOTATIONS_NOTES, yMin - SEPARATION_NOTATIONS_NOTES);
            yMinSt = Math.Min(yMinSt, noteYMin - SEPARATION_NOTATIONS_NOTES);
            if (extremesPrevious != null)
            {
                yMaxSt = extremesPrevious[0];
                yMinSt = extremesPrevious[1];
            }

            /*add ornaments and stick size*/
            if (note.notations != null)
            {
                foreach (notations notations in note.notations)
                {
                    if (notations.Items != null)
                    {
                        foreach (object obj in notations.Items)
                        {
                            if (obj.GetType() == typeof(ornaments))
                            {
                                List<double> extremes = fillOrnaments(maxXStick, (ornaments)obj, note, notesInstants, index, yMaxSt, yMinSt, yExtremeUp, yExtremeDown, xExtremeUp);
                                yMaxSt = extremes[0];
                                yMinSt = extremes[1];
                            }
                            if (obj.GetType() == typeof(fermata))
                            {
                                fermata fermata = (fermata)obj;
                                List<double> extremes = fillFermata(fermata, note, yMaxSt, yMinSt, yExtremeUp, yExtremeDown, xExtremeUp);
                                yMaxSt = extremes[0];
                                yMinSt = extremes[1];
                            }
                            if (obj.GetType() == typeof(articulations))
                            {
                                articulations fermata = (articulations)obj;
                                List<double> extremes = fillArticulations(fermata, note, yMaxSt, yMinSt, yExtremeUp, yExtremeDown, xExtremeUp);
                                yMaxSt = extremes[0];
                                yMinSt = extremes[1];
                            }
                            if (obj.GetType() == typeof(technical))
                            {
                                technical fermata = (technical)obj;
                                List<double> extremes = fillTechnicals(fermata, note, yMaxSt, yMinSt, yExtremeUp, yExtremeDown, xExtremeUp);
                                yMaxSt = extremes[0];
                                yMinSt = extremes[1];
                            }
                            if (obj.GetType() == typeof(arpeggiate))
                            {
                                arpeggiate arpeggiate = (arpeggiate)obj;
                                arpeggiate.defaultx = (decimal)(getXStartNoteBeforeAccidental(notes) - 8.333333f);
                                arpeggiate.defaulty = (decimal)yExtremeDown;
                                arpeggiate.stick = yExtremeUp - yExtremeDown;
                            }
                            if (obj.GetType() == typeof(glissando))
                            {
                                glissando glissando = (glissando)obj;
                                glissando.defaultx = (decimal)((double)note.defaultx + NEGRA_WIDTH);
                                glissando.defaulty = (decimal)((double)note.defaulty + 5);
                                glissando.xMeasure = (float)xMeasure;
                                glissando.yMeasure = yMeasure;
                                glissando.xLineStart = xMeasureStart;
                                if (lineWidth > 0)
                                {
                                    glissando.xLineEnd = xMeasureStart + lineWidth;
                                }
                            }
                            if (obj.GetType() == typeof(tuplet))
                            {
                                tuplet curTuplet = (tuplet)obj;
                                if (curTuplet.type.Equals(startstop.start))
                                {
                                    curTuplet.defaultx = note.defaultx;
                                }
                                else
                                {
                                    curTuplet.defaultx = (decimal)((double)note.defaultx + NEGRA_WIDTH);
                                }
                                curTuplet.defaulty = (decimal)(yMaxSt - 7);
                            }
                        }
                    }
                }
            }
            List<double> result = new List<double>();
            result.Add(yMaxSt);
            result.Add(yMinSt);
            return result;
        }

        private double getXStartNoteBeforeAccidental(List<note> notes)
        {
            double min = 0;
            for (int i = 0; i < notes.Count; i++)
            {
                if (i == 0)
                {
                    min = (double)notes[i].defaultx;
                }
                if (notes[i].accidental != null)
                {
                    min = Math.Min(min, (double)notes[i].accidental.defaultx);
                }
            }
            return min;
        }

        /**
         * Fill note data of a set of notes with the xY Positions of the ornaments.
         *
         * @param ornaments Ornaments to check. Modify the ylenght depending on the yylenght of the previous ornament.
         * @param note Note reference to add the orientation of the related ornaments.
         * @param yMax Y extreme maximum.
         * @param yMin Y extreme minimum.
         * @param yExtremeUp Upper y stem extreme.
         * @param xExtremeUp Upper x stem extreme.
         * @param yExtremeDown Lower y beam extreme.
         * @return List of extremes if updated.
         */
        private List<double> fillOrnaments(double xAddStick, ornaments ornaments, note note, List<List<note>> notesInstants, int index, double yMax, double yMin,
                                            double yExtremeUp, double yExtremeDown, double xExtremeUp)
        {
            if (ornaments.ItemsElementName != null)
            {
                for (int j = 0; j < ornaments.ItemsElementName.Length; j++)
                {
                    ItemsChoiceType2 type = ornaments.ItemsElementName[j];
                    if (type == ItemsChoiceType2.turn)
                    {
                        horizontalturn turn = (horizontalturn)ornaments.Items[j];
                        turn.defaultx = (decimal)xExtremeUp - 8;
                        turn.defaulty = (decimal)(yMax + 5);
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType2.invertedturn)
                    {
                        horizontalturn invertedturn = (horizontalturn)ornaments.Items[j];
                        invertedturn.defaultx = (decimal)xExtremeUp - 8;
                        invertedturn.defaulty = (decimal)(yMax + 5);
                        yMax += LENGHT_NOTES_VERTICAL_LINE / 2;
                    }
                    if (type == ItemsChoiceType2.mordent)
                    {
                        mordent mordent = (mordent)ornaments.Items[j];
                        if (mordent.longSpecified)
                        {
                            if (mordent.@long.Equals(yesno.yes))
                            {
                                mordent.defaultx = (decimal)xExtremeUp - 10;
                            }
                            else
                            {
                                mordent.defaultx = (decimal)xExtremeUp - 7;
                            }
                        }
                        else
                        {
                            mordent.defaultx = (decimal)xExtremeUp - 7;
                        }
                        mordent.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType2.invertedmordent)
                    {
                        mordent mordent = (mordent)ornaments.Items[j];
                        if (mordent.longSpecified)
                        {
                            if (mordent.@long.Equals(yesno.yes))
                            {
                                mordent.defaultx = (decimal)xExtremeUp - 10;
                            }
                            else
                            {
                                mordent.defaultx = (decimal)xExtremeUp - 7;
                            }
                        }
                        else
                        {
                            mordent.defaultx = (decimal)xExtremeUp - 7;
                        }
                        mordent.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType2.trillmark)
                    {
                        emptytrillsound trillMark = (emptytrillsound)ornaments.Items[j];
                        trillMark.defaultx = (decimal)xExtremeUp - 5;
                        trillMark.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType2.tremolo)
                    {
                        tremolo tremolo = (tremolo)ornaments.Items[j];
                        int tremoloLines = 0;
                        if (tremolo.Value != null)
                        {
                            tremoloLines = int.Parse(tremolo.Value);
                        }
                        if (note.stem != null && note.stem.Value == stemvalue.up)
                        {
                            tremolo.defaultx = note.defaultx + (decimal)xAddStick - 8;
                            tremolo.defaulty = (decimal)(yExtremeUp + LENGHT_NOTES_VERTICAL_LINE / 2 - tremoloLines * 3);
                        }
                        else
                        {
                            tremolo.defaultx = (decimal)xExtremeUp - 5;
                            tremolo.defaulty = (decimal)(yExtremeDown - LENGHT_NOTES_VERTICAL_LINE / 2 - 5 - tremoloLines * 3);
                        }
                        if (tremolo.type == startstopsingle.start)
                        {
                            List<note> notes = notesInstants[index + 1];
                            foreach (note note1 in notes)
                            {
                                tremolo tremoloNext = (tremolo)dataReader.findInOrnaments(note1, ItemsChoiceType2.tremolo);
                                if (tremoloNext != null)
                                {
                                    if (tremoloNext.type == startstopsingle.stop)
                                    {
                                        tremolo.defaultx = (note1.defaultx + note.defaultx) / 2;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (type == ItemsChoiceType2.accidentalmark)
                    {
                        yMax += 15;
                    }
                }
            }
            return getExtremes(yMax, yMin);
        }

        /**
         * Fill note data of a set of notes with the xY Positions of the fermata.
         *
         * @param fermata Fermata to check.
         * @param note Note reference to add the orientation of the related ornaments.
         * @param yMax Y extreme maximum.
         * @param yMin Y extreme minimum.
         * @param yExtremeUp Upper y stem extreme.
         * @param xExtremeUp Upper x stem extreme.
         * @param yExtremeDown Lower y beam extreme.
         * @return List of extremes if updated.
         */
        private List<double> fillFermata(fermata fermata, note note, double yMax, double yMin, double yExtremeUp, double yExtremeDown, double xExtremeUp)
        {
            fermata.defaultx = (decimal)xExtremeUp - 10;
            fermata.defaulty = (decimal)yMax;
            if (fermata.type.Equals(uprightinverted.inverted))
            {
                fermata.defaulty = (decimal)(yMax + 10);
            }
            yMax += 15 + 10;
            return getExtremes(yMax, yMin);
        }

        /**
         * Fill note data of a set of notes with the xY Positions of the articulations.
         *
         * @param articulations Articulations to check.
         * @param note Note reference to add the orientation of the related ornaments.
         * @param yMax Y extreme maximum.
         * @param yMin Y extreme minimum.
         * @param yExtremeUp Upper y stem extreme.
         * @param xExtremeUp Upper x stem extreme.
         * @param yExtremeDown Lower y beam extreme.
         * @return List of extremes if updated.
         */
        private List<double> fillArticulations(articulations articulations, note note, double yMax, double yMin, double yExtremeUp, double yExtremeDown, double xExtremeUp)
        {
            if (articulations.Items != null)
            {
                for (int i = 0; i < articulations.ItemsElementName.Length; i++)
                {
                    ItemsChoiceType4 type = articulations.ItemsElementName[i];
                    if (type == ItemsChoiceType4.accent)
                    {
                        emptyplacement accent = (emptyplacement)articulations.Items[i];
                        accent.defaultx = (decimal)xExtremeUp;
                        if (note.stem != null)
                        {
                            if (note.stem.Value.Equals(stemvalue.up))
                            {
                                accent.defaulty = (decimal)yMin;
                                yMin -= 15;
                            }
                            else
                            {
                                accent.defaulty = (decimal)yMax;
                                yMax += 15;
                            }
                        }
                        else
                        {
                            accent.defaulty = (decimal)yMax;
                            yMax += 15;
                        }
                    }
                    if (type == ItemsChoiceType4.strongaccent)
                    {
                        strongaccent strongacccent = (strongaccent)articulations.Items[i];
                        strongacccent.defaultx = (decimal)xExtremeUp;
                        if (note.stem != null)
                        {
                            if (note.stem.Value.Equals(stemvalue.up))
                            {
                                strongacccent.defaulty = (decimal)yMin;
                                yMin -= 30;
                            }
                            else
                            {
                                strongacccent.defaulty = (decimal)yMax;
                                yMax += 30;
                            }
                        }
                        else
                        {
                            strongacccent.defaulty = (decimal)yMax;
                            yMax += 30;
                        }
                    }
                    if (type == ItemsChoiceType4.tenuto)
                    {
                        emptyplacement tenuto = (emptyplacement)articulations.Items[i];
                        tenuto.defaultx = (decimal)xExtremeUp;
                        if (note.stem != null)
                        {
                            if (note.stem.Value.Equals(stemvalue.up))
                            {
                                tenuto.defaulty = (decimal)(yExtremeDown - 5);
                            }
                            else
                            {
                                tenuto.defaulty = (decimal)(yExtremeUp + 10 + 5);
                            }
                        }
                        else
                        {
                            tenuto.defaulty = (decimal)(yExtremeUp + 10 + 5);
                        }
                    }
                    if (type == ItemsChoiceType4.staccato)
                    {
                        emptyplacement staccato = (emptyplacement)articulations.Items[i];
                        staccato.defaultx = (decimal)xExtremeUp + 4;
                        if (note.stem != null)
                        {
                            if (note.stem.Value.Equals(stemvalue.up))
                            {
                                staccato.defaulty = (decimal)(yExtremeDown - 15);
                            }
                            else
                            {
                                staccato.defaulty = (decimal)(yExtremeUp + 15);
                            }
                        }
                        else
                        {
                            staccato.defaulty = (decimal)(yExtremeUp + 15);
                        }
                    }
                    if (type == ItemsChoiceType4.staccatissimo)
                    {
                        emptyplacement staccatissimo = (emptyplacement)articulations.Items[i];
                        staccatissimo.defaultx = (decimal)xExtremeUp + 4;
                        if (note.stem != null)
                        {
                            if (note.stem.Value.Equals(stemvalue.up))
                            {
                                staccatissimo.defaulty = (decimal)(yExtremeDown - 22.5);
                            }
                            else
                            {
                                staccatissimo.defaulty = (decimal)(yExtremeUp + 22.5);
                            }
                        }
                        else
                        {
                            staccatissimo.defaulty = (decimal)(yExtremeUp + 22.5);
                        }
                    }
                    if (type == ItemsChoiceType4.detachedlegato)
                    {
                        emptyplacement detachedLegato = (emptyplacement)articulations.Items[i];
                        detachedLegato.defaultx = (decimal)xExtremeUp;
                        if (note.stem != null)
                        {
                            if (note.stem.Value.Equals(stemvalue.up))
                            {
                                detachedLegato.defaulty = (decimal)yMin;
                                yMin -= 15;
                            }
                            else
                            {
                                detachedLegato.defaulty = (decimal)yMax;
                                yMax += 15;
                            }
                        }
                        else
                        {
                            detachedLegato.defaulty = (decimal)yMax;
                            yMax += 15;
                        }
                    }
                }
            }
            return getExtremes(yMax, yMin);
        }

        /**
         * Fill note data of a set of notes with the xY Positions of the technicals.
         *
         * @param technicals Technicals to check.
         * @param note Note reference to add the orientation of the related ornaments.
         * @param yMax Y extreme maximum.
         * @param yMin Y extreme minimum.
         * @param yExtremeUp Upper y stem extreme.
         * @param xExtremeUp Upper x stem extreme.
         * @param yExtremeDown Lower y beam extreme.
         * @return List of extremes if updated.
         */
        private List<double> fillTechnicals(technical technicals, note note, double yMax, double yMin, double yExtremeUp, double yExtremeDown, double xExtremeUp)
        {
            if (technicals.Items != null)
            {
                for (int i = 0; i < technicals.ItemsElementName.Length; i++)
                {
                    ItemsChoiceType3 type = technicals.ItemsElementName[i];
                    if (type == ItemsChoiceType3.upbow)
                    {
                        emptyplacement emptyplacement = (emptyplacement)technicals.Items[i];
                        emptyplacement.defaultx = (decimal)xExtremeUp;
                        emptyplacement.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType3.downbow)
                    {
                        emptyplacement emptyplacement = (emptyplacement)technicals.Items[i];
                        emptyplacement.defaultx = (decimal)xExtremeUp;
                        emptyplacement.defaulty = (decimal)yMax;
                        yMax += 23;
                    }
                    if (type == ItemsChoiceType3.harmonic)
                    {
                        harmonic harmonic = (harmonic)technicals.Items[i];
                        harmonic.defaultx = (decimal)xExtremeUp;
                        harmonic.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType3.stopped)
                    {
                        emptyplacement emptyplacement = (emptyplacement)technicals.Items[i];
                        emptyplacement.defaultx = (decimal)xExtremeUp;
                        emptyplacement.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType3.snappizzicato)
                    {
                        emptyplacement snappizzicato = (emptyplacement)technicals.Items[i];
                        snappizzicato.defaultx = (decimal)xExtremeUp;
                        snappizzicato.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType3.doubletongue)
                    {
                        emptyplacement doubletongue = (emptyplacement)technicals.Items[i];
                        doubletongue.defaultx = (decimal)xExtremeUp;
                        doubletongue.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType3.tripletongue)
                    {
                        emptyplacement tripletongue = (emptyplacement)technicals.Items[i];
                        tripletongue.defaultx = (decimal)xExtremeUp;
                        tripletongue.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType3.bend)
                    {
                        bend bend = (bend)technicals.Items[i];
                        bend.defaultx = (decimal)xExtremeUp;
                        bend.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                    if (type == ItemsChoiceType3.@string)
                    {
                        @string @string = (@string)technicals.Items[i];
                        @string.defaultx = (decimal)xExtremeUp + 3;
                        @string.defaulty = (decimal)(yMax + 3);
                        yMax += 15 + 3;
                    }
                    if (type == ItemsChoiceType3.fingering)
                    {
                        fingering fingering = (fingering)technicals.Items[i];
                        fingering.defaultx = (decimal)xExtremeUp + 3;
                        fingering.defaulty = (decimal)yMax;
                        yMax += 15;
                    }
                }
            }
            return getExtremes(yMax, yMin);
        }

        private List<double> getExtremes(double yMax, double yMin)
        {
            List<double> result = new List<double>();
            result.Add(yMax);
            result.Add(yMin);
            return result;
        }

        /**
         * Calculate the clef y desp over the music staff, given the the clef value.
         *
         * @param clef Clef to calculate its lenght y desp.
         * @return Float containing the given clef value y desp.
         */
        public float getClefOctaveDesp(clef clef)
        {
            float clefOctaveDesp = 0;
            if (int.Parse(clef.clefoctavechange) > 0)
            {
                clefOctaveDesp = -getClefSuperiorDesp(clef.sign, clef.size);
            }
            else
            {
                clefOctaveDesp = getClefInferiorDesp(clef.sign, clef.size);
            }
            return clefOctaveDesp;
        }

        /**
         * Get clef y desp with a clef sign (G, F, C, percussion) and a symbolsize (normal or cue).
         *
         * @param sign Clef sign value.
         * @param size Symbosize value.
         * @return Calculated Y Desp (0 for undefined clefsign).
         */
        private float getClefSuperiorDesp(clefsign sign, symbolsize size)
        {
            float yDesp = 0;
            if (sign.Equals(clefsign.G))
            {
                yDesp = 50;
            }
            if (sign.Equals(clefsign.F))
            {
                yDesp = 18;
            }
            if (sign.Equals(clefsign.C))
            {
                yDesp = 30;
            }
            if (sign.Equals(clefsign.percussion))
            {
                yDesp = 20;
            }
            if (size.Equals(symbolsize.cue))
            {
                yDesp *= FACTOR_CLEF;
            }
            return yDesp;
        }

        /**
         * Get clef y desp with a clef sign (G, F, C, percussion) and a symbolsize (normal or cue).
         *
         * @param sign Clef sign value.
         * @param size Symbosize value.
         * @return Calculated Y Desp (0 for undefined clefsign).
         */
        private float getClefInferiorDesp(clefsign sign, symbolsize size)
        {
            float yDesp = 0;
            if (sign.Equals(clefsign.G))
            {
                yDesp = 45;
            }
            if (sign.Equals(clefsign.F))
            {
                yDesp = 45 + 1;
            }
            if (sign.Equals(clefsign.C))
            {
                yDesp = 45 - 2;
            }
            if (sign.Equals(clefsign.percussion))
            {
                yDesp = 22;
            }
            if (size.Equals(symbolsize.cue))
            {
                yDesp *= FACTOR_CLEF;
            }
            return yDesp;
        }

        /**
         * Calculate the clef octave transposition text of a given clef.
         *
         * @param clef Clef to get its octave transposition text.
         * @return String containing the octave transposition text.
         */
        public string getClefOctaveDisplay(clef clef)
        {
            string desp = "8";
            if (Math.Abs(int.Parse(clef.clefoctavechange)) == 2)
            {
                desp = "15";
            }
            return desp;
        }

        /*GETTERS AND SETTERS*/

        /**
         * Get the middle points to create a hermitian curve from the origin point to the destination one.
         *
         * @param x1 Origin point x position.
         * @param y1 Origin point y position.
         * @param x2 Destination point x position.
         * @param y2 Destination point y position.
         * @param orientationUp Orientation up or down.
         * @return List with two middle points.
         */
        public List<PointF> getArcMiddlePoints(float x1, float y1, float x2, float y2, overunder orientationUp)
        {
            float mx1_default = (x2 - x1) / 4;
            float my1_default = (y2 - y1) / 4;

            float mx1 = (x1 + mx1_default);
            float my1 = (y1 + my1_default);

            float mx2 = (x2 - mx1_default);
            float my2 = (y2 - my1_default);

            float dx = x2 - x1;
            float dy = y2 - y1;

            float length = Math.Min(50, (float)Math.Sqrt(dx * dx + dy * dy) / 4);

            length = Math.Max(4, length);

            if (orientationUp == overunder.under)
            {
                length *= -1;
            }

            //Calcula la pendiente il·lustrativa
            double angle = Math.Atan2(y1 - y2, x2 - x1) + (Math.PI / 2);

            mx1 += length * (float)Math.Cos(angle);
            my1 -= length * (float)Math.Sin(angle);

            mx2 += length * (float)Math.Cos(angle);
            my2 -= length * (float)Math.Sin(angle);

            List<PointF> points = new List<PointF>();
            points.Add(new PointF(mx1, my1));
            points.Add(new PointF(mx2, my2));

            return points;
        }

        public List<double> getDurationsMeasures()
        {
            return durationsMeasures;
        }

        public double getDivisionsUsed()
        {
            return 480;
        }

        public void setDurationsMeasures(List<double> durationsMeasures)
        {
            this.durationsMeasures = durationsMeasures;
        }

        public List<direction> getTempos()
        {
            return tempos;
        }

        public List<int> getMeasureNumberTimes()
        {
            return measureNumberTimes;
        }

        public void setMeasureNumberTimes(List<int> measureNumberTimes)
        {
            this.measureNumberTimes = measureNumberTimes;
        }

        public List<time> getTimes()
        {
            return times;
        }

        public void setTimes(List<time> times)
        {
            this.times = times;
        }

        public List<int> getMeasuresPlayOrder()
        {
            return measuresPlayOrder;
        }

        public int getPageCount()
        {
            return pageCount;
        }

        public float getSEPARATION_LINES_IN_STAFF()
        {
            return SEPARATION_LINES_IN_STAFF;
        }

        public float getSEPARATION_LINES_IN_TAB()
        {
            return SEPARATION_LINES_IN_TAB;
        }

        public float getSEPARATION_BARLINES()
        {
            return SEPARATION_BARLINES;
        }

        public float getSEPARATION_BALINES_DOTS()
        {
            return SEPARATION_BALINES_DOTS;
        }

        public float getNEGRA_WIDTH()
        {
            return NEGRA_WIDTH;
        }

        public float getCLEF_WIDTH()
        {
            return CLEF_WIDTH;
        }

        public float getESTIMATED_CHARACTER_LENGHT()
        {
            return ESTIMATED_CHARACTER_LENGHT;
        }

        public float getLENGHT_NOTES_VERTICAL_LINE()
        {
            return LENGHT_NOTES_VERTICAL_LINE;
        }

        public float getFACTOR_CLEF()
        {
            return FACTOR_CLEF;
        }

        public float getBEAM_HOOK_VERTICAL_SEPARATION()
        {
            return BEAM_HOOK_VERTICAL_SEPARATION;
        }

        public float getLENGHT_CRESCENDO()
        {
            return LENGHT_CRESCENDO;
        }

        public float getFONT_SIZE_DYMANICS()
        {
            return FONT_SIZE_DYMANICS;
        }

        public float getFONT_SIZE_PEDAL()
        {
            return FONT_SIZE_PEDAL;
        }

        public float getLENGHT_LINE_OCTAVE_SHIFT()
        {
            return LENGHT_LINE_OCTAVE_SHIFT;
        }

        public float getFONT_SIZE_HARMONIC()
        {
            return FONT_SIZE_HARMONIC;
        }

        public float getFONT_SIZE_LYRICS()
        {
            return FONT_SIZE_LYRICS;
        }

        public float getFONT_SIZE_WORDS()
        {
            return FONT_SIZE_WORDS;
        }

        public float getStaffLenght()
        {
            return 4 * 10; //5 lines * interline)
        }

        public double getScoreHeight()
        {
            return scoreHeight;
        }

        public List<MeasureRepresentation> getMeasureRepresentations()
        {
            return measureRepresentations;
        }

        /*ACCIDENTAL AUTOMATIC MANAGEMENT*/
        /**
         * Set accidentals in a note according the key given.
         * @param note Musicxml note to fill the accidentals if required.
         * @param key Key in use, where the fifths to the octave are saved.
         * @param noteAccidentals Accidentals reads for the notes already, that are not updated yet.
         */
        public void fillAccidental(note note, key key, List<note> noteAccidentals)
        {
            pitch pitch = note.getPitch();
            if (pitch != null)
            {
                int[] sharpsPos = Constants.KEY_SIGNATURE_SHARPS;
                int fac = 0;
                if (key.getFifthsInt() < 0)
                {
                    fac = -sharpsPos.Length + 1;
                }
                int intStart = fac;
                int intLimit = intStart + Math.Abs(key.getFifthsInt());
                int keyAccidentalValue = 0;
                for (int i = intStart; i < intLimit; i++)
                {
                    if (MusicXMLConstants.musicXMLPitches[sharpsPos[Math.Abs(i)]].Equals(pitch.step))
                    {
                        keyAccidentalValue = Math.Sign(key.getFifthsInt());
                    }
                }
                foreach (note note1 in noteAccidentals)
                {
                    if (note1.getPitch() != null && note1.getStaffN() == note.getStaffN() &&
                        dataWriter.getPitchInt(note1.getPitch()) == dataWriter.getPitchInt(pitch))
                    {
                        if (note1.getPitch().isAlterNull())
                        {
                            keyAccidentalValue = 0;
                        }
                        else
                        {
                            keyAccidentalValue = (int)note1.getPitch().alter;
                        }
                    }
                }
                accidental accidental = new accidental();
                int noteAccidentalValue = 0;
                if (!pitch.isAlterNull())
                {
                    noteAccidentalValue = (int)pitch.alter;
                }
                if (keyAccidentalValue != noteAccidentalValue)
                {
                    accidental.Value = getAccidentalName(noteAccidentalValue);
                }
                if (!accidental.isAccidentalValueNull())
                {
                    note.accidental = accidental;
                    noteAccidentals.Add(note);
                }
                else
                {
                    note.accidental = null;
                }
            }
        }

        /**
         * Get the accidental value, given its semitone number value.
         *
         * @param accidentalValue Accidental value in a number (1 = sharp, 0 = natural...).
         * @return Accidental value.
         */
        private accidentalvalue getAccidentalName(int accidentalValue)
        {
            if (accidentalValue == 2)
            {
                return accidentalvalue.doublesharp;
            }
            else if (accidentalValue == 1)
            {
                return accidentalvalue.sharp;
            }
            else if (accidentalValue == 0)
            {
                return accidentalvalue.natural;
            }
            else if (accidentalValue == -1)
            {
                return accidentalvalue.flat;
            }
            else if (accidentalValue == -2)
            {
                return accidentalvalue.flatflat;
            }
            return accidentalvalue.koron;
        }
    }
}
