/*
 * Wraps the native error functions: get, set and clear the library's last error code, and look up
 * its message text, either into a caller's StringBuilder or as a managed string decoded from a
 * fixed buffer.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace PACNET
{
    public class ErrHandling
    {
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetErrorMessage")]
        public static extern void GetErrorMessage(uint dwMessageID, StringBuilder lpBuffer);
        /// <summary>
        /// A second binding of the same entry point takes a byte array, so the string overload
        /// below can own the buffer and decode it itself.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetErrorMessage")]
        private static extern void _pac_GetErrorMessage(uint dwMessageID, [In, Out] byte[] lpBuffer);
        public static string GetErrorMessage(uint dwMessageID)
        {
            // 1024 bytes is all the room the native call gets, and the text is cut at the first
            // zero byte.
            byte[] tmp = new byte[1024];
            _pac_GetErrorMessage(dwMessageID, tmp);
            return StrConvert.WideString(tmp);
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetLastError")]
        public static extern uint GetLastError();
        [DllImport("PACSDK.dll", EntryPoint = "pac_SetLastError")]
        public static extern void SetLastError(uint errno);
        [DllImport("PACSDK.dll", EntryPoint = "pac_ClearLastError")]
        public static extern void ClearLastError();
    }
}
