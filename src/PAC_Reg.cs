/*
 * Binds the native registry helpers. Each takes a key path string and counts subkeys and values,
 * creates, deletes or checks keys, reads and writes DWORD and string values, lists names by index
 * into a caller's StringBuilder, or saves. Results come back as booleans or plain uint values.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PACNET
{
    public class PAC_Reg
    {
        /// <summary>
        /// No CharSet is given, so every String argument in this class is marshalled with the
        /// default ANSI setting. StringBuilder buffers are converted back the same way.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegCountKey")]
        public static extern uint RegCountKey(String KeyName);
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegCountValue")]
        public static extern uint RegCountValue(String KeyName);
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegCreateKey")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegCreateKey(String KeyName);
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegDeleteKey")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegDeleteKey(String KeyName);
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegDeleteValue")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegDeleteValue(String KeyName);
        /// <summary>
        /// The value itself is the return, so the signature gives no separate success indication.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegGetDWORD")]
        public static extern uint RegGetDWORD(String KeyName);
        /// <summary>
        /// Only lpName carries a buffer, and no length argument goes with it. The StringBuilder's
        /// capacity must already be large enough for the name the native call writes at that index.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegGetKeyByIndex")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegGetKeyByIndex(String KeyName, uint dwIndex, StringBuilder lpName);
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegGetKeyInfo")]
        public static extern uint RegGetKeyInfo(String KeyName);
        /// <summary>
        /// dwLength travels with lpData as its size. It should not exceed the capacity the
        /// StringBuilder was created with.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegGetString")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegGetString(String KeyName, StringBuilder lpData, uint dwLength);
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegGetValueByIndex")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegGetValueByIndex(String KeyName, uint dwIndex, StringBuilder lpName);
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegKeyExist")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegKeyExist(String KeyName);
        /// <summary>
        /// RegSave takes a key path like the other calls.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegSave")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegSave(String KeyName);
        /// <summary>
        /// The string and its length go to native code as separate arguments.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegSetString")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegSetString(String KeyName, String assignStr, uint dwLength);
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegSetDWORD")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegSetDWORD(String KeyName, uint assignStr);
        /// <summary>
        /// Integer values named for entry kinds: none, key, string and DWORD.
        /// </summary>
        public const int PKT_NONE = 0;
        public const int PKT_KEY = 1;
        public const int PKT_STRING = 2;
        public const int PKT_DWORD = 3;
    }
}
