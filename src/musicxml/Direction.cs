/*
 * Model classes that XmlSerializer maps to and from a MusicXML direction element and its children
 * (direction types, sound, metronome, dynamics, wedge, octave shift, pedal), plus harmony with its
 * root, kind, bass, degree and frame parts. Optional value-type attributes follow the serializer's
 * Specified convention: each such setter also raises its flag, so the attribute is written only
 * after it was read or assigned. Properties marked XmlIgnore carry no XML. The Clonable types copy
 * themselves through ModelHelper.deepCopy, and staff and number texts become integers through
 * ModelHelper.toInt, which yields 1 when the text is absent.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using WelteRix.musicxml;

namespace WelteRix
{
    public class direction : Editable, Clonable
    {
        /// <summary>
        /// Each direction-type child is read into this array in file order.
        /// </summary>
        [XmlElement("direction-type")]
        public directiontype[] directiontype { get; set; }

        [XmlElement("offset")]
        public offset offset { get; set; }

        [XmlElement("staff")]
        public string staff { get; set; }

        [XmlElement("sound")]
        public sound sound { get; set; }

        /// <summary>
        /// Assigning any value, even the default above, marks placement as given; set
        /// placementSpecified back to false to drop the attribute again.
        /// </summary>
        [XmlAttribute("placement")]
        public abovebelow placement { get { return placementField; } set { placementField = value; placementSpecified = true; } }
        private abovebelow placementField;

        /// <summary>
        /// XmlSerializer writes placement only while this is true, and sets it when the attribute
        /// is read.
        /// </summary>
        [XmlIgnore]
        public bool placementSpecified { get; set; }

        /// <summary>
        /// The staff of the direction, 1 when not given.
        /// </summary>
        public int getStaffN()
        {
            // Examples: staff "2" gives 2, while null or text with no leading digit gives 1.
            return ModelHelper.toInt(staff);
        }

        public object Clone()
        {
            // The directiontype array, sound and offset become new objects, but any child kept as
            // read in Items (an XmlNode) stays shared with the original.
            return ModelHelper.deepCopy(this);
        }
    }

    public class offset
    {
        [XmlText]
        public decimal Value { get; set; }
    }

    public class directiontype : Editable
    {
        /// <summary>
        /// segno and coda both map to emptyprintstylealign, so an item's type alone cannot tell
        /// which element it was; ItemsElementName records the name per item, and XmlAnyElement
        /// catches any other child as an XmlElement.
        /// </summary>
        [XmlElement("segno", typeof(emptyprintstylealign))]
        [XmlElement("words", typeof(formattedtext))]
        [XmlElement("coda", typeof(emptyprintstylealign))]
        [XmlElement("wedge", typeof(wedge))]
        [XmlElement("dynamics", typeof(dynamics))]
        [XmlElement("octave-shift", typeof(octaveshift))]
        [XmlElement("pedal", typeof(pedal))]
        [XmlElement("metronome", typeof(metronome))]
        [XmlAnyElement]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        /// <summary>
        /// Parallel to Items: entry i names the element of Items[i] (Item for one kept as read), so
        /// both arrays need the same length and order whenever items are added or removed.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType7[] ItemsElementName { get; set; }
    }

    public class emptyprintstylealign
    {
    }

    public class empty
    {
    }

    public class sound : Clonable
    {
        [XmlAttribute("tempo")]
        public decimal tempo { get { return tempoField; } set { tempoField = value; tempoSpecified = true; } }
        private decimal tempoField;

        [XmlIgnore]
        public bool tempoSpecified { get; set; }

        [XmlAttribute("dynamics")]
        public decimal dynamics { get { return dynamicsField; } set { dynamicsField = value; dynamicsSpecified = true; } }
        private decimal dynamicsField;

        [XmlIgnore]
        public bool dynamicsSpecified { get; set; }

        [XmlAttribute("dacapo")]
        public yesno dacapo { get { return dacapoField; } set { dacapoField = value; dacapoSpecified = true; } }
        private yesno dacapoField;

        [XmlIgnore]
        public bool dacapoSpecified { get; set; }

        [XmlAttribute("segno")]
        public string segno { get; set; }

        [XmlAttribute("dalsegno")]
        public string dalsegno { get; set; }

        [XmlAttribute("coda")]
        public string coda { get; set; }

        [XmlAttribute("tocoda")]
        public string tocoda { get; set; }

        [XmlAttribute("fine")]
        public string fine { get; set; }

        /// <summary>
        /// id, measureN and durAcumuladaInMeasure are not part of the XML; after reading they hold
        /// their defaults until assigned.
        /// </summary>
        [XmlIgnore]
        public int id { get; set; }

        [XmlIgnore]
        public int measureN { get; set; }

        [XmlIgnore]
        public double durAcumuladaInMeasure { get; set; }

        /// <summary>
        /// The tempo in quarters per minute played at playSpeed percent.
        /// </summary>
        public double getTempoValue(int playSpeed)
        {
            // The decimal is cast to double before scaling: tempo 120 at playSpeed 50 gives 120 *
            // 50 / 100 = 60. An unset tempo yields 0.
            return (double)tempo * playSpeed / 100;
        }

        public object Clone()
        {
            // sound holds only value types and strings, so the copy shares nothing mutable with
            // the original.
            return ModelHelper.deepCopy(this);
        }
    }

    public class metronome
    {
        /// <summary>
        /// Each element maps to its own type, so no choice array is needed; a dotted quarter at 60
        /// reads as a notetypevalue quarter, an empty, then a perminute with "60".
        /// </summary>
        [XmlElement("beat-unit", typeof(notetypevalue))]
        [XmlElement("beat-unit-dot", typeof(empty))]
        [XmlElement("per-minute", typeof(perminute))]
        public object[] Items { get; set; }

        [XmlAttribute("parentheses")]
        public yesno parentheses { get { return parenthesesField; } set { parenthesesField = value; parenthesesSpecified = true; } }
        private yesno parenthesesField;

        [XmlIgnore]
        public bool parenthesesSpecified { get; set; }

        /// <summary>
        /// null means the file had no default-x; defaultxValue maps this to the attribute.
        /// </summary>
        [XmlIgnore]
        public decimal? defaultx { get; set; }

        [XmlIgnore]
        public decimal? defaulty { get; set; }

        /// <summary>
        /// default-x and default-y as the file has them (a nullable cannot be an XML attribute).
        /// </summary>
        [XmlAttribute("default-x")]
        public decimal defaultxValue { get { return defaultx ?? 0; } set { defaultx = value; } }

        /// <summary>
        /// Any value assigned here is dropped, so whether default-x is written depends only on
        /// defaultx having a value.
        /// </summary>
        [XmlIgnore]
        public bool defaultxValueSpecified { get { return defaultx.HasValue; } set { } }

        [XmlAttribute("default-y")]
        public decimal defaultyValue { get { return defaulty ?? 0; } set { defaulty = value; } }

        /// <summary>
        /// Same rule as defaultxValueSpecified, for default-y.
        /// </summary>
        [XmlIgnore]
        public bool defaultyValueSpecified { get { return defaulty.HasValue; } set { } }

        [XmlIgnore]
        public formattedtext Words { get; set; }

        [XmlIgnore]
        public short staff { get; set; }

        [XmlIgnore]
        public short track { get; set; }
    }

    public class perminute
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class dynamics
    {
        /// <summary>
        /// Every marking maps to empty, so ItemsElementName is the only record of which one was
        /// read: &lt;mf/&gt; gives Items[0] an empty and ItemsElementName[0] mf.
        /// </summary>
        [XmlElement("p", typeof(empty))]
        [XmlElement("pp", typeof(empty))]
        [XmlElement("ppp", typeof(empty))]
        [XmlElement("pppp", typeof(empty))]
        [XmlElement("ppppp", typeof(empty))]
        [XmlElement("pppppp", typeof(empty))]
        [XmlElement("f", typeof(empty))]
        [XmlElement("ff", typeof(empty))]
        [XmlElement("fff", typeof(empty))]
        [XmlElement("ffff", typeof(empty))]
        [XmlElement("fffff", typeof(empty))]
        [XmlElement("ffffff", typeof(empty))]
        [XmlElement("mp", typeof(empty))]
        [XmlElement("mf", typeof(empty))]
        [XmlElement("sf", typeof(empty))]
        [XmlElement("sfp", typeof(empty))]
        [XmlElement("sfpp", typeof(empty))]
        [XmlElement("fp", typeof(empty))]
        [XmlElement("rf", typeof(empty))]
        [XmlElement("rfz", typeof(empty))]
        [XmlElement("sfz", typeof(empty))]
        [XmlElement("sffz", typeof(empty))]
        [XmlElement("fz", typeof(empty))]
        [XmlAnyElement]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType5[] ItemsElementName { get; set; }

        /// <summary>
        /// With DefaultValue 0 the serializer leaves the attribute out whenever the value is 0, so
        /// an explicit default-x="0" is not written back.
        /// </summary>
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlAttribute("placement")]
        public abovebelow placement { get { return placementField; } set { placementField = value; placementSpecified = true; } }
        private abovebelow placementField;

        [XmlIgnore]
        public bool placementSpecified { get; set; }

        [XmlIgnore]
        public short staff { get; set; }

        [XmlIgnore]
        public short track { get; set; }
    }

    public class wedge : Clonable
    {
        /// <summary>
        /// No Specified flag, so type is always written; a new wedge starts as crescendo, the
        /// enum's 0 value.
        /// </summary>
        [XmlAttribute("type")]
        public wedgetype type { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        /// <summary>
        /// The setter raises spacelengthSpecified, which isSpaceLenghtNull reads.
        /// </summary>
        [XmlAttribute("space-length")]
        public decimal spacelength { get { return spacelengthField; } set { spacelengthField = value; spacelengthSpecified = true; } }
        private decimal spacelengthField;

        [XmlIgnore]
        public bool spacelengthSpecified { get; set; }

        [XmlIgnore]
        public wedgetype? otherType { get; set; }

        [XmlIgnore]
        public offset offset { get; set; }

        [XmlIgnore]
        public bool added { get; set; }

        [XmlIgnore]
        public bool divided { get; set; }

        [XmlIgnore]
        public short staff { get; set; }

        [XmlIgnore]
        public short track { get; set; }

        public bool isSpaceLenghtNull()
        {
            // True only when space-length was never read or assigned; a set value of 0 still
            // returns false.
            return !spacelengthSpecified;
        }

        public int getNumberInt()
        {
            // number "2" gives 2; an absent number gives 1.
            return ModelHelper.toInt(number);
        }

        public object Clone()
        {
            // offset becomes a new object in the copy, so editing its Value leaves this wedge
            // unchanged.
            return ModelHelper.deepCopy(this);
        }
    }

    public class octaveshift : Clonable
    {
        /// <summary>
        /// No Specified flag, so type is always written; a new octaveshift starts as up, the enum's
        /// 0 value.
        /// </summary>
        [XmlAttribute("type")]
        public updownstopcontinue type { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        /// <summary>
        /// "8" or "15"; null stands for MusicXML's default 8.
        /// </summary>
        [XmlAttribute("size")]
        public string size { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlAttribute("space-length")]
        public decimal spacelength { get { return spacelengthField; } set { spacelengthField = value; spacelengthSpecified = true; } }
        private decimal spacelengthField;

        [XmlIgnore]
        public bool spacelengthSpecified { get; set; }

        [XmlIgnore]
        public updownstopcontinue? otherType { get; set; }

        [XmlIgnore]
        public bool added { get; set; }

        [XmlIgnore]
        public bool divided { get; set; }

        [XmlIgnore]
        public short staff { get; set; }

        [XmlIgnore]
        public short track { get; set; }

        public bool isSpaceLenghtNull()
        {
            // Same rule as on wedge: true only when space-length was never read or assigned.
            return !spacelengthSpecified;
        }

        public int getNumberInt()
        {
            // Same conversion as wedge.getNumberInt: absent gives 1.
            return ModelHelper.toInt(number);
        }

        public object Clone()
        {
            // octaveshift holds only value types and strings, so the copy shares nothing mutable.
            return ModelHelper.deepCopy(this);
        }
    }

    public class pedal
    {
        [XmlAttribute("type")]
        public startstopchangecontinue type { get; set; }

        /// <summary>
        /// yesno.yes is 0, so a new pedal already has line yes and that value is never written;
        /// only line="no" appears in the output.
        /// </summary>
        [XmlAttribute("line"), DefaultValue(yesno.yes)]
        public yesno line { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlIgnore]
        public short staff { get; set; }

        [XmlIgnore]
        public short track { get; set; }
    }

    public class harmony : Clonable
    {
        /// <summary>
        /// Only root elements map here, so every item read is a root; other objects put in Items
        /// have no element mapping.
        /// </summary>
        [XmlElement("root", typeof(root))]
        public object[] Items { get; set; }

        [XmlElement("kind")]
        public kind[] kind { get; set; }

        [XmlElement("bass")]
        public bass[] bass { get; set; }

        [XmlElement("degree")]
        public degree[] degree { get; set; }

        [XmlElement("frame")]
        public frame frame { get; set; }

        [XmlElement("staff")]
        public string staff { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlIgnore]
        public short track { get; set; }

        public int getStaffN()
        {
            // Same conversion as direction.getStaffN: absent or non-numeric staff gives 1.
            return ModelHelper.toInt(staff);
        }

        public object Clone()
        {
            // The kind, bass and degree arrays and the frame with its framenote array become new
            // objects in the copy.
            return ModelHelper.deepCopy(this);
        }
    }

    public class root
    {
        [XmlElement("root-step")]
        public rootstep rootstep { get; set; }
    }

    public class rootstep
    {
        /// <summary>
        /// The text must match one of the step names A to G exactly, or the serializer rejects the
        /// document.
        /// </summary>
        [XmlText]
        public step Value { get; set; }
    }

    public class kind
    {
        [XmlAttribute("text")]
        public string text { get; set; }

        [XmlAttribute("parentheses-degrees")]
        public yesno parenthesesdegrees { get { return parenthesesdegreesField; } set { parenthesesdegreesField = value; parenthesesdegreesSpecified = true; } }
        private yesno parenthesesdegreesField;

        [XmlIgnore]
        public bool parenthesesdegreesSpecified { get; set; }
    }

    public class degree
    {
        [XmlElement("degree-value")]
        public degreevalue degreevalue { get; set; }
    }

    public class degreevalue
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class bass
    {
        [XmlElement("bass-step")]
        public bassstep bassstep { get; set; }
    }

    public class bassstep
    {
        [XmlText]
        public step Value { get; set; }
    }

    public class frame
    {
        [XmlElement("frame-strings")]
        public string framestrings { get; set; }

        [XmlElement("frame-frets")]
        public string framefrets { get; set; }

        /// <summary>
        /// Each frame-note child is read into this array in file order.
        /// </summary>
        [XmlElement("frame-note")]
        public framenote[] framenote { get; set; }
    }

    public class framenote
    {
        [XmlElement("string")]
        public @string @string { get; set; }

        [XmlElement("fret")]
        public fret fret { get; set; }
    }
}
