/*
 * Models the top of a MusicXML partwise score for XmlSerializer: the root with its header (work,
 * identification, defaults, credits and part list) and its parts. Each part holds measures whose
 * Items keep notes, backups, forwards, directions, attributes and the other children in file
 * order. Score parts in the part list match parts through their id strings. Properties marked
 * XmlIgnore hold layout and playback values next to the file data. formattedtext converts its
 * font-size text to a number and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using WelteRix.musicxml;

namespace WelteRix
{
    /// <summary>
    /// A MusicXML partwise score (the model every job runs on). Members marked XmlIgnore are the
    /// app's own layout and playback state and are never read from or written to a file.
    /// </summary>
    [XmlRoot("score-partwise")]
    public class scorepartwise
    {
        [XmlElement("work")]
        public work work { get; set; }

        [XmlElement("movement-title")]
        public string movementtitle { get; set; }

        [XmlElement("identification")]
        public identification identification { get; set; }

        [XmlElement("defaults")]
        public defaults defaults { get; set; }

        [XmlElement("credit")]
        public credit[] credit { get; set; }

        [XmlElement("part-list")]
        public partlist partlist { get; set; }

        [XmlElement("part")]
        public scorepartwisePart[] part { get; set; }

        [XmlAttribute("version")]
        public string version { get; set; }

        [XmlIgnore]
        public List<groupsymbol> groupSymbols { get; set; }

        /// <summary>
        /// Playback speed in percent of the written tempo.
        /// </summary>
        [XmlIgnore]
        public int playSpeed { get; set; } = 100;
    }

    public class scorepartwisePart : Editable
    {
        /// <summary>
        /// Measures are kept in file order; in a partwise score, each part carries its own measure
        /// array.
        /// </summary>
        [XmlElement("measure")]
        public scorepartwisePartMeasure[] measure { get; set; }

        [XmlAttribute("id")]
        public string id { get; set; }

        /// <summary>
        /// staffs, IsTAB and StaffLinesCount are app state that never reaches the file. The two
        /// lists are null on a part that has just been read.
        /// </summary>
        [XmlIgnore]
        public int staffs { get; set; }

        [XmlIgnore]
        public List<bool> IsTAB { get; set; }

        [XmlIgnore]
        public List<int> StaffLinesCount { get; set; }
    }

    public class scorepartwisePartMeasure : Editable, Clonable
    {
        /// <summary>
        /// Each listed element has its own type, so no choice array is needed and the runtime type
        /// gives the tag. Order carries meaning, because backup and forward move the time position
        /// between notes, so entries must stay in the order they were read.
        /// </summary>
        [XmlElement("note", typeof(note))]
        [XmlElement("backup", typeof(backup))]
        [XmlElement("forward", typeof(forward))]
        [XmlElement("direction", typeof(direction))]
        [XmlElement("attributes", typeof(attributes))]
        [XmlElement("harmony", typeof(harmony))]
        [XmlElement("print", typeof(print))]
        [XmlElement("sound", typeof(sound))]
        [XmlElement("barline", typeof(barline))]
        public object[] Items { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        /// <summary>
        /// The setter raises implicitSpecified, so the implicit attribute is written only for a
        /// measure that set it or read it.
        /// </summary>
        [XmlAttribute("implicit")]
        public yesno @implicit { get { return implicitField; } set { implicitField = value; implicitSpecified = true; } }
        private yesno implicitField;

        [XmlIgnore]
        public bool implicitSpecified { get; set; }

        /// <summary>
        /// A width of 0 is left out of the output.
        /// </summary>
        [XmlAttribute("width"), DefaultValue(typeof(decimal), "0")]
        public decimal width { get; set; }

        /// <summary>
        /// X, Y, Ystaffs, NewLine, NewPage and MeasureExtraData are layout state; they start at 0,
        /// false or null on a measure that has just been read.
        /// </summary>
        [XmlIgnore]
        public float X { get; set; }

        [XmlIgnore]
        public float Y { get; set; }

        [XmlIgnore]
        public List<float> Ystaffs { get; set; }

        [XmlIgnore]
        public bool NewLine { get; set; }

        [XmlIgnore]
        public bool NewPage { get; set; }

        [XmlIgnore]
        public List<object> MeasureExtraData { get; set; }

        /// <summary>
        /// A shallow copy: it holds the same items, so replacing its Items leaves this measure as
        /// it is.
        /// </summary>
        public object Clone()
        {
            // Items, Ystaffs and MeasureExtraData are the same array and list objects in both
            // measures, so changing an entry in place or adding to a list shows in both. X, Y and
            // the flags are copied by value.
            return MemberwiseClone();
        }
    }

    public class partlist
    {
        /// <summary>
        /// part-group and score-part entries keep their file order, which puts the start and stop
        /// of each group around the parts it spans.
        /// </summary>
        [XmlElement("part-group", typeof(partgroup))]
        [XmlElement("score-part", typeof(scorepart))]
        public object[] Items { get; set; }
    }

    public class scorepart
    {
        [XmlElement("part-name")]
        public partname partname { get; set; }

        [XmlElement("part-abbreviation")]
        public partname partabbreviation { get; set; }

        [XmlElement("score-instrument")]
        public scoreinstrument[] scoreinstrument { get; set; }

        [XmlElement("midi-instrument")]
        public midiinstrument[] midiinstrument { get; set; }

        [XmlAttribute("id")]
        public string id { get; set; }

        /// <summary>
        /// 0 = plays, 1 = muted, 2 = solo (see MusicXMLoader.setPlayMode).
        /// </summary>
        [XmlIgnore]
        public int playMode { get; set; }

        /// <summary>
        /// Every part is shown until the tracks settings hide it.
        /// </summary>
        [XmlIgnore]
        public bool show { get; set; } = true;
    }

    public class partgroup
    {
        [XmlElement("group-symbol")]
        public groupsymbol groupsymbol { get; set; }

        /// <summary>
        /// A group is opened by a start entry and closed by a stop entry with the same number, so
        /// nested or overlapping groups can be told apart.
        /// </summary>
        [XmlAttribute("type")]
        public startstop type { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }
    }

    public class groupsymbol
    {
        [XmlText]
        public groupsymbolvalue Value { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        /// <summary>
        /// Nullable so that an unset index differs from index 0.
        /// </summary>
        [XmlIgnore]
        public int? startIndex { get; set; }

        [XmlIgnore]
        public int? endIndex { get; set; }
    }

    public class partname
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class scoreinstrument
    {
        [XmlElement("instrument-name")]
        public string instrumentname { get; set; }

        [XmlAttribute("id")]
        public string id { get; set; }
    }

    public class midiinstrument
    {
        /// <summary>
        /// Channel, bank, program and unpitched stay as the text that was read, and nothing here
        /// checks their ranges.
        /// </summary>
        [XmlElement("midi-channel")]
        public string midichannel { get; set; }

        [XmlElement("midi-bank")]
        public string midibank { get; set; }

        [XmlElement("midi-program")]
        public string midiprogram { get; set; }

        [XmlElement("midi-unpitched")]
        public string midiunpitched { get; set; }

        /// <summary>
        /// -1 when the file gives no volume.
        /// </summary>
        [XmlElement("volume"), DefaultValue(typeof(decimal), "-1")]
        public decimal volume { get; set; } = -1;

        /// <summary>
        /// Like volume, whose initializer matches its DefaultValue of -1, pan reads as its default
        /// (0) when missing and is not written while it holds that default.
        /// </summary>
        [XmlElement("pan"), DefaultValue(typeof(decimal), "0")]
        public decimal pan { get; set; }

        [XmlAttribute("id")]
        public string id { get; set; }
    }

    public class identification
    {
        [XmlElement("creator")]
        public typedtext[] creator { get; set; }

        [XmlElement("rights")]
        public typedtext[] rights { get; set; }

        [XmlElement("encoding")]
        public encoding encoding { get; set; }

        /// <summary>
        /// XmlArray adds a miscellaneous wrapper element with one miscellaneous-field per entry.
        /// When the wrapper is absent, the array stays null.
        /// </summary>
        [XmlArray("miscellaneous")]
        [XmlArrayItem("miscellaneous-field")]
        public miscellaneousfield[] miscellaneous { get; set; }
    }

    public class typedtext
    {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("type")]
        public string type { get; set; }
    }

    public class encoding
    {
        /// <summary>
        /// Each software entry is a string, and any other child is kept as an XmlElement.
        /// ItemsElementName names each entry at the same index.
        /// </summary>
        [XmlElement("software", typeof(string))]
        [XmlAnyElement]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }
    }

    public class miscellaneousfield
    {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("name")]
        public string name { get; set; }
    }

    public class work
    {
        [XmlElement("work-number")]
        public string worknumber { get; set; }

        [XmlElement("work-title")]
        public string worktitle { get; set; }
    }

    public class defaults
    {
        [XmlElement("scaling")]
        public scaling scaling { get; set; }

        [XmlElement("page-layout")]
        public pagelayout pagelayout { get; set; }
    }

    public class scaling
    {
        /// <summary>
        /// millimeters and tenths together give the size of one tenth. For example, 7 mm per 40
        /// tenths makes a tenth 0.175 mm.
        /// </summary>
        [XmlElement("millimeters")]
        public decimal millimeters { get; set; }

        [XmlElement("tenths")]
        public decimal tenths { get; set; }
    }

    public class pagelayout
    {
        [XmlElement("page-height")]
        public decimal pageheight { get; set; }

        [XmlElement("page-width")]
        public decimal pagewidth { get; set; }

        /// <summary>
        /// There may be more than one page-margins entry, each marked odd, even or both through its
        /// type.
        /// </summary>
        [XmlElement("page-margins")]
        public pagemargins[] pagemargins { get; set; }
    }

    public class pagemargins
    {
        [XmlElement("left-margin")]
        public decimal leftmargin { get; set; }

        [XmlElement("right-margin")]
        public decimal rightmargin { get; set; }

        [XmlElement("top-margin")]
        public decimal topmargin { get; set; }

        [XmlElement("bottom-margin")]
        public decimal bottommargin { get; set; }

        [XmlAttribute("type"), DefaultValue(margintype.both)]
        public margintype type { get; set; }
    }

    public class credit
    {
        [XmlElement("credit-type")]
        public string[] credittype { get; set; }

        [XmlElement("credit-words", typeof(formattedtext))]
        public object[] Items { get; set; }

        [XmlAttribute("page")]
        public string page { get; set; }
    }

    public class formattedtext
    {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        /// <summary>
        /// Points; 0 when not given or given as a CSS size name ("large"), which the app does not use.
        /// </summary>
        [XmlIgnore]
        public float fontsize { get; set; }

        /// <summary>
        /// The serializer reads and writes this text form, while fontsize holds the number.
        /// InvariantCulture keeps a point as the decimal separator whatever the system locale is.
        /// </summary>
        [XmlAttribute("font-size")]
        public string fontsizeText
        {
            // A size of 0 returns null, and XmlSerializer writes no attribute for a null string,
            // so a size that is not known is left out. A size of 12.5 is written as "12.5".
            get { return fontsize == 0 ? null : fontsize.ToString(CultureInfo.InvariantCulture); }
            // Text that does not parse, or is null, sets 0 instead of throwing. For example, "10"
            // gives 10 and "large" gives 0.
            set { float size; fontsize = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out size) ? size : 0; }
        }

        [XmlAttribute("font-style"), DefaultValue(fontstyle.normal)]
        public fontstyle fontstyle { get; set; }

        [XmlAttribute("font-weight"), DefaultValue(fontweight.normal)]
        public fontweight fontweight { get; set; }

        [XmlAttribute("justify"), DefaultValue(leftcenterright.left)]
        public leftcenterright justify { get; set; }

        [XmlAttribute("halign"), DefaultValue(leftcenterright.left)]
        public leftcenterright halign { get; set; }

        [XmlAttribute("valign"), DefaultValue(valign.top)]
        public valign valign { get; set; }

        /// <summary>
        /// staff and track are the app's own values and never reach the file.
        /// </summary>
        [XmlIgnore]
        public short staff { get; set; }

        [XmlIgnore]
        public short track { get; set; }
    }
}
