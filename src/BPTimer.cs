/*
 * Exposes the native PACSDK backplane timer functions as static P/Invoke methods: read the
 * millisecond and microsecond tick counters, start, stop and prioritize timers, with three integer
 * constants named for the timers.
 */
using System.Runtime.InteropServices;

namespace PACNET
{
    public class BPTimer
    {
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetBPTimerTimeTick_ms")]
        public static extern uint GetBPTimerTimeTick_ms();
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetBPTimerTimeTick_us")]
        public static extern ushort GetBPTimerTimeTick_us();
        [DllImport("PACSDK.dll", EntryPoint = "pac_KillBPTimer")]
        public static extern void KillBPTimer(int type);
        /// <summary>
        /// I1 makes the marshaller read the native result as a one-byte boolean rather than a
        /// four-byte BOOL. The callback passed here is handed to unmanaged code, so the caller must
        /// keep a reference to it for as long as the timer can fire.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_SetBPTimer")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetBPTimer(int type, uint uElapse, PAC_CALLBACK_FUNC f);
        [DllImport("PACSDK.dll", EntryPoint = "pac_SetBPTimerOut")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetBPTimerOut(uint uHighElapse, uint uLOwElapse, PAC_CALLBACK_FUNC f);
        [DllImport("PACSDK.dll", EntryPoint = "pac_SetBPTimerInterruptPriority")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetBPTimerInterruptPriority(int type, int nPriority);

        public const int TIMEROUT = 0;
        public const int TIMER1 = 1;
        public const int TIMER2 = 2;
    }
}
