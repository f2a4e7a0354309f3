/*
 * Maps MusicXML measure attributes, staff details, backup, forward, print and barlines with
 * repeats and endings onto classes that XmlSerializer reads and writes. The XmlElement and
 * XmlAttribute names give the MusicXML tag for each property. Numbers held as text are turned into
 * ints on demand, through int.Parse or ModelHelper.toInt. Every Clone copies through
 * ModelHelper.deepCopy. The Editable types can route a change through Edit with an undo list, as
 * key.setFifthsInt does. Properties paired with a *Specified flag follow the XmlSerializer
 * convention: the value is written only when its flag is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using WelteRix.musicxml;

namespace WelteRix
{
    public class attributes : Editable, Clonable
    {
        /// <summary>
        /// The setter raises divisionsSpecified, so assigning any value, even 0, makes the
        /// serializer write &lt;divisions&gt;. Reading a document without the element leaves the
        /// flag false.
        /// </summary>
        [XmlElement("divisions")]
        public decimal divisions { get { return divisionsField; } set { divisionsField = value; divisionsSpecified = true; } }
        private decimal divisionsField;

        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML. The serializer still finds it by its
        /// name, sets it when it reads &lt;divisions&gt;, and checks it before writing.
        /// </summary>
        [XmlIgnore]
        public bool divisionsSpecified { get; set; }

        [XmlElement("key")]
        public key[] key { get; set; }

        [XmlElement("time")]
        public time[] time { get; set; }

        /// <summary>
        /// Kept as the raw element text; getStaves parses it.
        /// </summary>
        [XmlElement("staves")]
        public string staves { get; set; }

        [XmlElement("clef")]
        public clef[] clef { get; set; }

        [XmlElement("staff-details")]
        public staffdetails[] staffdetails { get; set; }

        [XmlElement("transpose")]
        public transpose[] transpose { get; set; }

        [XmlElement("measure-style")]
        public measurestyle[] measurestyle { get; set; }

        /// <summary>
        /// The number of staves, or null when not given.
        /// </summary>
        public int? getStaves()
        {
            // An absent element gives null, not 0, so callers can tell "not given" apart from a
            // value.
            if (staves == null)
            {
                return null;
            }
            // int.Parse accepts surrounding whitespace, so " 2 " gives 2. Non-numeric text throws
            // FormatException, and a value beyond the int range throws OverflowException.
            return int.Parse(staves);
        }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class clef : Clonable
    {
        [XmlElement("sign")]
        public clefsign sign { get; set; }

        [XmlElement("line")]
        public string line { get; set; }

        [XmlElement("clef-octave-change")]
        public string clefoctavechange { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        /// <summary>
        /// DefaultValue only affects writing: when size equals full the attribute is left out. It
        /// does not give the property that value on creation.
        /// </summary>
        [XmlAttribute("size"), DefaultValue(symbolsize.full)]
        public symbolsize size { get; set; }

        /// <summary>
        /// With DefaultValue 0, a zero position is not written, so an unplaced clef serializes
        /// without default-x or default-y.
        /// </summary>
        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        /// <summary>
        /// The staff of the clef, 1 when not given.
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

    public class key : Editable, Clonable
    {
        /// <summary>
        /// XmlChoiceIdentifier pairs each Items[i] with ItemsElementName[i] to record which element
        /// it came from. The two arrays are parallel and must stay the same length. XmlAnyElement
        /// collects any other child element of key.
        /// </summary>
        [XmlElement("fifths", typeof(string))]
        [XmlElement("mode", typeof(string))]
        [XmlAnyElement]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType8[] ItemsElementName { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        /// <summary>
        /// Ignored by the serializer, so this list is neither read from nor written to the file.
        /// </summary>
        [XmlIgnore]
        public List<accidental> açcidentals { get; set; }

        /// <summary>
        /// Sharps (positive) or flats (negative) of the key; 0 when not given.
        /// </summary>
        public int getFifthsInt()
        {
            // Both arrays must be present. The loop walks the element names and reads Items at the
            // same index.
            if (Items != null && ItemsElementName != null)
            {
                for (int i = 0; i < ItemsElementName.Length; i++)
                {
                    if (ItemsElementName[i] == ItemsChoiceType8.fifths)
                    {
                        // The first fifths entry wins and its text is trimmed before parsing, so "
                        // -3 " gives -3 (three flats). Text that is not an integer throws.
                        return int.Parse(Items[i].ToString().Trim());
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Sets the fifths; with an undo list the change goes through Edit so it can be undone.
        /// </summary>
        public void setFifthsInt(int fifths, List<UndoRedoAction> undoRedoActions)
        {
            // The new arrays are built from copies, so the current Items and ItemsElementName stay
            // unchanged until the assignment or the Edit calls below.
            List<object> items = new List<object>();
            List<ItemsChoiceType8> itemsElementName = new List<ItemsChoiceType8>();
            // Unless both arrays exist, the lists start empty and the result holds only the fifths
            // entry.
            if (Items != null && ItemsElementName != null)
            {
                items.AddRange(Items);
                itemsElementName.AddRange(ItemsElementName);
            }
            // Finds the first fifths. Replacing it in place keeps mode and any other entries in
            // their positions.
            int index = itemsElementName.IndexOf(ItemsChoiceType8.fifths);
            if (index >= 0)
            {
                // Stored as text, matching the string type the fifths element is mapped with; -3
                // becomes "-3".
                items[index] = fifths + "";
            }
            else
            {
                // Inserting at index 0 puts fifths ahead of mode, the order MusicXML's key element
                // uses. For example, Items ["major"] with names [mode], given setFifthsInt(2,
                // ...), become ["2","major"] with [fifths, mode].
                items.Insert(0, fifths + "");
                itemsElementName.Insert(0, ItemsChoiceType8.fifths);
            }
            // Without an undo list the arrays are assigned directly and nothing is recorded.
            if (undoRedoActions == null)
            {
                Items = items.ToArray();
                ItemsElementName = itemsElementName.ToArray();
            }
            else
            {
                // Each array goes to Edit by property name, Items first and then ItemsElementName,
                // with the same undoRedoActions list.
                Edit("Items", items.ToArray(), undoRedoActions);
                Edit("ItemsElementName", itemsElementName.ToArray(), undoRedoActions);
            }
        }

        public int getNumberInt()
        {
            return ModelHelper.toInt(number);
        }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class time : Clonable
    {
        /// <summary>
        /// beats and beatType are parallel arrays of beat/beat-type pairs; 3/4 is beats ["3"] with
        /// beatType ["4"], and a composite time adds further pairs.
        /// </summary>
        [XmlElement("beats")]
        public string[] beats { get; set; }

        [XmlElement("beat-type")]
        public string[] beatType { get; set; }

        /// <summary>
        /// Uses the same Specified pattern as divisions: assigning a symbol marks it to be written.
        /// </summary>
        [XmlAttribute("symbol")]
        public timesymbol symbol { get { return symbolField; } set { symbolField = value; symbolSpecified = true; } }
        private timesymbol symbolField;

        [XmlIgnore]
        public bool symbolSpecified { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        public bool isNullSymbol()
        {
            // True when no symbol attribute was read or assigned, even though symbol still returns
            // an enum value.
            return !symbolSpecified;
        }

        public int getNumberInt()
        {
            return ModelHelper.toInt(number);
        }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class transpose : Editable, Clonable
    {
        [XmlElement("diatonic")]
        public string diatonic { get; set; }

        /// <summary>
        /// Has no Specified flag or DefaultValue, so chromatic is always written, as 0 when it was
        /// never set.
        /// </summary>
        [XmlElement("chromatic")]
        public decimal chromatic { get; set; }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class staffdetails : Clonable
    {
        [XmlElement("staff-lines")]
        public string stafflines { get; set; }

        [XmlElement("staff-tuning")]
        public stafftuning[] stafftuning { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        public int getNumber()
        {
            return ModelHelper.toInt(number);
        }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class stafftuning
    {
        /// <summary>
        /// Read as the step enum, so tuning-step text that matches no member makes deserialization
        /// fail.
        /// </summary>
        [XmlElement("tuning-step")]
        public step tuningstep { get; set; }

        [XmlElement("tuning-octave")]
        public string tuningoctave { get; set; }

        [XmlAttribute("line")]
        public string line { get; set; }
    }

    public class measurestyle
    {
        /// <summary>
        /// measure-repeat is the only child element mapped, so any other measure-style content is
        /// not read into Item.
        /// </summary>
        [XmlElement("measure-repeat", typeof(measurerepeat))]
        public object Item { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }
    }

    public class measurerepeat
    {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("type")]
        public startstop type { get; set; }
    }

    public class backup : Clonable
    {
        /// <summary>
        /// The duration counts in the divisions unit of the measure attributes. backup moves the
        /// time position back by it and forward moves it ahead. At 480 divisions per quarter, one
        /// quarter is 480.
        /// </summary>
        [XmlElement("duration")]
        public decimal duration { get; set; }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class forward : Clonable
    {
        [XmlElement("duration")]
        public decimal duration { get; set; }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class print : Clonable
    {
        /// <summary>
        /// print maps no members, so a print element is written back as an empty &lt;print/&gt; and
        /// any attributes it had are not kept.
        /// </summary>
        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class barline : Editable, Clonable
    {
        [XmlElement("bar-style")]
        public barstylecolor barstyle { get; set; }

        [XmlElement("wavy-line")]
        public wavyline wavyline { get; set; }

        [XmlElement("segno")]
        public emptyprintstylealign segno { get; set; }

        [XmlElement("coda")]
        public emptyprintstylealign coda { get; set; }

        [XmlElement("ending")]
        public ending ending { get; set; }

        [XmlElement("repeat")]
        public repeat repeat { get; set; }

        /// <summary>
        /// MusicXML's default is right.
        /// </summary>
        [XmlAttribute("location"), DefaultValue(rightleftmiddle.right)]
        public rightleftmiddle location { get; set; } = rightleftmiddle.right;

        /// <summary>
        /// These are the segno and coda attributes. XmlSerializer keeps them apart from the segno
        /// and coda child elements above, which share the same names.
        /// </summary>
        [XmlAttribute("segno")]
        public string segno1 { get; set; }

        [XmlAttribute("coda")]
        public string coda1 { get; set; }

        /// <summary>
        /// X, Y and measureN are position values held only in memory; XmlIgnore keeps them out of
        /// the saved file.
        /// </summary>
        [XmlIgnore]
        public float X { get; set; }

        [XmlIgnore]
        public float Y { get; set; }

        [XmlIgnore]
        public int measureN { get; set; }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class barstylecolor
    {
        [XmlText]
        public barstyle Value { get; set; }
    }

    public class repeat
    {
        [XmlAttribute("direction")]
        public backwardforward direction { get; set; }

        /// <summary>
        /// Kept as text; null when the attribute is absent.
        /// </summary>
        [XmlAttribute("times")]
        public string times { get; set; }
    }

    public class ending : Clonable
    {
        /// <summary>
        /// The text printed on the ending bracket, separate from the number attribute, which can
        /// list several endings such as "1, 2".
        /// </summary>
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        [XmlAttribute("type")]
        public startstopdiscontinue type { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlAttribute("end-length"), DefaultValue(typeof(decimal), "0")]
        public decimal endlength { get; set; }

        /// <summary>
        /// divided and track are in-memory only, never read from or written to the XML.
        /// </summary>
        [XmlIgnore]
        public bool divided { get; set; }

        [XmlIgnore]
        public short track { get; set; }

        /// <summary>
        /// The first ending number ("1, 2" gives 1).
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
}
