/*
 * Reads and writes compressed MusicXML archives held in byte arrays. extractMXLFile unzips an
 * archive and returns the raw bytes of a score entry. compressMXLFile zips score text together
 * with a META-INF/container.xml whose rootfile names that entry.
 */
using System;
using System.Collections.Generic;

namespace WelteRix.musicxmlUtilities
{
    class MXLLoader
    {
        public byte[] extractMXLFile(byte[] inputStream)
        {
            System.IO.Stream inputS = new System.IO.MemoryStream(inputStream);
            System.IO.Compression.ZipArchive zipInputStream = new System.IO.Compression.ZipArchive(inputS);
            
            // Returns the first entry in archive order whose name ends in .musicxml or .xml,
            // skipping container.xml under either path separator. The container's rootfile is not
            // consulted, and null means no such entry exists.
            foreach(System.IO.Compression.ZipArchiveEntry zipEntry in zipInputStream.Entries)
            {
                string fileName = zipEntry.FullName;
                if (fileName.EndsWith(".musicxml") || fileName.EndsWith(".xml"))
                {
                    if (!fileName.Equals("META-INF/container.xml") && !fileName.Equals("META-INF\\container.xml"))
                    {
                        System.IO.Stream xmlFile = zipEntry.Open();
                        List<byte> list = new List<byte>();
                        int i;
                        while ((i = xmlFile.ReadByte()) != -1)
                        {
                            list.Add((byte)i);
                        }
                        return list.ToArray();
                    }
                }
            }
            return null;
        }
        public byte[] compressMXLFile(String musicxmlData)
        {
            string fileName = "content_file.xml";
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // leaveOpen true keeps ms usable after the archive is disposed; disposal writes
                // the zip directory, so the seek and read must follow this block.
                using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
                {
                    System.IO.Compression.ZipArchiveEntry zipEntryContainer = zip.CreateEntry("META-INF/container.xml");
                    using (var writer = new System.IO.StreamWriter(zipEntryContainer.Open()))
                    {
                        // The container names fileName, the entry written next, as the score's
                        // root file.
                        writer.Write(getContainer(fileName));
                    }
                    System.IO.Compression.ZipArchiveEntry zipEntrySong = zip.CreateEntry(fileName);
                    using (var writer = new System.IO.StreamWriter(zipEntrySong.Open()))
                    {
                        writer.Write(musicxmlData);
                    }
                }
                // Rewinding is needed because writing left the stream position at the end.
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                byte[] bytes = new byte[ms.Length];
                ms.Read(bytes, 0, (int)ms.Length);

                return bytes;
            }
        }

        private String getContainer(String fileName)
        {
            String container =
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                "<container>\n" +
                " <rootfiles>\n" +
                "     <rootfile full-path=\"" + fileName + "\"></rootfile>\n" +
                " </rootfiles>\n" +
                "</container>\n";

            return container;
        }
    }

}
