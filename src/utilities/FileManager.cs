using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using WelteRix.musicxmlUtilities;

namespace WelteRix.utilities
{
    /// <summary>
    /// Turns a score into the bytes of the score formats the app saves (MusicXML, MXL, fnfm) and
    /// MusicXML text back into a score. An fnfm file holds the score's MusicXML text.
    /// </summary>
    public class FileManager
    {
        /// <summary>
        /// "song.musicxml" gives "song"; a name without extension is returned as it is.
        /// </summary>
        public string removeFileExtension(string fileName)
        {
            int index = fileName.LastIndexOf('.');
            if (index > 0)
            {
                return fileName.Substring(0, index);
            }
            return fileName;
        }

        /// <summary>
        /// The score as MusicXML partwise text (UTF-8) with the MusicXML 3.0 DOCTYPE.
        /// </summary>
        public byte[] saveMusicXMLFile(scorepartwise score)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteDocType("score-partwise", MusicXMLConstants.publicId, MusicXMLConstants.systemID, null);
                    XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                    namespaces.Add("", "");
                    new XmlSerializer(typeof(scorepartwise)).Serialize(writer, score, namespaces);
                }
                return stream.ToArray();
            }
        }

        public byte[] saveMXLFile(scorepartwise score)
        {
            return new MXLLoader().compressMXLFile(Encoding.UTF8.GetString(saveMusicXMLFile(score)));
        }

        public byte[] saveFnfmFile(scorepartwise score)
        {
            return saveMusicXMLFile(score);
        }

        /// <summary>
        /// The score as a standard MIDI file, played as the viewer plays it (durs and tempos are the
        /// viewer's, tempoPercent the tempo slider's, volume the volume slider's).
        /// </summary>
        public byte[] saveMidiFile(scorepartwise score, System.Collections.Generic.List<double> durs, System.Collections.Generic.List<direction> tempos, int tempoPercent, int volume)
        {
            return new MusicXMLMidiConversor().musicXMLToMidi(score, durs, tempos, tempoPercent, volume).saveMidi();
        }

        /// <summary>
        /// Reads MusicXML partwise text; the DOCTYPE is skipped, so nothing is fetched.
        /// </summary>
        public scorepartwise loadMusicXMLFile(byte[] data)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(new MemoryStream(data), settings))
            {
                return (scorepartwise)new XmlSerializer(typeof(scorepartwise)).Deserialize(reader);
            }
        }
    }
}
