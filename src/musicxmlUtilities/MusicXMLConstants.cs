/*
 * Collects the fixed values the MusicXML code shares: exact attribute and element strings, the
 * DOCTYPE identifiers, numeric defaults for playback and page layout, two lookup tables built on
 * demand, and two ordered lists of note types and pitch steps. No instance state exists; every
 * member is const or static. C# copies const values into each calling assembly at compile time, so
 * after changing one, callers must be rebuilt to see the new value. Both get methods fill a
 * brand-new Dictionary on every call, so each caller owns its copy and pays the cost of filling
 * it. The index constants depend on the exact order of the note-type list at the end.
 */
using System;
using System.Collections.Generic;

namespace WelteRix.musicxmlUtilities
{
    /// <summary>
    /// Holds only const and static members, so callers never need an instance. Every value is
    /// reached through the type name, for example MusicXMLConstants.YES or
    /// MusicXMLConstants.getUnpitchedList().
    /// </summary>
    public class MusicXMLConstants
    {
        /// <summary>
        /// The exact text "hide/show", slash included. String comparison with == in C# is ordinal
        /// and case-sensitive, so any text matched against this must have the same spelling and
        /// case, with no surrounding spaces.
        /// </summary>
        public const string HIDE_SHOW_FIELD = "hide/show";
        /// <summary>
        /// The wideVibrato text contains the vibrato text as a substring. A caller that tests with
        /// Contains or EndsWith against vibrato would also match "wide vibrato", so compare whole
        /// strings or test the wider value first.
        /// </summary>
        public const string wideVibrato = "wide vibrato";
        public const string vibrato = "vibrato";
        /// <summary>
        /// Lowercase mode words. A mode read as "Major" or "MINOR" will not equal these under
        /// ordinal comparison unless it is lowercased first.
        /// </summary>
        public const string major = "major";
        public const string minor = "minor";
        /// <summary>
        /// The credit strings below are exact lowercase values. creditOpus is two words joined by
        /// one space, so text such as "opus_number", or one with a double space, will not match it.
        /// </summary>
        public const string creditTitle = "title";
        public const string creditSubTitle = "subtitle";
        public const string creditComposer = "composer";
        public const string creditArranger = "arranger";
        public const string creditLyricist = "lyricist";
        public const string creditOpus = "opus number";
        public const string creditRights = "rights";
        /// <summary>
        /// Only the single word "heavy" is given here. Any other bar style a caller meets needs its
        /// own literal, because no other bar-style constant exists in this class.
        /// </summary>
        public const string BarStyleHeavy = "heavy";
        /// <summary>
        /// Lowercase direction words "up" and "down". These are the only two direction values
        /// defined here, so a third value read from a file has no constant to compare against.
        /// </summary>
        public const string Up = "up";
        public const string Down = "down";
        /// <summary>
        /// YES and NO are the literal strings "yes" and "no", not C# booleans. Convert with a
        /// comparison such as value == YES; bool.Parse accepts "true" and "false" in any case, but
        /// not these words.
        /// </summary>
        public const string YES = "yes";
        public const string NO = "no";
        /// <summary>
        /// The public identifier names the MusicXML 3.0 partwise DTD, and the system identifier
        /// gives the location of the partwise DTD. A writer that puts both into a DOCTYPE declares
        /// a partwise score, so both strings describe the same document type and belong together.
        /// </summary>
        public const string publicId = "-//Recordare//DTD MusicXML 3.0 Partwise//EN";
        public const string systemID = "http://www.musicxml.org/dtds/partwise.dtd";

        /// <summary>
        /// defaultVolume is the double 100.0, while MAX_VOLUME below is the int 100. Comparing the
        /// two works through implicit int-to-double widening. Storing defaultVolume in an int field
        /// needs an explicit cast.
        /// </summary>
        public const double defaultVolume = 100.0;
        /// <summary>
        /// The four tremolo values rise by one from 1 to 4 in declaration order, so a caller can
        /// step between them arithmetically. A value outside 1..4 has no named constant here.
        /// </summary>
        public const int tremoloCorchea = 1;
        public const int tremoloSemicorchea = 2;
        public const int tremoloFusa = 3;
        public const int tremoloSemiFusa = 4;
        /// <summary>
        /// These are positions in musicXMLTypes, the list declared near the end of the class.
        /// Counting from 0: Item1024th is 0, Item512th 1, Item256th 2, Item128th 3, Item64th 4,
        /// Item32nd 5, Item16th 6, eighth 7, quarter 8 and half 9. So musicXMLTypes[index64] is
        /// Item64th, musicXMLTypes[index16] is Item16th and musicXMLTypes[indexHalf] is half.
        /// </summary>
        public const int index64 = 4;
        public const int index32 = 5;
        public const int index16 = 6;
        /// <summary>
        /// No constant names position 7 (eighth), so index16 and indexQuarter are two apart. That
        /// list is readonly only as a field; its contents can still change. Inserting or removing
        /// any entry before half would shift what these numbers point at without any compile error.
        /// </summary>
        public const int indexQuarter = 8;
        public const int indexHalf = 9;
        /// <summary>
        /// All three defaults are zero, in int and double form. A newly created int or double field
        /// already equals them, so nothing separates an untouched field from one set to the
        /// default.
        /// </summary>
        public const int defaultProgramNumber = 0;
        public const int defaultBank = 0;
        public const double defaultPan = 0.0;
        /// <summary>
        /// Both hold exactly the numbers in their names, 8 and 15. As const int values they can
        /// serve as case labels in a switch statement.
        /// </summary>
        public const int oct_8 = 8;
        public const int oct_15 = 15;

        /// <summary>
        /// Default page width and height as float constants. WIDTH_HEIGHT_FACTOR below is computed
        /// from them, so the three must stay consistent.
        /// </summary>
        public const float DEFAULT_PAGE_WIDTH = 1233.87f;
        public const float DEFAULT_PAGE_HEIGHT = 1596.77f;
        /// <summary>
        /// Width divided by height: 1233.87 / 1596.77 is about 0.7727, evaluated in float at
        /// compile time. Multiplying a height by it gives the matching width; for example, 1596.77
        /// × 0.7727 is about 1233.87. Because the value is const, editing either page dimension
        /// updates it on the next build.
        /// </summary>
        public const float WIDTH_HEIGHT_FACTOR = DEFAULT_PAGE_WIDTH / DEFAULT_PAGE_HEIGHT;
        public const float DEFAULT_TITLE_X = 595.44f;
        /// <summary>
        /// Written as the integer literal 85, which C# converts implicitly to float. The other
        /// whole-number coordinates below, such as 140, 1000 and 100, work the same way.
        /// </summary>
        public const float DEFAULT_TITLE_Y = 85;
        public const int DEFAULT_TITLE_FONT_SIZE = 24;

        /// <summary>
        /// Subtitle, composer and poet all use y = 140. Their x values are 595.276, 1000 and 100,
        /// so by default they share one y position and differ only horizontally.
        /// </summary>
        public const float DEFAULT_SUBTITLE_X = 595.276f;
        public const float DEFAULT_SUBTITLE_Y = 140;
        public const int DEFAULT_SUBTITLE_FONT_SIZE = 14;

        /// <summary>
        /// An x of 1000 is less than 1173.87, which is DEFAULT_PAGE_WIDTH minus
        /// DEFAULT_RIGHT_MARGIN, so it falls inside that bound on the default page. It does not
        /// adjust if the page width changes.
        /// </summary>
        public const float DEFAULT_COMPOSER_X = 1000;
        public const float DEFAULT_COMPOSER_Y = 140;
        public const int DEFAULT_COMPOSER_FONT_SIZE = 12;

        /// <summary>
        /// An x of 100 is 20 units beyond DEFAULT_LEFT_MARGIN (80). It is fixed and does not follow
        /// the margin if that margin is changed.
        /// </summary>
        public const float DEFAULT_POET_X = 100;
        public const float DEFAULT_POET_Y = 140;
        public const int DEFAULT_POET_FONT_SIZE = 12;

        public const float DEFAULT_COPYRIGHT_X = 595.276f;
        public const float DEFAULT_COPYRIGHT_Y = 40.386f;
        public const int DEFAULT_COPYRIGHT_FONT_SIZE = 14;

        /// <summary>
        /// The margins are double, while the credit positions above are float. An expression mixing
        /// them becomes double and needs a cast to go back to float. Left plus right is 140,
        /// leaving 1093.87 of the default page width; top plus bottom is 210, leaving 1386.77 of
        /// its height.
        /// </summary>
        public const double DEFAULT_LEFT_MARGIN = 80.0;
        public const double DEFAULT_RIGHT_MARGIN = 60.0;
        public const double DEFAULT_TOP_MARGIN = 85.0;
        public const double DEFAULT_BOTTOM_MARGIN = 125.0;
        /// <summary>
        /// DEFAULT_START_LEFT_MARGIN (110) is 30 more than DEFAULT_LEFT_MARGIN. Together with
        /// MAXIMUM_START_LEFT_MARGIN (300), it gives a span of 110 to 300 for that start value.
        /// </summary>
        public const double DEFAULT_START_LEFT_MARGIN = 110.0;
        public const double MAXIMUM_START_LEFT_MARGIN = 300.0;
        /// <summary>
        /// DEFAULT_TOP_SYSTEM_DISTANCE (265) is 65 more than
        /// DEFAULT_NORMAL_PAGE_TOP_SYSTEM_DISTANCE (200), and both differ from the 116 of
        /// DEFAULT_SYSTEM_DISTANCE. They are separate constants, so changing one leaves the others
        /// as they are.
        /// </summary>
        public const double DEFAULT_TOP_SYSTEM_DISTANCE = 265.0;
        public const double DEFAULT_NORMAL_PAGE_TOP_SYSTEM_DISTANCE = 200.0;
        public const double DEFAULT_SYSTEM_DISTANCE = 116.0;
        /// <summary>
        /// STAFF_DISTANCE (65) is 51 less than DEFAULT_SYSTEM_DISTANCE (116). Unlike its neighbours
        /// it has no DEFAULT_ prefix, but it is just as fixed a const value.
        /// </summary>
        public const double STAFF_DISTANCE = 65.0;

        /// <summary>
        /// Upper bounds stored as int. MAX_VOLUME equals defaultVolume, so the default already sits
        /// at the top of that range. MAX_PAN is 180 against a defaultPan of 0.0. No minimum is
        /// declared here for either value.
        /// </summary>
        public const int MAX_VOLUME = 100;
        public const int MAX_PAN = 180;



        /// <summary>
        /// Builds a new table from text keys to integers on each call. The keys are lowercase
        /// dotted names of the form family.instrument with optional further parts, in thirteen
        /// families from brass to wood, 885 entries in all. Nothing is cached, so a caller that
        /// looks up often should keep the returned dictionary rather than call this in a loop. Each
        /// returned copy can be changed freely without affecting other callers.
        /// </summary>
        public static Dictionary<String, int> getVirtualInstrumentsList()
        {
            // Uses the default string comparer, so lookups are ordinal and case-sensitive;
            // "Brass.Trumpet", or a key with surrounding spaces, misses. The indexer then throws
            // KeyNotFoundException, while TryGetValue returns false and leaves the out value at 0.
            Dictionary<string, int> vis = new Dictionary<string, int>();
            // Dictionary.Add throws ArgumentException on a repeated key, so a duplicate name added
            // anywhere below makes every call to this method fail. Check that a new name is absent
            // before adding it. The brass entries take values from 57 to 63; for example,
            // "brass.trumpet" gives 57 and "brass.trombone" gives 58.
            vis.Add("brass.alphorn", 61);
            vis.Add("brass.alto-horn", 61);
            vis.Add("brass.baritone-horn", 61);
            vis.Add("brass.bugle", 59);
            vis.Add("brass.bugle.alto", 59);
            vis.Add("brass.bugle.baritone", 59);
            vis.Add("brass.bugle.contrabass", 59);
            vis.Add("brass.bugle.euphonium-bugle", 59);
            vis.Add("brass.bugle.mellophone-bugle", 59);
            vis.Add("brass.bugle.soprano", 59);
            vis.Add("brass.cimbasso", 59);
            vis.Add("brass.conch-shell", 61);
            vis.Add("brass.cornet", 57);
            vis.Add("brass.cornet.soprano", 57);
            vis.Add("brass.cornett", 57);
            vis.Add("brass.cornett.tenor", 57);
            vis.Add("brass.cornettino", 57);
            vis.Add("brass.didgeridoo", 58);
            vis.Add("brass.euphonium", 59);
            vis.Add("brass.fiscorn", 57);
            vis.Add("brass.flugelhorn", 57);
            vis.Add("brass.french-horn", 61);
            // "brass.group" (62) and "brass.group.synth" (63) are the highest brass values. Every
            // other brass key uses 57, 58, 59 or 61.
            vis.Add("brass.group", 62);
            vis.Add("brass.group.synth", 63);
            vis.Add("brass.helicon", 59);
            vis.Add("brass.horagai", 61);
            vis.Add("brass.kuhlohorn", 57);
            vis.Add("brass.mellophone", 61);
            vis.Add("brass.natural-horn", 61);
            vis.Add("brass.ophicleide", 57);
            vis.Add("brass.posthorn", 61);
            vis.Add("brass.rag-dung", 57);
            vis.Add("brass.sackbutt", 57);
            vis.Add("brass.sackbutt.alto", 58);
            vis.Add("brass.sackbutt.bass", 58);
            vis.Add("brass.sackbutt.tenor", 58);
            vis.Add("brass.saxhorn", 61);
            vis.Add("brass.serpent", 57);
            vis.Add("brass.shofar", 61);
            vis.Add("brass.sousaphone", 59);
            vis.Add("brass.trombone", 58);
            vis.Add("brass.trombone.alto", 58);
            vis.Add("brass.trombone.bass", 58);
            vis.Add("brass.trombone.contrabass", 58);
            vis.Add("brass.trombone.tenor", 58);
            vis.Add("brass.trumpet", 57);
            vis.Add("brass.trumpet.baroque", 57);
            vis.Add("brass.trumpet.bass", 57);
            vis.Add("brass.trumpet.bflat", 57);
            vis.Add("brass.trumpet.c", 57);
            vis.Add("brass.trumpet.d", 57);
            vis.Add("brass.trumpet.piccolo", 57);
            vis.Add("brass.trumpet.pocket", 57);
            vis.Add("brass.trumpet.slide", 57);
            vis.Add("brass.trumpet.tenor", 57);
            vis.Add("brass.tuba", 59);
            vis.Add("brass.tuba.bass", 59);
            vis.Add("brass.tuba.subcontrabass", 59);
            vis.Add("brass.vienna-horn", 61);
            vis.Add("brass.vuvuzela", 57);
            vis.Add("brass.wagner-tuba", 57);
            // Every drum value is either 1 or 128. A variant does not inherit its parent's value:
            // "drum.snare-drum" gives 128 but "drum.snare-drum.electric" gives 1, and "drum.tabla"
            // gives 128 but "drum.tabla.bayan" gives 1. Callers must therefore look up the exact
            // key rather than trim suffixes to find a parent entry.
            vis.Add("drum.apentemma", 1);
            vis.Add("drum.ashiko", 1);
            vis.Add("drum.atabaque", 1);
            vis.Add("drum.atoke", 1);
            vis.Add("drum.atsimevu", 1);
            vis.Add("drum.axatse", 1);
            vis.Add("drum.bass-drum", 128);
            vis.Add("drum.bata", 1);
            vis.Add("drum.bata.itotele", 1);
            vis.Add("drum.bata.iya", 1);
            vis.Add("drum.bata.okonkolo", 1);
            vis.Add("drum.bendir", 1);
            vis.Add("drum.bodhran", 1);
            vis.Add("drum.bombo", 1);
            vis.Add("drum.bongo", 128);
            vis.Add("drum.bougarabou", 1);
            vis.Add("drum.buffalo-drum", 1);
            vis.Add("drum.cajon", 1);
            vis.Add("drum.chenda", 1);
            vis.Add("drum.chu-daiko", 1);
            vis.Add("drum.conga", 128);
            vis.Add("drum.cuica", 128);
            vis.Add("drum.dabakan", 1);
            vis.Add("drum.daff", 1);
            vis.Add("drum.dafli", 1);
            vis.Add("drum.daibyosi", 1);
            vis.Add("drum.damroo", 1);
            vis.Add("drum.darabuka", 1);
            vis.Add("drum.def", 1);
            vis.Add("drum.dhol", 1);
            vis.Add("drum.dholak", 1);
            vis.Add("drum.djembe", 1);
            vis.Add("drum.doira", 1);
            vis.Add("drum.dondo", 1);
            vis.Add("drum.doun-doun-ba", 1);
            vis.Add("drum.duff", 1);
            vis.Add("drum.dumbek", 1);
            vis.Add("drum.fontomfrom", 1);
            vis.Add("drum.frame-drum", 128);
            vis.Add("drum.frame-drum.arabian", 1);
            vis.Add("drum.geduk", 1);
            vis.Add("drum.ghatam", 1);
            vis.Add("drum.gome", 1);
            // "drum.group" gives 1, while "drum.group.chinese" and "drum.group.set" both give 128.
            // This is another case where a longer key differs from its shorter parent.
            vis.Add("drum.group", 1);
            vis.Add("drum.group.chinese", 128);
            vis.Add("drum.group.ewe", 1);
            vis.Add("drum.group.indian", 1);
            vis.Add("drum.group.set", 128);
            vis.Add("drum.hand-drum", 1);
            vis.Add("drum.hira-daiko", 1);
            vis.Add("drum.ibo", 1);
            vis.Add("drum.igihumurizo", 1);
            vis.Add("drum.inyahura", 1);
            vis.Add("drum.ishakwe", 1);
            vis.Add("drum.jang-gu", 1);
            vis.Add("drum.kagan", 1);
            vis.Add("drum.kakko", 1);
            vis.Add("drum.kanjira", 1);
            vis.Add("drum.kendhang", 1);
            vis.Add("drum.kendhang.ageng", 1);
            vis.Add("drum.kendhang.ciblon", 1);
            vis.Add("drum.kenkeni", 1);
            vis.Add("drum.khol", 1);
            vis.Add("drum.kick-drum", 1);
            vis.Add("drum.kidi", 1);
            vis.Add("drum.ko-daiko", 1);
            vis.Add("drum.kpanlogo", 1);
            vis.Add("drum.kudum", 1);
            vis.Add("drum.lambeg", 1);
            vis.Add("drum.lion-drum", 1);
            vis.Add("drum.log-drum", 1);
            vis.Add("drum.log-drum.african", 1);
            vis.Add("drum.log-drum.native", 1);
            vis.Add("drum.log-drum.nigerian", 1);
            vis.Add("drum.madal", 1);
            vis.Add("drum.maddale", 1);
            vis.Add("drum.mridangam", 1);
            vis.Add("drum.naal", 1);
            vis.Add("drum.nagado-daiko", 1);
            vis.Add("drum.nagara", 1);
            vis.Add("drum.naqara", 1);
            vis.Add("drum.o-daiko", 1);
            vis.Add("drum.okawa", 1);
            vis.Add("drum.okedo-daiko", 1);
            vis.Add("drum.pahu-hula", 1);
            vis.Add("drum.pakhawaj", 1);
            vis.Add("drum.pandeiro", 1);
            vis.Add("drum.pandero", 1);
            vis.Add("drum.powwow", 1);
            vis.Add("drum.pueblo", 1);
            vis.Add("drum.repinique", 1);
            vis.Add("drum.riq", 1);
            vis.Add("drum.rototom", 128);
            vis.Add("drum.sabar", 1);
            vis.Add("drum.sakara", 1);
            vis.Add("drum.sampho", 1);
            vis.Add("drum.sangban", 1);
            vis.Add("drum.shime-daiko", 1);
            vis.Add("drum.slit-drum", 128);
            vis.Add("drum.slit-drum.krin", 1);
            vis.Add("drum.snare-drum", 128);
            vis.Add("drum.snare-drum.electric", 1);
            vis.Add("drum.sogo", 1);
            vis.Add("drum.surdo", 1);
            vis.Add("drum.tabla", 128);
            vis.Add("drum.tabla.bayan", 1);
            vis.Add("drum.tabla.dayan", 1);
            vis.Add("drum.taiko", 1);
            vis.Add("drum.talking", 1);
            vis.Add("drum.tama", 1);
            vis.Add("drum.tamborita", 1);
            vis.Add("drum.tambourine", 128);
            vis.Add("drum.tamte", 1);
            vis.Add("drum.tangku", 1);
            vis.Add("drum.tan-tan", 1);
            vis.Add("drum.taphon", 1);
            vis.Add("drum.tar", 1);
            vis.Add("drum.tasha", 1);
            vis.Add("drum.tenor-drum", 128);
            vis.Add("drum.teponaxtli", 1);
            vis.Add("drum.thavil", 1);
            vis.Add("drum.the-box", 1);
            vis.Add("drum.timbale", 128);
            vis.Add("drum.timpani", 128);
            vis.Add("drum.tinaja", 1);
            vis.Add("drum.toere", 1);
            vis.Add("drum.tombak", 1);
            vis.Add("drum.tom-tom", 128);
            vis.Add("drum.tom-tom.synth", 128);
            vis.Add("drum.tsuzumi", 1);
            vis.Add("drum.tumbak", 1);
            vis.Add("drum.uchiwa-daiko", 1);
            vis.Add("drum.udaku", 1);
            vis.Add("drum.udu", 1);
            vis.Add("drum.zarb", 1);
            // Every effect entry, from "effect.aeolian-harp" through "effect.wind", maps to 128.
            vis.Add("effect.aeolian-harp", 128);
            vis.Add("effect.air-horn", 128);
            vis.Add("effect.applause", 128);
            vis.Add("effect.bass-string-slap", 128);
            vis.Add("effect.bird", 128);
            vis.Add("effect.bird.nightingale", 128);
            vis.Add("effect.bird.tweet", 128);
            vis.Add("effect.breath", 128);
            vis.Add("effect.bubble", 128);
            vis.Add("effect.bullroarer", 128);
            vis.Add("effect.burst", 128);
            vis.Add("effect.car", 128);
            vis.Add("effect.car.crash", 128);
            vis.Add("effect.car.engine", 128);
            vis.Add("effect.car.pass", 128);
            vis.Add("effect.car.stop", 128);
            vis.Add("effect.crickets", 128);
            vis.Add("effect.dog", 128);
            vis.Add("effect.door.creak", 128);
            vis.Add("effect.door.slam", 128);
            vis.Add("effect.explosion", 128);
            vis.Add("effect.flute-key-click", 128);
            vis.Add("effect.footsteps", 128);
            vis.Add("effect.frogs", 128);
            vis.Add("effect.guitar-cutting", 128);
            vis.Add("effect.guitar-fret", 128);
            vis.Add("effect.gunshot", 128);
            vis.Add("effect.hand-clap", 128);
            vis.Add("effect.heartbeat", 128);
            vis.Add("effect.helicopter", 128);
            vis.Add("effect.high-q", 128);
            vis.Add("effect.horse-gallop", 128);
            vis.Add("effect.jet-plane", 128);
            vis.Add("effect.laser-gun", 128);
            vis.Add("effect.laugh", 128);
            vis.Add("effect.lions-roar", 128);
            vis.Add("effect.machine-gun", 128);
            vis.Add("effect.marching-machine", 128);
            vis.Add("effect.metronome-bell", 128);
            vis.Add("effect.metronome-click", 128);
            vis.Add("effect.pat", 128);
            vis.Add("effect.punch", 128);
            vis.Add("effect.rain", 128);
            vis.Add("effect.scratch", 128);
            vis.Add("effect.scream", 128);
            vis.Add("effect.seashore", 128);
            vis.Add("effect.siren", 128);
            vis.Add("effect.slap", 128);
            vis.Add("effect.snap", 128);
            vis.Add("effect.stamp", 128);
            vis.Add("effect.starship", 128);
            vis.Add("effect.stream", 128);
            vis.Add("effect.telephone-ring", 128);
            vis.Add("effect.thunder", 128);
            vis.Add("effect.train", 128);
            vis.Add("effect.trash-can", 128);
            vis.Add("effect.whip", 128);
            vis.Add("effect.whistle", 128);
            vis.Add("effect.whistle.mouth-siren", 128);
            vis.Add("effect.whistle.police", 128);
            vis.Add("effect.whistle.slide", 128);
            vis.Add("effect.whistle.train", 128);
            vis.Add("effect.wind", 128);
            // Keyboard values vary more than other families. Within the piano keys alone, plain,
            // grand, prepared, toy and upright give 1, electric gives 5 and honky-tonk gives 4,
            // and "keyboard.fortepiano" also gives 1.
            vis.Add("keyboard.accordion", 22);
            vis.Add("keyboard.bandoneon", 24);
            vis.Add("keyboard.celesta", 9);
            vis.Add("keyboard.clavichord", 8);
            vis.Add("keyboard.clavichord.synth", 8);
            vis.Add("keyboard.concertina", 22);
            vis.Add("keyboard.fortepiano", 1);
            vis.Add("keyboard.harmonium", 21);
            vis.Add("keyboard.harpsichord", 7);
            vis.Add("keyboard.ondes-martenot", 80);
            // Plain "keyboard.organ" gives 20, the same as "keyboard.organ.pipe". The drawbar,
            // percussive, rotary and reed variants give 17, 18, 19 and 21.
            vis.Add("keyboard.organ", 20);
            vis.Add("keyboard.organ.drawbar", 17);
            vis.Add("keyboard.organ.percussive", 18);
            vis.Add("keyboard.organ.pipe", 20);
            vis.Add("keyboard.organ.reed", 21);
            vis.Add("keyboard.organ.rotary", 19);
            vis.Add("keyboard.piano", 1);
            vis.Add("keyboard.piano.electric", 5);
            vis.Add("keyboard.piano.grand", 1);
            vis.Add("keyboard.piano.honky-tonk", 4);
            vis.Add("keyboard.piano.prepared", 1);
            vis.Add("keyboard.piano.toy", 1);
            vis.Add("keyboard.piano.upright", 1);
            vis.Add("keyboard.virginal", 7);
            // Every metal entry maps to 128 except "metal.anvil", which maps to 49.
            vis.Add("metal.adodo", 128);
            vis.Add("metal.anvil", 49);
            vis.Add("metal.babendil", 128);
            vis.Add("metal.bells.agogo", 128);
            vis.Add("metal.bells.almglocken", 128);
            vis.Add("metal.bells.bell-plate", 128);
            vis.Add("metal.bells.bell-tree", 128);
            vis.Add("metal.bells.carillon", 128);
            vis.Add("metal.bells.chimes", 128);
            vis.Add("metal.bells.chimta", 128);
            vis.Add("metal.bells.chippli", 128);
            vis.Add("metal.bells.church", 128);
            vis.Add("metal.bells.cowbell", 128);
            vis.Add("metal.bells.dawuro", 128);
            vis.Add("metal.bells.gankokwe", 128);
            vis.Add("metal.bells.ghungroo", 128);
            vis.Add("metal.bells.hatheli", 128);
            vis.Add("metal.bells.jingle-bell", 128);
            vis.Add("metal.bells.khartal", 128);
            vis.Add("metal.bells.mark-tree", 128);
            vis.Add("metal.bells.sistrum", 128);
            vis.Add("metal.bells.sleigh-bells", 128);
            vis.Add("metal.bells.temple", 128);
            vis.Add("metal.bells.tibetan", 128);
            vis.Add("metal.bells.tinklebell", 128);
            vis.Add("metal.bells.trychel", 128);
            vis.Add("metal.bells.wind-chimes", 128);
            vis.Add("metal.bells.zills", 128);
            vis.Add("metal.berimbau", 128);
            vis.Add("metal.brake-drums", 128);
            vis.Add("metal.crotales", 128);
            vis.Add("metal.cymbal.bo", 128);
            vis.Add("metal.cymbal.ceng-ceng", 128);
            vis.Add("metal.cymbal.chabara", 128);
            vis.Add("metal.cymbal.chinese", 128);
            vis.Add("metal.cymbal.ching", 128);
            vis.Add("metal.cymbal.clash", 128);
            vis.Add("metal.cymbal.crash", 128);
            vis.Add("metal.cymbal.finger", 128);
            vis.Add("metal.cymbal.hand", 128);
            vis.Add("metal.cymbal.kesi", 128);
            vis.Add("metal.cymbal.manjeera", 128);
            vis.Add("metal.cymbal.reverse", 128);
            vis.Add("metal.cymbal.ride", 128);
            vis.Add("metal.cymbal.sizzle", 128);
            vis.Add("metal.cymbal.splash", 128);
            vis.Add("metal.cymbal.suspended", 128);
            vis.Add("metal.cymbal.tebyoshi", 128);
            vis.Add("metal.cymbal.tibetan", 128);
            vis.Add("metal.cymbal.tingsha", 128);
            vis.Add("metal.flexatone", 128);
            vis.Add("metal.gong", 128);
            vis.Add("metal.gong.ageng", 128);
            vis.Add("metal.gong.agung", 128);
            vis.Add("metal.gong.chanchiki", 128);
            vis.Add("metal.gong.chinese", 128);
            vis.Add("metal.gong.gandingan", 128);
            vis.Add("metal.gong.kempul", 128);
            vis.Add("metal.gong.kempyang", 128);
            vis.Add("metal.gong.ketuk", 128);
            vis.Add("metal.gong.kkwenggwari", 128);
            vis.Add("metal.gong.luo", 128);
            vis.Add("metal.gong.singing", 128);
            vis.Add("metal.gong.thai", 128);
            vis.Add("metal.guira", 128);
            vis.Add("metal.hang", 128);
            vis.Add("metal.hi-hat", 128);
            vis.Add("metal.jaw-harp", 128);
            vis.Add("metal.kengong", 128);
            vis.Add("metal.murchang", 128);
            vis.Add("metal.musical-saw", 128);
            vis.Add("metal.singing-bowl", 128);
            vis.Add("metal.spoons", 128);
            vis.Add("metal.steel-drums", 128);
            vis.Add("metal.tamtam", 128);
            vis.Add("metal.thundersheet", 128);
            vis.Add("metal.triangle", 128);
            vis.Add("metal.washboard", 128);
            // Every pitched-percussion entry, from "pitched-percussion.angklung" through
            // "pitched-percussion.yangqin", maps to 128.
            vis.Add("pitched-percussion.angklung", 128);
            vis.Add("pitched-percussion.balafon", 128);
            vis.Add("pitched-percussion.bell-lyre", 128);
            vis.Add("pitched-percussion.bells", 128);
            vis.Add("pitched-percussion.bianqing", 128);
            vis.Add("pitched-percussion.bianzhong", 128);
            vis.Add("pitched-percussion.bonang", 128);
            vis.Add("pitched-percussion.cimbalom", 128);
            vis.Add("pitched-percussion.crystal-glasses", 128);
            vis.Add("pitched-percussion.dan-tam-thap-luc", 128);
            vis.Add("pitched-percussion.fangxiang", 128);
            vis.Add("pitched-percussion.gandingan-a-kayo", 128);
            vis.Add("pitched-percussion.gangsa", 128);
            vis.Add("pitched-percussion.gender", 128);
            vis.Add("pitched-percussion.giying", 128);
            vis.Add("pitched-percussion.glass-harmonica", 128);
            vis.Add("pitched-percussion.glockenspiel", 128);
            vis.Add("pitched-percussion.glockenspiel.alto", 128);
            vis.Add("pitched-percussion.glockenspiel.soprano", 128);
            vis.Add("pitched-percussion.gyil", 128);
            vis.Add("pitched-percussion.hammer-dulcimer", 128);
            vis.Add("pitched-percussion.handbells", 128);
            vis.Add("pitched-percussion.kalimba", 128);
            vis.Add("pitched-percussion.kantil", 128);
            vis.Add("pitched-percussion.khim", 128);
            vis.Add("pitched-percussion.kulintang", 128);
            vis.Add("pitched-percussion.kulintang-a-kayo", 128);
            vis.Add("pitched-percussion.kulintang-a-tiniok", 128);
            vis.Add("pitched-percussion.likembe", 128);
            vis.Add("pitched-percussion.luntang", 128);
            vis.Add("pitched-percussion.marimba", 128);
            vis.Add("pitched-percussion.marimba.bass", 128);
            vis.Add("pitched-percussion.mbira", 128);
            vis.Add("pitched-percussion.mbira.array", 128);
            vis.Add("pitched-percussion.metallophone", 128);
            vis.Add("pitched-percussion.metallophone.alto", 128);
            vis.Add("pitched-percussion.metallophone.bass", 128);
            vis.Add("pitched-percussion.metallophone.soprano", 128);
            vis.Add("pitched-percussion.music-box", 128);
            vis.Add("pitched-percussion.pelog-panerus", 128);
            vis.Add("pitched-percussion.pemade", 128);
            vis.Add("pitched-percussion.penyacah", 128);
            vis.Add("pitched-percussion.ranat.ek", 128);
            vis.Add("pitched-percussion.ranat.ek-lek", 128);
            vis.Add("pitched-percussion.ranat.thum", 128);
            vis.Add("pitched-percussion.ranat.thum-lek", 128);
            vis.Add("pitched-percussion.reyong", 128);
            vis.Add("pitched-percussion.sanza", 128);
            vis.Add("pitched-percussion.saron-barung", 128);
            vis.Add("pitched-percussion.saron-demong", 128);
            vis.Add("pitched-percussion.saron-panerus", 128);
            vis.Add("pitched-percussion.slendro-panerus", 128);
            vis.Add("pitched-percussion.slentem", 128);
            vis.Add("pitched-percussion.tsymbaly", 128);
            vis.Add("pitched-percussion.tubes", 128);
            vis.Add("pitched-percussion.tubular-bells", 128);
            vis.Add("pitched-percussion.vibraphone", 128);
            vis.Add("pitched-percussion.xylophone", 128);
            vis.Add("pitched-percussion.xylophone.alto", 128);
            vis.Add("pitched-percussion.xylophone.bass", 128);
            vis.Add("pitched-percussion.xylophone.soprano", 128);
            vis.Add("pitched-percussion.xylorimba", 128);
            vis.Add("pitched-percussion.yangqin", 128);
            // Most pluck entries use 25 or 26, with sub-families set apart. For example,
            // "pluck.guitar" gives 25, "pluck.guitar.acoustic" gives 26 and
            // "pluck.guitar.electric" gives 28, and the balalaika keys all give 108.
            vis.Add("pluck.archlute", 26);
            vis.Add("pluck.autoharp", 26);
            vis.Add("pluck.baglama", 26);
            vis.Add("pluck.bajo", 26);
            vis.Add("pluck.balalaika", 108);
            vis.Add("pluck.balalaika.alto", 108);
            vis.Add("pluck.balalaika.bass", 108);
            vis.Add("pluck.balalaika.contrabass", 108);
            vis.Add("pluck.balalaika.piccolo", 108);
            vis.Add("pluck.balalaika.prima", 108);
            vis.Add("pluck.balalaika.secunda", 108);
            vis.Add("pluck.bandola", 108);
            vis.Add("pluck.bandura", 108);
            vis.Add("pluck.bandurria", 108);
            vis.Add("pluck.banjo", 106);
            vis.Add("pluck.banjo.tenor", 106);
            vis.Add("pluck.banjolele", 106);
            vis.Add("pluck.barbat", 106);
            // The bass keys split three ways: acoustic and bolon give 33, electric, fretless and
            // guitarron give 34, and synth, synth.lead, washtub and whamola give 39.
            vis.Add("pluck.bass.acoustic", 33);
            vis.Add("pluck.bass.bolon", 33);
            vis.Add("pluck.bass.electric", 34);
            vis.Add("pluck.bass.fretless", 34);
            vis.Add("pluck.bass.guitarron", 34);
            vis.Add("pluck.bass.synth", 39);
            vis.Add("pluck.bass.synth.lead", 39);
            vis.Add("pluck.bass.washtub", 39);
            vis.Add("pluck.bass.whamola", 39);
            vis.Add("pluck.begena", 39);
            vis.Add("pluck.biwa", 39);
            vis.Add("pluck.bordonua", 39);
            vis.Add("pluck.bouzouki", 25);
            vis.Add("pluck.bouzouki.irish", 25);
            vis.Add("pluck.celtic-harp", 25);
            vis.Add("pluck.charango", 25);
            vis.Add("pluck.chitarra-battente", 25);
            vis.Add("pluck.cithara", 25);
            vis.Add("pluck.cittern", 25);
            vis.Add("pluck.cuatro", 25);
            vis.Add("pluck.dan-bau", 25);
            vis.Add("pluck.dan-nguyet", 25);
            vis.Add("pluck.dan-tranh", 25);
            vis.Add("pluck.dan-ty-ba", 25);
            vis.Add("pluck.diddley-bow", 25);
            vis.Add("pluck.domra", 25);
            vis.Add("pluck.domu", 25);
            vis.Add("pluck.dulcimer", 25);
            vis.Add("pluck.dutar", 25);
            vis.Add("pluck.duxianqin", 25);
            vis.Add("pluck.ektara", 25);
            vis.Add("pluck.geomungo", 25);
            vis.Add("pluck.gottuvadhyam", 25);
            vis.Add("pluck.guitar", 25);
            vis.Add("pluck.guitar.acoustic", 26);
            vis.Add("pluck.guitar.electric", 28);
            vis.Add("pluck.guitar.nylon-string", 25);
            vis.Add("pluck.guitar.pedal-steel", 26);
            vis.Add("pluck.guitar.portuguese", 26);
            vis.Add("pluck.guitar.requinto", 26);
            vis.Add("pluck.guitar.resonator", 26);
            vis.Add("pluck.guitar.steel-string", 26);
            vis.Add("pluck.guitjo", 26);
            vis.Add("pluck.guitjo.double-neck", 26);
            vis.Add("pluck.guqin", 26);
            vis.Add("pluck.guzheng", 26);
            vis.Add("pluck.guzheng.choazhou", 26);
            vis.Add("pluck.harp", 47);
            vis.Add("pluck.harp-guitar", 47);
            vis.Add("pluck.huapanguera", 47);
            vis.Add("pluck.jarana-huasteca", 47);
            vis.Add("pluck.jarana-jarocha", 47);
            vis.Add("pluck.jarana-jarocha.mosquito", 47);
            vis.Add("pluck.jarana-jarocha.primera", 47);
            vis.Add("pluck.jarana-jarocha.segunda", 47);
            vis.Add("pluck.jarana-jarocha.tercera", 47);
            vis.Add("pluck.kabosy", 47);
            vis.Add("pluck.kantele", 47);
            vis.Add("pluck.kanun", 47);
            vis.Add("pluck.kayagum", 47);
            vis.Add("pluck.kobza", 47);
            vis.Add("pluck.komuz", 47);
            vis.Add("pluck.kora", 47);
            vis.Add("pluck.koto", 108);
            vis.Add("pluck.kutiyapi", 108);
            vis.Add("pluck.langeleik", 108);
            vis.Add("pluck.laud", 108);
            vis.Add("pluck.lute", 26);
            vis.Add("pluck.lyre", 26);
            vis.Add("pluck.mandobass", 26);
            vis.Add("pluck.mandocello", 25);
            vis.Add("pluck.mandola", 25);
            vis.Add("pluck.mandolin", 25);
            vis.Add("pluck.mandolin.octave", 25);
            vis.Add("pluck.mandora", 25);
            vis.Add("pluck.mandore", 25);
            vis.Add("pluck.marovany", 25);
            vis.Add("pluck.musical-bow", 25);
            vis.Add("pluck.ngoni", 25);
            vis.Add("pluck.oud", 25);
            vis.Add("pluck.pipa", 25);
            vis.Add("pluck.psaltery", 25);
            vis.Add("pluck.ruan", 25);
            vis.Add("pluck.sallaneh", 25);
            vis.Add("pluck.sanshin", 25);
            vis.Add("pluck.santoor", 25);
            vis.Add("pluck.sanxian", 25);
            vis.Add("pluck.sarod", 25);
            vis.Add("pluck.saung", 25);
            vis.Add("pluck.saz", 25);
            vis.Add("pluck.se", 25);
            vis.Add("pluck.setar", 25);
            // "pluck.shamisen" gives 107. Every key from "pluck.sitar" through "pluck.tar",
            // including the synth and tambura variants, gives 105. The list then returns to 26 and
            // 25 from "pluck.theorbo" on.
            vis.Add("pluck.shamisen", 107);
            vis.Add("pluck.sitar", 105);
            vis.Add("pluck.synth", 105);
            vis.Add("pluck.synth.charang", 105);
            vis.Add("pluck.synth.chiff", 105);
            vis.Add("pluck.synth.stick", 105);
            vis.Add("pluck.tambura", 105);
            vis.Add("pluck.tambura.bulgarian", 105);
            vis.Add("pluck.tambura.female", 105);
            vis.Add("pluck.tambura.male", 105);
            vis.Add("pluck.tar", 105);
            vis.Add("pluck.theorbo", 26);
            vis.Add("pluck.timple", 26);
            vis.Add("pluck.tiple", 26);
            vis.Add("pluck.tres", 26);
            vis.Add("pluck.ukulele", 25);
            vis.Add("pluck.ukulele.tenor", 25);
            vis.Add("pluck.ukulele.valiha", 25);
            vis.Add("pluck.ukulele.veena", 25);
            vis.Add("pluck.ukulele.veena.mohan", 25);
            vis.Add("pluck.ukulele.veena.rudra", 25);
            vis.Add("pluck.ukulele.veena.vichitra", 25);
            vis.Add("pluck.vihuela", 25);
            vis.Add("pluck.vihuela.mexican", 25);
            vis.Add("pluck.xalam", 25);
            vis.Add("pluck.yueqin", 25);
            vis.Add("pluck.zither", 25);
            vis.Add("pluck.zither.overtone", 25);
            // "rattle.afoxe" and "rattle.birds" give 25; every other rattle entry gives 1.
            vis.Add("rattle.afoxe", 25);
            vis.Add("rattle.birds", 25);
            vis.Add("rattle.cabasa", 1);
            vis.Add("rattle.caxixi", 1);
            vis.Add("rattle.cog", 1);
            vis.Add("rattle.ganza", 1);
            vis.Add("rattle.hosho", 1);
            vis.Add("rattle.jawbone", 1);
            vis.Add("rattle.kayamba", 1);
            vis.Add("rattle.kpoko-kpoko", 1);
            vis.Add("rattle.lava-stones", 1);
            vis.Add("rattle.maraca", 1);
            vis.Add("rattle.rain-stick", 1);
            vis.Add("rattle.ratchet", 1);
            vis.Add("rattle.rattle", 1);
            vis.Add("rattle.shaker", 1);
            vis.Add("rattle.shaker.egg", 1);
            vis.Add("rattle.shekere", 1);
            vis.Add("rattle.sistre", 1);
            vis.Add("rattle.televi", 1);
            vis.Add("rattle.vibraslap", 1);
            vis.Add("rattle.wasembe", 1);
            // "strings.ajaeng" through "strings.cello.piccolo" all give 1, while
            // "strings.contrabass" gives 44. Elsewhere in this family, violin gives 41, viola 42,
            // group 49 and group.synth 51, and the erhu-to-gehu run gives 111.
            vis.Add("strings.ajaeng", 1);
            vis.Add("strings.arpeggione", 1);
            vis.Add("strings.baryton", 1);
            vis.Add("strings.cello", 1);
            vis.Add("strings.cello.piccolo", 1);
            vis.Add("strings.contrabass", 44);
            vis.Add("strings.crwth", 44);
            vis.Add("strings.dan-gao", 44);
            vis.Add("strings.dihu", 44);
            vis.Add("strings.erhu", 111);
            vis.Add("strings.erxian", 111);
            vis.Add("strings.esraj", 111);
            vis.Add("strings.fiddle", 111);
            vis.Add("strings.fiddle.hardanger", 111);
            vis.Add("strings.gadulka", 111);
            vis.Add("strings.gaohu", 111);
            vis.Add("strings.gehu", 111);
            vis.Add("strings.group", 49);
            vis.Add("strings.group.synth", 51);
            vis.Add("strings.haegeum", 51);
            vis.Add("strings.hurdy-gurdy", 51);
            vis.Add("strings.igil", 51);
            vis.Add("strings.kamancha", 51);
            vis.Add("strings.kokyu", 51);
            vis.Add("strings.laruan", 51);
            vis.Add("strings.leiqin", 51);
            vis.Add("strings.lirone", 51);
            vis.Add("strings.lyra.byzantine", 51);
            vis.Add("strings.lyra.cretan", 51);
            vis.Add("strings.morin-khuur", 51);
            vis.Add("strings.nyckelharpa", 42);
            vis.Add("strings.octobass", 42);
            vis.Add("strings.rebab", 42);
            vis.Add("strings.rebec", 42);
            vis.Add("strings.sarangi", 42);
            vis.Add("strings.stroh-violin", 42);
            vis.Add("strings.tromba-marina", 42);
            vis.Add("strings.vielle", 42);
            // The viol keys do not share one value: "strings.viol" and "strings.viol.treble" give
            // 41, alto, bass and tenor give 42, and "strings.viol.violone" gives 44.
            vis.Add("strings.viol", 41);
            vis.Add("strings.viol.alto", 42);
            vis.Add("strings.viol.bass", 42);
            vis.Add("strings.viol.tenor", 42);
            vis.Add("strings.viol.treble", 41);
            vis.Add("strings.viol.violone", 44);
            vis.Add("strings.viola", 42);
            vis.Add("strings.viola-damore", 42);
            vis.Add("strings.violin", 41);
            vis.Add("strings.violono.piccolo", 42);
            vis.Add("strings.violotta", 42);
            vis.Add("strings.yayli-tanbur", 42);
            vis.Add("strings.yazheng", 42);
            vis.Add("strings.zhonghu", 42);
            // Synth values all lie between 80 and 104. The effects keys span 97 to 104, the pad
            // keys 89 to 95, and the tone keys give 80 or 82.
            vis.Add("synth.effects", 97);
            vis.Add("synth.effects.atmosphere", 100);
            vis.Add("synth.effects.brightness", 101);
            vis.Add("synth.effects.crystal", 99);
            vis.Add("synth.effects.echoes", 103);
            vis.Add("synth.effects.goblins", 102);
            vis.Add("synth.effects.rain", 97);
            vis.Add("synth.effects.sci-fi", 104);
            vis.Add("synth.effects.soundtrack", 98);
            vis.Add("synth.group", 98);
            vis.Add("synth.group.fifths", 98);
            vis.Add("synth.group.orchestra", 98);
            vis.Add("synth.pad", 89);
            vis.Add("synth.pad.bowed", 93);
            vis.Add("synth.pad.choir", 92);
            vis.Add("synth.pad.halo", 95);
            vis.Add("synth.pad.metallic", 94);
            vis.Add("synth.pad.polysynth", 91);
            vis.Add("synth.pad.sweep", 91);
            vis.Add("synth.pad.warm", 90);
            vis.Add("synth.theremin", 90);
            vis.Add("synth.tone.sawtooth", 82);
            vis.Add("synth.tone.sine", 80);
            vis.Add("synth.tone.square", 80);
            // Every voice entry gives 53 except "voice.kazoo" and "voice.male", which both give
            // 86.
            vis.Add("voice.aa", 53);
            vis.Add("voice.alto", 53);
            vis.Add("voice.aw", 53);
            vis.Add("voice.baritone", 53);
            vis.Add("voice.bass", 53);
            vis.Add("voice.child", 53);
            vis.Add("voice.countertenor", 53);
            vis.Add("voice.doo", 53);
            vis.Add("voice.ee", 53);
            vis.Add("voice.female", 53);
            vis.Add("voice.kazoo", 86);
            vis.Add("voice.male", 86);
            vis.Add("voice.mezzo-soprano", 53);
            vis.Add("voice.mm", 53);
            vis.Add("voice.oo", 53);
            vis.Add("voice.percussion", 53);
            vis.Add("voice.percussion.beatbox", 53);
            vis.Add("voice.soprano", 53);
            vis.Add("voice.synth", 53);
            vis.Add("voice.talk-box", 53);
            vis.Add("voice.tenor", 53);
            vis.Add("voice.vocals", 53);
            // Flute-family values lie between 68 ("wind.flutes.quena") and 80. For example,
            // "wind.flutes.flute" gives 74, "wind.flutes.recorder" gives 75 and the tin-whistle
            // keys give 79.
            vis.Add("wind.flutes.bansuri", 74);
            vis.Add("wind.flutes.blown-bottle", 74);
            vis.Add("wind.flutes.calliope", 74);
            vis.Add("wind.flutes.danso", 77);
            vis.Add("wind.flutes.di-zi", 77);
            vis.Add("wind.flutes.dvojnice", 77);
            vis.Add("wind.flutes.fife", 73);
            vis.Add("wind.flutes.flageolet", 79);
            vis.Add("wind.flutes.flute", 74);
            vis.Add("wind.flutes.flute.alto", 74);
            vis.Add("wind.flutes.flute.bass", 74);
            vis.Add("wind.flutes.flute.contra-alto", 74);
            vis.Add("wind.flutes.flute.contrabass", 74);
            vis.Add("wind.flutes.flute.double-contrabass", 74);
            vis.Add("wind.flutes.flute.irish", 74);
            vis.Add("wind.flutes.flute.piccolo", 73);
            vis.Add("wind.flutes.flute.subcontrabass", 73);
            vis.Add("wind.flutes.fujara", 73);
            vis.Add("wind.flutes.gemshorn", 80);
            vis.Add("wind.flutes.hocchiku", 80);
            vis.Add("wind.flutes.hun", 80);
            vis.Add("wind.flutes.kaval", 80);
            vis.Add("wind.flutes.kawala", 80);
            vis.Add("wind.flutes.khlui", 80);
            vis.Add("wind.flutes.knotweed", 80);
            vis.Add("wind.flutes.koncovka.alto", 80);
            vis.Add("wind.flutes.koudi", 80);
            vis.Add("wind.flutes.ney", 80);
            vis.Add("wind.flutes.nohkan", 80);
            vis.Add("wind.flutes.nose", 80);
            vis.Add("wind.flutes.ocarina", 80);
            vis.Add("wind.flutes.overtone.tenor", 80);
            vis.Add("wind.flutes.palendag", 80);
            vis.Add("wind.flutes.panpipes", 76);
            vis.Add("wind.flutes.quena", 68);
            vis.Add("wind.flutes.recorder", 75);
            vis.Add("wind.flutes.recorder.alto", 75);
            vis.Add("wind.flutes.recorder.bass", 75);
            vis.Add("wind.flutes.recorder.contrabass", 75);
            vis.Add("wind.flutes.recorder.descant", 75);
            vis.Add("wind.flutes.recorder.garklein", 75);
            vis.Add("wind.flutes.recorder.great-bass", 75);
            vis.Add("wind.flutes.recorder.sopranino", 75);
            vis.Add("wind.flutes.recorder.soprano", 75);
            vis.Add("wind.flutes.recorder.tenor", 75);
            vis.Add("wind.flutes.ryuteki", 75);
            vis.Add("wind.flutes.shakuhachi", 75);
            vis.Add("wind.flutes.shepherds-pipe", 75);
            vis.Add("wind.flutes.shinobue", 75);
            vis.Add("wind.flutes.shvi", 75);
            vis.Add("wind.flutes.suling", 75);
            vis.Add("wind.flutes.tarka", 75);
            vis.Add("wind.flutes.tumpong", 75);
            vis.Add("wind.flutes.venu", 75);
            vis.Add("wind.flutes.whistle", 75);
            vis.Add("wind.flutes.whistle.alto", 75);
            vis.Add("wind.flutes.whistle.low-irish", 75);
            vis.Add("wind.flutes.whistle.shiva", 75);
            vis.Add("wind.flutes.whistle.slide", 75);
            vis.Add("wind.flutes.whistle.tin", 79);
            vis.Add("wind.flutes.whistle.tin.bflat", 79);
            vis.Add("wind.flutes.whistle.tin.d", 79);
            vis.Add("wind.flutes.xiao", 79);
            vis.Add("wind.flutes.xun", 79);
            vis.Add("wind.group", 79);
            vis.Add("wind.jug", 79);
            // "wind.pipes.bagpipes" through "wind.reed.arghul" all give 110, so this run crosses
            // from the pipes keys into the first reed keys.
            vis.Add("wind.pipes.bagpipes", 110);
            vis.Add("wind.pipes.gaida", 110);
            vis.Add("wind.pipes.highland", 110);
            vis.Add("wind.pipes.uilleann", 110);
            vis.Add("wind.pungi", 110);
            vis.Add("wind.reed.albogue", 110);
            vis.Add("wind.reed.alboka", 110);
            vis.Add("wind.reed.algaita", 110);
            vis.Add("wind.reed.arghul", 110);
            vis.Add("wind.reed.basset-horn", 72);
            vis.Add("wind.reed.bassoon", 71);
            vis.Add("wind.reed.bawu", 71);
            vis.Add("wind.reed.bifora", 71);
            vis.Add("wind.reed.bombarde", 71);
            vis.Add("wind.reed.chalumeau", 68);
            // Every clarinet key, from plain "wind.reed.clarinet" through
            // "wind.reed.clarinet.piccolo.aflat", gives 72.
            vis.Add("wind.reed.clarinet", 72);
            vis.Add("wind.reed.clarinet.a", 72);
            vis.Add("wind.reed.clarinet.alto", 72);
            vis.Add("wind.reed.clarinet.bass", 72);
            vis.Add("wind.reed.clarinet.basset", 72);
            vis.Add("wind.reed.clarinet.bflat", 72);
            vis.Add("wind.reed.clarinet.contra-alto", 72);
            vis.Add("wind.reed.clarinet.contrabass", 72);
            vis.Add("wind.reed.clarinet.eflat", 72);
            vis.Add("wind.reed.clarinet.piccolo.aflat", 72);
            vis.Add("wind.reed.clarinette-damour", 72);
            vis.Add("wind.reed.contrabass", 71);
            vis.Add("wind.reed.contrabassoon", 71);
            vis.Add("wind.reed.cornamuse", 71);
            vis.Add("wind.reed.cromorne", 68);
            vis.Add("wind.reed.crumhorn", 68);
            vis.Add("wind.reed.crumhorn.alto", 68);
            vis.Add("wind.reed.crumhorn.bass", 68);
            vis.Add("wind.reed.crumhorn.great-bass", 68);
            vis.Add("wind.reed.crumhorn.soprano", 68);
            vis.Add("wind.reed.crumhorn.tenor", 68);
            vis.Add("wind.reed.diple", 68);
            vis.Add("wind.reed.diplica", 68);
            vis.Add("wind.reed.duduk", 72);
            vis.Add("wind.reed.dulcian", 72);
            vis.Add("wind.reed.dulzaina", 72);
            vis.Add("wind.reed.english-horn", 70);
            vis.Add("wind.reed.guanzi", 70);
            vis.Add("wind.reed.harmonica", 23);
            vis.Add("wind.reed.harmonica.bass", 23);
            vis.Add("wind.reed.heckel-clarina", 23);
            vis.Add("wind.reed.heckelphone", 69);
            vis.Add("wind.reed.heckelphone.piccolo", 69);
            vis.Add("wind.reed.heckelphone-clarinet", 69);
            vis.Add("wind.reed.hichiriki", 69);
            vis.Add("wind.reed.hirtenschalmei", 69);
            vis.Add("wind.reed.hne", 69);
            vis.Add("wind.reed.hornpipe", 69);
            vis.Add("wind.reed.houguan", 69);
            vis.Add("wind.reed.hulusi", 69);
            vis.Add("wind.reed.jogi-baja", 69);
            vis.Add("wind.reed.ken-bau", 69);
            vis.Add("wind.reed.khaen-mouth-organ", 69);
            vis.Add("wind.reed.launeddas", 69);
            vis.Add("wind.reed.maqrunah", 69);
            vis.Add("wind.reed.melodica", 23);
            vis.Add("wind.reed.mijwiz", 23);
            vis.Add("wind.reed.mizmar", 23);
            vis.Add("wind.reed.nadaswaram", 23);
            vis.Add("wind.reed.oboe", 69);
            vis.Add("wind.reed.oboe.bass", 69);
            vis.Add("wind.reed.oboe.piccolo", 69);
            vis.Add("wind.reed.oboe-da-caccia", 68);
            vis.Add("wind.reed.oboe-damore", 68);
            vis.Add("wind.reed.octavin", 70);
            vis.Add("wind.reed.pi", 70);
            vis.Add("wind.reed.pibgorn", 70);
            vis.Add("wind.reed.piri", 70);
            vis.Add("wind.reed.rackett", 68);
            vis.Add("wind.reed.rauschpfeife", 68);
            vis.Add("wind.reed.rhaita", 68);
            vis.Add("wind.reed.rothphone", 68);
            vis.Add("wind.reed.sarrusaphone", 68);
            vis.Add("wind.reed.saxonette", 68);
            // Saxophone keys span 65 to 68. The soprano, sopranino, sopranissimo and aulochrome
            // keys give 65; alto and mezzo-soprano give 66; plain, melody and tenor give 67;
            // baritone, bass, contrabass and subcontrabass give 68.
            vis.Add("wind.reed.saxophone", 67);
            vis.Add("wind.reed.saxophone.alto", 66);
            vis.Add("wind.reed.saxophone.aulochrome", 65);
            vis.Add("wind.reed.saxophone.baritone", 68);
            vis.Add("wind.reed.saxophone.bass", 68);
            vis.Add("wind.reed.saxophone.contrabass", 68);
            vis.Add("wind.reed.saxophone.melody", 67);
            vis.Add("wind.reed.saxophone.mezzo-soprano", 66);
            vis.Add("wind.reed.saxophone.sopranino", 65);
            vis.Add("wind.reed.saxophone.sopranissimo", 65);
            vis.Add("wind.reed.saxophone.soprano", 65);
            vis.Add("wind.reed.saxophone.subcontrabass", 68);
            vis.Add("wind.reed.saxophone.tenor", 67);
            vis.Add("wind.reed.shawm", 68);
            vis.Add("wind.reed.shenai", 112);
            // "wind.reed.sheng" through "wind.reed.zurna" all give 21. The same value continues
            // into the first four wood entries.
            vis.Add("wind.reed.sheng", 21);
            vis.Add("wind.reed.sipsi", 21);
            vis.Add("wind.reed.sopila", 21);
            vis.Add("wind.reed.sorna", 21);
            vis.Add("wind.reed.sralai", 21);
            vis.Add("wind.reed.suona", 21);
            vis.Add("wind.reed.surnai", 21);
            vis.Add("wind.reed.taepyeongso", 21);
            vis.Add("wind.reed.tarogato", 21);
            vis.Add("wind.reed.tarogato.ancient", 21);
            vis.Add("wind.reed.trompeta-china", 21);
            vis.Add("wind.reed.tubax", 21);
            vis.Add("wind.reed.xaphoon", 21);
            vis.Add("wind.reed.zhaleika", 21);
            vis.Add("wind.reed.zurla", 21);
            vis.Add("wind.reed.zurna", 21);
            // The first four wood entries, "wood.agogo-block" to "wood.bones", give 21;
            // "wood.castanets" and every key after it give 1.
            vis.Add("wood.agogo-block", 21);
            vis.Add("wood.agung-a-tamlang", 21);
            vis.Add("wood.ahoko", 21);
            vis.Add("wood.bones", 21);
            vis.Add("wood.castanets", 1);
            vis.Add("wood.claves", 1);
            vis.Add("wood.drum-sticks", 1);
            vis.Add("wood.gourd", 1);
            vis.Add("wood.granite-block", 1);
            vis.Add("wood.guban", 1);
            vis.Add("wood.guiro", 1);
            vis.Add("wood.hyoushigi", 1);
            vis.Add("wood.ipu", 1);
            vis.Add("wood.jam-block", 1);
            vis.Add("wood.kaekeeke", 1);
            vis.Add("wood.kagul", 1);
            vis.Add("wood.kalaau", 1);
            vis.Add("wood.kashiklar", 1);
            vis.Add("wood.kubing", 1);
            vis.Add("wood.pan-clappers", 1);
            vis.Add("wood.sand-block", 1);
            vis.Add("wood.slapstick", 1);
            vis.Add("wood.stir-drum", 1);
            vis.Add("wood.temple-block", 1);
            vis.Add("wood.tic-toc-block", 1);
            vis.Add("wood.tonetang", 1);
            vis.Add("wood.wood-block", 1);
            // Returns the filled dictionary itself. Nothing in this class keeps a reference to it,
            // so later calls never see edits made to an earlier result.
            return vis;
        }



        /// <summary>
        /// Builds a new map from the consecutive integer keys 28 through 88 (61 entries) to
        /// unpitched objects. Each object is made from a step value and a numeric string. A fresh
        /// dictionary and fresh unpitched objects are created on every call, so changing an object
        /// from one result does not affect another call's result.
        /// </summary>
        public static Dictionary<int, unpitched> getUnpitchedList()
        {
            // The local variable has the same name as the unpitched type. After new, C# looks the
            // name up as a type, so the constructor calls below still compile. A key outside
            // 28..88, such as 27 or 89, is absent, so check with TryGetValue or ContainsKey before
            // indexing.
            Dictionary<int, unpitched> unpitched = new Dictionary<int, unpitched>();
            // Keys 28 to 35 all map to step F with "5". The second argument is a string, not an
            // int, so code that reads it back must compare text or parse it.
            unpitched.Add(28, new unpitched(step.F, "5"));
            unpitched.Add(29, new unpitched(step.F, "5"));
            unpitched.Add(30, new unpitched(step.F, "5"));
            unpitched.Add(31, new unpitched(step.F, "5"));
            unpitched.Add(32, new unpitched(step.F, "5"));
            unpitched.Add(33, new unpitched(step.F, "5"));
            unpitched.Add(34, new unpitched(step.F, "5"));
            unpitched.Add(35, new unpitched(step.F, "5"));
            // 36 and 37 are the first keys paired with "4". The other keys using "4" are 44 (A),
            // 45 (D), 64 (B) and 65 (G); every remaining key uses "5".
            unpitched.Add(36, new unpitched(step.F, "4"));
            unpitched.Add(37, new unpitched(step.F, "4"));
            // From 38 to 65 the steps vary from key to key. Across all 61 keys, 40 use step F with
            // "5", and the rest are the exceptions in this span plus the "4" keys.
            unpitched.Add(38, new unpitched(step.C, "5"));
            unpitched.Add(39, new unpitched(step.C, "5"));
            unpitched.Add(40, new unpitched(step.F, "5"));
            unpitched.Add(41, new unpitched(step.C, "5"));
            unpitched.Add(42, new unpitched(step.A, "5"));
            unpitched.Add(43, new unpitched(step.G, "5"));
            unpitched.Add(44, new unpitched(step.A, "4"));
            unpitched.Add(45, new unpitched(step.D, "4"));
            unpitched.Add(46, new unpitched(step.D, "5"));
            unpitched.Add(47, new unpitched(step.E, "5"));
            unpitched.Add(48, new unpitched(step.E, "5"));
            unpitched.Add(49, new unpitched(step.F, "5"));
            unpitched.Add(50, new unpitched(step.A, "5"));
            unpitched.Add(51, new unpitched(step.F, "5"));
            unpitched.Add(52, new unpitched(step.F, "5"));
            unpitched.Add(53, new unpitched(step.B, "5"));
            unpitched.Add(54, new unpitched(step.F, "5"));
            unpitched.Add(55, new unpitched(step.D, "5"));
            unpitched.Add(56, new unpitched(step.B, "5"));
            unpitched.Add(57, new unpitched(step.E, "5"));
            unpitched.Add(58, new unpitched(step.B, "5"));
            unpitched.Add(59, new unpitched(step.F, "5"));
            unpitched.Add(60, new unpitched(step.D, "5"));
            unpitched.Add(61, new unpitched(step.F, "5"));
            unpitched.Add(62, new unpitched(step.F, "5"));
            unpitched.Add(63, new unpitched(step.F, "5"));
            unpitched.Add(64, new unpitched(step.B, "4"));
            unpitched.Add(65, new unpitched(step.G, "4"));
            // Keys 66 through 88 all repeat step F with "5", so every key after 65 gives the same
            // pairing.
            unpitched.Add(66, new unpitched(step.F, "5"));
            unpitched.Add(67, new unpitched(step.F, "5"));
            unpitched.Add(68, new unpitched(step.F, "5"));
            unpitched.Add(69, new unpitched(step.F, "5"));
            unpitched.Add(70, new unpitched(step.F, "5"));
            unpitched.Add(71, new unpitched(step.F, "5"));
            unpitched.Add(72, new unpitched(step.F, "5"));
            unpitched.Add(73, new unpitched(step.F, "5"));
            unpitched.Add(74, new unpitched(step.F, "5"));
            unpitched.Add(75, new unpitched(step.F, "5"));
            unpitched.Add(76, new unpitched(step.F, "5"));
            unpitched.Add(77, new unpitched(step.F, "5"));
            unpitched.Add(78, new unpitched(step.F, "5"));
            unpitched.Add(79, new unpitched(step.F, "5"));
            unpitched.Add(80, new unpitched(step.F, "5"));
            unpitched.Add(81, new unpitched(step.F, "5"));
            unpitched.Add(82, new unpitched(step.F, "5"));
            unpitched.Add(83, new unpitched(step.F, "5"));
            unpitched.Add(84, new unpitched(step.F, "5"));
            unpitched.Add(85, new unpitched(step.F, "5"));
            unpitched.Add(86, new unpitched(step.F, "5"));
            unpitched.Add(87, new unpitched(step.F, "5"));
            unpitched.Add(88, new unpitched(step.F, "5"));
            // Returns the newly filled dictionary. Callers that look up often should keep it
            // rather than rebuild it on each call.
            return unpitched;
        }


        //MusciXML Constants
        public readonly static List<notetypevalue> musicXMLTypes = new List<notetypevalue> { notetypevalue.Item1024th, notetypevalue.Item512th, notetypevalue.Item256th, notetypevalue.Item128th, notetypevalue.Item64th, notetypevalue.Item32nd, notetypevalue.Item16th, notetypevalue.eighth, notetypevalue.quarter, notetypevalue.half, notetypevalue.whole, notetypevalue.breve, notetypevalue.@long, notetypevalue.maxima };
        /// <summary>
        /// The seven pitch steps in ascending order within an octave, with C at index 0 and B at
        /// index 6. Code that moves up a step by index must wrap from 6 back to 0 and change the
        /// octave itself, since the list holds no octave. Being readonly fixes only the field, not
        /// the List's contents, so an Add or Remove here changes what every user of this shared
        /// list sees. The same holds for musicXMLTypes, whose order the index constants rely on.
        /// </summary>
        public readonly static List<step> musicXMLPitches = new List<step> { step.C, step.D, step.E, step.F, step.G, step.A, step.B };
    }
}
