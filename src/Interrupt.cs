/*
 * Binds the native slot interrupt functions: initialise a slot, register or unregister a callback,
 * enable it, set its trigger kind and priority, exchange an event handle and acknowledge with
 * InterruptDone. Every call identifies the I/O slot by a single byte.
 */
using System;
using System.Runtime.InteropServices;

namespace PACNET
{
    public class Interrupt
    {
        /// <summary>
        /// bEnable has no MarshalAs, so it is passed as a four-byte Win32 BOOL, unlike the one-byte
        /// boolean returns declared below.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_EnableSlotInterrupt")]
        public static extern void EnableSlotInterrupt(byte slot, bool bEnable);
        /// <summary>
        /// The handle comes back as a raw IntPtr. SetSlotInterruptEvent passes one in the other
        /// direction.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetSlotInterruptEvent")]
        public static extern IntPtr GetSlotInterruptEvent(byte slot);
        [DllImport("PACSDK.dll", EntryPoint = "pac_GetSlotInterruptID")]
        public static extern uint GetSlotInterruptID(byte slot);
        [DllImport("PACSDK.dll", EntryPoint = "pac_InterruptDone")]
        public static extern void InterruptDone(byte slot);
        [DllImport("PACSDK.dll", EntryPoint = "pac_InterruptInitialize")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool InterruptInitialize(byte slot);
        /// <summary>
        /// As with any callback given to unmanaged code, the caller must keep a reference to f
        /// until the slot is unregistered.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "pac_RegisterSlotInterrupt")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegisterSlotInterrupt(byte slot, PAC_CALLBACK_FUNC f);
        [DllImport("PACSDK.dll", EntryPoint = "pac_SetSlotInterruptEvent")]
        public static extern void SetSlotInterruptEvent(byte slot, IntPtr hEvent);
        [DllImport("PACSDK.dll", EntryPoint = "pac_SetSlotInterruptPriority")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetSlotInterruptPriority(byte slot, int nPriority);
        [DllImport("PACSDK.dll", EntryPoint = "pac_SetTriggerType")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetTriggerType(byte slot, int iType);
        [DllImport("PACSDK.dll", EntryPoint = "pac_UnregisterSlotInterrupt")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool UnregisterSlotInterrupt(byte slot);

        /// <summary>
        /// Integer values named for rising-edge, level and falling-edge triggering.
        /// </summary>
        public const int INTR_RISING_TRIG = 0;
        public const int INTR_LEVEL_TRIG = 1;
        public const int INTR_Falling_TRIG = 2;
    }
}
