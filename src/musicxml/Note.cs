/*
 * Models a MusicXML note and its parts for XmlSerializer, with helpers that query and edit a note
 * without walking the raw arrays. A note keeps grace, cue, chord, pitch, unpitched or rest,
 * duration and ties in one Items array, with a parallel ItemsElementName array that names each
 * entry. getItem and the is/has tests search the name array and read Items at the same index, and
 * setGraceNote rebuilds both arrays together. Tablature string and fret are found by walking the
 * note's notations into technical elements. rest, grace and pitch use the ...Specified pattern: a
 * setter marks the value as present so that the serializer writes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;

namespace WelteRix
{
    /// <summary>
    /// A MusicXML note. Items and ItemsElementName are parallel arrays holding, in the format's
    /// order, grace, cue, chord, pitch/unpitched/rest, duration (a decimal) and ties.
    /// </summary>
    public class note : Editable, Clonable
    {
        /// <summary>
        /// chord and cue both map to empty, so the type alone cannot tell them apart.
        /// ItemsElementName holds the name at the same index and decides the tag on writing. There
        /// is no XmlAnyElement here, so a child that is not named in this class is not kept in this
        /// model.
        /// </summary>
        [XmlElement("chord", typeof(empty))]
        [XmlElement("cue", typeof(empty))]
        [XmlElement("duration", typeof(decimal))]
        [XmlElement("grace", typeof(grace))]
        [XmlElement("pitch", typeof(pitch))]
        [XmlElement("rest", typeof(rest))]
        [XmlElement("tie", typeof(tie))]
        [XmlElement("unpitched", typeof(unpitched))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType1[] ItemsElementName { get; set; }

        [XmlElement("instrument")]
        public instrument instrument { get; set; }

        [XmlElement("voice")]
        public string voice { get; set; }

        [XmlElement("type")]
        public notetype type { get; set; }

        /// <summary>
        /// There is one entry per dot, so dot.Length is the number of dots. The array is null when
        /// the note has no dot.
        /// </summary>
        [XmlElement("dot")]
        public emptyplacement[] dot { get; set; }

        [XmlElement("accidental")]
        public accidental accidental { get; set; }

        [XmlElement("time-modification")]
        public timemodification timemodification { get; set; }

        [XmlElement("stem")]
        public stem stem { get; set; }

        [XmlElement("staff")]
        public string staff { get; set; }

        [XmlElement("beam")]
        public beam[] beam { get; set; }

        /// <summary>
        /// A note may carry several notations elements, and getTechnical searches all of them.
        /// </summary>
        [XmlElement("notations")]
        public notations[] notations { get; set; }

        [XmlElement("lyric")]
        public lyric[] lyric { get; set; }

        /// <summary>
        /// Because of the Specified flag, default-x="0" is written when it was set or read, and the
        /// attribute is left out when it never was. A DefaultValue of 0 would instead drop it in
        /// both cases.
        /// </summary>
        [XmlAttribute("default-x")]
        public decimal defaultx { get { return defaultxField; } set { defaultxField = value; defaultxSpecified = true; } }
        private decimal defaultxField;

        [XmlIgnore]
        public bool defaultxSpecified { get; set; }

        [XmlAttribute("default-y")]
        public decimal defaulty { get { return defaultyField; } set { defaultyField = value; defaultySpecified = true; } }
        private decimal defaultyField;

        [XmlIgnore]
        public bool defaultySpecified { get; set; }

        /// <summary>
        /// track and the members below are the app's own state. XmlIgnore keeps them out of the
        /// file, so a note that has just been read has them at 0, null or false.
        /// </summary>
        [XmlIgnore]
        public short track { get; set; }

        [XmlIgnore]
        public int corcheas { get; set; }

        [XmlIgnore]
        public double? xAddStick { get; set; }

        [XmlIgnore]
        public double? yAddStick { get; set; }

        [XmlIgnore]
        public bool redNote { get; set; }

        [XmlIgnore]
        public double durAcumulada { get; set; }

        /// <summary>
        /// Returns the first entry whose name matches, or null when none matches or either array is
        /// null. Callers cast the result, so each name must be paired with the type that its
        /// XmlElement attribute gives.
        /// </summary>
        private object getItem(ItemsChoiceType1 itemType)
        {
            if (Items != null && ItemsElementName != null)
            {
                for (int i = 0; i < ItemsElementName.Length; i++)
                {
                    if (ItemsElementName[i] == itemType)
                    {
                        return Items[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The duration in divisions, or null when the note has none (grace notes).
        /// </summary>
        public decimal? getDuration()
        {
            // Items stores the duration as a boxed decimal, and the cast to decimal? unboxes it. A
            // null from getItem becomes a null duration. Example: <duration>480</duration> yields
            // 480.
            return (decimal?)getItem(ItemsChoiceType1.duration);
        }

        public pitch getPitch()
        {
            return (pitch)getItem(ItemsChoiceType1.pitch);
        }

        public unpitched getUnpitched()
        {
            return (unpitched)getItem(ItemsChoiceType1.unpitched);
        }

        /// <summary>
        /// The staff of the note, 1 when not given.
        /// </summary>
        public int getStaffN()
        {
            return ModelHelper.toInt(staff);
        }

        /// <summary>
        /// The voice of the note, 1 when not given.
        /// </summary>
        public int getVoice()
        {
            return ModelHelper.toInt(voice);
        }

        /// <summary>
        /// Walks every notations element and every technical among its items, and returns the first
        /// technical whose names include itemType. The string and the fret may therefore come from
        /// different technical elements.
        /// </summary>
        private technical getTechnical(ItemsChoiceType3 itemType)
        {
            if (notations != null)
            {
                foreach (notations notations0 in notations)
                {
                    if (notations0.Items != null)
                    {
                        foreach (object item in notations0.Items)
                        {
                            technical technical0 = item as technical;
                            if (technical0 != null && technical0.ItemsElementName != null && Array.IndexOf(technical0.ItemsElementName, itemType) >= 0)
                            {
                                return technical0;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The string of a tablature note, -1 when not given.
        /// </summary>
        public int getString()
        {
            technical technical0 = getTechnical(ItemsChoiceType3.@string);
            return technical0 != null ? technical0.getStringInt() : -1;
        }

        /// <summary>
        /// The fret of a tablature note, 0 (open string) when not given.
        /// </summary>
        public int getFret()
        {
            technical technical0 = getTechnical(ItemsChoiceType3.fret);
            if (technical0 != null)
            {
                // The technical found here is known to hold a fret, so IndexOf is not -1.
                // int.Parse throws if the fret text is not a whole number. Example: <fret>5</fret>
                // gives 5.
                return int.Parse(((fret)technical0.Items[Array.IndexOf(technical0.ItemsElementName, ItemsChoiceType3.fret)]).Value);
            }
            return 0;
        }

        public bool hasChord()
        {
            // These tests read only ItemsElementName, and a note whose name array is null passes
            // none of them.
            return ItemsElementName != null && Array.IndexOf(ItemsElementName, ItemsChoiceType1.chord) >= 0;
        }

        public bool isGraceNote()
        {
            return ItemsElementName != null && Array.IndexOf(ItemsElementName, ItemsChoiceType1.grace) >= 0;
        }

        public bool isRest()
        {
            return ItemsElementName != null && Array.IndexOf(ItemsElementName, ItemsChoiceType1.rest) >= 0;
        }

        /// <summary>
        /// A rest that fills the whole measure (measure="yes").
        /// </summary>
        public bool isRestMeasureYes()
        {
            rest rest0 = (rest)getItem(ItemsChoiceType1.rest);
            // A rest read without a measure attribute has measureSpecified false, so only an
            // explicit measure="yes" counts.
            return rest0 != null && rest0.measureSpecified && rest0.measure == yesno.yes;
        }

        /// <summary>
        /// A grace note drawn with a slash (acciaccatura).
        /// </summary>
        public bool hasSlash()
        {
            grace grace0 = (grace)getItem(ItemsChoiceType1.grace);
            // The slash value alone is not enough, because an unset slash holds the enum's zero
            // value; slashSpecified shows whether one was given.
            return grace0 != null && grace0.slashSpecified && grace0.slash == yesno.yes;
        }

        /// <summary>
        /// Makes the note a grace note (the grace entry goes first) or a normal one.
        /// </summary>
        public void setGraceNote(bool grace, bool slash)
        {
            // Works on list copies so that entries can be removed and inserted. When both arrays
            // are null the lists start empty, and new arrays are written back even then.
            List<object> items = new List<object>();
            List<ItemsChoiceType1> itemsElementName = new List<ItemsChoiceType1>();
            if (Items != null && ItemsElementName != null)
            {
                items.AddRange(Items);
                itemsElementName.AddRange(ItemsElementName);
            }
            // Any earlier grace entry is removed first, so two calls still leave a single grace,
            // and grace=false turns a grace note back into a normal one. Only the first grace
            // entry found is removed.
            int index = itemsElementName.IndexOf(ItemsChoiceType1.grace);
            if (index >= 0)
            {
                items.RemoveAt(index);
                itemsElementName.RemoveAt(index);
            }
            if (grace)
            {
                // A new grace object replaces the old one, so an earlier slash is lost unless
                // slash is true. With slash false, slashSpecified stays false and no slash
                // attribute is written.
                grace grace0 = new grace();
                if (slash)
                {
                    grace0.slash = yesno.yes;
                }
                // MusicXML puts grace before the other children of note, so it goes at index 0 in
                // both arrays. Example: [pitch, duration] becomes [grace, pitch, duration].
                items.Insert(0, grace0);
                itemsElementName.Insert(0, ItemsChoiceType1.grace);
            }
            Items = items.ToArray();
            ItemsElementName = itemsElementName.ToArray();
        }

        /// <summary>
        /// Sets measure="yes" or "no" on the rest of the note; a note that is no rest is left as it is.
        /// </summary>
        public void setRestMeasure(yesno measure)
        {
            rest rest0 = (rest)getItem(ItemsChoiceType1.rest);
            if (rest0 != null)
            {
                // Assigning through the setter raises measureSpecified, so even yesno.no is
                // written out as measure="no".
                rest0.measure = measure;
            }
        }

        /// <summary>
        /// A deep copy: the copy shares no pitch, notations or other part with this note.
        /// </summary>
        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }

        public object Copy()
        {
            return Clone();
        }
    }

    public class unpitched
    {
        [XmlElement("display-step")]
        public step displaystep { get; set; }

        [XmlElement("display-octave")]
        public string displayoctave { get; set; }

        [XmlIgnore]
        public int track { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object when
        /// reading, and declaring the second constructor would otherwise remove it.
        /// </summary>
        public unpitched()
        {
        }

        public unpitched(step displaystep, string displayoctave)
        {
            this.displaystep = displaystep;
            this.displayoctave = displayoctave;
        }
    }

    public class rest
    {
        [XmlAttribute("measure")]
        public yesno measure { get { return measureField; } set { measureField = value; measureSpecified = true; } }
        private yesno measureField;

        [XmlIgnore]
        public bool measureSpecified { get; set; }
    }

    public class grace
    {
        [XmlAttribute("slash")]
        public yesno slash { get { return slashField; } set { slashField = value; slashSpecified = true; } }
        private yesno slashField;

        [XmlIgnore]
        public bool slashSpecified { get; set; }
    }

    public class tie
    {
        [XmlAttribute("type")]
        public startstop type { get; set; }
    }

    public class instrument
    {
        [XmlAttribute("id")]
        public string id { get; set; }
    }

    public class notetype
    {
        [XmlText]
        public notetypevalue Value { get; set; }
    }

    public class accidental
    {
        /// <summary>
        /// Null until a value is set or read.
        /// </summary>
        [XmlText]
        public accidentalvalue Value { get { return valueField ?? accidentalvalue.sharp; } set { valueField = value; } }
        /// <summary>
        /// Nullable so that an unset accidental can be told apart from a real sharp. The getter
        /// reports sharp in both cases, and only isAccidentalValueNull shows the difference.
        /// </summary>
        private accidentalvalue? valueField;

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        public bool isAccidentalValueNull()
        {
            return !valueField.HasValue;
        }
    }

    public class timemodification : Clonable
    {
        /// <summary>
        /// Both counts stay text. For example, a triplet has 3 actual notes in the time of 2 normal
        /// ones.
        /// </summary>
        [XmlElement("actual-notes")]
        public string actualnotes { get; set; }

        [XmlElement("normal-notes")]
        public string normalnotes { get; set; }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }

    public class stem
    {
        [XmlText]
        public stemvalue Value { get; set; }
    }

    public class beam
    {
        [XmlText]
        public beamvalue Value { get; set; }

        /// <summary>
        /// number is the beam level as text, with 1 for the main beam.
        /// </summary>
        [XmlAttribute("number")]
        public string number { get; set; }

        /// <summary>
        /// startPoint and endPoint are layout points; XmlIgnore keeps them out of the file.
        /// </summary>
        [XmlIgnore]
        public PointF startPoint { get; set; }

        [XmlIgnore]
        public PointF endPoint { get; set; }
    }

    public class lyric
    {
        /// <summary>
        /// syllabic and text have distinct types, while any other child is caught as an XmlElement.
        /// ItemsElementName still names each entry at the same index.
        /// </summary>
        [XmlElement("syllabic", typeof(syllabic))]
        [XmlElement("text", typeof(textelementdata))]
        [XmlAnyElement]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType6[] ItemsElementName { get; set; }

        [XmlAttribute("number")]
        public string number { get; set; }

        [XmlAttribute("default-x"), DefaultValue(typeof(decimal), "0")]
        public decimal defaultx { get; set; }

        [XmlAttribute("default-y"), DefaultValue(typeof(decimal), "0")]
        public decimal defaulty { get; set; }

        [XmlIgnore]
        public int Staff { get; set; }

        [XmlIgnore]
        public short Track { get; set; }

        /// <summary>
        /// The text of the syllable ("" when none).
        /// </summary>
        public string getText()
        {
            // Every text entry is appended in order and every other entry is skipped. For example,
            // text items "Hal" and "le" give "Halle".
            string text = "";
            if (Items != null)
            {
                foreach (object item in Items)
                {
                    if (item is textelementdata)
                    {
                        text += ((textelementdata)item).Value;
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// The verse of the lyric, 1 when not given.
        /// </summary>
        public int getNumberInt()
        {
            return ModelHelper.toInt(number);
        }
    }

    public class textelementdata
    {
        [XmlText]
        public string Value { get; set; }
    }
}

namespace WelteRix.musicxmlUtilities
{
    public class pitch : Editable, Clonable
    {
        [XmlElement("step")]
        public step step { get; set; }

        /// <summary>
        /// alter is optional. The setter raises alterSpecified, so &lt;alter&gt;0&lt;/alter&gt; is
        /// written once a value is set. A pitch read without alter keeps the flag false, and
        /// isAlterNull then returns true.
        /// </summary>
        [XmlElement("alter")]
        public decimal alter { get { return alterField; } set { alterField = value; alterSpecified = true; } }
        private decimal alterField;

        [XmlIgnore]
        public bool alterSpecified { get; set; }

        [XmlElement("octave")]
        public string octave { get; set; }

        public bool isAlterNull()
        {
            return !alterSpecified;
        }

        public object Clone()
        {
            return ModelHelper.deepCopy(this);
        }
    }
}
