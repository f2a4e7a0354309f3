/*
 * Maps the MusicXML notations element and its children (ties, slurs, tuplets, glissandos,
 * ornaments, technical marks, articulations, fermatas and arpeggios) onto classes that
 * XmlSerializer reads and writes. Attributes that carry a DefaultValue are left out of the output
 * while they hold that value. Properties paired with a ...Specified flag are written only when the
 * flag is true, and their setters raise the flag. Containers whose child names share a type keep a
 * parallel ItemsElementName array that names each entry, while notations tells its children apart
 * by runtime type. Members marked XmlIgnore hold layout values that never reach a file.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using WelteRix.musicxml;

namespace WelteRix
{
    public class notations : Editable
    {
        /// <summary>
        /// Items keeps the children in file order. Each listed element name maps to its own type,
        /// so the runtime type of an entry decides the tag it is written with and no choice array
        /// is needed. Any other child is caught by XmlAnyElement as an XmlElement, which keeps it
        /// in the array for writing.
        /// </summary>
        [XmlElement("tied", typeof(tied))]
        [XmlElement("slur", typeof(slur))]
        [XmlElement("tuplet", typeof(tuplet))]
        [XmlElement("glissando", typeof(glissando))]
        [XmlElement("ornaments", typeof(ornaments))]
        [XmlElement("technical", typeof(technical))]
        [XmlElement("articulations", typeof(articulations))]
        [XmlElement("fermata", typeof(fermata))]
        [XmlElement("arpeggiate", typeof(arpeggiate))]
        [XmlAnyElement]
        public object[] Items { get; set; }
    }

    public class tied
    {
        [XmlAttribute("type")]
        public startstopcontinue type { get; set; }

        [XmlAttribute("orientation"), DefaultValue(overunder.over)]
        public overunder orientation { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlAttribute("relative-x"), DefaultValue(typeof(decimal), "0")]
        public decimal relativex { get; set; }

        /// <summary>
        /// The setter raises spacelengthSpecified, which XmlSerializer checks before writing the
        /// attribute, so assigning even 0 writes space-length="0". While the flag is false the
        /// attribute is left out.
        /// </summary>
        [XmlAttribute("space-length")]
        public decimal spacelength { get { return spacelengthField; } set { spacelengthField = value; spacelengthSpecified = true; } }
        private decimal spacelengthField;

        [XmlIgnore]
        public bool spacelengthSpecified { get; set; }
    }

    public class slur : Clonable
    {
        [XmlAttribute("type")]
        public startstopcontinue type { get; set; }

        /// <summary>
        /// number tells overlapping slurs apart; it is kept as the text that was read and turned
        /// into an int only by getNumberInt.
        /// </summary>
        [XmlAttribute("number")]
        public string number { get; set; }

        [XmlAttribute("placement"), DefaultValue(abovebelow.above)]
        public abovebelow placement { get; set; }

        [XmlAttribute("orientation"), DefaultValue(overunder.over)]
        public overunder orientation { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlAttribute("relative-x"), DefaultValue(typeof(decimal), "0")]
        public decimal relativex { get; set; }

        [XmlAttribute("space-length")]
        public decimal spacelength { get { return spacelengthField; } set { spacelengthField = value; spacelengthSpecified = true; } }
        private decimal spacelengthField;

        [XmlIgnore]
        public bool spacelengthSpecified { get; set; }

        [XmlAttribute("dash-length"), DefaultValue(typeof(decimal), "0")]
        public decimal dashlength { get; set; }

        /// <summary>
        /// staff, track, added and divided are the app's own values; XmlIgnore keeps them out of
        /// any file, and a slur that has just been read has them at 0 or false.
        /// </summary>
        [XmlIgnore]
        public int staff { get; set; }

        [XmlIgnore]
        public short track { get; set; }

        [XmlIgnore]
        public bool added { get; set; }

        [XmlIgnore]
        public bool divided { get; set; }

        /// <summary>
        /// The int comes from ModelHelper.toInt applied to the number text, so a null or
        /// non-numeric number gives whatever that helper returns for such text.
        /// </summary>
        public int getNumberInt()
        {
            return ModelHelper.toInt(number);
        }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class tuplet
    {
        [XmlAttribute("type")]
        public startstop type { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        [XmlAttribute("bracket"), DefaultValue(yesno.yes)]
        public yesno bracket { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        /// <summary>
        /// The tuplet at the other end (layout link).
        /// </summary>
        [XmlIgnore]
        public tuplet otherTuplet { get; set; }

        public int getNumberInt()
        {
            return ModelHelper.toInt(number);
        }
    }

    public class glissando
    {
        [XmlAttribute("type")]
        public startstop type { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        /// <summary>
        /// The glissando at the other end (layout link).
        /// </summary>
        [XmlIgnore]
        public glissando otherGlissando { get; set; }

        /// <summary>
        /// xMeasure, yMeasure, xLineStart and xLineEnd are layout values; XmlIgnore keeps them out
        /// of the file, and they are 0 on a glissando that has just been read.
        /// </summary>
        [XmlIgnore]
        public float xMeasure { get; set; }

        [XmlIgnore]
        public double yMeasure { get; set; }

        [XmlIgnore]
        public double xLineStart { get; set; }

        [XmlIgnore]
        public double xLineEnd { get; set; }

        public int getNumberInt()
        {
            return ModelHelper.toInt(number);
        }
    }

    public class fermata
    {
        /// <summary>
        /// An upright fermata is written with no type attribute because of its DefaultValue.
        /// </summary>
        [XmlAttribute("type"), DefaultValue(uprightinverted.upright)]
        public uprightinverted type { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class arpeggiate
    {
        /// <summary>
        /// direction is optional in MusicXML, so a flag records whether it was given. An arpeggio
        /// read without one keeps directionSpecified false and is written back without the
        /// attribute.
        /// </summary>
        [XmlAttribute("direction")]
        public updown direction { get { return directionField; } set { directionField = value; directionSpecified = true; } }
        private updown directionField;

        [XmlIgnore]
        public bool directionSpecified { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlIgnore]
        public double stick { get; set; }
    }

    public class articulations : Editable
    {
        /// <summary>
        /// Five names (accent, staccato, tenuto, detached-legato, staccatissimo) share
        /// emptyplacement, so the type alone cannot tell which mark an entry is. ItemsElementName
        /// records the name at the same index and decides the tag on writing, so both arrays must
        /// stay the same length and in step whenever entries are added or removed.
        /// </summary>
        [XmlElement("accent", typeof(emptyplacement))]
        [XmlElement("strong-accent", typeof(strongaccent))]
        [XmlElement("staccato", typeof(emptyplacement))]
        [XmlElement("tenuto", typeof(emptyplacement))]
        [XmlElement("detached-legato", typeof(emptyplacement))]
        [XmlElement("staccatissimo", typeof(emptyplacement))]
        [XmlElement("breath-mark", typeof(breathmark))]
        [XmlAnyElement]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType4[] ItemsElementName { get; set; }
    }

    public class ornaments : Editable
    {
        /// <summary>
        /// turn and inverted-turn share horizontalturn, trill-mark and shake share emptytrillsound,
        /// and mordent and inverted-mordent share mordent. Only ItemsElementName at the same index
        /// separates each of these pairs.
        /// </summary>
        [XmlElement("trill-mark", typeof(emptytrillsound))]
        [XmlElement("turn", typeof(horizontalturn))]
        [XmlElement("inverted-turn", typeof(horizontalturn))]
        [XmlElement("shake", typeof(emptytrillsound))]
        [XmlElement("wavy-line", typeof(wavyline))]
        [XmlElement("mordent", typeof(mordent))]
        [XmlElement("inverted-mordent", typeof(mordent))]
        [XmlElement("tremolo", typeof(tremolo))]
        [XmlElement("accidental-mark", typeof(accidentalmark))]
        [XmlAnyElement]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType2[] ItemsElementName { get; set; }
    }

    public class technical : Editable
    {
        /// <summary>
        /// Most bowing and tonguing marks map to emptyplacement. The parallel name array also gives
        /// getStringInt and note.getFret the index of the string or fret entry within Items.
        /// </summary>
        [XmlElement("up-bow", typeof(emptyplacement))]
        [XmlElement("down-bow", typeof(emptyplacement))]
        [XmlElement("harmonic", typeof(harmonic))]
        [XmlElement("fingering", typeof(fingering))]
        [XmlElement("double-tongue", typeof(emptyplacement))]
        [XmlElement("triple-tongue", typeof(emptyplacement))]
        [XmlElement("stopped", typeof(emptyplacement))]
        [XmlElement("snap-pizzicato", typeof(emptyplacement))]
        [XmlElement("fret", typeof(fret))]
        [XmlElement("string", typeof(@string))]
        [XmlElement("bend", typeof(bend))]
        [XmlAnyElement]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType3[] ItemsElementName { get; set; }

        /// <summary>
        /// The string number, -1 when not given.
        /// </summary>
        public int getStringInt()
        {
            // Both arrays are required, because the index found in ItemsElementName is then used
            // to read Items.
            if (Items != null && ItemsElementName != null)
            {
                // Array.IndexOf returns the first string entry only, so any later one is ignored.
                int index = Array.IndexOf(ItemsElementName, ItemsChoiceType3.@string);
                if (index >= 0)
                {
                    // The text must be a whole number: "3" gives 3, while empty, null or other
                    // text makes int.Parse throw instead of giving -1.
                    return int.Parse(((@string)Items[index]).Value);
                }
            }
            return -1;
        }
    }

    public class emptyplacement
    {
        /// <summary>
        /// Shared by the marks that have no content of their own, and also used for the dots of a
        /// note. Each position is left out of the output while it is 0.
        /// </summary>
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class emptytrillsound
    {
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class horizontalturn
    {
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class strongaccent
    {
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class breathmark
    {
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class bend
    {
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class harmonic
    {
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class wavyline
    {
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class mordent
    {
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        /// <summary>
        /// yesno.nullVal while not given.
        /// </summary>
        [XmlAttribute("long")]
        public yesno @long { get { return longSpecified ? longField : yesno.nullVal; } set { longField = value; longSpecified = true; } }
        private yesno longField;

        [XmlIgnore]
        public bool longSpecified { get; set; }
    }

    public class tremolo
    {
        /// <summary>
        /// The text holds the number of tremolo marks, as it appears in the file.
        /// </summary>
        [XmlText]
        public string Value { get; set; }

        /// <summary>
        /// MusicXML's default is single.
        /// </summary>
        [XmlAttribute("type"), DefaultValue(startstopsingle.single)]
        public startstopsingle type { get; set; } = startstopsingle.single;

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class accidentalmark
    {
        [XmlText]
        public accidentalvalue Value { get; set; }
    }

    public class fingering
    {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }

    public class fret
    {
        /// <summary>
        /// The text is parsed as an int by note.getFret.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// The string of a tablature note (MusicXML element string).
    /// </summary>
    [XmlType("string-number")]
    public class @string
    {
        /// <summary>
        /// technical.getStringInt parses this text, so it must be a whole number for that call to
        /// succeed.
        /// </summary>
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }
    }
}
