/*
 * Gathers native system functions: buzzer and watchdog control in nested classes, hardware,
 * version and module queries, slot and LED control, reboot, hot-plug registration and raw port
 * access. Where the native call fills a byte array, a managed overload allocates a fixed array and
 * calls the binding. It sizes that array by reusing PAC_32BIT (32) or PAC_PARALLEL (128), then
 * decodes up to the first zero byte with StrConvert.WideString. Some of those overloads then
 * rebuild the text from fixed character positions, so they depend on a minimum length.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace PACNET
{
    public class Sys
    {
        #region constant
        public class Buzzer
        {
            [DllImport("PACSDK.dll", EntryPoint = "pac_BuzzerBeep")]
            public static extern void BuzzerBeep(int BeepCount, Int64 ms);
            /// <summary>
            /// Convenience overload that always passes a count of 0 and 1000 for ms.
            /// </summary>
            public static void BuzzerBeep()
            {
                Sys.Buzzer.BuzzerBeep(0, 1000);
            }
            [DllImport("PACSDK.dll", EntryPoint = "pac_StopBuzzer")]
            public static extern void StopBuzzer();
            [DllImport("PACSDK.dll", EntryPoint = "pac_SetBuzzerFreqDuty")]
            public static extern void SetBuzzerFreqDuty(int freq, int duty);
            /// <summary>
            /// Both arguments are passed by reference so the native call can write the current
            /// settings into the caller's variables.
            /// </summary>
            [DllImport("PACSDK.dll", EntryPoint = "pac_GetBuzzerFreqDuty")]
            public static extern void GetBuzzerFreqDuty(ref int freq, ref int duty);
        }
        /// <summary>
        /// PAC_PARALLEL (128) is also reused below as the buffer size for the CPU version and
        /// module name reads.
        /// </summary>
        public const int PAC_PARALLEL = 128;
        public const int PAC_PARALLEL_RW = 129;
        public const int PAC_SCAN = 64;
        public const int PAC_DI32 = 227;
        /// <summary>
        /// PAC_32BIT (32) is also reused as the buffer size for backplane ID, Eboot, OS and SDK
        /// versions, MAC address and serial number reads.
        /// </summary>
        public const int PAC_32BIT = 32;
        public const int PAC_DO32 = 224;
        public const int PAC_DI16DO16 = 226;
        public const int PAC_DI16 = 195;
        public const int PAC_DO16 = 192;
        public const int PAC_DI8DO8 = 194;
        public const int PAC_8K = 8000;
        public const int LX800 = 1;
        public const int ATOM = 2;
        /// <summary>
        /// Each watchdog call takes an int selector, and the two constants here are the values
        /// defined for it.
        /// </summary>
        public class WDT
        {
            public const int PAC_WDT_HW = 0;
            public const int PAC_WDT_OS = 1;
            [DllImport("PACSDK.dll", EntryPoint = "pac_DisableWatchDog")]
            public static extern void DisableWatchDog(int wdt);
            [DllImport("PACSDK.dll", EntryPoint = "pac_EnableWatchDog")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool EnableWatchDog(int wdt, uint value);
            [DllImport("PACSDK.dll", EntryPoint = "pac_GetWatchDogState")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool GetWatchDogState(int wdt);
            [DllImport("PACSDK.dll", EntryPoint = "pac_GetWatchDogTime")]
            public static extern uint GetWatchDogTime(int wdt);
            [DllImport("PACSDK.dll", EntryPoint = "pac_RefreshWatchDog")]
            public static extern uint RefreshWatchDog(int wdt);
            [DllImport("PACSDK.dll", EntryPoint = "pac_SetWatchDogTime")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool SetWatchDogTime(int wdt, uint value);
        }
        #endregion
        [DllImport("PACSDK.dll", EntryPoint = "pac_EnableRetrigger")]
        public static extern void EnableRetrigger(byte iValues);
        /// <summary>
        /// The native call gets the array without a length, so the array must be big enough for
        /// whatever it writes.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetBackplaneID")]
        public static extern void GetBackplaneID(byte[] backplaneID);
        public static string GetBackplaneID()
        {
            // With 32 bytes, the decoded text stops at the first zero, or after all 32 bytes if
            // there is none.
            byte[] tmp = new byte[Sys.PAC_32BIT];
            Sys.GetBackplaneID(tmp);
            return StrConvert.WideString(tmp);
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetBatteryLevel")]
        public static extern int GetBatteryLevel(int nBattery);
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetDIPSwitch")]
        public static extern int GetDIPSwitch();
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetCPUVersion")]
        public static extern void GetCPUVersion(byte[] cpu_version);
        public static string GetCPUVersion()
        {
            // 128-byte buffer, decoded up to the first zero byte.
            byte[] tmp = new byte[Sys.PAC_PARALLEL];
            Sys.GetCPUVersion(tmp);
            return StrConvert.WideString(tmp);
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetEbootVersion")]
        public static extern void GetEbootVersion(byte[] eboot_version);
        public static string GetEbootVersion()
        {
            byte[] tmp = new byte[Sys.PAC_32BIT];
            Sys.GetEbootVersion(tmp);
            string result = StrConvert.WideString(tmp);
            // Text shorter than 8 characters, including an empty buffer, returns an empty string
            // instead of throwing.
            if (result.Length >= 8)
            {
                string str = result.Substring(6, 1);
                if (str == "0")
                {
                    str = result.Substring(7, 1);
                }
                else
                {
                    str = result.Substring(6, 2);
                }
                // Characters 1, 3 and 5 become the first three parts, and characters 0, 2 and 4
                // are dropped.
                return result.Substring(1, 1) + "." + result.Substring(3, 1) + "." + result.Substring(5, 1) + "." + str;
            }
            return "";
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetMacAddress")]
        public static extern void GetMacAddress(byte LAN, byte[] MacAddr);
        public static string GetMacAddress(byte LAN)
        {
            byte[] tmp = new byte[Sys.PAC_32BIT];
            Sys.GetMacAddress(LAN, tmp);
            string result = StrConvert.WideString(tmp);
            // Only when the OS major version is 5 is the text split into six dash-separated pairs,
            // such as "ABCDEF012345" into "AB-CD-EF-01-23-45". This needs 12 characters, or
            // Substring throws ArgumentOutOfRangeException. Other versions return the text
            // unchanged.
            if (Environment.OSVersion.Version.Major == 5)
            {
                return result.Substring(0, 2) + "-" + result.Substring(2, 2) + "-" + result.Substring(4, 2) + "-" + result.Substring(6, 2) + "-" + result.Substring(8, 2) + "-" + result.Substring(10, 2);
            }
            else
            {
                return result;
            }
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetModuleName")]
        public static extern int GetModuleName(byte slot, byte[] strName);
        /// <summary>
        /// Returns the native result code and hands back the decoded name through strName. The
        /// string-returning overload below drops the code.
        /// </summary>
        public static int GetModuleName(byte slot, ref string strName)
        {
            int result;
            byte[] tmp = new byte[Sys.PAC_PARALLEL];
            result = Sys.GetModuleName(slot, tmp);
            strName = StrConvert.WideString(tmp);
            return result;
        }
        public static string GetModuleName(byte slot)
        {
            byte[] tmp = new byte[Sys.PAC_PARALLEL];
            Sys.GetModuleName(slot, tmp);
            return StrConvert.WideString(tmp);
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetModuleType")]
        public static extern int GetModuleType(int slot);
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetOSVersion")]
        public static extern void GetOSVersion(byte[] os_version);
        public static string GetOSVersion()
        {
            byte[] tmp = new byte[Sys.PAC_32BIT];
            Sys.GetOSVersion(tmp);
            string result = StrConvert.WideString(tmp);
            if (Environment.OSVersion.Version.Major == 5)
            {
                return result.Substring(1, 1) + "." + result.Substring(3, 1) + "." + result.Substring(5, 1) + "." + result.Substring(7, 1);
            }
            else
            {
                return result;
            }
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetRotaryID")]
        public static extern int GetRotaryID();
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetSerialNumber")]
        public static extern int GetSerialNumber(byte[] SerialNumber);
        public static string GetSerialNumber()
        {
            byte[] tmp = new byte[Sys.PAC_32BIT];
            Sys.GetSerialNumber(tmp);
            string str = StrConvert.WideString(tmp);
            // Splits the first 16 characters into eight dash-separated pairs, so
            // "0123456789ABCDEF" gives "01-23-45-67-89-AB-CD-EF". There is no length check, so
            // shorter text makes Substring throw ArgumentOutOfRangeException.
            return string.Format( "{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}", str.Substring(0, 2), str.Substring(2, 2), str.Substring(4, 2), str.Substring(6, 2), str.Substring(8, 2), str.Substring(10, 2), str.Substring(12, 2), str.Substring(14, 2));
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetSDKVersion")]
        public static extern int GetSDKVersion(byte[] sdk_version);
        /// <summary>
        /// Reports this managed assembly's version from its AssemblyVersion attribute.
        /// GetPacSDKVersion reports the native library's version instead.
        /// </summary>
        public static string GetPacNetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        public static string GetPacSDKVersion()
        {
            // The int returned by the native call is not used. Only the decoded buffer is
            // returned.
            byte[] tmp = new byte[Sys.PAC_32BIT];
            Sys.GetSDKVersion(tmp);
            return StrConvert.WideString(tmp);
        }
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetSlotCount")]
        public static extern int GetSlotCount();
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegistryHotPlug")]
        public static extern void RegistryHotPlug(uint hWnd, uint msgID);
        [DllImport("PACSDK.dll", EntryPoint = "pac_Reboot")]
        public static extern void Reboot();
        [DllImport("PACSDK.dll", EntryPoint = "pac_UnregistryHotPlug")]
        public static extern void UnregistryHotPlug(uint hWnd);
        [DllImport("PACSDK.dll", EntryPoint = "pac_BackwardCompatible")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool BackwardCompatible();
        [DllImport("PACSDK.dll", EntryPoint = "pac_ChangeSlot")]
        public static extern void ChangeSlot(byte slotNo);
        /// <summary>
        /// As with other bool parameters here, bFlag is marshalled as a four-byte BOOL.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_EnableLED")]
        public static extern void EnableLED(bool bFlag);
        [DllImport("PACSDK.dll", EntryPoint = "pac_EnableLEDs")]
        public static extern void EnableLEDs(int pin, bool bFlag);
        [DllImport("PACSDK.dll", EntryPoint = "pac_CheckSDKVersion")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool CheckSDKVersion(uint version);
        [DllImport("PACSDK.dll", EntryPoint = "pac_ModuleExists")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ModuleExists(IntPtr hPort, byte slot);
        /// <summary>
        /// No managed wrapper exists for this call, so the caller must supply a large enough array
        /// and decode it.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetModuleVersion")]
        public static extern int GetModuleVersion(int slot, byte[] strName);
        [DllImport("PACSDK.dll", EntryPoint = "_pac_get_CPUtype")]
        public static extern int get_CPUtype();
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetCPUTempureture")]
        public static extern int GetCPUTempureture();
        [DllImport("PACSDK.dll", EntryPoint = "pac_ResetSystemToDefault")]
        public static extern void ResetSystemToDefault();
        /// <summary>
        /// Direct reads and writes by address through the native library. Reads return a single
        /// byte, while writes take the value as an int.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "_pac_inp")]
        public static extern byte inp(int map_addr);
        [DllImport("PACSDK.dll", EntryPoint = "_pac_outp")]
        public static extern void outp(int map_addr, int val);
        [DllImport("PACSDK.dll", EntryPoint = "_pac_slot_inp")]
        public static extern byte slot_inp(int addr);
        [DllImport("PACSDK.dll", EntryPoint = "_pac_slot_outp")]
        public static extern void slot_outp(int slot, int addr, int val);
    }
}
