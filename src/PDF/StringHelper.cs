using System.Text;

namespace PDF
{
    /// <summary>
    /// The bytes of a text as the PDF file takes them (UTF-8), as signed bytes.
    /// </summary>
    public static class StringHelper
    {
        public static sbyte[] GetBytes(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            sbyte[] ret = new sbyte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                ret[i] = (sbyte)bytes[i];
            }
            return ret;
        }
    }
}
