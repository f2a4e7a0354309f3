/*
 * Reads display and playback values from a deserialized MusicXML score-partwise tree: header texts
 * with fallbacks, part names, MIDI settings, notations, pitch numbers, time-signature lengths and
 * the measure play order under repeats and jumps. Most methods walk the generated Items arrays
 * with exact GetType() tests and return the first match, a default or null. getPartInHeader maps a
 * part id to its part-list entry for several of them. getMeasuresPlayOrder writes an id into each
 * sound, while getRepeatSymbols and getEndings move jump marks and ending barlines out of the
 * part, so on one score the play order must be built first to see them.
 */
using System;
using System.Collections.Generic;
using WelteRix.utilities;
using WelteRix.viewers;

namespace WelteRix.musicxmlUtilities
{
    /// <summary>
    /// Holds no score between calls; each public method takes the score or element it reads as a
    /// parameter.
    /// </summary>
    public class MusicXMLDataReader
    {
        /// <summary>
        /// Filled from MusicXMLConstants.getVirtualInstrumentsList when each reader is constructed.
        /// </summary>
        private Dictionary <string, int> virtualInstruments = MusicXMLConstants.getVirtualInstrumentsList();
        /// <summary>
        /// Used by getDynamicsStr; getTempoDisplay and getPercussionSymbolNote take a finder as a
        /// parameter instead of this one.
        /// </summary>
        private MusicFontCharacterFinder musicFontCharacterFinder = new MusicFontCharacterFinder();

        public MusicXMLDataReader()
        {
        
        }

        /// <summary>
        /// Pulls the number after the first "I" in an instrument id, else the number after the
        /// first "X", else returns -1. For "P1-I3" the text after "I" is "3", giving 3. For "X5"
        /// there is no "I", so IndexOf gives -1 and Substring(0) is the whole "X5", which fails;
        /// the "X" branch then parses "5".
        /// </summary>
        public int getInstrumentId(string instId)
        {
            int index = instId.IndexOf("I");
            int track = -1;
            // When instId has no "I", index + 1 is 0 and the whole id is parsed, which succeeds
            // only for an id that is a plain integer such as "7".
            bool succ = Int32.TryParse(instId.Substring(index + 1), out track);
            if (!succ)
            {
                index = instId.IndexOf("X");
                succ = Int32.TryParse(instId.Substring(index + 1), out track);
                if (!succ)
                {
                    track = -1; //it is an virtual instrument
                }
            }
            return track;
        }

        /// <summary>
        /// Keeps the parts whose part-list entry has show set, in score order; returns an empty
        /// list, never null, when the score has no parts.
        /// </summary>
        public List <scorepartwisePart> getShowableParts(scorepartwise scorepartwise1)
        {
            List <scorepartwisePart> showable = new List <scorepartwisePart>();
            if (scorepartwise1.part != null)
            {
                for (int i = 0; i < scorepartwise1.part.Length; i++)
                {
                    if (this.isShowablePart(scorepartwise1, scorepartwise1.part[i]))
                    {
                        showable.Add(scorepartwise1.part[i]);
                    }
                }
            }
            return showable;
        }

        /// <summary>
        /// A part with no matching score-part in the part list counts as hidden.
        /// </summary>
        public bool isShowablePart(scorepartwise scorepartwise1, scorepartwisePart part)
        {
            scorepart partInHeader = this.getPartInHeader(scorepartwise1, part.id);
            if (partInHeader != null && partInHeader.show == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries, in order, a credit typed "title", the first untyped top-centred credit word, the
        /// work title, the movement title and finally the literal "&lt;Title&gt;", so callers
        /// always get a non-null text.
        /// </summary>
        public formattedtext getTitle(scorepartwise scorepartwise1)
        {
            formattedtext title = getCreditType(scorepartwise1, "title");
            if (title == null)
            {
                // N = 1 picks the first untyped credit word whose valign is top and justify is
                // center, counted across all credits in document order.
                title = this.getCreditWordWithParams(scorepartwise1, 1, topbottom.top, leftcenterright.center);
            }
            if (title == null && scorepartwise1.work != null && scorepartwise1.work.worktitle != null)
            {
                title = this.createFormatedText(scorepartwise1.work.worktitle);
            }
            if (title == null && scorepartwise1.movementtitle != null)
            {
                title = this.createFormatedText(scorepartwise1.movementtitle);
            }
            if (title == null)
            {
                title = this.createFormatedText("<Title>");
            }
            return title;
        }

        /// <summary>
        /// Same chain shape as getTitle, but the untyped fallback is the second top-centred credit
        /// word, and the last resort is an empty text instead of a placeholder.
        /// </summary>
        public formattedtext getSubTitle(scorepartwise scorepartwise1)
        {
            //-subtitle
            formattedtext subTitle = getCreditType(scorepartwise1, "subtitle");
            if (subTitle == null)
            {
                subTitle = this.getCreditWordWithParams(scorepartwise1, 2, topbottom.top, leftcenterright.center);
            }
            // The work number is used only when the score has no credit elements at all; with any
            // credit present, even an unrelated one, this branch is skipped.
            if (subTitle == null && scorepartwise1.work != null && scorepartwise1.work.worknumber != null && scorepartwise1.credit == null)
            {
                subTitle = new formattedtext();
                subTitle.Value = scorepartwise1.work.worknumber;
            }
            if (subTitle == null)
            {
                subTitle = this.createFormatedText("");
            }
            return subTitle; 
        }

        /// <summary>
        /// Finds the composer from a "composer" credit, then the first untyped top right-justified
        /// credit word, then an identification creator of type "composer", else an empty text.
        /// </summary>
        public formattedtext getComposer(scorepartwise scorepartwise1)
        {
            formattedtext composer = getCreditType(scorepartwise1, "composer");
            if (composer == null)
            {
                composer = this.getCreditWordWithParams(scorepartwise1, 1, topbottom.top, leftcenterright.right);
            }
            if (composer == null)
            {
                composer = this.getCreatorWithType(scorepartwise1, "composer");
            }
            if (composer == null)
            {
                composer = this.createFormatedText("");
            }
            //opus-number
            formattedtext opusNumber = getCreditType(scorepartwise1, "opus number");
            // An "opus number" credit is appended on a new line and always produces a new text.
            // Composer "A" with opus "Op. 2" gives "A\nOp. 2", and an empty composer gives "\nOp.
            // 2". The new text carries only Value, so formatting of the found composer credit is
            // not kept.
            if (opusNumber != null)
            {
                composer = this.createFormatedText(composer.Value + "\n" + opusNumber.Value);
            }
            return composer;
        }
       
        /// <summary>
        /// Lyricist lookup in the same order as getComposer, but taking the top left-justified
        /// credit word; falls back to an empty text.
        /// </summary>
        public formattedtext getPoet(scorepartwise scorepartwise1)
        {
            formattedtext poet = getCreditType(scorepartwise1, "lyricist");
            if (poet == null)
            {
                poet = this.getCreditWordWithParams(scorepartwise1, 1, topbottom.top, leftcenterright.left);
            }
            if (poet == null)
            {
                poet= this.getCreatorWithType(scorepartwise1, "lyricist");
            }
            if (poet == null)
            {
                poet = this.createFormatedText("");
            }
            return poet;
        }
        
        /// <summary>
        /// Prefers a "rights" credit, then the identification rights lines, then the first untyped
        /// bottom credit word of any justification, then an empty text.
        /// </summary>
        public formattedtext getRights(scorepartwise scorepartwise1)
        {
            //rigths
            formattedtext right = getCreditType(scorepartwise1, "rights");
            // A non-null but empty rights array still yields a non-null text with value "", which
            // stops the bottom-credit fallback below.
            if (right == null && scorepartwise1.identification != null && scorepartwise1.identification.rights != null)
            {
                string mRights = "";
                foreach(typedtext creator in scorepartwise1.identification.rights)
                {
                    if(creator.Value != null)
                    {
                        // Each non-null rights line gets a trailing newline, so two lines "a" and
                        // "b" give "a\nb\n".
                        mRights = mRights + creator.Value + "\n";
                    }
                }
                right = this.createFormatedText(mRights);
            }
            if (right == null)
            {
                right = this.getCreditWordWithParams(scorepartwise1, 1, topbottom.bottom, null);
            }
            if (right == null)
            {
                right = this.createFormatedText("");
            }
            return right;
        }

        /// <summary>
        /// Wraps a plain string; only Value is set, so alignment and font fields stay at the
        /// generated type's defaults.
        /// </summary>
        private formattedtext createFormatedText(string titleVal)
        {
            formattedtext resultFormatedText = new formattedtext();
            resultFormatedText.Value = titleVal;
            return resultFormatedText;
        }

        /// <summary>
        /// Returns the first formattedtext item of the first credit whose credittype list contains
        /// type by exact, case-sensitive string equality; null when none matches.
        /// </summary>
        private formattedtext getCreditType(scorepartwise scorepartwise1, string type)
        {
            if (scorepartwise1.credit != null)
            {
                foreach (credit credit1 in scorepartwise1.credit)
                {
                    if (credit1.credittype != null)
                    {
                        foreach (string credittype1 in credit1.credittype)
                        {
                            if (type.Equals(credittype1) && credit1.Items != null && credit1.Items.Length > 0)
                            {
                                foreach (Object cItem in credit1.Items)
                                {
                                    // GetType() equality matches only the exact formattedtext
                                    // type, not a subclass, and the same exact test is used
                                    // throughout this class. Other Items entries of the credit are
                                    // passed over.
                                    if (cItem.GetType() == typeof(formattedtext))
                                    {
                                        return (formattedtext)cItem;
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
        /// Returns the N-th formattedtext, counting from 1, among words of credits that have no
        /// credittype and that pass both filters; a null filter matches any value. For N = 2 with
        /// top and center, the first matching word is skipped and the next matching one, in this or
        /// any later credit, is returned.
        /// </summary>
        private formattedtext getCreditWordWithParams(scorepartwise scorepartwise1, int N, topbottom? vallign, leftcenterright? justify)
        {
            int n = 1;
            if (scorepartwise1.credit != null)
            {
                foreach (credit credit1 in scorepartwise1.credit)
                {
                    // Typed credits are left to getCreditType; counting them here would shift the
                    // N positions.
                    if (credit1.Items != null && credit1.Items.Length > 0 && credit1.credittype == null)
                    {
                        foreach (Object cItem in credit1.Items)
                        {
                            if (cItem.GetType() == typeof(formattedtext))
                            {
                                formattedtext formattedT1 = (formattedtext)cItem;
                                bool checkPassedOk = true;
                                if (vallign != null && !vallign.Equals(formattedT1.valign))
                                {
                                    checkPassedOk = false;
                                }
                                if (justify != null && !justify.Equals(formattedT1.justify))
                                {
                                    checkPassedOk = false;
                                }
                                if (checkPassedOk)
                                {
                                    // n advances only on words that passed the filters, so words
                                    // with other alignments do not use up positions.
                                    if (n == N)
                                    {
                                        return formattedT1;
                                    }
                                    n++;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first creator whose type equals the given string exactly and whose value is
        /// non-null, wrapped as a new formattedtext; null when identification or its creators are
        /// missing.
        /// </summary>
        public formattedtext getCreatorWithType(scorepartwise scorepartwise1, string type)
        {
            // type: lyricist, composer
            if (scorepartwise1.identification != null && scorepartwise1.identification.creator != null)
            {
                foreach (typedtext creator in scorepartwise1.identification.creator)
                {
                    if (creator.type != null && creator.Value != null && creator.type.Equals(type))
                    {
                        return createFormatedText(creator.Value);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks every notations block of the note, then each articulations group inside it, and
        /// returns the first breathmark found, or null.
        /// </summary>
        public breathmark getBreathMark(note noteBreathMark) {
            //-----ARTICULATIONS
            if (noteBreathMark.notations != null)
            {
                foreach (notations mn in noteBreathMark.notations)
                {
                    if (mn.Items != null)
                    {
                        foreach (Object item1 in mn.Items)
                        {
                            if (item1.GetType() == typeof(articulations))
                            {
                                articulations art1 = (articulations)item1;
                                if (art1.Items != null)
                                {
                                    foreach (object item2 in art1.Items)
                                    {
                                        if (item2.GetType() == typeof(breathmark))
                                        {
                                            breathmark bMark = (breathmark)item2;
                                            return bMark;
                                        }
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
        /// Returns the largest measure count of any part: parts with 12 and 14 measures give 14.
        /// Returns 0 when there are no parts or none has measures.
        /// </summary>
        public int getMaxMeasureNumbers(scorepartwise scorepartwise1)
        {
            int maxMeasures = 0;
            if(scorepartwise1.part != null)
            {
                foreach(scorepartwisePart part in scorepartwise1.part)
                {
                    if(part.measure != null)
                    {
                        maxMeasures = System.Math.Max(maxMeasures, part.measure.Length);
                    }
                }
            }
            return maxMeasures;
        }

        /// <summary>
        /// Uses the part-list abbreviation when present; otherwise the first three characters of
        /// the part name plus a dot, so "Violin" becomes "Vio." and a nameless part becomes ".". A
        /// null partId gives "".
        /// </summary>
        public String getPartAbreviation(scorepartwise scorepartwise1, String partId)
        {
			if (partId != null)
			{
				scorepart partInHeader = this.getPartInHeader(scorepartwise1, partId);
				if (partInHeader != null && partInHeader.partabbreviation != null && partInHeader.partabbreviation.Value != null)
				{
					return partInHeader.partabbreviation.Value;
				}
                String partName = getPartName(scorepartwise1, partId);
				// Math.Min keeps Substring in range for names shorter than three characters: "Ob"
				// gives "Ob.".
				return partName.Substring(0, System.Math.Min(3, partName.Length)) + ".";
			}
			return "";
		}

        /// <summary>
        /// Returns "" instead of null when the part list, the matching entry or its name is
        /// missing.
        /// </summary>
        public String getPartName(scorepartwise scorepartwise1, String partId) {
			if (scorepartwise1.partlist != null)
			{
				scorepart partInHeader = this.getPartInHeader(scorepartwise1, partId);
				if (partInHeader != null && partInHeader.partname != null && partInHeader.partname.Value != null)
				{
					return partInHeader.partname.Value;
				}
			}
			return "";
		}

		/// <summary>
		/// Splits the name from getPartName into lines; a missing name gives a list with one empty
		/// line.
		/// </summary>
		public List<String> getPartNameMultiline(scorepartwise scorepartwise1, String partId)
		{
			String partName = this.getPartName(scorepartwise1, partId);
			List<String> result = this.getMultilineText(partName);
			return result;
		}

		/// <summary>
		/// Splits on '\n' only: "Flute\nPiccolo" gives two entries and "" gives one empty entry, so
		/// the list is never empty.
		/// </summary>
		public List<String> getMultilineText(String text)
		{
			String[] splitedText = text.Split('\n');
			List<String> result = new List<String>();
			foreach (String tx in splitedText)
			{
				result.Add(tx);
			}
			return result;
		}

        /// <summary>
        /// Builds the metronome text: the glyph for the beat unit, one dot glyph per empty item, "
        /// = " and the per-minute value, optionally in parentheses, prefixed by the metronome words
        /// and a space. Returns null when no per-minute value is present.
        /// </summary>
        public String getTempoDisplay(metronome metronome, MusicFontCharacterFinder musicFontCharacterFinder)
        {
            double? tempoVal = null;
            // The beat unit stays a quarter when the metronome lists no note type; if several
            // per-minute items exist, the last one read wins.
            notetypevalue noteTPValue = notetypevalue.quarter;
            int dotC = 0;
            if (metronome.Items != null)
            {
                foreach (Object item in metronome.Items)
                {
                    if (item.GetType() == typeof(perminute))
                    {
                        perminute pMinute = (perminute)item;
                        if (pMinute.Value != null)
                        {
                            // Double.Parse reads the value with the invariant culture, as MusicXML
                            // writes decimals with a point, and the (int) cast below truncates, so
                            // 120.7 is shown as 120.
                            tempoVal = Double.Parse(pMinute.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    if (item.GetType() == typeof(notetypevalue))
                    {
                        noteTPValue = (notetypevalue)item;
                    }
                    // Each empty item in the metronome counts as one augmentation dot on the beat
                    // unit.
                    if (item.GetType() == typeof(empty))
                    {
                        dotC++;
                    }
                }
            }
            if (tempoVal != null)
            {
                String tempoStr = musicFontCharacterFinder.getCharacterTempo(noteTPValue);
                for (int i = 0; i < dotC; i++)
                {
                    tempoStr += musicFontCharacterFinder.getCharacterDotRoboto();
                }
                // A dotted quarter at 80 gives the quarter glyph, one dot glyph and " = 80".
                tempoStr += " = " + ((int)tempoVal).ToString();
                if (metronome.parenthesesSpecified)
                {
                    if (metronome.parentheses.Equals(yesno.yes))
                    {
                        // The closing side has a space before the parenthesis, giving "(" + text +
                        // " )".
                        tempoStr = "(" + tempoStr + " )";
                    }
                }
                // getWordsStr returns "" for missing words, so a metronome without words still
                // starts with a single space.
                return getWordsStr(metronome.Words) + " " + tempoStr;
            }
            return null;
        }

        public String getWordsStr(formattedtext word)
        {
            String wordStr = "";
            if (word != null && word.Value != null)
            {
                wordStr += word.Value;
            }
            return wordStr;
        }

        /// <summary>
        /// Concatenates the root step, every kind text, every degree value and every bass step
        /// after "/". Root C, kind text "m", degree value 7 and bass G give "Cm7/G"; with the
        /// parentheses flag on a kind, the degree part becomes "(7)".
        /// </summary>
        public String getTextHarmony(harmony harmony0)
        {
            String txt = "";
            bool hasParenthesis = false; //check if if one of the degree have parenthesisdegreesSpecified, if so, add parenthesis to every degree!
            if (harmony0.Items != null)
            {
                foreach (Object item in harmony0.Items)
                {
                    if (item.GetType() == typeof(root))
                    {
                        root hRoot = (root)item;
                        if (hRoot.rootstep != null)
                        {
                            // ToString on the step enum gives its member name.
                            txt += hRoot.rootstep.Value.ToString();
                        }
                    }
                }
            }

            if(harmony0.kind != null)
            {
                foreach(kind kind1 in harmony0.kind)
                {
                    if (kind1.text != null)
                    {
                        txt += kind1.text;
                    }
                    // Only the Specified flag is tested, not the value it guards, and it is
                    // collected in the kind loop so it is settled before any degree is written.
                    if (kind1.parenthesesdegreesSpecified == true)
                    {
                        hasParenthesis = true; //c0, c2 example
                    }
                }
            }

            if (harmony0.degree != null)
            {
                foreach(degree tDegree in harmony0.degree)
                {
                    if (tDegree.degreevalue != null)
                    {
                        if (hasParenthesis)
                        {
                            txt += "(" + tDegree.degreevalue.Value + ")";
                        }
                        else
                        {
                            txt += tDegree.degreevalue.Value;
                        }
                    }
                }
            }
            

            if (harmony0.bass != null)
            {
                foreach (bass harmBass in harmony0.bass)
                {
                    if (harmBass.bassstep != null)
                    {
                        txt += "/" + harmBass.bassstep.Value.ToString();
                    }
                }
            }
            return txt;
        }

        /// <summary>
        /// Returns the drawn height of a chord frame: 9 units per fret plus 6, plus 30 more (21 +
        /// 9) for the text above it, so 4 frets give 4 * 9 + 6 + 30 = 72. Returns 0 without a frame
        /// or when strings or frets are missing; framefrets must be integer text for Int32.Parse.
        /// </summary>
        public float getFrameLenght(harmony harmony0)
        {
            if (harmony0.frame != null)
            {
                int dFactorness = 9; //dynamic factorness - seems ok
                frame frame0 = harmony0.frame;
                if (harmony0.frame.framestrings != null && harmony0.frame.framefrets != null)
                {
                    int cFrets = Int32.Parse(harmony0.frame.framefrets);
                    float lenghtGr = (cFrets * dFactorness) + 6;
                    lenghtGr += 21 + 9; //text above
                    return lenghtGr;
                }
            }
            return 0;
        }

        /// <summary>
        /// Width is the number of gaps between strings times 9: 6 strings give (6 - 1) * 9 = 45.
        /// Returns 0 when the frame, its strings or its frets are missing.
        /// </summary>
        public float getFrameWidth(harmony harmony0)
        {
            if (harmony0.frame != null)
            {
                int cStrings = 0;
                int dFactorness = 9; //dynamic factorness
                if (harmony0.frame.framestrings != null && harmony0.frame.framefrets != null)
                {
                    cStrings = Int32.Parse(harmony0.frame.framestrings);
                    return (cStrings - 1) * dFactorness;
                }
            }
            return 0;
        }

        /// <summary>
        /// Maps the note's instrument to its midi-unpitched number through the part list, asks the
        /// finder for that percussion glyph, and falls back to the glyph for 27 when the finder has
        /// none.
        /// </summary>
        public String getPercussionSymbolNote(scorepartwise scorepartwise1, note note, int track, MusicFontCharacterFinder musicFontCharacterFinder)
        {
            //percussion
            int INa = getMidiUnpitchedNote(scorepartwise1, note.instrument, track);
            String percussionC = musicFontCharacterFinder.getCharacterPercussion(INa);

            if(percussionC == null)
            {
                percussionC = musicFontCharacterFinder.getCharacterPercussion(27);
            }

            //if note is 16th, etc, return an alternative symbol
            if(note.type != null)
            {
                int currNoteTypeIndex = MusicXMLConstants.musicXMLTypes.IndexOf(note.type.Value); //32, 64, 128
                // musicXMLTypes is an ordered list of note-type names; an index above 8 switches
                // to the alternative half-symbol glyph for the same sound. A type name absent from
                // the list gives -1 and keeps the normal glyph.
                if(currNoteTypeIndex > 8) //32, 64, etc
                {
                    percussionC = musicFontCharacterFinder.getCharacterHalfPercussionSymbolEquivalents(percussionC);
                }
            }

            return percussionC;
        }

        /// <summary>
        /// Looks up, in the part-list entry of part number track, the midi-instrument whose id
        /// equals the note's instrument id, and returns its midi-unpitched value minus one; -1 when
        /// anything along the way is missing.
        /// </summary>
        public int getMidiUnpitchedNote(scorepartwise scorepartwise1, instrument instrument, int track)
        {
            if (instrument != null && instrument.id != null)
            {
                // track must be a valid index into scorepartwise1.part, since it is used directly
                // as one.
                String curPartId = scorepartwise1.part[track].id;
                scorepart curScorePart = this.getPartInHeader(scorepartwise1, curPartId);
                if (curScorePart != null && curScorePart.midiinstrument != null)
                {
                    foreach (midiinstrument midiInstrument in curScorePart.midiinstrument)
                    {
                        if (instrument.id.Equals(midiInstrument.id) && midiInstrument.midiunpitched != null)
                        {
                            // MusicXML counts midi-unpitched from 1, so "39" becomes 38 here.
                            return Int32.Parse(midiInstrument.midiunpitched) - 1;
                        }
                    }
                }
            }
            return -1; //--return -1, if not found
        }

        /// <summary>
        /// Linear scan of the part list; returns the first score-part whose id equals partId, or
        /// null.
        /// </summary>
        public scorepart getPartInHeader(scorepartwise scorepartwise1, String partId)
        {
			if (scorepartwise1.partlist != null && scorepartwise1.partlist.Items != null)
			{
				for (int i = 0; i < scorepartwise1.partlist.Items.Length; i++)
				{
					Object partlistPart0 = scorepartwise1.partlist.Items[i];
					// The part list also holds entries of other types, such as part groups, which
					// this type test skips.
					if (partlistPart0.GetType() == typeof(scorepart))
					{
                        scorepart partInfo = (scorepart)partlistPart0;
						if (partInfo.id.Equals(partId))
						{
							return partInfo;
						}
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Returns the first part in the score body whose id equals partId, or null;
        /// getPartInHeader searches the header entries instead.
        /// </summary>
        public scorepartwisePart getPart(scorepartwise scorepartwise1, String partId) {
			if (scorepartwise1.part != null)
			{
				foreach (scorepartwisePart curPart in scorepartwise1.part)
				{
					if (curPart.id.Equals(partId))
					{
						return curPart;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Reads only the first measure, and within it the first attributes block carrying a
        /// transpose, returning that block's first transpose entry; transposes set in later
        /// measures are not seen here.
        /// </summary>
        public transpose getTranspose(scorepartwisePart scorepartwisePart)
        {
            if (scorepartwisePart.measure != null && scorepartwisePart.measure.Length > 0)
            {
                scorepartwisePartMeasure measure0 = scorepartwisePart.measure[0];
                if (measure0.Items != null)
                {
                    foreach (Object item0 in measure0.Items)
                    {
                        if (item0.GetType() == typeof(attributes))
                        {
                            attributes attrib0 = (attributes)item0;
                            //findFirstPartKey
                            if (attrib0.transpose != null && attrib0.transpose.Length > 0)
                            {
                                return attrib0.transpose[0];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a list with indexes of measures to be played or showed to the user in the correct order.
        /// </summary>
        /// <param name="scorepartwise1"></param>
        /// <param name="wholeScore"></param>
        /// <returns>Can return more measures than the maximum measure total, e.g: repeats, etc.</returns>
        public List<int> getMeasuresPlayOrder(scorepartwise scorepartwise1, bool wholeScore)
        {
            // Stays empty when the score has no parts.
            List<int> measuresOrder = new List<int>();
            if (scorepartwise1.part != null && scorepartwise1.part.Length != 0)
            {
                var firstPart = scorepartwise1.part[0];

                // Every direction sound gets an id from 1 in document order, written into sound.id
                // and so into the score; the second pass compares these ids to tell a jump mark
                // met for the first time from one met again after the jump.
                int soundId = 1;
                List<PointF> codaPositions = new List<PointF>(); //x: coda number, y: measure index
                //sound - it is assumed that the sound elements are inside the first staff, and they are assginet to all staves.
                for (int indexMeasure = 0; indexMeasure < firstPart.measure.Length; indexMeasure++)
                {
                    var measure = firstPart.measure[indexMeasure];
                    if (measure.Items != null)
                    {
                        for (int la = 0; la < measure.Items.Length; la++)
                        {
                            Object objForte1 = measure.Items[la];
                            if (objForte1.GetType() == typeof(direction))
                            {
                                direction dir1 = (direction)objForte1;
                                if (dir1.sound != null)
                                {
                                    dir1.sound.id = soundId;
                                    soundId++;
                                    if (dir1.sound.coda != null)
                                    {
                                        int codaNumber = 0;
                                        // A coda attribute that is not an integer is recorded
                                        // under number 0, since TryParse leaves 0 on failure.
                                        Int32.TryParse(dir1.sound.coda, out codaNumber);
                                        codaPositions.Add(new PointF(codaNumber, indexMeasure));
                                    }
                                }
                            }
                        }
                    }
                }

                // Walk state: startRepeat and endRepeat are measure indexes of the active repeat,
                // repeatedTimes counts passes through it with -1 meaning none active, timesRepeat
                // is the pass count wanted, and the Jumped flags with the last*Id thresholds make
                // each da capo, dal segno and to-coda act once.
                repeat currentRepeat = null;
                int startRepeat = -1;
                int endRepeat = -1;
                int timesRepeat = 2;
                int repeatedTimes = -1;
                int segnoMeasure = 0;
                int fineMeasure = -1;
                bool daCapoJumped = false;
                int lastDaCapoId = -1;
                bool dalSegnoJumped = false;
                bool codaJumpPending = false;
                int lastDalSegnoId = -1;
                int lastToCodaId = -1;

                //all measures are inside the first staff, so we only treat the measures inside the first staff
                //we need to build only one list with measures.
                for (int indexMeasure = 0; indexMeasure < firstPart.measure.Length; indexMeasure++)
                {
                    // currMeasureA is the index added to the order once this measure's items are
                    // scanned; jumps change indexMeasure, which only decides the next measure
                    // visited, and set currMeasureA to -1 when the current measure must be left
                    // out.
                    int currMeasureA = indexMeasure;
                    var measure = firstPart.measure[indexMeasure];
                    bool allPartsArePlayed = true;

                    if (measure.Items != null)
                    {
                        for (int la = 0; la < measure.Items.Length; la++)
                        {
                            Object objForte1 = measure.Items[la];
                            if (objForte1.GetType() == typeof(direction))
                            {
                                direction dir1 = (direction) objForte1;
                                if (dir1.directiontype != null)
                                {
                                    foreach (directiontype dirType1 in dir1.directiontype)
                                    {
                                        if (dirType1.ItemsElementName != null)
                                        {
                                            foreach (ItemsChoiceType7 itemType7 in dirType1.ItemsElementName)
                                            {
                                                if (itemType7 == ItemsChoiceType7.segno)
                                                {
                                                    // segnoMeasure keeps the last segno seen so far and
                                                    // is 0 when none was seen, so a dal segno without a
                                                    // segno restarts from the first measure.
                                                    segnoMeasure = indexMeasure;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (dir1.sound != null)
                                {
                                    // A dal segno met for the first time, or any later one with a
                                    // higher id, sends the walk back to segnoMeasure and arms the
                                    // coda jump.
                                    if (dir1.sound.dalsegno != null && lastDalSegnoId <= dir1.sound.id)
                                    {
                                        lastDalSegnoId = dir1.sound.id;
                                        if (!dalSegnoJumped)
                                        {
                                            // The -1 offsets the indexMeasure++ of the for loop;
                                            // the current measure itself is still added, because
                                            // currMeasureA is unchanged.
                                            indexMeasure = segnoMeasure - 1;
                                            dalSegnoJumped = true;
                                            codaJumpPending = true;
                                        }
                                        else
                                        {
                                            // On the second meeting the flag is cleared and the
                                            // threshold is raised past this id, so this dal segno
                                            // and any earlier one are never taken again while a
                                            // later one still can be.
                                            dalSegnoJumped = false;
                                            lastDalSegnoId = dir1.sound.id + 1;
                                        }
                                    }
                                    if (dir1.sound.dacapoSpecified)
                                    {
                                        // Da capo follows the same pattern: the first meeting
                                        // restarts at measure 0 (indexMeasure = -1, then ++), and
                                        // the next meeting of the same sound clears daCapoJumped
                                        // and raises lastDaCapoId past it.
                                        if (dir1.sound.dacapo.Equals(yesno.yes) && lastDaCapoId <= dir1.sound.id)
                                        {
                                            lastDaCapoId = dir1.sound.id;
                                            if (!daCapoJumped)
                                            {
                                                indexMeasure = -1;
                                                daCapoJumped = true;
                                            }
                                            else
                                            {
                                                daCapoJumped = false;
                                                lastDaCapoId = dir1.sound.id + 1;
                                            }
                                        }
                                    }
                                    // After a dal segno jump, the first coda mark met sends the
                                    // walk to the measure of the entry that follows, in
                                    // codaPositions, the first entry with the same number. With
                                    // entries (1, 5) and (1, 12), meeting coda 1 makes measure 12
                                    // the next one visited. With a single entry no jump happens,
                                    // but the pending flag is still cleared.
                                    if (dir1.sound.coda != null && codaJumpPending)
                                    {
                                        codaJumpPending = false;
                                        int codaNumber = 0;
                                        Int32.TryParse(dir1.sound.coda, out codaNumber);
                                        for (int k = 0; k < codaPositions.Count; k++)
                                        {
                                            if ((int)codaPositions[k].x == codaNumber && k + 1 < codaPositions.Count)
                                            {
                                                indexMeasure = (int)codaPositions[k + 1].y - 1;
                                                // A jump mark in the first half of the measure's
                                                // items drops the current measure from the order:
                                                // with 6 items, la = 1 gives 1 < 3 and the measure
                                                // is left out, while la = 4 keeps it. Integer
                                                // division rounds down, so with 5 items only la 0
                                                // and 1 count as the first half.
                                                if (la < measure.Items.Length / 2)
                                                {
                                                    currMeasureA = -1;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // A to-coda acts only while a da capo or dal segno jump is
                                    // active; it jumps to the first recorded coda with the same
                                    // number, so tocoda 1 with entry (1, 12) makes 12 the next
                                    // measure. Raising lastToCodaId past this id stops the same
                                    // mark acting again.
                                    if (dir1.sound.tocoda != null && lastToCodaId <= dir1.sound.id && (dalSegnoJumped || daCapoJumped))
                                    {
                                        lastToCodaId = dir1.sound.id + 1;
                                        int toCodaNumber = 0;
                                        Int32.TryParse(dir1.sound.tocoda, out toCodaNumber);
                                        foreach (PointF codaPosition in codaPositions)
                                        {
                                            if ((int)codaPosition.x == toCodaNumber)
                                            {
                                                indexMeasure = (int)codaPosition.y - 1;
                                                if (la < measure.Items.Length / 2)
                                                {
                                                    currMeasureA = -1;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // Fine is ignored when wholeScore is true. The first fine met
                                    // is only recorded; a fine met again while a da capo or dal
                                    // segno jump is active ends the walk.
                                    if (dir1.sound.fine != null && !wholeScore && dir1.sound.fine.Equals("yes"))
                                    {
                                        if (fineMeasure == -1)
                                        {
                                            fineMeasure = indexMeasure;
                                        }
                                        else if (daCapoJumped || dalSegnoJumped)
                                        {
                                            // Leaving the item loop here still adds the current
                                            // measure below, and allPartsArePlayed then ends the
                                            // outer loop, so the fine measure is the last in the
                                            // order.
                                            allPartsArePlayed = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (objForte1.GetType() == typeof(barline))
                            {
                                barline barline0 = (barline)objForte1;
                                ending ending0 = barline0.ending;
                                if (ending0 != null && ending0.type.Equals(startstopdiscontinue.start))
                                {
                                    //skip the ending that does not belong to the current repetition
                                    List<int> endingNumbers = getNumbersList(ending0.number);
                                    // On a later pass through a repeat, an ending whose numbers do
                                    // not include the current pass (repeatedTimes + 1) is skipped
                                    // along with every measure up to endRepeat. With a forward
                                    // repeat at 1, ending "1" and a backward repeat at 3, and
                                    // ending "2" at 4, measures 0 to 4 give 0,1,2,3,1,2,4. The
                                    // skip needs endRepeat at or after this measure, which holds
                                    // only once that backward repeat has been seen.
                                    if (repeatedTimes >= 0 && !endingNumbers.Contains(repeatedTimes + 1) && endRepeat >= indexMeasure)
                                    {
                                        // Resuming after endRepeat closes the repeat: endRepeat
                                        // and repeatedTimes are reset, and this measure is not
                                        // added.
                                        indexMeasure = endRepeat;
                                        endRepeat = -1;
                                        repeatedTimes = -1;
                                        currMeasureA = -1;
                                        break;
                                    }
                                }
                                repeat repeat0 = barline0.repeat;
                                if (repeat0 != null)
                                {
                                    backwardforward backOrForw = repeat0.direction;
                                    // A forward repeat opens a repeat only when none is active, so
                                    // meeting it again on the replay does not reset the pass
                                    // count.
                                    if (backOrForw.Equals(backwardforward.forward) && repeatedTimes < 0)
                                    {
                                        startRepeat = indexMeasure;
                                        repeatedTimes = 0;
                                    }
                                    if (backOrForw.Equals(backwardforward.backward))
                                    {
                                        // timesRepeat goes back to 2 for each backward repeat; a
                                        // times value that is not an integer leaves it at 0 after
                                        // TryParse, and then the section is not replayed.
                                        endRepeat = indexMeasure;
                                        timesRepeat = 2;
                                        if (repeat0.times != null) // For example repeat times=3 means that we play the repeat 3 times (the first time and two repeats).
                                        {
                                            Int32.TryParse(repeat0.times, out timesRepeat);
                                        }
                                        if (repeatedTimes < 0) // If the start repetition has not be seen yet, then start reapeting since the begining
                                        {
                                            startRepeat = 0;
                                            repeatedTimes = 0;
                                        }
                                        // The count advances on the first pass (repeatedTimes 0)
                                        // or when this is the same repeat that sent the walk back;
                                        // a different backward repeat met while another is active
                                        // is passed over.
                                        if ((repeatedTimes > 0 && repeat0.Equals(currentRepeat)) || repeatedTimes == 0)
                                        {
                                            repeatedTimes++;
                                            if (startRepeat >= 0 && repeatedTimes < timesRepeat)
                                            {
                                                //Go back and replay from the repeat
                                                indexMeasure = startRepeat - 1; // Is starRepeat - 1 because we are doing 'indexMeasure++', 'indexMeasure--' counteracts this. 
                                                // currentRepeat remembers which barline sent the
                                                // walk back, so the check above can recognise it on
                                                // the next pass.
                                                currentRepeat = repeat0;
                                            }
                                            else
                                            {
                                                // After the last pass the repeat state is cleared
                                                // and the walk continues past this measure.
                                                repeatedTimes = -1;
                                                currentRepeat = null;
                                            }
                                        }
                                    }
                                }
                            }
                        } //end parse measure

                    } //End if measure has Contents

                    // Measures whose currMeasureA was set to -1 by a skip or an early jump are
                    // left out; all others are added on every visit, so repeated measures appear
                    // several times.
                    if (currMeasureA >= 0)
                    {
                        measuresOrder.Add(currMeasureA);
                    }
                    if (!allPartsArePlayed)
                    {
                        break;
                    }
                }
            }
            return measuresOrder;
        }
        /// <summary>
        /// Parses an ending number list. Each comma-separated piece has to be integer text for
        /// Int32.Parse: "1,2,3" gives [1, 2, 3] and "1" gives [1].
        /// </summary>
        public List<int> getNumbersList(String numbers)
        {
            //For example 1,2.  Returns an array with 1 and 2. It removes spaces
            for (int i = 0; i < numbers.Length; i++)
            {
                // The array is rebuilt on each pass, and numbers.Length is re-read by the loop,
                // because numbers gets shorter whenever a space is cut out.
                char[] nChars = numbers.ToCharArray();
                if (nChars[i] == ' ')
                {
                    numbers = numbers.Substring(0, i) + numbers.Substring(i + 1);
                }
            }
            int start = 0;
            int end = 0;
            List<int> repetitions = new List<int>();
            // Each comma closes one number and start moves past it; the text after the last comma
            // is parsed after the loop.
            while ((end = numbers.IndexOf(",", start)) >= 0)
            {
                int c1 = Int32.Parse(numbers.Substring(start, end - start));
                repetitions.Add(c1);
                start = end + 1;
            }
            int c2 = Int32.Parse(numbers.Substring(start));
            repetitions.Add(c2);
            return repetitions;
        }

        /// <summary>
        /// Returns the ids of the parts to be heard. If any part has playMode 2, only parts with
        /// playMode 2 are returned; otherwise every part except those with playMode 1. Modes [0, 2,
        /// 1] give only the second part, and [0, 1, 0] give the first and third. Parts with no
        /// part-list entry are never returned.
        /// </summary>
        public List<String> getAudibleTracks(scorepartwise scorepartwise1)
        {
            List<String> audibleTrackPartIds = new List<String>();
            bool isSolo = false;
            if (scorepartwise1.part != null)
            {
                // This first pass only decides whether solo mode applies, so the second pass
                // filters with that answer known for all parts.
                for (int i = 0; i < scorepartwise1.part.Length; i++)
                {
                    scorepart partDetail = this.getPartInHeader(scorepartwise1, scorepartwise1.part[i].id);
                    if (partDetail != null && partDetail.playMode == 2)
                    {
                        isSolo = true;
                    }
                }
            }
            if (scorepartwise1.part != null)
            {
                for (int i = 0; i < scorepartwise1.part.Length; i++)
                {
                    scorepart partDetail = this.getPartInHeader(scorepartwise1, scorepartwise1.part[i].id);
                    if (partDetail != null)
                    {
                        if (isSolo)
                        {
                            if (partDetail.playMode == 2)
                            {
                                audibleTrackPartIds.Add(scorepartwise1.part[i].id);
                            }
                        }
                        else
                        {
                            if (partDetail.playMode != 1)
                            {
                                audibleTrackPartIds.Add(scorepartwise1.part[i].id);

                            }
                        }
                    }
                }
            }
            return audibleTrackPartIds;
        }

        /// <summary>
        /// Scans every measure of part number track and returns the first staff-details whose
        /// number equals staff, or null; track must be a valid part index.
        /// </summary>
        public staffdetails getStaffDetails(scorepartwise scorepartwise1, int track, int staff)
        {
            scorepartwisePart curPart = scorepartwise1.part[track];
            if (curPart.measure != null)
            {
                for (int i = 0; i < curPart.measure.Length; i++)
                {
                    scorepartwisePartMeasure curMeasure = curPart.measure[i];
                    if (curMeasure.Items != null)
                    {
                        for (int j = 0; j < curMeasure.Items.Length; j++)
                        {
                            if (curMeasure.Items[j].GetType() == typeof(attributes))
                            {
                                attributes measureAttribs = (attributes)curMeasure.Items[j];
                                staffdetails[] curStaffDetails = measureAttribs.staffdetails;
                                if (curStaffDetails != null)
                                {
                                    foreach (staffdetails staffDet in curStaffDetails)
                                    {
                                        if (staffDet.getNumber() == staff)
                                        {
                                            return staffDet;
                                        }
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
        /// Like the other MIDI getters, reads only the first midi-instrument of the part. The
        /// channel text is parsed unchanged, and 1 is returned when it is missing.
        /// </summary>
        public int getMidiChannel(scorepart scorePart) 
        {
            midiinstrument md = this.getMidiInstrument(scorePart);
            if (md != null && md.midichannel != null) {
                return Int32.Parse(md.midichannel);
            }
			return 1;
		}

        public int getMidiBank(scorepart scorePart)
        {
            midiinstrument md = this.getMidiInstrument(scorePart);
            if (md != null && md.midibank != null)
            {
                // The bank is raised to at least 1: "0" gives 1 and "5" gives 5; a missing bank
                // gives 1.
                return System.Math.Max(Int32.Parse(md.midibank), 1);
            }
            return 1;
        }

        public int getMidiProgram(scorepart scorePart)
        {
            midiinstrument md = this.getMidiInstrument(scorePart);
            if (md != null && md.midiprogram != null)
            {
                // The program text is parsed unchanged, with 1 when it is missing.
                return Int32.Parse(md.midiprogram);
            }
            return 1;
        }

        public int getVolume(scorepart scorePart)
        {
            midiinstrument md = this.getMidiInstrument(scorePart);
            // -1 marks a volume that was not given; the cast drops any fraction, and 80 is used
            // when the volume is missing.
            if (md != null && md.volume != -1)
            {
                return (int)(md.volume);
            }
            return 80;
        }

        public int getPan(scorepart scorePart)
        {
            midiinstrument md = this.getMidiInstrument(scorePart);
            if (md != null)
            {
                // The pan is cast to an integer, dropping any fraction; 0 when the part has no
                // midi-instrument.
                return (int)(md.pan);
            }
            return 0;
        }

        /// <summary>
        /// Returns the first midi-instrument of the score-part, or null when the array is missing
        /// or empty.
        /// </summary>
        public midiinstrument getMidiInstrument(scorepart scorePart)
        {
            if (scorePart.midiinstrument != null)
            {
                if (scorePart.midiinstrument.Length > 0)
                {
                    midiinstrument mdi = scorePart.midiinstrument[0];
                    return mdi;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first metronome found in any of the direction's types, or null.
        /// </summary>
        public metronome getMetronome(direction direction0)
        {
            if (direction0.directiontype != null)
            {
                foreach (directiontype dirType in direction0.directiontype)
                {
                    if (dirType.Items != null)
                    {
                        foreach (Object item in dirType.Items)
                        {
                            if (item.GetType() == typeof(metronome))
                            {
                                metronome metroEle = (metronome)item;
                                return metroEle;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Seekbar position 0 gives tempo 50, and 70 gives 120.
        /// </summary>
        public int getTempoValue(int value)
        {
            //normal tempo, value - seekbar
            return 50 + value;
        }

        /// <summary>
        /// Shifts the pan up by 180 and scales by 100/360 with integer division: -90 gives 90 * 100
        /// / 360 = 25, 0 gives 50 and 90 gives 75.
        /// </summary>
        private int convertPanScale_1_100(int pan)
        {
            pan = pan + 180;
            return pan * 100 / 360;
        }

        /// <summary>
        /// 75 gives 25 * 180 / 50 = 90, 50 gives 0 and 25 gives -90.
        /// </summary>
        private int convertPanScaleNormal(int progres)
        {
            // [0-100] -> [-90;90]
            progres = progres - 50; //[-50, 50]
            return progres * 180 / 50;
        }

        /// <summary>
        /// True when any ornaments group in this notations block holds a tremolo item.
        /// </summary>
        public bool hasTremolo(notations notation)
        {
            if(notation.Items != null)
            {
                for(int i = 0; i < notation.Items.Length; i++)
                {
                    if(notation.Items[i].GetType() == typeof(ornaments))
                    {
                        ornaments orn1 = (ornaments)notation.Items[i];
                        if(orn1.Items != null)
                        {
                            for(int j = 0; j < orn1.Items.Length; j++)
                            {
                                if(orn1.Items[j].GetType() == typeof(tremolo))
                                {
                                    tremolo tempTremolo = (tremolo)orn1.Items[j];
                                    if(tempTremolo != null)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same walk as hasTremolo, looking for a mordent item.
        /// </summary>
        public bool hasMordent(notations notation)
        {
            if (notation.Items != null)
            {
                for (int i = 0; i < notation.Items.Length; i++)
                {
                    if (notation.Items[i].GetType() == typeof(ornaments))
                    {
                        ornaments orn1 = (ornaments)notation.Items[i];
                        if (orn1.Items != null)
                        {
                            for (int j = 0; j < orn1.Items.Length; j++)
                            {
                                if (orn1.Items[j].GetType() == typeof(mordent))
                                {
                                    mordent tempMordent = (mordent)orn1.Items[j];
                                    if (tempMordent != null)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike hasTremolo and hasMordent, this reads the element-name array, so the trill mark
        /// is found by its name entry rather than by item type.
        /// </summary>
        public bool hasTrino(notations notation)
        {
            if (notation.Items != null)
            {
                for (int i = 0; i < notation.Items.Length; i++)
                {
                    if (notation.Items[i].GetType() == typeof(ornaments))
                    {
                        ornaments orn1 = (ornaments)notation.Items[i];
                        if (orn1.ItemsElementName != null)
                        {
                            for (int j = 0; j < orn1.ItemsElementName.Length; j++)
                            {
                                if (orn1.ItemsElementName[j] == ItemsChoiceType2.trillmark)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads element names for either a turn or an inverted turn.
        /// </summary>
        public bool hasTurn(notations notation)
        {
            if (notation.Items != null)
            {
                for (int i = 0; i < notation.Items.Length; i++)
                {
                    if (notation.Items[i].GetType() == typeof(ornaments))
                    {
                        ornaments orn1 = (ornaments)notation.Items[i];
                        if (orn1.ItemsElementName != null)
                        {
                            for (int j = 0; j < orn1.ItemsElementName.Length; j++)
                            {
                                if (orn1.ItemsElementName[j] == ItemsChoiceType2.turn)
                                {
                                    return true;
                                }
                                else if (orn1.ItemsElementName[j] == ItemsChoiceType2.invertedturn)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any direction type names a dynamics element, whatever mark it holds.
        /// </summary>
        public bool hasDynamics(direction direction0)
        {
            if (direction0.directiontype != null)
            {
                for (int i = 0; i < direction0.directiontype.Length; i++)
                {
                    directiontype dirType = direction0.directiontype[i];
                    //check if it has ANY type of dynamics (like above)
                    if (dirType.ItemsElementName != null)
                    {
                        for (int j = 0; j < dirType.ItemsElementName.Length; j++)
                        {
                            if (dirType.ItemsElementName[j] == ItemsChoiceType7.dynamics)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any articulations group names the given element. Each articulations group
        /// found must have a non-null ItemsElementName.
        /// </summary>
        public bool hasArticulations(notations notation1, ItemsChoiceType4 itemType)
        {
            if (notation1.Items != null)
            {
                foreach (Object item1 in notation1.Items)
                {
                    if (item1.GetType() == typeof(articulations))
                    {
                        articulations art1 = (articulations)item1;
                        foreach (ItemsChoiceType4 itemType4 in art1.ItemsElementName)
                        {
                            if (itemType4 == itemType)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Technical lookup by ItemsChoiceType3 name, with the same walk as hasArticulations.
        /// </summary>
        public bool hasTechnical(notations notation1, ItemsChoiceType3 itemType)
        {
            if (notation1.Items != null)
            {
                foreach (Object item1 in notation1.Items)
                {
                    if (item1.GetType() == typeof(technical))
                    {
                        technical art1 = (technical)item1;
                        foreach (ItemsChoiceType3 itemType7 in art1.ItemsElementName)
                        {
                            if (itemType7 == itemType)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This overload takes an ItemsChoiceType4 value and compares enum member names as strings,
        /// so a technical entry matches when its ItemsChoiceType3 member has the same name as the
        /// given member.
        /// </summary>
        public bool hasTechnical(notations notation1, ItemsChoiceType4 itemType)
        {
            if (notation1.Items != null)
            {
                foreach (Object item1 in notation1.Items)
                {
                    if (item1.GetType() == typeof(technical))
                    {
                        technical art1 = (technical)item1;
                        foreach (ItemsChoiceType3 itemTypeTemp in art1.ItemsElementName)
                        {
                            if (itemTypeTemp.ToString() == itemType.ToString())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the block holds a fermata item directly.
        /// </summary>
        public bool hasFermata(notations notation1)
        {
            if (notation1.Items != null)
            {
                foreach (Object item1 in notation1.Items)
                {
                    if (item1.GetType() == typeof(fermata))
                    {
                        return true; //contains fermata
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Semitone number: octave * 12, plus the NUMBER_NATURAL_NOTES entry for the step's
        /// position in musicXMLPitches, plus the alter. Octave 4 with table entry n and alter -1
        /// gives 48 + n - 1. Returns 0 for a null pitch or a missing octave; the octave must be
        /// integer text.
        /// </summary>
        public int getPitchInt12(pitch pitch)
        {
            if (pitch != null && pitch.octave != null)
            {
                int numberNaturalNote1 = Constants.NUMBER_NATURAL_NOTES[MusicXMLConstants.musicXMLPitches.IndexOf(pitch.step)];
                if (!pitch.isAlterNull())
                {
                    // The cast drops fractions, so an alter of 0.5 adds nothing and -1.5 adds -1.
                    numberNaturalNote1 += (int)pitch.alter;
                }
                int octaveC = Int32.Parse(pitch.octave);
                return (octaveC * 12 + numberNaturalNote1);
            }
            return 0;
        }

        /// <summary>
        /// Diatonic step number: octave * 7 plus the step's index in musicXMLPitches, ignoring
        /// alter, so octave 4 with index 2 gives 30 and sharps and flats of one step get equal
        /// numbers.
        /// </summary>
        public int getPitchInt7(pitch pitch)
        {
            if (pitch != null && pitch.octave != null)
            {
                int numberNaturalNote1 = MusicXMLConstants.musicXMLPitches.IndexOf(pitch.step);
                int octaveC = Int32.Parse(pitch.octave);
                return (octaveC * 7 + numberNaturalNote1);
            }
            return 0;
        }

        /// <summary>
        /// True when any direction type names a metronome element.
        /// </summary>
        public bool containsMetronome(direction directionTempo)
        {
            if (directionTempo.directiontype != null)
            {
                foreach (directiontype dirType1 in directionTempo.directiontype)
                {
                    if (dirType1.ItemsElementName != null)
                    {
                        foreach (ItemsChoiceType7 itemType7 in dirType1.ItemsElementName)
                        {
                            if (itemType7 == ItemsChoiceType7.metronome)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the tick length of measure indexMeasure from the last time signature at or
        /// before it in the first part, on a scale where a whole note is 1920; 1920, the 4/4
        /// length, is kept when no signature is found.
        /// </summary>
        public decimal getExpectedMeasureDurationAcordingToTimeMeasure(scorepartwise scorepartwise1, int indexMeasure)
        {
            decimal divisionsValue = 480m;
            decimal tickLenght = 1920m; //1920 = 4.0 *  (1920 = 4 *480)
            for (int i = 0; i <= indexMeasure; i++)
            {
                scorepartwisePartMeasure measure1 = scorepartwise1.part[0].measure[i];
                if (measure1.Items != null)
                {
                    for (int j = 0; j < measure1.Items.Length; j++)
                    {
                        Object forteObj1 = measure1.Items[j];
                        if (forteObj1.GetType() == typeof(attributes))
                        {
                            attributes attribut1 = (attributes)forteObj1;
                            if (attribut1.divisionsSpecified)
                            {
                                divisionsValue = attribut1.divisions;
                            }
                            if (attribut1.time != null && attribut1.time.Length > 0)
                            {
                                foreach (time time0 in attribut1.time)
                                {
                                    decimal timeDur = getTimeDuration(time0);
                                    // getTimeDuration returns -1 for a time without beats, which
                                    // is skipped so the earlier signature stays in force.
                                    if (timeDur >= 0.0m)
                                    {
                                        // When one attributes block holds several time entries,
                                        // the last valid one wins.
                                        tickLenght = timeDur;
                                    }
                                }
                            }
                        }
                        if (forteObj1.GetType() == typeof(note))
                        {
                            break; //----exits the for, since attribut1 are before the nota. 
                        }
                    }
                }
            }
            return tickLenght;
        }

        /// <summary>
        /// Returns the last time element found in part 0 from measure 0 up to indexMeasure, or
        /// null; every measure in that range must have non-null Items.
        /// </summary>
        public time getTimeAtMeasure(scorepartwise scorepartwise1, int indexMeasure)
        {
            time lastTimeInstance = null;
            for (int i = 0; i <= indexMeasure; i++)
            {
                scorepartwisePartMeasure measure1 = scorepartwise1.part[0].measure[i];
                for (int j = 0; j < measure1.Items.Length; j++)
                {
                    Object forteObj1 = measure1.Items[j];
                    if (forteObj1.GetType() == typeof(attributes))
                    {
                        attributes attribut1 = (attributes)forteObj1;
                        if (attribut1.time != null && attribut1.time.Length > 0)
                        {
                            foreach (time time0 in attribut1.time)
                            {
                                lastTimeInstance = time0;
                            }
                        }
                    }
                }
            }
            return lastTimeInstance;
        }

        /// <summary>
        /// Converts the first beats and beat-type values to ticks with a whole note as 1920: 3/4
        /// gives 3 * 1920 / 4 = 1440, and 6/8 gives 1440 too. Returns -1 when either list is empty;
        /// both values must be plain integer text.
        /// </summary>
        public decimal getTimeDuration(time time0)
        {
            decimal duration = -1.0m;
            if (time0.beats.Length != 0 && time0.beatType.Length != 0)
            {
                int beatValue = Int32.Parse(time0.beatType[0]);
                int beatNumber = Int32.Parse(time0.beats[0]);
                // The arithmetic is integer before the cast, so a remainder is dropped: 1/7 gives
                // 274.
                duration = (decimal)(beatNumber * 1920 / beatValue);
            }
            return duration;
        }

        /// <summary>
        /// Returns an octave-shift offset in diatonic steps: size 8 gives 7 and 15 gives 14,
        /// matching the 7 steps per octave of getPitchInt7. An "up" shift negates it, so 8 up gives
        /// -7; any other size gives 0.
        /// </summary>
        public int getOctaveShiftTrans(octaveshift octaveShift)
        {
            int octaveTranspose = 0;
            if (octaveShift != null && octaveShift.size != null)
            {
                if (Int32.Parse(octaveShift.size) == 8)
                {
                    octaveTranspose = 7;
                }
                if (Int32.Parse(octaveShift.size) == 15)
                {
                    octaveTranspose = 14;
                }
                if (octaveShift.type.Equals(updownstopcontinue.up))
                {
                    octaveTranspose = octaveTranspose * (-1);
                }
            }
            return octaveTranspose;
        }

        /// <summary>
        /// Returns the glyph for the first dynamics entry whose item is an empty marker, as named
        /// marks such as p or ff are; its element name is cast to ItemsChoiceType5 and looked up
        /// with this reader's own finder. Returns "" when there is none.
        /// </summary>
        public String getDynamicsStr(dynamics dynamics0)
        {
            if (dynamics0.ItemsElementName != null)
            {
                for (int i = 0; i < dynamics0.ItemsElementName.Length; i++)
                {
                    // Items and ItemsElementName are parallel arrays, so index i addresses the
                    // same entry in both.
                    if (dynamics0.Items[i].GetType() == typeof(empty))
                    {
                        ItemsChoiceType5 dymanicT5 = (ItemsChoiceType5)dynamics0.ItemsElementName[i];
                        return this.musicFontCharacterFinder.getCharacterDynamic(dymanicT5);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the first text element of the lyric, with " -" appended when the syllable begins
        /// or continues a word; "" when the lyric has no text.
        /// </summary>
        public String getLyricsText(lyric curLyric)
        {
            if (curLyric.Items != null)
            {
                foreach (Object item1 in curLyric.Items)
                {
                    if (item1.GetType() == typeof(textelementdata))
                    {
                        textelementdata textElem1 = (textelementdata)item1;
                        if (textElem1.Value != null)
                        {
                            string lyricSTR_add = textElem1.Value;
                            if (this.isSylabicBeguinMiddle(curLyric))
                            {
                                lyricSTR_add += " -"; //MuseScore->MusicXML openSong.mxl, Instrumental-Melodies, WayfaringStrangerHims.
                            }
                            return lyricSTR_add;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Scans the lyric items for a syllabic value of begin or middle; Items must be non-null
        /// here, which getLyricsText checks before calling.
        /// </summary>
        public bool isSylabicBeguinMiddle(lyric lyric)
        {
            foreach (Object item1 in lyric.Items)
            {
                if (item1.GetType() == typeof(syllabic))
                {
                    syllabic sylabicItem1 = (syllabic)item1;
                    if (sylabicItem1.Equals(syllabic.begin) || sylabicItem1.Equals(syllabic.middle))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every wedge across all direction types by walking element names and taking the
        /// item at the same index; each direction type must have a non-null ItemsElementName.
        /// </summary>
        public List<wedge> getWedge(direction direction0)
        {
            List<wedge> result = new List<wedge>();
            if (direction0.directiontype != null)
            {
                foreach (directiontype dirType in direction0.directiontype)
                {
                    for (int i = 0; i < dirType.ItemsElementName.Length; i++)
                    {
                        if (dirType.ItemsElementName[i] == ItemsChoiceType7.wedge)
                        {
                            wedge wedgeT1 = (wedge)dirType.Items[i];
                            result.Add(wedgeT1);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same walk as getWedge, collecting octave-shift entries.
        /// </summary>
        public List<octaveshift> getOctaveShift(direction direction0)
        {
            List<octaveshift> result = new List<octaveshift>();
            if (direction0.directiontype != null)
            {
                foreach (directiontype dirType in direction0.directiontype)
                {
                    for (int i = 0; i < dirType.ItemsElementName.Length; i++)
                    {
                        if (dirType.ItemsElementName[i] == ItemsChoiceType7.octaveshift)
                        {
                            octaveshift octaveShiftT1 = (octaveshift)dirType.Items[i];
                            result.Add(octaveShiftT1);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects all slurs of the note from every notations block, in order; empty when the note
        /// has none.
        /// </summary>
        public List<slur> getSlurs(note note0)
        {
            List<slur> slurs = new List<slur>();
            if (note0.notations != null)
            {
                foreach (notations not0 in note0.notations)
                {
                    if (not0.Items != null)
                    {
                        foreach (Object item in not0.Items)
                        {
                            if (item.GetType() == typeof(slur))
                            {
                                slur slurT7 = (slur)item;
                                slurs.Add(slurT7);
                            }
                        }
                    }
                }
            }
            return slurs;
        }

        /// <summary>
        /// Returns the first tie mark of the note whose type equals type, or null.
        /// </summary>
        public tied getTiedFromNote(note note, startstopcontinue type)
        {
            if (note.notations != null)
            {
                foreach (notations not in note.notations)
                {
                    if (not.Items != null)
                    {
                        foreach (Object item1 in not.Items)
                        {
                            if (item1.GetType() == typeof(tied))
                            {
                                tied itemT27 = (tied)item1;
                                if (itemT27.type == type)
                                {
                                    return itemT27;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Two notes can be tied when they share default-y and staff, and then either both have no
        /// instrument and equal getPitchInt12 values, both have no instrument and no pitch, or both
        /// have the same instrument id, in which case pitch is not compared.
        /// </summary>
        public bool canNotesBeTied(note note01, note note02)
        {
            if (note01.defaulty == note02.defaulty && note01.getStaffN() == note02.getStaffN())
            {
                if (note01.instrument == null && note02.instrument == null)
                {
                    // A pitched note and a note without pitch fall through both branches and give
                    // false.
                    if (note01.getPitch() != null && note02.getPitch() != null)
                    {
                        int note1 = this.getPitchInt12(note01.getPitch());
                        int note2 = this.getPitchInt12(note02.getPitch());
                        if (note1 == note2)
                        {
                            return true;
                        }
                    }
                    else if (note01.getPitch() == null && note02.getPitch() == null)
                    {
                        return true;
                    }
                }
                else if (note01.instrument != null && note02.instrument != null && note01.instrument.id != null && note02.instrument.id != null && note01.instrument.id.Equals(note02.instrument.id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clefs match when sign and line are equal and the octave change is absent on both or
        /// equal on both; both clefs must be non-null.
        /// </summary>
        public bool isSameClef(clef clef0, clef clef1)
        {
            if (clef1.sign == clef0.sign && clef1.line.Equals(clef0.line))
            {
                if (clef1.clefoctavechange == null && clef0.clefoctavechange == null)
                {
                    return true;
                }
                else if (clef1.clefoctavechange != null && clef0.clefoctavechange != null && clef1.clefoctavechange.Equals(clef0.clefoctavechange))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Compares the first beats and beat-type of two times as integers, so "03" over "4" equals
        /// "3" over "4"; a missing list, a null time1 or non-integer text gives false. time0 must
        /// be non-null.
        /// </summary>
        public bool isSameTime(time time0, time time1)
        {
            if (time0.beats != null && time0.beats.Length != 0 && time0.beatType != null && time0.beatType.Length != 0 && time1 != null
                    && time1.beats != null && time1.beats.Length != 0 && time1.beatType != null && time1.beatType.Length != 0)
            {
                // Parse failures are caught and treated as a mismatch.
                try
                {
                    int beatLenght0 = Int32.Parse(time0.beats[0]);
                    int beatValue0 = Int32.Parse(time0.beatType[0]);
                    int beatLenght1 = Int32.Parse(time1.beats[0]);
                    int beatValue1 = Int32.Parse(time1.beatType[0]);
                    if (beatLenght0 == beatLenght1 && beatValue0 == beatValue1)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }
            return false;
        }


        /// <summary>
        /// True when the note has a tie mark of the given type.
        /// </summary>
        public bool containsTie(note note, startstopcontinue type)
        {
            tied tie1 = this.getTiedFromNote(note, type);
            if (tie1 != null)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// For each direction in the first part whose sound has to-coda, segno, fine, dal segno,
        /// coda or da capo, copies those values into a new sound on a new direction, tagged with
        /// the measure index and zero accumulated duration, and clears them on the original. The
        /// original's words, segno and coda direction-type entries move to the new direction. The
        /// original directions are changed in place, and the new ones are returned in document
        /// order.
        /// </summary>
        public List<direction> getRepeatSymbols(scorepartwisePart firstPart)
        {
            List<direction> repetitions = new List<direction>();
            if (firstPart.measure != null)
            {
                for (int i = 0; i < firstPart.measure.Length; i++)
                {
                    scorepartwisePartMeasure measure1 = firstPart.measure[i];
                    if (measure1.Items != null)
                    {
                        // The scan runs over a list copy of the measure's items.
                        List<Object> curMeasureItems = new List<Object>(measure1.Items);
                        for (int j = 0; j < curMeasureItems.Count; j++)
                        {
                            Object itemObj1 = curMeasureItems[j];
                            if (itemObj1.GetType() == typeof(direction))
                            {
                                bool removeEntireElement = false;
                                sound auxSound = new sound();
                                auxSound.measureN = i; //measure index
                                auxSound.durAcumuladaInMeasure = 0; //m_AcumulatedDurationInMeasure

                                direction dir0 = (direction)itemObj1;
                                if (dir0.sound != null)
                                {
                                    if (dir0.sound.tocoda != null)
                                    {
                                        removeEntireElement = true;
                                        auxSound.tocoda = dir0.sound.tocoda;
                                        // Each value is cleared on the original right after
                                        // copying, leaving only tempo, dynamics and other settings
                                        // on that sound.
                                        dir0.sound.tocoda = null;
                                    }
                                    if (dir0.sound.segno != null)
                                    {
                                        removeEntireElement = true;
                                        auxSound.segno = dir0.sound.segno;
                                        dir0.sound.segno = null;
                                    }
                                    if (dir0.sound.fine != null)
                                    {
                                        removeEntireElement = true;
                                        auxSound.fine = dir0.sound.fine;
                                        dir0.sound.fine = null;
                                    }
                                    if (dir0.sound.dalsegno != null)
                                    {
                                        removeEntireElement = true;
                                        auxSound.dalsegno = dir0.sound.dalsegno;
                                        dir0.sound.dalsegno = null;
                                    }
                                    if (dir0.sound.coda != null)
                                    {
                                        removeEntireElement = true;
                                        auxSound.coda = dir0.sound.coda;
                                        dir0.sound.coda = null;
                                    }
                                    if (dir0.sound.dacapoSpecified)
                                    {
                                        removeEntireElement = true;
                                        auxSound.dacapo = dir0.sound.dacapo;
                                        auxSound.dacapoSpecified = dir0.sound.dacapoSpecified;
                                        // Da capo is cleared by resetting both its value and its
                                        // Specified flag, since it is an enum guarded by a flag
                                        // rather than a nullable reference.
                                        dir0.sound.dacapo = yesno.no;
                                        dir0.sound.dacapoSpecified = false;
                                    }
                                }
                                // Only directions that carried at least one jump value are split;
                                // all others are left as they are.
                                if (removeEntireElement)
                                {
                                    //Instead of treating the removal of items, tempo, etc from the direction, removeEntireElement has been created and only treats directions that don't have anything else besides the repetition elements.
                                    //Create repeat symbol with the deleted elements and add it to the measure. Delete separated elements into dir1 and add them to the measure.
                                    direction dir1 = new direction();
                                    dir1.sound = auxSound;

                                    List<directiontype> tempDirType = new List<directiontype>();
                                    if (dir0.directiontype != null)
                                    {
                                        List<directiontype> curItems = new List<directiontype>(dir0.directiontype); //Items->directiontype
                                        for (int j2 = 0; j2 < curItems.Count; j2++)
                                        {
                                            List<Object> auxObjItem = new List<Object>();
                                            List<ItemsChoiceType7> auxElementsItem = new List<ItemsChoiceType7>();
                                            directiontype item = curItems[j2];
                                            if (item.Items != null && item.ItemsElementName != null)
                                            {
                                                List<Object> curTempoItemsItem = new List<Object>(item.Items);
                                                List<ItemsChoiceType7> curElementsItem = new List<ItemsChoiceType7>(item.ItemsElementName);
                                                for (int k = 0; k < curTempoItemsItem.Count; k++)
                                                {
                                                    Object objItem = curTempoItemsItem[k];
                                                    ItemsChoiceType7 elementItem = curElementsItem[k];
                                                    // Every words entry moves, together with segno and
                                                    // coda marks; RemoveAt on both parallel lists keeps
                                                    // names and items aligned, and k-- revisits the
                                                    // index the next entry slid into.
                                                    if (elementItem == ItemsChoiceType7.words || elementItem == ItemsChoiceType7.segno || elementItem == ItemsChoiceType7.coda)
                                                    {
                                                        auxObjItem.Add(objItem);
                                                        auxElementsItem.Add(elementItem);
                                                        curTempoItemsItem.RemoveAt(k);
                                                        curElementsItem.RemoveAt(k);
                                                        k--;
                                                    }
                                                }

                                                // Empty lists become null so the check below can
                                                // treat an emptied direction type as gone.
                                                if (curTempoItemsItem.Count == 0)
                                                {
                                                    item.Items = null;
                                                }
                                                else
                                                {
                                                    item.Items = curTempoItemsItem.ToArray();
                                                }

                                                if (curElementsItem.Count == 0)
                                                {
                                                    item.ItemsElementName = null;
                                                }
                                                else
                                                {
                                                    item.ItemsElementName = curElementsItem.ToArray();
                                                }
                                            }

                                            // A direction type left with nothing is dropped from
                                            // the original, and j2-- keeps the scan on the entry
                                            // that slid into its place; its moved entries still
                                            // form a new direction type below.
                                            if (item.Items == null && item.ItemsElementName == null)
                                            {
                                                curItems.RemoveAt(j2);
                                                j2--;
                                            }
                                            //if the item is in auxObjItem and auxElementsItem a new type has to be added, because they are empty. 
                                            if(auxObjItem.Count > 0 && auxElementsItem.Count > 0)
                                            {
                                                // Each original direction type with moved entries
                                                // yields its own new direction type, so the grouping
                                                // is kept.
                                                directiontype auxN = new directiontype();
                                                auxN.Items = auxObjItem.ToArray();
                                                auxN.ItemsElementName = auxElementsItem.ToArray();
                                                tempDirType.Add(auxN);
                                            }
                                        }
                                        if (curItems.Count == 0)
                                        {
                                            dir0.directiontype = null;
                                        }
                                        else
                                        {
                                            dir0.directiontype = curItems.ToArray();
                                        }
                                    }

                                    if(tempDirType.Count > 0)
                                    {
                                        dir1.directiontype = tempDirType.ToArray();
                                    }

                                    // A direction left with no tempo, no dynamics and no direction
                                    // types is dropped from curMeasureItems, and j-- keeps the
                                    // next item from being skipped.
                                    if (!dir0.sound.tempoSpecified && !dir0.sound.dynamicsSpecified && dir0.directiontype == null)
                                    {
                                        curMeasureItems.RemoveAt(j);
                                        j--;
                                    }
                                    repetitions.Add(dir1);
                                }
                            }
                        }
                    }
                }
            }
            return repetitions;
        }

        /// <summary>
        /// Collects barlines in the first part that carry an ending, coda or segno, stamps each
        /// with its measure index, and writes each measure's items back without the barlines that
        /// carried only these marks. Returns them in document order.
        /// </summary>
        public List<barline> getEndings(scorepartwisePart firstPart)
        {
            List<barline> endings = new List<barline>();
            if (firstPart.measure != null)
            {
                for (int i = 0; i < firstPart.measure.Length; i++)
                {
                    scorepartwisePartMeasure measure1 = firstPart.measure[i];
                    if (measure1.Items != null)
                    {
                        List<Object> curMeasureItems = new List<Object>(measure1.Items);
                        for (int j = 0; j < curMeasureItems.Count; j++)
                        {
                            Object itemObj1 = curMeasureItems[j];
                            if (itemObj1.GetType() == typeof(barline))
                            {
                                barline bar1 = (barline)itemObj1;
                                if (bar1.ending != null || bar1.coda != null || bar1.coda1 != null || bar1.segno != null || bar1.segno1 != null)
                                {
                                    bar1.measureN = i;
                                    endings.Add(bar1);
                                    // A barline that also holds a bar style, wavy line or repeat
                                    // stays in the measure, so repeat handling and drawing still
                                    // find it, and it is returned as well.
                                    if (bar1.barstyle == null && bar1.wavyline == null && bar1.repeat == null)
                                    {
                                        curMeasureItems.RemoveAt(j);
                                        j--;
                                    }
                                }
                            }
                        }
                        // Items are written back for every measure that has items, even when
                        // nothing was removed.
                        measure1.Items = curMeasureItems.ToArray();
                    }
                }
            }
            return endings;
        }

        /// <summary>
        /// One entry per lyric of the note from getLyricsText, with "" for lyrics without text;
        /// empty for a null note or a note without lyrics.
        /// </summary>
        public List<String> getLyricsFromNote(note not0)
        {
            List<String> resultList = new List<String>();
            if (not0 != null)
            {
                if (not0.lyric != null)
                {
                    foreach (lyric lyric1 in not0.lyric)
                    {
                        string lyricSTR_add = getLyricsText(lyric1);
                        resultList.Add(lyricSTR_add);
                    }
                }
                return resultList;
            }
            return resultList;
        }

        /// <summary>
        /// True only for a note object that is not a grace note; any other object type gives false.
        /// </summary>
        public bool isNormalNote(Object obj1)
        {
            if (obj1.GetType() == typeof(note))
            {
                note note1 = (note)obj1;
                if (note1.isGraceNote() == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when none of clef, key, time, divisions, staves, staff-details or transpose is
        /// present. Clef, key and time count only when non-empty, while staff-details and transpose
        /// count as present even as empty arrays.
        /// </summary>
        public bool isEmptyAttributes(attributes curAttributes)
        {
            if (curAttributes.clef != null && curAttributes.clef.Length > 0)
            {
                return false;
            }
            if (curAttributes.key != null && curAttributes.key.Length > 0)
            {
                return false;
            }
            if (curAttributes.time != null && curAttributes.time.Length > 0)
            {
                return false;
            }
            if (curAttributes.divisionsSpecified)
            {
                return false;
            }
            if (curAttributes.staves != null)
            {
                return false;
            }
            if (curAttributes.staffdetails != null)
            {
                return false;
            }
            if (curAttributes.transpose != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A direction is empty when it has no direction types, null or zero-length, and no sound.
        /// </summary>
        public bool isEmptyDirection(direction curDirection)
        {
            if (curDirection.directiontype != null && curDirection.directiontype.Length > 0)
            {
                return false;
            }
            if(curDirection.sound != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the index of the preset for a 1-based program and bank, while MidiPreset Program
        /// and Bank are 0-based, hence the + 1. The first preset with the right program and the
        /// same percussion class is taken, then replaced by any later one with the exact bank. With
        /// no program match, the first percussion preset is used for a percussion bank. -1 when
        /// nothing fits.
        /// </summary>
        public int getMidiPresetWithProgram(List<AudioCreation.soundfontFormat.samples.MidiPreset> midiPresets, int program, int bank)
        {
            int result = -1;
            for (int i = 0; i < midiPresets.Count; i++)
            {
                var m1 = midiPresets[i];
                if (m1.Program + 1 == program)
                {
                    if (result == -1)
                    {
                        // For program 1, bank 1 with presets (bank 0, program 0) and (bank 127,
                        // program 0): the first is taken since both banks are below 120, and the
                        // second has bank 128, not 1, so the result is 0.
                        if (this.isPercussionBank(m1.Bank + 1) == this.isPercussionBank(bank))
                        {
                            result = i; //Not necessary to check if exists the same patch (bank+program) at Soundfont, older soundfonts may not have this, but most soundfonts will have the same patch. 
                        }
                    }
                    else if (m1.Bank + 1 == bank)
                    {
                        // With several presets of the same bank and program, the last one wins.
                        result = i; //found the preset, if there are multianure patches of the same preset, takes the last one. 
                    }
                }
                else if (this.isPercussionBank(m1.Bank + 1) && this.isPercussionBank(bank) && result == -1)
                {
                    result = i; //If it is percussion and no other option was found, any percussion preset is taken
                }
            }
            return result;
        }

        /// <summary>
        /// Banks numbered 120 and up, in the 1-based numbering used above, are treated as
        /// percussion.
        /// </summary>
        private bool isPercussionBank(int bank)
        {
            return bank >= 120;
        }

        /// <summary>
        /// Returns the first tuplet of the note with the given start or stop type, or null.
        /// </summary>
        public tuplet getTuplet(note note0, startstop val)
        {
            if (note0.notations != null)
            {
                foreach (notations not in note0.notations)
                {
                    if (not.Items != null)
                    {
                        foreach (Object item in not.Items)
                        {
                            if (item.GetType() == typeof(tuplet))
                            {
                                tuplet itemT7 = (tuplet)item;
                                if (itemT7.type == val)
                                {
                                    return itemT7;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only the first ornaments group of the note's notations and returns the item
        /// paired with the first element name equal to classToFind, or null.
        /// </summary>
        public Object findInOrnaments(note note1, ItemsChoiceType2 classToFind)
        {
            object someInstance = this.findInNotations(note1, typeof(ornaments));
            ornaments orn1 = (ornaments)someInstance;
            if (orn1 != null && orn1.Items != null)
            {
                for (int i = 0; i < orn1.ItemsElementName.Length; i++)
                {
                    if (orn1.ItemsElementName[i] == classToFind)
                    {
                        return orn1.Items[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns classToFind itself when the first articulations group of the note names it, else
        /// null, so the nullable result works as a presence test.
        /// </summary>
        public ItemsChoiceType4? findInArticulations(note note1, ItemsChoiceType4 classToFind)
        {
            object someInstance = this.findInNotations(note1, typeof(articulations));
            articulations art1 = (articulations)someInstance;
            if (art1 != null)
            {
                for (int i = 0; i < art1.ItemsElementName.Length; i++)
                {
                    if (art1.ItemsElementName[i] == classToFind)
                    {
                        return (ItemsChoiceType4) art1.ItemsElementName[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item in any notations block whose runtime type is exactly classToFind;
        /// subclasses do not match. Null when nothing matches.
        /// </summary>
        public Object findInNotations(note note1, Type classToFind)
        {
            if (note1.notations != null)
            {
                foreach (notations nInstance in note1.notations)
                {
                    if (nInstance.Items != null)
                    {
                        foreach (Object itemC in nInstance.Items)
                        {
                            if (itemC.GetType() == classToFind)
                            {
                                return itemC;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
