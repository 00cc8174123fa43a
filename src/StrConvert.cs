/*
 * Converts between managed strings and the zero-terminated byte buffers that the native library
 * reads and fills.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace PACNET
{
    class StrConvert
    {
        /// <summary>
        /// Converts Unicode bytes to ASCII, which turns characters outside ASCII into '?', then
        /// copies them into an array one byte longer so the last byte stays zero. Example: "AB"
        /// gives 41 42 00.
        /// </summary>
        internal static byte[] AnsiString([In] string str)
        {
            Encoding unicode = Encoding.Unicode;
            Encoding ascii = Encoding.ASCII;
            byte[] unicodeBytes = unicode.GetBytes(str);
            byte[] asciiBytes = Encoding.Convert(unicode, ascii, unicodeBytes);
            byte[] dest = new byte[asciiBytes.Length + 1];
            asciiBytes.CopyTo(dest, 0);
            return dest;
        }
        /// <summary>
        /// Counts bytes up to the first zero. If the array has no zero, the result is its full
        /// length, and an empty array gives 0.
        /// </summary>
        internal static int StringofByte_Len(byte[] bytes)
        {
            int iOutLen = 0;

            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] == 0x00) break;
                iOutLen++;
            }

            return iOutLen;
        }
        internal static string WideString(byte[] CharStr)
        {
            // Decodes with Encoding.Default, so how non-ASCII bytes turn into text depends on the
            // runtime and system code page.
            return Encoding.Default.GetString(CharStr, 0, StringofByte_Len(CharStr));
        }
    }
}
