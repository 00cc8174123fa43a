/*
 * Declares P/Invoke bindings to the serial-port functions exported by PACSDK.dll. Open converts a
 * connection string to bytes with StrConvert.AnsiString and returns an IntPtr handle, which every
 * other call takes as hPort. The integer constants supply the selector arguments for the size,
 * line-status and timeout calls.
 */
using System;
using System.Runtime.InteropServices;

namespace PACNET
{
    public class UART
    {
        /// <summary>
        /// IN_DATA and CTS share the value 0, as do OUT_DATA and DSR at 1, so each group only has
        /// meaning for its own argument and they must not be mixed.
        /// </summary>
        public const int IN_DATA = 0;
        public const int OUT_DATA = 1;
        public const int CTS = 0;
        public const int DSR = 1;
        public const int RI = 2;
        public const int CD = 3;
        /// <summary>
        /// These match the ctoType parameter of SetTimeOut; CTO_TIMEOUT_ALL is 0, the same value as
        /// IN_DATA and CTS.
        /// </summary>
        public const int CTO_TIMEOUT_ALL = 0;
        public const int CTO_READ_RETRY_TIMEOUT = 1;
        public const int CTO_READ_TOTAL_TIMEOUT = 2;
        public const int CTO_WRITE_TOTAL_TIMEOUT = 3;

        /// <summary>
        /// MarshalAs I1 reads the native result as a single byte, whereas the default bool return
        /// marshaling expects a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "uart_BinRecv")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool BinRecv(IntPtr hPort, byte[] buf, uint in_Len);
        [DllImport("PACSDK.dll", EntryPoint = "uart_BinSend")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool BinSend(IntPtr hPort, byte[] buf, uint in_Len);
        [DllImport("PACSDK.dll", EntryPoint = "uart_BinSendCmd")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool BinSendCmd(IntPtr hPort, byte[] ByteCmd, uint in_Len, byte[] ByteResult, uint out_Len);
        [DllImport("PACSDK.dll", EntryPoint = "uart_Close")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool Close(IntPtr hPort);
        /// <summary>
        /// bEnable has no MarshalAs attribute, so it is passed with the default 4-byte BOOL
        /// marshaling, unlike the one-byte return values.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "uart_EnableCheckSum")]
        public extern static void EnableCheckSum(IntPtr hPort, bool bEnable);
        [DllImport("PACSDK.dll", EntryPoint = "uart_GetDataSize")]
        public extern static uint GetDataSize(IntPtr hPort, int data_type);
        [DllImport("PACSDK.dll", EntryPoint = "uart_GetLineStatus")]
        public extern static uint GetLineStatus(IntPtr hPort, int pin);
        /// <summary>
        /// This is private so callers must go through Open, which hands the native code a byte
        /// array rather than a managed string.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "uart_Open")]
        private extern static IntPtr _uart_Open(byte[] ConnectionString);
        /// <summary>
        /// [In][Out] asks the marshaler to copy data the native call writes into buf back to the
        /// managed array.
        /// </summary>
        [DllImport("PACSDK.dll", EntryPoint = "uart_Recv")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool Recv(IntPtr hPort, [In] [Out] byte[] buf);
        [DllImport("PACSDK.dll", EntryPoint = "uart_Send")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool Send(IntPtr hPort, byte[] buf);
        [DllImport("PACSDK.dll", EntryPoint = "uart_SendCmd")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool SendCmd(IntPtr hPort, byte[] cmd, [In] [Out] byte[] szResult);
        [DllImport("PACSDK.dll", EntryPoint = "uart_SetTerminator")]
        public extern static void SetTerminator(IntPtr hPort, byte[] szTerm);
        [DllImport("PACSDK.dll", EntryPoint = "uart_SetTimeOut")]
        public extern static void SetTimeOut(IntPtr hPort, uint msec, int ctoType);
        #region 2.1.0.0
        [DllImport("PACSDK.dll", EntryPoint = "uart_RecvExt")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool RecvExt(IntPtr hPort, byte[] buf, uint in_Len);
        [DllImport("PACSDK.dll", EntryPoint = "uart_SendExt")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool SendExt(IntPtr hPort, byte[] buf, uint out_Len);
        [DllImport("PACSDK.dll", EntryPoint = "uart_SendCmdExt")]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool SendCmdExt(IntPtr hPort, byte[] ByteCmd, uint in_Len, byte[] ByteResult, uint out_Len);
        #endregion 2.1.0.0
        /// <summary>
        /// The handle returned here is passed unchanged to every other method, and Close takes it
        /// when the port is finished with.
        /// </summary>
        public static IntPtr Open(string ConnectionString)
        {
            return _uart_Open(StrConvert.AnsiString(ConnectionString));
        }
    }
} // namespace
