/*
 * Supplies display text for string keys from one static English table, both to code and to XAML.
 * The XAML loader calls ProvideValue, which passes Text to transltR, and translateEnglish also
 * forwards to transltR, so all three entry points share one lookup and the same two fallbacks:
 * null becomes empty text, and an unknown key comes back unchanged. The table is built once when
 * the type is first used and is only read afterwards. Because the table holds only English,
 * transltR and translateEnglish return the same string for every key.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LocalizationDemo
{
    /// <summary>
    /// Looks texts up by key in the app's string table. Used from code through transltR and from
    /// XAML as {local:Translate Key}, {local:Translate Text=Key} or &lt;local:TranslateExtension Text="Key" /&gt;.
    /// A key the table does not hold is shown as it is.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Because the class is marked ContentProperty("Text"), the bare key in {local:Translate
        /// Key} is assigned here, the same as Text=Key. XAML sets it before calling ProvideValue,
        /// and if it is never set it stays null, which ProvideValue turns into empty text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// serviceProvider is never read, so the result depends only on Text: the same key gives
        /// the same string wherever it appears in XAML. The value is returned as object, but it is
        /// always a string.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // For example, Text="AddTrack" yields "Add track", while Text="Foo", which the table
            // lacks, yields "Foo".
            return transltR(Text);
        }

        /// <summary>
        /// The dictionary uses the default string comparer, so the lookup is ordinal and
        /// case-sensitive. For example, "ok" does not match the "Ok" entry and is returned as "ok",
        /// and "Check Soundfonts" must be passed with its space to be found.
        /// </summary>
        public string transltR(string key)
        {
            // This guard is needed because Dictionary.TryGetValue throws ArgumentNullException for
            // a null key. With it, a missing Text or a null argument yields empty text instead of
            // an exception.
            if (key == null)
                return "";
            // A single TryGetValue call both tests for the key and fetches its value. An absent
            // key returns the key itself, so a missing entry shows up on screen as its key instead
            // of failing. Stored values are returned exactly as written, including the trailing
            // space of the "PageNumer" entry.
            return English.TryGetValue(key, out string text) ? text : key;
        }

        /// <summary>
        /// The English text of a key, whatever the language shown; instrument names are stored in
        /// English in the score.
        /// </summary>
        public string translateEnglish(string key)
        {
            // Goes through transltR, so it has the same null and missing-key behaviour. With only
            // the English table, the result is identical to transltR for every key.
            return transltR(key);
        }

        /// <summary>
        /// Keys mix identifier style ("SaveMidi") with phrases containing spaces ("Metronome
        /// disabled"), and callers must pass them exactly. The initializer uses the indexer, not
        /// Add, so a repeated key would silently overwrite the earlier value instead of throwing.
        /// Not every value is display text: the last group holds resource file names and web
        /// addresses, fetched through the same lookup.
        /// </summary>
        static readonly Dictionary<string, string> English = new Dictionary<string, string>
        {
            // Pages and dialogs
            ["Add"] = "Add",
            ["AddTrack"] = "Add track",
            ["Cancel"] = "Cancel",
            ["Channel"] = "Channel",
            ["Check Soundfonts"] = "Check Soundfonts",
            ["Choose1InstrumentAtLeast"] = "Choose at least one instrument",
            ["Composer"] = "Composer",
            ["ContainsAtLeastOneTrack"] = "The score must contain at least one track",
            ["Copyright"] = "Copyright",
            ["Done"] = "Done",
            ["Download Soundfonts"] = "Download Soundfonts",
            ["Email"] = "E-mail",
            ["Enable Loop"] = "Enable loop",
            ["End"] = "End",
            ["EnterFileName"] = "Enter the file name",
            ["Error"] = "Error",
            ["ErrorOnSubscription"] = "The subscription could not be completed",
            ["ExportScore"] = "Export score",
            ["File"] = "File",
            ["FileAlreadyExist"] = "The file already exists. Overwrite it?",
            ["FileSuccessfullySaved"] = "File successfully saved",
            ["GeneratingWav"] = "Generating WAV",
            ["GetPremium"] = "Get Premium",
            ["Help"] = "Help",
            ["Instructions"] = "Instructions",
            ["Instrument"] = "Instrument",
            ["InstrumentSelection"] = "Instrument selection",
            ["Instruments"] = "Instruments",
            ["LastName"] = "Last name",
            ["Loading"] = "Loading",
            ["LoadingSamples"] = "Loading samples",
            ["LoadingSoundfonts"] = "Loading soundfonts",
            ["Local Library"] = "Local Library",
            ["Login"] = "Login",
            ["Logout"] = "Logout",
            ["Loop"] = "Loop",
            ["Lyrics"] = "Lyrics",
            ["MeasureDuration"] = "Measure duration",
            ["Measures"] = "Measures",
            ["Metronome disabled"] = "Metronome disabled",
            ["Metronome during count-in and while playing"] = "Metronome during count-in and while playing",
            ["Metronome only during count-in"] = "Metronome only during count-in",
            ["Mixer"] = "Mixer",
            ["Mute"] = "Mute",
            ["Name"] = "Name",
            ["Next"] = "Next",
            ["NewScore"] = "New score",
            ["No"] = "No",
            ["NoSelectionFound"] = "No selection found",
            ["NoSoundfontsFound"] = "No soundfonts found",
            ["NotNow"] = "Not now",
            ["Ok"] = "Ok",
            ["Online-Library"] = "Online-Library",
            ["Order"] = "Order",
            ["Output"] = "Output",
            ["PageNumer"] = "Page ",
            ["Pan"] = "Pan",
            ["Password"] = "Password",
            ["Path"] = "Path",
            ["PermissionDenied"] = "Permission denied",
            ["Playback"] = "Playback",
            ["Poet"] = "Poet",
            ["PoweredBy"] = "Powered by",
            ["PrivacyPolicy"] = "Privacy policy",
            ["ProcesingPurchasePleaseWait"] = "Processing the purchase, please wait",
            ["Progress"] = "Progress",
            ["PurchaseSuccessfullyRestored"] = "Purchase successfully restored",
            ["PurchaseWasNotFound"] = "No purchase was found",
            ["RecentFiles"] = "Recent files",
            ["Rememberme"] = "Remember me",
            ["Remove"] = "Remove",
            ["RestorePurchases"] = "Restore purchases",
            ["SUBSCRIPTION NOT ACTIVE"] = "SUBSCRIPTION NOT ACTIVE",
            ["Save"] = "Save",
            ["SaveChangesBeforeClosing"] = "Save the changes before closing?",
            ["SaveMidi"] = "Save MIDI",
            ["ScoreInformation"] = "Score information",
            ["ScoreMustContainAtLeast1Instrument"] = "The score must contain at least one instrument",
            ["Search"] = "Search",
            ["SelectedForScore"] = "Selected for the score",
            ["Share"] = "Share",
            ["ShareNotAvailable"] = "Sharing is not available for this format",
            ["Show"] = "Show",
            ["Signup"] = "Sign up",
            ["Skip"] = "Skip",
            ["Solo"] = "Solo",
            ["Start"] = "Start",
            ["Subscribe"] = "Subscribe",
            ["Subtitle"] = "Subtitle",
            ["Success"] = "Success",
            ["SuccessfullySubscribed"] = "Successfully subscribed",
            ["SureDeleteTrack"] = "Are you sure you want to delete the track?",
            ["System Synth"] = "System Synth",
            ["TapOnceForPlayback"] = "Tap a percussion button once to hear it, twice to add it to the score",
            ["Tempo"] = "Tempo",
            ["TermsOfService"] = "Terms of service",
            ["Title"] = "Title",
            ["Track"] = "Track",
            ["Transpose"] = "Transpose",
            ["Transposition"] = "Transposition",
            ["Volume"] = "Volume",
            ["WorkingOnAMIDIFile"] = "You are working on a MIDI file. Export the score or save it as MIDI?",
            ["Workspace"] = "Workspace",
            ["WouldYouLikeToSubscribe"] = "Would you like to subscribe to our newsletter?",
            ["Yes"] = "Yes",

            // First-run tour and premium page
            ["WelcomeToForte"] = "Welcome",
            ["ForteText1"] = "Open, read and play your scores: MusicXML, MXL, MIDI and more.",
            ["ForteText2"] = "Play your scores back with any instrument, tempo and metronome.",
            ["ForteText3"] = "Go premium to edit, mix and save your scores.",
            ["ForteText4"] = "Edit your scores: notes, rests, keys, clefs, times and more.",
            ["ForteText5"] = "Mix the tracks: instruments, volume and transposition.",
            ["ForteText6"] = "Save and share as MusicXML, MXL, MIDI, PDF and WAV.",
            ["ForteText7"] = "A single purchase, yours forever.",

            // Keys
            ["CBMajor"] = "Cb Major",
            ["GBMajor"] = "Gb Major",
            ["DBMajor"] = "Db Major",
            ["ABMajor"] = "Ab Major",
            ["EBMajor"] = "Eb Major",
            ["BBMajor"] = "Bb Major",
            ["FMajor"] = "F Major",
            ["CMajor"] = "C Major",
            ["GMajor"] = "G Major",
            ["DMajor"] = "D Major",
            ["AMajor"] = "A Major",
            ["EMajor"] = "E Major",
            ["BMajor"] = "B Major",
            ["FSMajor"] = "F# Major",
            ["CSMajor"] = "C# Major",

            // Intervals
            ["MinorSecond"] = "Minor second",
            ["MajorSecond"] = "Major second",
            ["MinorThird"] = "Minor third",
            ["MajorThird"] = "Major third",
            ["PerfectFourth"] = "Perfect fourth",
            ["Tritone"] = "Tritone",
            ["PerfectFifth"] = "Perfect fifth",
            ["MinorSixth"] = "Minor sixth",
            ["MajorSixth"] = "Major sixth",
            ["MinorSeventh"] = "Minor seventh",
            ["MajorSeventh"] = "Major seventh",
            ["Octave"] = "Octave",
            ["OctaveUp"] = "Octave up",
            ["OctaveDown"] = "Octave down",

            // Instruments
            ["Accordion"] = "Accordion",
            ["AcousticBass"] = "Acoustic Bass",
            ["AcousticGuitar"] = "Acoustic Guitar",
            ["AcousticGuitarTAB"] = "Acoustic Guitar TAB",
            ["Alto"] = "Alto",
            ["AltoSaxophone"] = "Alto Saxophone",
            ["Banjo"] = "Banjo",
            ["BanjoTAB"] = "Banjo TAB",
            ["Baritone"] = "Baritone",
            ["BaritoneSaxophone"] = "Baritone Saxophone",
            ["BassClarinet"] = "Bass Clarinet",
            ["BassGuitar"] = "Bass Guitar",
            ["BassGuitarTAB"] = "Bass Guitar TAB",
            ["Bassoon"] = "Bassoon",
            ["BbClarinet"] = "Bb Clarinet",
            ["BbCornet"] = "Bb Cornet",
            ["BbTrumpet"] = "Bb Trumpet",
            ["Chimes"] = "Chimes",
            ["ClassicGuitar"] = "Classic Guitar",
            ["ClassicGuitarTAB"] = "Classic Guitar TAB",
            ["Contrabass"] = "Contrabass",
            ["Drumset"] = "Drumset",
            ["ElectricBass"] = "Electric Bass",
            ["ElectricBass5Str"] = "Electric Bass 5 Strings",
            ["ElectricBassTAB"] = "Electric Bass TAB",
            ["ElectricGuitar"] = "Electric Guitar",
            ["ElectricGuitarTAB"] = "Electric Guitar TAB",
            ["Flute"] = "Flute",
            ["Glockenspiel"] = "Glockenspiel",
            ["HandBells"] = "Hand Bells",
            ["Harmonica"] = "Harmonica",
            ["Harp"] = "Harp",
            ["Harpsichord"] = "Harpsichord",
            ["HornInF"] = "Horn in F",
            ["Kazoo"] = "Kazoo",
            ["ManVoice"] = "Man Voice",
            ["Marimba"] = "Marimba",
            ["MezzoSoprano"] = "Mezzo-soprano",
            ["Oboe"] = "Oboe",
            ["Piano"] = "Piano",
            ["Picolo"] = "Piccolo",
            ["PipeOrgan"] = "Pipe Organ",
            ["Recorder"] = "Recorder",
            ["Soprano"] = "Soprano",
            ["SopranoSaxophone"] = "Soprano Saxophone",
            ["Tenor"] = "Tenor",
            ["TenorSaxophone"] = "Tenor Saxophone",
            ["Timpani"] = "Timpani",
            ["Trombone"] = "Trombone",
            ["Tuba"] = "Tuba",
            ["Ukulele"] = "Ukulele",
            ["UkuleleTAB"] = "Ukulele TAB",
            ["Viola"] = "Viola",
            ["Violin"] = "Violin",
            ["Violoncello"] = "Violoncello",
            ["Voice"] = "Voice",
            ["WomenVoice"] = "Women Voice",
            ["Xylophone"] = "Xylophone",

            // Resources and links
            ["helpHTML"] = "help.html",
            ["helpPAOHTML"] = "help_pao.html",
            ["ForteNotationLink"] = "https://www.scoreeditor.example/",
            ["linkPELRIRAMembership"] = "https://www.playalongorchestra.example/membership/",
        };
    }
}
