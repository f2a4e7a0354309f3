/*
 * Translates parsed score values into short string constants. Clef, accidental, dynamic,
 * time-symbol, pedal, note, rest and tempo values come in as enum members; ornaments,
 * articulations, technical marks and octave shifts come in as keyword strings; percussion comes in
 * as an int. Each lookup is a plain switch or if-chain over the constants declared at the top, and
 * the class holds no state, so calls can come in any order. Every switch-based lookup returns null
 * for unmatched input except getCharacterFermata and getCharacterTempo, which fall back to a
 * default constant. The parameterless getters at the end each return one fixed constant.
 */
using System;

namespace WelteRix.viewers{public class MusicFontCharacterFinder
{

    //signs
    const string CHARACTER_G_CLEF="&";
    /// <summary>
    /// The clef constants are returned only by getCharacterClef, and the accidental constants only
    /// by getCharacterAccidental; nothing else in the class reads either group.
    /// </summary>
    const string CHARACTER_F_CLEF="?";
    const string CHARACTER_C_CLEF="B";
    const string CHARACTER_PERCUSSION_CLEF="Ó";
    const string CHARACTER_NATURAL="k";
    const string CHARACTER_FLAT_FLAT="·";
    const string CHARACTER_FLAT="_";
    const string CHARACTER_SHARP="#";
    const string CHARACTER_DOUBLE_SHARP="Ù";

    //dynamics
    const string CHARACTER_F="c";
    /// <summary>
    /// Each dynamics constant is returned by exactly one case of getCharacterDynamic, so editing
    /// one changes the result for that enum member alone.
    /// </summary>
    const string CHARACTER_FF="Á";
    const string CHARACTER_FFF="é";
    const string CHARACTER_FFFF="è";
    const string CHARACTER_FFFFF="";
    const string CHARACTER_FFFFFF="";
    const string CHARACTER_FP="ç";
    const string CHARACTER_FZ="W";
    const string CHARACTER_MF="E";
    const string CHARACTER_MP="N";
    const string CHARACTER_P="m";
    const string CHARACTER_PP="¶";
    const string CHARACTER_PPP="µ";
    const string CHARACTER_PPPP="¬";
    const string CHARACTER_PPPPP="";
    const string CHARACTER_PPPPPP="";
    const string CHARACTER_RF="";
    const string CHARACTER_RFZ="";
    const string CHARACTER_SF="P";
    const string CHARACTER_SFFZ="";
    const string CHARACTER_SFP="~";
    const string CHARACTER_SFPP="";
    const string CHARACTER_SFZ="¤";

    //time signature
    const string CHARACTER_COMMON="`";
    /// <summary>
    /// Read only by getCharacterTimeSignature, for its common and cut cases.
    /// </summary>
    const string CHARACTER_CUT="C";

    //pedal
    const string CHARACTER_PEDAL_START="\u009E";
    const string CHARACTER_PEDAL_STOP="*";

    //notes
    const string CHARACTER_QUARTER="Ì";
    /// <summary>
    /// CHARACTER_QUARTER is the most widely shared constant. getCharacterNote returns it for every
    /// value from 1024th to quarter, getCharacterPercussion returns it for most numbers, and
    /// getCharacterHalfPercussionSymbolEquivalents turns it into CHARACTER_HALF.
    /// </summary>
    const string CHARACTER_HALF="÷";
    const string CHARACTER_WHOLE="t";
    const string CHARACTER_BREVE="T";
    /// <summary>
    /// The three PERCUSSION constants and CHARACTER_QUARTER are case labels in
    /// getCharacterHalfPercussionSymbolEquivalents. That switch needs compile-time constants with
    /// four distinct values, and each _HALF constant below is what it returns for its partner.
    /// </summary>
    const string CHARACTER_PERCUSSION1="½";
    const string CHARACTER_PERCUSSION2="ß";
    const string CHARACTER_PERCUSSION3="ï";
    const string CHARACTER_PERCUSSION1_HALF="×";
    const string CHARACTER_PERCUSSION2_HALF="Þ";
    const string CHARACTER_PERCUSSION3_HALF="¿";

    //rests
    const string CHARACTER_REST_LONGA="ï";
    /// <summary>
    /// There are fewer rest constants than notetypevalue members. getCharacterRest folds 512th and
    /// 256th into the 128th constant, whole into REST_HALF, and breve, long and maxima into
    /// REST_LONGA.
    /// </summary>
    const string CHARACTER_REST_HALF="ë";
    const string CHARACTER_REST_128th="â";
    const string CHARACTER_REST_64th="ñ";
    const string CHARACTER_REST_32nd="¥";
    const string CHARACTER_REST_16th="Â";
    const string CHARACTER_REST_eighth="á";
    const string CHARACTER_REST_quarter="Ë";

    //ornaments
    const string CHARACTER_TRILL_MARK="Ö";
    /// <summary>
    /// getCharacterOrnament chooses these by keyword. The _LONG mordent variants answer the keys
    /// ending in "yes", and the four tremolo constants answer "tremolo1" to "tremolo4".
    /// </summary>
    const string CHARACTER_MORDENT="K";
    const string CHARACTER_MORDENT_LONG="\u0094";
    const string CHARACTER_INVERTED_MORDENT="j";
    const string CHARACTER_INVERTED_MORDENT_LONG="²";
    const string CHARACTER_TURN="Q";
    const string CHARACTER_INVERTED_TURN="ü";
    const string CHARACTER_SHAKE="Õ";
    const string CHARACTER_TREMOLO_CORCHEA="!";
    const string CHARACTER_TREMOLO_SEMICORCHEA="@";
    const string CHARACTER_TREMOLO_FUSA="»";
    const string CHARACTER_TREMOLO_SEMIFUSA="ý";

    //fermata
    const string CHARACTER_FERMATA_UP="R";
    /// <summary>
    /// getCharacterFermata returns FERMATA_UP only for upright and FERMATA_DOWN for every other
    /// direction.
    /// </summary>
    const string CHARACTER_FERMATA_DOWN="r";

    //articulations
    const string CHARACTER_ACENT=">";
    /// <summary>
    /// getCharacterArticulations picks these by keyword, and each up/down pair has its own pair of
    /// keys, such as "staccatissimoup" and "staccatissimodown". The breath mark is looked up
    /// through the same method.
    /// </summary>
    const string CHARACTER_TENUTO="-";
    const string CHARACTER_STACCATO="h";
    const string CHARACTER_STACCATISSIMO_UP="Î";
    const string CHARACTER_STACCATISSIMO_DOWN="D";
    const string CHARACTER_DETACHEDLEGATO_UP="<";
    const string CHARACTER_DETACHEDLEGATO_DOWN="õ";
    const string CHARACTER_STRONG_ACENT_UP="s";
    const string CHARACTER_STRONG_ACENT_DOWN="[";
    const string CHARACTER_STRONG_BREATH_MARK=",";

    //asseboard symbols
    const string CHARACTER_LLAVES_SUPERIOR="\u0080";
    /// <summary>
    /// The brace and bracket constants, together with segno and coda, go through no switch; each is
    /// handed out by its own parameterless getter.
    /// </summary>
    const string CHARACTER_LLAVES_INFERIOR="\u0081";
    const string CHARACTER_BRACKET_SUPERIOR="\u0097";
    const string CHARACTER_BRACKET_INFERIOR="\u0098";
    const string CHARACTER_SEGNO="%";
    const string CHARACTER_CODA="Û";

    //technical marks
    const string CHARACTER_UPBOW="¯";
    /// <summary>
    /// getCharacterTechnical selects these by keyword, one key per constant.
    /// </summary>
    const string CHARACTER_DOWNBOW="°";
    const string CHARACTER_STOPPED="ó";
    const string CHARACTER_SNAPPIZZICATO="È";
    const string CHARACTER_HARMONIC="l";
    const string CHARACTER_DOUBLETONGUE="É";
    const string CHARACTER_TRIPLETONGUE="Ê";
    const string CHARACTER_BEND="|";

    //tempo
    const string CHARACTER_TEMPO_QUARTER="\u007F";
    /// <summary>
    /// getCharacterTempo picks one of these by beat unit. TEMPO_QUARTER is its fallback, used for
    /// quarter and for every unit it doesn't test.
    /// </summary>
    const string CHARACTER_TEMPO_EIGHT="\u0080";
    const string CHARACTER_TEMPO_HALF="\u0083";
    const string CHARACTER_TEMPO_WHOLE="\u0084";
    const string CHARACTER_TEMPO_16th="\u0085";

    /// <summary>
    /// The three arpeggio constants are returned only by the three parameterless arpeggio getters.
    /// </summary>
    const string CHARACTER_ARPEGIATE="d";
    const string CHARACTER_ARPEGIATE_UP="\u0083";
    const string CHARACTER_ARPEGIATE_DOWN="\u0082";

    //octave-shift
    const string CHARACTER_OCTAVE_SHIFT_UP_8="Ô";
    /// <summary>
    /// getCharacterOctaveShift maps the keys "up8", "up15", "down8" and "down15" to these four
    /// constants.
    /// </summary>
    const string CHARACTER_OCTAVE_SHIFT_UP_15="þ";
    const string CHARACTER_OCTAVE_SHIFT_DOWN_8="À";
    const string CHARACTER_OCTAVE_SHIFT_DOWN_15="Ø";

    //lyrics
    const string CHARACTER_CORCHEAS_SUPERIOR="ø";
    /// <summary>
    /// Both corcheas constants are returned by their own parameterless getters and by nothing else.
    /// </summary>
    const string CHARACTER_CORCHEAS_INFERIOR="í";

    /// <summary>
    /// The glissando, dot and repeat-measure constants likewise each have exactly one parameterless
    /// getter.
    /// </summary>
    const string CHARACTER_GLISSANDO="{";
    const string CHARACTER_DOT_ROBOTO="·";

    const string CHARACTER_REPEAT_MEASURE = "Ä";



    /// <summary>
    /// Returns a constant for the four clef signs handled here. Any other clefsign member falls
    /// through to null, so callers must check the result before using it.
    /// </summary>
    public String getCharacterClef(clefsign clefValue)
    {
        switch (clefValue)
        {
            case clefsign.G:
                return CHARACTER_G_CLEF;
            case clefsign.F:
                return CHARACTER_F_CLEF;
            case clefsign.C:
                return CHARACTER_C_CLEF;
            case clefsign.percussion:
                return CHARACTER_PERCUSSION_CLEF;
            default:
                return null;

        }

    }

    /// <summary>
    /// Both sharpsharp and doublesharp give CHARACTER_DOUBLE_SHARP, so the result can't tell those
    /// two members apart. Members with no case return null.
    /// </summary>
    public String getCharacterAccidental(accidentalvalue accidentalValue)
    {
        switch (accidentalValue)
        {
            case accidentalvalue.natural:
                return CHARACTER_NATURAL;
            case accidentalvalue.flatflat:
                return CHARACTER_FLAT_FLAT;
            case accidentalvalue.flat:
                return CHARACTER_FLAT;
            case accidentalvalue.sharp:
                return CHARACTER_SHARP;
            case accidentalvalue.sharpsharp:
                return CHARACTER_DOUBLE_SHARP;
            case accidentalvalue.doublesharp:
                return CHARACTER_DOUBLE_SHARP;
            default:
                return null;

        }
    }


    /// <summary>
    /// A one-to-one switch over 23 ItemsChoiceType5 members, one per dynamics constant; any other
    /// member returns null. For example, mp gives CHARACTER_MP and sfz gives CHARACTER_SFZ.
    /// </summary>
    public String getCharacterDynamic(ItemsChoiceType5 dynamicValue)
    {
        switch (dynamicValue)
        {
            case ItemsChoiceType5.f:
                return CHARACTER_F;
            case ItemsChoiceType5.ff:
                return CHARACTER_FF;
            case ItemsChoiceType5.fff:
                return CHARACTER_FFF;
            case ItemsChoiceType5.ffff:
                return CHARACTER_FFFF;
            case ItemsChoiceType5.fffff:
                return CHARACTER_FFFFF;
            case ItemsChoiceType5.ffffff:
                return CHARACTER_FFFFFF;
            case ItemsChoiceType5.fp:
                return CHARACTER_FP;
            case ItemsChoiceType5.fz:
                return CHARACTER_FZ;
            case ItemsChoiceType5.mf:
                return CHARACTER_MF;
            case ItemsChoiceType5.mp:
                return CHARACTER_MP;
            case ItemsChoiceType5.p:
                return CHARACTER_P;
            case ItemsChoiceType5.pp:
                return CHARACTER_PP;
            case ItemsChoiceType5.ppp:
                return CHARACTER_PPP;
            case ItemsChoiceType5.pppp:
                return CHARACTER_PPPP;
            case ItemsChoiceType5.ppppp:
                return CHARACTER_PPPPP;
            case ItemsChoiceType5.pppppp:
                return CHARACTER_PPPPPP;
            case ItemsChoiceType5.rf:
                return CHARACTER_RF;
            case ItemsChoiceType5.rfz:
                return CHARACTER_RFZ;
            case ItemsChoiceType5.sf:
                return CHARACTER_SF;
            case ItemsChoiceType5.sffz:
                return CHARACTER_SFFZ;
            case ItemsChoiceType5.sfp:
                return CHARACTER_SFP;
            case ItemsChoiceType5.sfpp:
                return CHARACTER_SFPP;
            case ItemsChoiceType5.sfz:
                return CHARACTER_SFZ;
            default:
                return null;
        }
    }

    /// <summary>
    /// Only the common and cut symbols have a constant; every other timesymbol value returns null.
    /// </summary>
    public String getCharacterTimeSignature(timesymbol timeSignatureSymbol)
    {
        switch (timeSignatureSymbol)
        {
            case timesymbol.common:
                return CHARACTER_COMMON;
            case timesymbol.cut:
                return CHARACTER_CUT;
            default:
                return null;
        }
    }

    /// <summary>
    /// start and stop map to the two pedal constants; every other member of the enum returns null.
    /// </summary>
    public String getCharacterPedal(startstopchangecontinue pedalType)
    {
        switch (pedalType)
        {
            case startstopchangecontinue.start:
                return CHARACTER_PEDAL_START;
            case startstopchangecontinue.stop:
                return CHARACTER_PEDAL_STOP;
            default:
                return null;
        }
    }

    /// <summary>
    /// Note values collapse into four constants by length. Every value from 1024th through quarter
    /// shares CHARACTER_QUARTER, half and whole each have their own, and breve, long and maxima
    /// share CHARACTER_BREVE. For example, eighth returns CHARACTER_QUARTER and maxima returns
    /// CHARACTER_BREVE; an unlisted value returns null.
    /// </summary>
    public String getCharacterNote(notetypevalue noteType)
    {
        switch (noteType)
        {
            case notetypevalue.Item1024th:
                return CHARACTER_QUARTER;
            case notetypevalue.Item512th:
                return CHARACTER_QUARTER;
            case notetypevalue.Item256th:
                return CHARACTER_QUARTER;
            case notetypevalue.Item128th:
                return CHARACTER_QUARTER;
            case notetypevalue.Item64th:
                return CHARACTER_QUARTER;
            case notetypevalue.Item32nd:
                return CHARACTER_QUARTER;
            case notetypevalue.Item16th:
                return CHARACTER_QUARTER;
            case notetypevalue.eighth:
                return CHARACTER_QUARTER;
            case notetypevalue.quarter:
                return CHARACTER_QUARTER;
            case notetypevalue.half:
                return CHARACTER_HALF;
            case notetypevalue.whole:
                return CHARACTER_WHOLE;
            case notetypevalue.breve:
                return CHARACTER_BREVE;
            case notetypevalue.@long:
                return CHARACTER_BREVE;
            case notetypevalue.maxima:
                return CHARACTER_BREVE;
            default:
                return null;
        }
    }

    /// <summary>
    /// Unlike getCharacterNote, this switch has no Item1024th case, so that value returns null
    /// here. The other short values fold upward: 512th and 256th share the 128th constant, and
    /// whole shares CHARACTER_REST_HALF with half.
    /// </summary>
    public String getCharacterRest(notetypevalue restType)
    {
        switch (restType)
        {
            case notetypevalue.Item512th:
                return CHARACTER_REST_128th;
            case notetypevalue.Item256th:
                return CHARACTER_REST_128th;
            case notetypevalue.Item128th:
                return CHARACTER_REST_128th;
            case notetypevalue.Item64th:
                return CHARACTER_REST_64th;
            case notetypevalue.Item32nd:
                return CHARACTER_REST_32nd;
            case notetypevalue.Item16th:
                return CHARACTER_REST_16th;
            case notetypevalue.eighth:
                return CHARACTER_REST_eighth;
            case notetypevalue.quarter:
                return CHARACTER_REST_quarter;
            case notetypevalue.half:
                return CHARACTER_REST_HALF;
            case notetypevalue.whole:
                return CHARACTER_REST_HALF;
            case notetypevalue.breve:
                return CHARACTER_REST_LONGA;
            case notetypevalue.@long:
                return CHARACTER_REST_LONGA;
            case notetypevalue.maxima:
                return CHARACTER_REST_LONGA;
            default:
                return null;
        }
    }

    /// <summary>
    /// Maps an int from 27 to 87 to one of three constants and returns null outside that range.
    /// CHARACTER_PERCUSSION1 answers 31, 37, 41, 43, 45, 48, 50, 51, 54 and 56 to 59.
    /// CHARACTER_PERCUSSION2 answers 52, 53 and 55, and every other number in range gets
    /// CHARACTER_QUARTER. For example, 38 gives CHARACTER_QUARTER, 53 gives CHARACTER_PERCUSSION2
    /// and 88 gives null.
    /// </summary>
    public String getCharacterPercussion(int percussionNum)
    {
        switch (percussionNum)
        {
            case 27:
                return CHARACTER_QUARTER;
            case 28:
                return CHARACTER_QUARTER;
            case 29:
                return CHARACTER_QUARTER;
            case 30:
                return CHARACTER_QUARTER;
            case 31:
                return CHARACTER_PERCUSSION1;
            case 32:
                return CHARACTER_QUARTER;
            case 33:
                return CHARACTER_QUARTER;
            case 34:
                return CHARACTER_QUARTER;
            case 35:
                return CHARACTER_QUARTER;
            case 36:
                return CHARACTER_QUARTER;
            case 37:
                return CHARACTER_PERCUSSION1;
            case 38:
                return CHARACTER_QUARTER;
            case 39:
                return CHARACTER_QUARTER;
            case 40:
                return CHARACTER_QUARTER;
            case 41:
                return CHARACTER_PERCUSSION1;
            case 42:
                return CHARACTER_QUARTER;
            case 43:
                return CHARACTER_PERCUSSION1;
            case 44:
                return CHARACTER_QUARTER;
            case 45:
                return CHARACTER_PERCUSSION1;
            case 46:
                return CHARACTER_QUARTER;
            case 47:
                return CHARACTER_QUARTER;
            case 48:
                return CHARACTER_PERCUSSION1;
            case 49:
                return CHARACTER_QUARTER;
            case 50:
                return CHARACTER_PERCUSSION1;
            case 51:
                return CHARACTER_PERCUSSION1;
            case 52:
                return CHARACTER_PERCUSSION2;
            case 53:
                return CHARACTER_PERCUSSION2;
            case 54:
                return CHARACTER_PERCUSSION1;
            case 55:
                return CHARACTER_PERCUSSION2;
            case 56:
                return CHARACTER_PERCUSSION1;
            case 57:
                return CHARACTER_PERCUSSION1;
            case 58:
                return CHARACTER_PERCUSSION1;
            case 59:
                return CHARACTER_PERCUSSION1;
            case 60:
                return CHARACTER_QUARTER;
            case 61:
                return CHARACTER_QUARTER;
            case 62:
                return CHARACTER_QUARTER;
            case 63:
                return CHARACTER_QUARTER;
            case 64:
                return CHARACTER_QUARTER;
            case 65:
                return CHARACTER_QUARTER;
            case 66:
                return CHARACTER_QUARTER;
            case 67:
                return CHARACTER_QUARTER;
            case 68:
                return CHARACTER_QUARTER;
            case 69:
                return CHARACTER_QUARTER;
            case 70:
                return CHARACTER_QUARTER;
            case 71:
                return CHARACTER_QUARTER;
            case 72:
                return CHARACTER_QUARTER;
            case 73:
                return CHARACTER_QUARTER;
            case 74:
                return CHARACTER_QUARTER;
            case 75:
                return CHARACTER_QUARTER;
            case 76:
                return CHARACTER_QUARTER;
            case 77:
                return CHARACTER_QUARTER;
            case 78:
                return CHARACTER_QUARTER;
            case 79:
                return CHARACTER_QUARTER;
            case 80:
                return CHARACTER_QUARTER;
            case 81:
                return CHARACTER_QUARTER;
            case 82:
                return CHARACTER_QUARTER;
            case 83:
                return CHARACTER_QUARTER;
            case 84:
                return CHARACTER_QUARTER;
            case 85:
                return CHARACTER_QUARTER;
            case 86:
                return CHARACTER_QUARTER;
            case 87:
                return CHARACTER_QUARTER;
            default:
                return null;

        }
    }

    /// <summary>
    /// Takes a constant rather than a number, and every non-null result of getCharacterPercussion
    /// has a case here. Tracing 38: getCharacterPercussion gives CHARACTER_QUARTER, which this
    /// turns into CHARACTER_HALF. A string matching none of the four cases, or null, returns null.
    /// </summary>
    public String getCharacterHalfPercussionSymbolEquivalents(String percussionCharacter)
    {
        switch (percussionCharacter)
        {
            case CHARACTER_PERCUSSION1:
                return CHARACTER_PERCUSSION1_HALF;
            case CHARACTER_PERCUSSION2:
                return CHARACTER_PERCUSSION2_HALF;
            case CHARACTER_PERCUSSION3:
                return CHARACTER_PERCUSSION3_HALF;
            case CHARACTER_QUARTER:
                return CHARACTER_HALF;
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the same constant that getCharacterRest gives for half and whole, without needing a
    /// notetypevalue.
    /// </summary>
    public String getCharacterRestHalf()
    {
        return CHARACTER_REST_HALF;
    }

    /// <summary>
    /// Keys are compared exactly and case-sensitively, so "Turn" or "trill" return null, and so
    /// does a null argument, which falls to the default case. A key ending in "yes" selects the
    /// long form of its mordent.
    /// </summary>
    public String getCharacterOrnament(String ornament)
    {
        switch (ornament)
        {
            case "trillmark":
                return CHARACTER_TRILL_MARK;
            case "mordentyes":
                return CHARACTER_MORDENT_LONG;
            case "mordent":
                return CHARACTER_MORDENT;
            case "invertedmordentyes":
                return CHARACTER_INVERTED_MORDENT_LONG;
            case "invertedmordent":
                return CHARACTER_INVERTED_MORDENT;
            case "turn":
                return CHARACTER_TURN;
            case "invertedturn":
                return CHARACTER_INVERTED_TURN;
            case "shake":
                return CHARACTER_SHAKE;

            case "tremolo1":
                return CHARACTER_TREMOLO_CORCHEA;
            case "tremolo2":
                return CHARACTER_TREMOLO_SEMICORCHEA;
            case "tremolo3":
                return CHARACTER_TREMOLO_FUSA;
            case "tremolo4":
                return CHARACTER_TREMOLO_SEMIFUSA;

            default:
                return null;
        }
    }

    /// <summary>
    /// Never returns null: any direction other than upright, including a value outside the named
    /// members, gets CHARACTER_FERMATA_DOWN.
    /// </summary>
    public String getCharacterFermata(uprightinverted direction)
    {
        switch (direction)
        {
            case uprightinverted.upright:
                return CHARACTER_FERMATA_UP;
            default:
                return CHARACTER_FERMATA_DOWN;
        }
    }

    /// <summary>
    /// Matches ten exact keys. Direction is part of the key for staccatissimo, strong accent and
    /// detached legato, so "staccatissimo" alone returns null.
    /// </summary>
    public String getCharacterArticulations(String articulation)
    {
        switch (articulation)
        {
            case "accent":
                return CHARACTER_ACENT;
            case "tenuto":
                return CHARACTER_TENUTO;
            case "staccato":
                return CHARACTER_STACCATO;
            case "staccatissimoup":
                return CHARACTER_STACCATISSIMO_UP;
            case "staccatissimodown":
                return CHARACTER_STACCATISSIMO_DOWN;
            case "strongaccentup":
                return CHARACTER_STRONG_ACENT_UP;
            case "strongaccentdown":
                return CHARACTER_STRONG_ACENT_DOWN;
            case "detachedlegatoup":
                return CHARACTER_DETACHEDLEGATO_UP;
            case "detachedlegatodown":
                return CHARACTER_DETACHEDLEGATO_DOWN;
            case "breathmark":
                return CHARACTER_STRONG_BREATH_MARK;
            default:
                return null;
        }
    }

    /// <summary>
    /// Matches eight exact keys, one per technical constant; anything else, including null, returns
    /// null.
    /// </summary>
    public String getCharacterTechnical(String technical)
    {
        switch (technical)
        {
            case "upbow":
                return CHARACTER_UPBOW;
            case "downbow":
                return CHARACTER_DOWNBOW;
            case "harmonic":
                return CHARACTER_HARMONIC;
            case "stopped":
                return CHARACTER_STOPPED;
            case "snappizzicato":
                return CHARACTER_SNAPPIZZICATO;
            case "doubletongue":
                return CHARACTER_DOUBLETONGUE;
            case "tripletongue":
                return CHARACTER_TRIPLETONGUE;
            case "bend":
                return CHARACTER_BEND;
            default:
                return null;
        }
    }

    /// <summary>
    /// Matches four exact keys, where the number in the key picks between the 8 and 15 constants.
    /// Any other string, or null, returns null.
    /// </summary>
    public String getCharacterOctaveShift(String octaveShift)
    {
        switch (octaveShift)
        {
            case "up8":
                return CHARACTER_OCTAVE_SHIFT_UP_8;
            case "up15":
                return CHARACTER_OCTAVE_SHIFT_UP_15;
            case "down8":
                return CHARACTER_OCTAVE_SHIFT_DOWN_8;
            case "down15":
                return CHARACTER_OCTAVE_SHIFT_DOWN_15;
            default:
                return null;
        }
    }

    /// <summary>
    /// From here to the end, each getter takes no argument and returns one fixed constant, so none
    /// of them can return null.
    /// </summary>
    public String getCharacterLlavesSuperior()
    {
        return CHARACTER_LLAVES_SUPERIOR;
    }

    public String getCharacterLlavesInferior()
    {
        return CHARACTER_LLAVES_INFERIOR;
    }

    public String getCharacterBracketSuperior()
    {
        return CHARACTER_BRACKET_SUPERIOR;
    }

    public String getCharacterBracketInferior()
    {
        return CHARACTER_BRACKET_INFERIOR;
    }

    public String getCharacterSegno()
    {
        return CHARACTER_SEGNO;
    }

    public String getCharacterCoda()
    {
        return CHARACTER_CODA;
    }

    /// <summary>
    /// Checks whole, half, eighth and 16th in turn and returns the matching constant; every other
    /// value falls through to CHARACTER_TEMPO_QUARTER. For example, quarter, 32nd and breve all
    /// give the quarter constant, so this method never returns null.
    /// </summary>
    public String getCharacterTempo(notetypevalue beatUnit)
    {
        if (beatUnit==notetypevalue.whole)
        {
            return CHARACTER_TEMPO_WHOLE;
        }
        else if (beatUnit==notetypevalue.half)
        {
            return CHARACTER_TEMPO_HALF;
        }
        else if(beatUnit==notetypevalue.eighth)
        {
            return CHARACTER_TEMPO_EIGHT;
        }
        else if(beatUnit == notetypevalue.Item16th)
        {
            return CHARACTER_TEMPO_16th;
        }
        return CHARACTER_TEMPO_QUARTER;
    }

    public String getCharacterDotRoboto()
    {
        return CHARACTER_DOT_ROBOTO;
    }

    public String getCharacterArpegiate()
    {
        return CHARACTER_ARPEGIATE;
    }

    public String getCharacterArpegiateUp()
    {
        return CHARACTER_ARPEGIATE_UP;
    }

    public String getCharacterArpegiateDown()
    {
        return CHARACTER_ARPEGIATE_DOWN;
    }

    public String getCharacterCorcheasSuperior()
    {
        return CHARACTER_CORCHEAS_SUPERIOR;
    }

    public String getCharacterCorcheasInferior()
    {
        return CHARACTER_CORCHEAS_INFERIOR;
    }

    public String getCharacterGlissando()
    {
        return CHARACTER_GLISSANDO;
    }

    public String getCharacterRepeatMeasure()
    {
        return CHARACTER_REPEAT_MEASURE;
    }

}}
