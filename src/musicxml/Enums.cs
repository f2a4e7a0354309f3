using System.Xml.Serialization;

namespace WelteRix
{
    /// <summary>
    /// MusicXML 3.0 value types, every value of the format so that reading a valid file never
    /// meets an unknown one (3.1 additions too where cheap). XmlEnum gives the text where the C#
    /// name differs; yesno.yes must stay 0 and nullVal (not a MusicXML value) stands for "not
    /// given". The ItemsChoiceType enums name the choice elements the code handles; any other
    /// element of a choice is kept as read (Item).
    /// </summary>
    public enum yesno
    {
        yes,
        no,
        nullVal,
    }

    public enum abovebelow
    {
        above,
        below,
    }

    public enum overunder
    {
        over,
        under,
    }

    public enum updown
    {
        up,
        down,
    }

    public enum topbottom
    {
        top,
        bottom,
    }

    public enum valign
    {
        top,
        middle,
        bottom,
        baseline,
    }

    public enum leftcenterright
    {
        left,
        center,
        right,
    }

    public enum rightleftmiddle
    {
        right,
        left,
        middle,
    }

    public enum backwardforward
    {
        backward,
        forward,
    }

    public enum startstop
    {
        start,
        stop,
    }

    public enum startstopcontinue
    {
        start,
        stop,
        @continue,
    }

    public enum startstopsingle
    {
        start,
        stop,
        single,
        unmeasured,
    }

    public enum startstopdiscontinue
    {
        start,
        stop,
        discontinue,
    }

    public enum startstopchangecontinue
    {
        start,
        stop,
        change,
        @continue,
    }

    public enum updownstopcontinue
    {
        up,
        down,
        stop,
        @continue,
    }

    public enum wedgetype
    {
        crescendo,
        diminuendo,
        stop,
        @continue,
    }

    public enum uprightinverted
    {
        upright,
        inverted,
    }

    public enum stemvalue
    {
        down,
        up,
        none,
        @double,
    }

    public enum beamvalue
    {
        begin,
        @continue,
        end,
        [XmlEnum("forward hook")]
        forwardhook,
        [XmlEnum("backward hook")]
        backwardhook,
    }

    public enum symbolsize
    {
        full,
        cue,
        large,
        [XmlEnum("grace-cue")]
        gracecue,
    }

    public enum timesymbol
    {
        common,
        cut,
        [XmlEnum("single-number")]
        singlenumber,
        note,
        [XmlEnum("dotted-note")]
        dottednote,
        normal,
    }

    public enum margintype
    {
        both,
        odd,
        even,
    }

    public enum groupsymbolvalue
    {
        none,
        brace,
        line,
        bracket,
        square,
    }

    public enum fontstyle
    {
        normal,
        italic,
    }

    public enum fontweight
    {
        normal,
        bold,
    }

    public enum syllabic
    {
        single,
        begin,
        end,
        middle,
    }

    public enum step
    {
        A,
        B,
        C,
        D,
        E,
        F,
        G,
    }

    public enum clefsign
    {
        G,
        F,
        C,
        percussion,
        TAB,
        jianpu,
        none,
    }

    public enum barstyle
    {
        regular,
        dotted,
        dashed,
        heavy,
        [XmlEnum("light-light")]
        lightlight,
        [XmlEnum("light-heavy")]
        lightheavy,
        [XmlEnum("heavy-light")]
        heavylight,
        [XmlEnum("heavy-heavy")]
        heavyheavy,
        tick,
        @short,
        none,
    }

    public enum notetypevalue
    {
        [XmlEnum("1024th")]
        Item1024th,
        [XmlEnum("512th")]
        Item512th,
        [XmlEnum("256th")]
        Item256th,
        [XmlEnum("128th")]
        Item128th,
        [XmlEnum("64th")]
        Item64th,
        [XmlEnum("32nd")]
        Item32nd,
        [XmlEnum("16th")]
        Item16th,
        eighth,
        quarter,
        half,
        whole,
        breve,
        @long,
        maxima,
    }

    public enum accidentalvalue
    {
        sharp,
        natural,
        flat,
        [XmlEnum("double-sharp")]
        doublesharp,
        [XmlEnum("sharp-sharp")]
        sharpsharp,
        [XmlEnum("flat-flat")]
        flatflat,
        [XmlEnum("natural-sharp")]
        naturalsharp,
        [XmlEnum("natural-flat")]
        naturalflat,
        [XmlEnum("quarter-flat")]
        quarterflat,
        [XmlEnum("quarter-sharp")]
        quartersharp,
        [XmlEnum("three-quarters-flat")]
        threequartersflat,
        [XmlEnum("three-quarters-sharp")]
        threequarterssharp,
        [XmlEnum("sharp-down")]
        sharpdown,
        [XmlEnum("sharp-up")]
        sharpup,
        [XmlEnum("natural-down")]
        naturaldown,
        [XmlEnum("natural-up")]
        naturalup,
        [XmlEnum("flat-down")]
        flatdown,
        [XmlEnum("flat-up")]
        flatup,
        [XmlEnum("double-sharp-down")]
        doublesharpdown,
        [XmlEnum("double-sharp-up")]
        doublesharpup,
        [XmlEnum("flat-flat-down")]
        flatflatdown,
        [XmlEnum("flat-flat-up")]
        flatflatup,
        [XmlEnum("arrow-down")]
        arrowdown,
        [XmlEnum("arrow-up")]
        arrowup,
        [XmlEnum("triple-sharp")]
        triplesharp,
        [XmlEnum("triple-flat")]
        tripleflat,
        [XmlEnum("slash-quarter-sharp")]
        slashquartersharp,
        [XmlEnum("slash-sharp")]
        slashsharp,
        [XmlEnum("slash-flat")]
        slashflat,
        [XmlEnum("double-slash-flat")]
        doubleslashflat,
        [XmlEnum("sharp-1")]
        sharp1,
        [XmlEnum("sharp-2")]
        sharp2,
        [XmlEnum("sharp-3")]
        sharp3,
        [XmlEnum("sharp-5")]
        sharp5,
        [XmlEnum("flat-1")]
        flat1,
        [XmlEnum("flat-2")]
        flat2,
        [XmlEnum("flat-3")]
        flat3,
        [XmlEnum("flat-4")]
        flat4,
        sori,
        koron,
        other,
    }

    /// <summary>encoding.ItemsElementName</summary>
    public enum ItemsChoiceType
    {
        software,
        /// <summary>
        /// Any other element of the choice, kept as read (an XmlElement in Items).
        /// </summary>
        [XmlEnum("##any:")]
        Item,
    }

    /// <summary>note.ItemsElementName</summary>
    public enum ItemsChoiceType1
    {
        chord,
        cue,
        duration,
        grace,
        pitch,
        rest,
        tie,
        unpitched,
    }

    /// <summary>ornaments.ItemsElementName</summary>
    public enum ItemsChoiceType2
    {
        [XmlEnum("trill-mark")]
        trillmark,
        turn,
        [XmlEnum("inverted-turn")]
        invertedturn,
        shake,
        [XmlEnum("wavy-line")]
        wavyline,
        mordent,
        [XmlEnum("inverted-mordent")]
        invertedmordent,
        tremolo,
        [XmlEnum("accidental-mark")]
        accidentalmark,
        /// <summary>
        /// Any other element of the choice, kept as read (an XmlElement in Items).
        /// </summary>
        [XmlEnum("##any:")]
        Item,
    }

    /// <summary>technical.ItemsElementName</summary>
    public enum ItemsChoiceType3
    {
        [XmlEnum("up-bow")]
        upbow,
        [XmlEnum("down-bow")]
        downbow,
        harmonic,
        fingering,
        [XmlEnum("double-tongue")]
        doubletongue,
        [XmlEnum("triple-tongue")]
        tripletongue,
        stopped,
        [XmlEnum("snap-pizzicato")]
        snappizzicato,
        fret,
        @string,
        bend,
        /// <summary>
        /// Any other element of the choice, kept as read (an XmlElement in Items).
        /// </summary>
        [XmlEnum("##any:")]
        Item,
    }

    /// <summary>articulations.ItemsElementName</summary>
    public enum ItemsChoiceType4
    {
        accent,
        [XmlEnum("strong-accent")]
        strongaccent,
        staccato,
        tenuto,
        [XmlEnum("detached-legato")]
        detachedlegato,
        staccatissimo,
        [XmlEnum("breath-mark")]
        breathmark,
        /// <summary>
        /// Any other element of the choice, kept as read (an XmlElement in Items).
        /// </summary>
        [XmlEnum("##any:")]
        Item,
    }

    /// <summary>dynamics.ItemsElementName</summary>
    public enum ItemsChoiceType5
    {
        p,
        pp,
        ppp,
        pppp,
        ppppp,
        pppppp,
        f,
        ff,
        fff,
        ffff,
        fffff,
        ffffff,
        mp,
        mf,
        sf,
        sfp,
        sfpp,
        fp,
        rf,
        rfz,
        sfz,
        sffz,
        fz,
        /// <summary>
        /// Any other element of the choice, kept as read (an XmlElement in Items).
        /// </summary>
        [XmlEnum("##any:")]
        Item,
    }

    /// <summary>lyric.ItemsElementName</summary>
    public enum ItemsChoiceType6
    {
        syllabic,
        text,
        /// <summary>
        /// Any other element of the choice, kept as read (an XmlElement in Items).
        /// </summary>
        [XmlEnum("##any:")]
        Item,
    }

    /// <summary>directiontype.ItemsElementName</summary>
    public enum ItemsChoiceType7
    {
        segno,
        words,
        coda,
        wedge,
        dynamics,
        [XmlEnum("octave-shift")]
        octaveshift,
        pedal,
        metronome,
        /// <summary>
        /// Any other element of the choice, kept as read (an XmlElement in Items).
        /// </summary>
        [XmlEnum("##any:")]
        Item,
    }

    /// <summary>key.ItemsElementName</summary>
    public enum ItemsChoiceType8
    {
        fifths,
        mode,
        /// <summary>
        /// Any other element of the choice, kept as read (an XmlElement in Items).
        /// </summary>
        [XmlEnum("##any:")]
        Item,
    }
}
