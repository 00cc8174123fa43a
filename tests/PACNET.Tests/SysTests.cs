using System;
using Xunit;

namespace PACNET.Tests
{
    public class SysTests : DeviceTest
    {
        [Fact]
        public void IdentityAndVersions()
        {
            Stub.Set("SDKVersion", "2.1.0.6");
            Stub.Set("CPUVersion", "ATOM 1.46GHz");
            Stub.Set("BackplaneID", "BP-4S-0002");
            Stub.Set("SerialNumber", "0123456789ABCDEF");

            Assert.Equal("2.1.0.4", Sys.GetPacNetVersion());
            Assert.Equal("2.1.0.6", Sys.GetPacSDKVersion());
            Assert.Equal("ATOM 1.46GHz", Sys.GetCPUVersion());
            Assert.Equal("1.0.3.12", Sys.GetEbootVersion());
            // The 16 hex digits of the serial come back in dash-separated pairs.
            Assert.Equal("01-23-45-67-89-AB-CD-EF", Sys.GetSerialNumber());
            Assert.Equal("BP-4S-0002", Sys.GetBackplaneID());
            Assert.True(Sys.CheckSDKVersion(0x02010006));
            Assert.False(Sys.CheckSDKVersion(0x02010100));
        }

        [Fact]
        public void SlotsAndModules()
        {
            Stub.Set("SlotCount", "4");
            // A slot entry holds name, type and version separated by commas; type 224 is what
            // GetModuleType compares with PAC_DO32.
            Stub.Set("Slot2", "DO-32E,224,3.01");
            byte[] version = new byte[Sys.PAC_32BIT];

            Assert.Equal(4, Sys.GetSlotCount());
            Assert.Equal("DO-32E", Sys.GetModuleName(2));
            Assert.Equal(Sys.PAC_DO32, Sys.GetModuleType(2));
            Assert.Equal(Sys.PAC_DO32, Sys.GetModuleVersion(2, version));
            Assert.Equal("3.01", Text(version));
            Assert.True(Sys.ModuleExists(IntPtr.Zero, 2));
            // With four slots the valid numbers are 0 to 3, so slot 4 returns type 0 and sets the
            // invalid-slot error.
            Assert.Equal(0, Sys.GetModuleType(4));
            Assert.Equal(ErrCode.PAC_ERR_INVALID_SLOT_NUMBER, LastError());
        }

        [Fact]
        public void SwitchesAndHealth()
        {
            Stub.Set("DIPSwitch", "9");
            Stub.Set("RotaryID", "7");
            Stub.Set("Battery2", "0");
            Stub.Set("CPUType", Sys.LX800.ToString());
            Stub.Set("CPUTemperature", "61");
            Stub.Set("BackwardCompatible", "1");

            Assert.Equal(9, Sys.GetDIPSwitch());
            Assert.Equal(7, Sys.GetRotaryID());
            // Battery 1 keeps its default of 1, while only Battery2 was set to 0.
            Assert.Equal(1, Sys.GetBatteryLevel(1));
            Assert.Equal(0, Sys.GetBatteryLevel(2));
            Assert.Equal(Sys.LX800, Sys.get_CPUtype());
            Assert.Equal(61, Sys.GetCPUTempureture());
            Assert.True(Sys.BackwardCompatible());
        }

        [Fact]
        public void ErrorReporting()
        {
            ErrHandling.SetLastError((uint)ErrCode.PAC_ERR_WDT_UNEXIST);
            Assert.Equal(ErrCode.PAC_ERR_WDT_UNEXIST, LastError());
            Assert.Contains("PAC_ERR_WDT_UNEXIST", ErrHandling.GetErrorMessage(ErrHandling.GetLastError()));
            // A code with no known name still returns a message, and that message contains
            // "unknown".
            Assert.Contains("unknown", ErrHandling.GetErrorMessage(0x7777));
            var text = new System.Text.StringBuilder(64);
            // This overload writes only the bare error name into the builder.
            ErrHandling.GetErrorMessage((uint)ErrCode.PAC_ERR_WDT_UNEXIST, text);
            Assert.Equal("PAC_ERR_WDT_UNEXIST", text.ToString());
            ErrHandling.ClearLastError();
            Assert.Equal(ErrCode.PAC_ERR_SUCCESS, LastError());
        }

        [Fact]
        public void EbootVersionAndModuleNameBranches()
        {
            Stub.Set("EbootVersion", "01000305");
            Assert.Equal("1.0.3.5", Sys.GetEbootVersion());
            Stub.Set("EbootVersion", "0100031");
            Assert.Equal("", Sys.GetEbootVersion());

            string name = "stale";
            Stub.Set("Slot6", "");
            // An empty slot entry returns type 0, overwrites the ref name with an empty string and
            // sets PAC_ERR_MODULE_UNEXISTS.
            Assert.Equal(0, Sys.GetModuleName(6, ref name));
            Assert.Equal("", name);
            Assert.Equal(ErrCode.PAC_ERR_MODULE_UNEXISTS, LastError());
            Assert.False(Sys.ModuleExists(IntPtr.Zero, 6));
        }

        [Fact]
        public void Buzzer()
        {
            int freq = 0, duty = 0;
            // The beep arguments are recorded as a comma pair; the overload with no arguments
            // records 0,1000, and StopBuzzer clears the record.
            Sys.Buzzer.BuzzerBeep(3, 200);
            Assert.Equal("3,200", Stub.Get("Beep"));
            Sys.Buzzer.BuzzerBeep();
            Assert.Equal("0,1000", Stub.Get("Beep"));
            Sys.Buzzer.StopBuzzer();
            Assert.Equal("", Stub.Get("Beep"));
            Sys.Buzzer.SetBuzzerFreqDuty(4000, 25);
            Sys.Buzzer.GetBuzzerFreqDuty(ref freq, ref duty);
            Assert.Equal((4000, 25), (freq, duty));
        }

        [Fact]
        public void Leds()
        {
            Sys.EnableLED(true);
            Sys.EnableLEDs(1, true);
            Sys.EnableLEDs(2, false);
            Assert.Equal(("1", "1", "0"), (Stub.Get("LED"), Stub.Get("LED1"), Stub.Get("LED2")));
        }

        [Fact]
        public void Watchdog()
        {
            const int hw = Sys.WDT.PAC_WDT_HW;
            Assert.True(Sys.WDT.EnableWatchDog(hw, 500));
            Assert.True(Sys.WDT.GetWatchDogState(hw));
            Assert.Equal(500u, Sys.WDT.GetWatchDogTime(hw));
            Assert.True(Sys.WDT.SetWatchDogTime(hw, 800));
            // RefreshWatchDog returns the time last set, 800, and not the 500 used when the
            // watchdog was enabled.
            Assert.Equal(800u, Sys.WDT.RefreshWatchDog(hw));
            Sys.WDT.DisableWatchDog(hw);
            Assert.False(Sys.WDT.GetWatchDogState(hw));

            // Watchdog ID 5 does not exist, and a time of 0 is rejected as an invalid value.
            Assert.False(Sys.WDT.EnableWatchDog(5, 500));
            Assert.Equal(ErrCode.PAC_ERR_WDT_UNEXIST, LastError());
            Assert.False(Sys.WDT.SetWatchDogTime(Sys.WDT.PAC_WDT_OS, 0));
            Assert.Equal(ErrCode.PAC_ERR_WDT_INVALID_VALUE, LastError());
        }

        [Fact]
        public void SystemControl()
        {
            // Each Reboot adds one to a counter, so two calls read back as "2".
            Sys.Reboot();
            Sys.Reboot();
            Assert.Equal("2", Stub.Get("Reboot"));
            Sys.EnableRetrigger(1);
            Assert.Equal("1", Stub.Get("Retrigger"));
            Sys.RegistryHotPlug(7, 1024);
            // Unregistering ID 8 leaves the registration for ID 7 in place; only a matching ID
            // clears it.
            Sys.UnregistryHotPlug(8);
            Assert.Equal("7,1024", Stub.Get("HotPlug"));
            Sys.UnregistryHotPlug(7);
            Assert.Equal("", Stub.Get("HotPlug"));

            // Captures the default serial, since the constructor has just reset the device, so the
            // check after the reset can compare against it.
            string serial = Sys.GetSerialNumber();
            Stub.Set("SerialNumber", "FFFFFFFFFFFFFFFF");
            Sys.ResetSystemToDefault();
            Assert.Equal(serial, Sys.GetSerialNumber());
        }

        [Fact]
        public void RawIoPorts()
        {
            Sys.outp(0x300, 0x5A);
            Sys.outp(0x301, 0xA5);
            Assert.Equal(0x5A, Sys.inp(0x300));
            Assert.Equal(0xA5, Sys.inp(0x301));

            // slot_outp names its slot directly, while slot_inp reads from whichever slot
            // ChangeSlot last selected, so offset 0x10 holds a separate byte in each slot.
            Sys.slot_outp(1, 0x10, 0x11);
            Sys.slot_outp(2, 0x10, 0x22);
            Sys.ChangeSlot(1);
            Assert.Equal(0x11, Sys.slot_inp(0x10));
            Sys.ChangeSlot(2);
            Assert.Equal(0x22, Sys.slot_inp(0x10));
        }
    }
}
