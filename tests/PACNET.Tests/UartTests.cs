/*
 * Tests the serial wrapper, whose replies repeat the command that was sent. It covers text
 * commands through SendCmd and Send, and a binary round trip that includes zero and
 * carriage-return bytes. It also checks the error codes for a malformed open string, a bad port
 * number, a receive with nothing waiting, a buffer that is too small and a checksum mismatch. Each
 * port that is opened is closed in finally.
 */
using System;
using Xunit;

namespace PACNET.Tests
{
    public class UartTests : DeviceTest
    {
        [Fact]
        public void TextCommands()
        {
            IntPtr port = UART.Open("COM1,9600,N,8,1");
            byte[] reply = new byte[64];
            try
            {
                Assert.True(UART.SendCmd(port, Ascii("$01M"), reply));
                Assert.Equal("$01M", Text(reply));
                UART.EnableCheckSum(port, true);
                // With the checksum on, the reply still reads "#01", so the checksum is added on
                // send and removed on receive.
                Assert.True(UART.SendCmd(port, Ascii("#01"), reply));
                Assert.Equal("#01", Text(reply));
                Assert.True(UART.Send(port, Ascii("@01")));
                // After Send, GetDataSize reports 6 bytes waiting as input for the 3-character
                // command sent with the checksum on.
                Assert.Equal(6u, UART.GetDataSize(port, UART.IN_DATA));
            }
            finally
            {
                UART.Close(port);
            }
        }

        [Fact]
        public void BinaryTransfer()
        {
            IntPtr port = UART.Open("COM2,115200,N,8,1");
            byte[] sent = { 0x01, 0x00, 0x0D, 0xFF }, received = new byte[4];
            try
            {
                // Binary calls take explicit lengths, because the 0x00 byte would end a
                // NUL-terminated text command.
                Assert.True(UART.BinSendCmd(port, sent, 4, received, 4));
                Assert.Equal(sent, received);
            }
            finally
            {
                UART.Close(port);
            }
        }

        [Fact]
        public void OpenAndReceiveErrors()
        {
            // A config string without commas fails to open, and an out-of-range port number fails
            // with its own code; both return -1.
            Assert.Equal(new IntPtr(-1), UART.Open("COM1;9600"));
            Assert.Equal(ErrCode.PAC_ERR_UART_OPEN_FAILED, LastError());
            Assert.Equal(new IntPtr(-1), UART.Open("COM9,9600,N,8,1"));
            Assert.Equal(ErrCode.PAC_ERR_INVALID_COMPORT_NUMBER, LastError());

            IntPtr port = UART.Open("COM3,9600,N,8,1");
            byte[] small = new byte[4];
            try
            {
                Assert.False(UART.Recv(port, small));
                Assert.Equal(ErrCode.PAC_ERR_UART_READ_TIMEOUT, LastError());
                Assert.True(UART.Send(port, Ascii("LONGER")));
                // The 6-byte echo of "LONGER" does not fit the 4-byte limit, so RecvExt reports a
                // buffer overflow.
                Assert.False(UART.RecvExt(port, small, 4));
                Assert.Equal(ErrCode.PAC_ERR_UART_INTERNAL_BUFFER_OVERFLOW, LastError());
                UART.EnableCheckSum(port, true);
                // Once the checksum is enabled, this receive fails with a checksum error rather
                // than a timeout.
                Assert.False(UART.Recv(port, new byte[16]));
                Assert.Equal(ErrCode.PAC_ERR_UART_CHECKSUM, LastError());
            }
            finally
            {
                UART.Close(port);
            }
        }
    }
}
