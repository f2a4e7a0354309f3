/*
 * Builds a PDF in memory that shows each picture as one full-page JPEG image and returns the file
 * as signed bytes. createFile numbers the objects and gets each page's image, page and content
 * objects from getPageFromImage. It records each object's byte offset while joining the parts,
 * then appends the cross-reference table and trailer that point at those offsets. Object 1 is the
 * catalog and object 2 the page tree. Picture i uses objects 3(i+1) to 3(i+1)+2, and the info
 * dictionary takes the last number.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PDF
{
    public class PDFExport
    {
        private string company = "Forte Notation Software";
        public sbyte[] createFile(List<Picture> pictures)
        {
            // P is the info dictionary's number, one past the last picture object: with 2
            // pictures, the pictures use objects 3 to 8 and P is 9.
            int P = (pictures.Count + 1) * 3;

            string nowTime = DateTime.Now.ToString("yyyyMMddhhmmss");
            string firstPart = "%PDF-1.4\n";
            string lastPart = "2 0 obj\n" +
                                "<<\n" +
                                "/Type /Pages\n" +
                                getKids(pictures) + 
                                "/Count " + pictures.Count.ToString() + "\n" +
                                ">>\n" +
                                "endobj\n" +
                                "1 0 obj\n" +
                                "<<\n" +
                                "/Type /Catalog\n" +
                                "/Pages 2 0 R\n" +
                                "/PageMode /UseNone\n" +
                                "/PageLayout /SinglePage\n" +
                                "/Metadata 7 0 R\n" +
                                ">>\n" +
                                "endobj\n" +
                                (P).ToString() +" 0 obj\n" +
                                "<<\n" +
                                "/Creator(" + company+ ")\n" +
                                "/Producer("+ company + ")\n" +
                                "/CreationDate (D:" + nowTime + ")\n" +
                                "/ModDate (D:"+ nowTime+ ")\n" +
                                ">>\n" +
                                "endobj\n";
            List<sbyte[]> fileContents = new List<sbyte[]>();
            sbyte[] firstPartBytes = StringHelper.GetBytes(firstPart);
            sbyte[] lastPartBytes = StringHelper.GetBytes(lastPart);
            fileContents.Add(firstPartBytes);
            // Indexed by object number, so slot 0 stays unused. The loop fills slots 3 to P-1, and
            // the lines after it fill 1, 2 and P.
            int[] offsets = new int[P + 1];
            int offset = firstPartBytes.Length;
            for(int i = 0; i < pictures.Count; i++)
            {
                sbyte[] page = getPageFromImage(pictures[i],i);
                int realP = (i + 1) * 3;
                offsets[realP] = offset;
                // Object realP starts the page block itself. The page and content headers come
                // after the image bytes, so searching from the end finds them. The +1 skips the
                // leading newline so the offset points at the object number.
                offsets[realP + 1] = offset + lastIndexOf(page, "\n" + (realP + 1).ToString() + " 0 obj\n") + 1;
                offsets[realP + 2] = offset + lastIndexOf(page, "\n" + (realP + 2).ToString() + " 0 obj\n") + 1;
                offset += page.Length;
                fileContents.Add(page);
            }
            // lastPart opens with object 2 and then contains objects 1 and P, so their offsets are
            // found within it in the same way.
            offsets[2] = offset;
            offsets[1] = offset + lastPart.IndexOf("\n1 0 obj\n", StringComparison.Ordinal) + 1;
            offsets[P] = offset + lastPart.IndexOf("\n" + P.ToString() + " 0 obj\n", StringComparison.Ordinal) + 1;
            // After lastPart is counted, offset is where the xref keyword begins, which is the
            // value startxref must give.
            offset += lastPartBytes.Length;
            fileContents.Add(lastPartBytes);
            StringBuilder entries = new StringBuilder();
            for (int n = 1; n <= P; n++)
            {
                // D10 pads each offset to ten digits so every entry is exactly 20 bytes; for
                // example, offset 9 becomes 0000000009 00000 n.
                entries.Append(offsets[n].ToString("D10") + " 00000 n \n");
            }
            // The subsection starts at object 0, the fixed free entry, so both the entry count and
            // Size are P+1.
            string xrefPart = "xref\n" +
                                "0 "+(P+1).ToString()+"\n" +
                                "0000000000 65535 f \n" +
                                entries.ToString() +
                                "trailer\n" +
                                "<<\n" +
                                "/Size " + (P+1).ToString() + "\n" +
                                "/Root 1 0 R\n" +
                                "/Info " + (P).ToString() + " 0 R\n" +
                                ">>\n" +
                                "startxref\n" +
                                offset.ToString() + "\n" +
                                "%% EOF";
            fileContents.Add(StringHelper.GetBytes(xrefPart));
            return getFileContent(fileContents);

        }
      
        /// <summary>
        /// Lists the page object 3(i+1)+1 of each picture; two pictures give /Kids[4 0 R 7 0 R ].
        /// </summary>
        private string getKids(List<Picture> pictures)
        {
            string ret = "/Kids[";
            for (int i = 0; i < pictures.Count; i++)
            {
                ret = ret + (3 * (i + 1) + 1).ToString()+ " 0 R ";
            }
            ret = ret + "]\n";
            return ret;
        }

        /// <summary>
        /// P is the zero-based picture index here. The image XObject realP declares its raw stream
        /// as DCT-encoded 8-bit RGB, so Data must hold JPEG bytes. It is followed by content stream
        /// realP+2 and page realP+1, which references both of them and parent object 2.
        /// </summary>
        private sbyte[] getPageFromImage(Picture picture, int P)
        {
            int realP = (P+1) * 3;
            string part1 = realP.ToString() + " 0 obj\n" +
                            "<<\n" +
                            "/Type /XObject\n" +
                            "/Subtype /Image\n" +
                            "/Width " + picture.Width.ToString() + "\n" +
                            "/Height " + picture.Height.ToString() + "\n" +
                            "/BitsPerComponent 8\n" +
                            "/ColorSpace /DeviceRGB\n" +
                            "/Filter /DCTDecode\n" +
                            "/Length " + picture.Data.Length.ToString() + "\n" +
                            ">>\n" +
                           "stream\n";
                            

            // The cm operator scales the unit image square to Width by Height points, matching the
            // MediaBox so the image fills the page.
            string part2 = "q\n" +
                            picture.Width.ToString() + " 0 0 " + picture.Height.ToString() + " 0 0 cm\n" +
                            "/X0 Do\n" +
                            "Q\n";
            // Closes the image stream and opens the content stream, whose Length is part2's
            // character count.
            string part3 = "\nendstream\n" +
                            "endobj\n" +
                            (realP + 2).ToString() + " 0 obj\n" +
                            "<<\n" +
                            "/Filter []\n" +
                            "/Length " + part2.Length.ToString() + "\n" +
                            ">>\n" +
                            "stream\n";

            string part4 = "\nendstream\n" +
                            "endobj\n" +
                            (realP + 1).ToString() + " 0 obj\n" +
                            "<<\n" +
                            "/Type /Page\n" +
                            "/MediaBox[0 0 " + picture.Width.ToString() + " " + picture.Height.ToString() + "]\n" +
                            "/Resources <<\n" +
                                "/XObject <<\n" +
                                    "/X0 " + realP.ToString() + " 0 R\n" +
                                ">>\n" +
                            ">>\n" +
                            "/Contents " + (realP + 2).ToString() + " 0 R\n" +
                            "/Parent 2 0 R\n" +
                            ">>\n" +
                            "endobj\n";

            List<sbyte[]> fileContents = new List<sbyte[]>();
            fileContents.Add(StringHelper.GetBytes(part1));
            fileContents.Add(byteArrayToSbyteArray(picture.Data));
            fileContents.Add(StringHelper.GetBytes(part3));
            // part2 is appended after part3 because part3 ends with the content stream's stream
            // keyword.
            fileContents.Add(StringHelper.GetBytes(part2));
            fileContents.Add(StringHelper.GetBytes(part4));
            return getFileContent(fileContents);
        }

        /// <summary>
        /// Casts each byte, so values above 127 wrap to negative while the bit pattern stays the
        /// same.
        /// </summary>
        private sbyte[] byteArrayToSbyteArray(byte[] data)
        {
            sbyte[] ret = new sbyte[data.Length];
            for(int i = 0; i < ret.Length; i++)
            {
                ret[i] =(sbyte) data[i];
            }
            return ret;
        }

        /// <summary>
        /// Returns the index of the last occurrence of text in data, or -1 if absent.
        /// </summary>
        private int lastIndexOf(sbyte[] data, string text)
        {
            sbyte[] pattern = StringHelper.GetBytes(text);
            // Scans backward from the last start position that still fits, so the match nearest
            // the end wins. A pattern longer than data skips the loop and returns -1.
            for (int i = data.Length - pattern.Length; i >= 0; i--)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        /// <summary>
        /// Works in two passes: it sums the lengths to size the result, then copies each part in
        /// list order, back to back.
        /// </summary>
        private sbyte[] getFileContent(List<sbyte[]> fileContents) {
            int totalSize = 0;
            foreach (sbyte[] content in fileContents) {
                totalSize += content.Length;
            }
            sbyte[] fileBytesContent = new sbyte[totalSize];
            int currentIndex = 0;
            foreach (sbyte[] content in fileContents) {
                for (int j = 0; j < content.Length; j++) {
                    fileBytesContent[currentIndex + j] = content[j];
                }
                currentIndex += content.Length;
                
            }
            return fileBytesContent;
        }

    }
}
