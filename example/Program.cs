// Prints the controller's identity, its slots and switches, and the reply to one serial command.
using System;
using System.Text;
using PACNET;

// The buffer must contain a zero byte: with none, IndexOf returns -1 and GetString throws for the
// negative count.
static string Text(byte[] bytes) => Encoding.ASCII.GetString(bytes, 0, Array.IndexOf(bytes, (byte)0));

Console.WriteLine($"PACNET {Sys.GetPacNetVersion()}, PACSDK {Sys.GetPacSDKVersion()}");
Console.WriteLine($"CPU {Sys.GetCPUVersion()}, OS {Sys.GetOSVersion()}, eboot {Sys.GetEbootVersion()}");
Console.WriteLine($"Serial number {Sys.GetSerialNumber()}, MAC of LAN 1 {Sys.GetMacAddress(1)}");
for (byte slot = 0; slot < Sys.GetSlotCount(); slot++)
{
    string name = "";
    byte[] version = new byte[Sys.PAC_32BIT];
    // GetModuleName returns the module type and fills name through the ref; a type of 0 marks an
    // empty slot, for which the name comes back empty.
    int type = Sys.GetModuleName(slot, ref name);
    Sys.GetModuleVersion(slot, version);
    Console.WriteLine(type == 0 ? $"Slot {slot}: empty" : $"Slot {slot}: {name}, type {type}, version {Text(version)}");
}
Console.WriteLine($"DIP switch {Sys.GetDIPSwitch()}, rotary ID {Sys.GetRotaryID()}");

IntPtr port = UART.Open("COM1,9600,N,8,1");
byte[] reply = new byte[64];
// The command carries its own NUL terminator because the SDK reads NUL-terminated ASCII; on
// failure, the code that SendCmd left as the last error is turned into text.
if (UART.SendCmd(port, Encoding.ASCII.GetBytes("$01M\0"), reply))
    Console.WriteLine($"COM1 replied to $01M: {Text(reply)}");
else
    Console.WriteLine($"COM1: {ErrHandling.GetErrorMessage(ErrHandling.GetLastError())}");
// Releases the handle that Open returned above.
UART.Close(port);
