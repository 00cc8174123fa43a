/*
 * Exercises the registry wrapper with backslash paths in which the last segment names a value
 * under its key. The first test creates a key, writes and reads values, sorts out their kinds,
 * enumerates them, saves, and then deletes. The second test checks the false returns for a missing
 * parent key, a string read of a DWORD and an index past the end, and it deletes its key in
 * finally.
 */
using System.Text;
using Xunit;

namespace PACNET.Tests
{
    public class RegistryTests : DeviceTest
    {
        [Fact]
        public void KeysAndValues()
        {
            const string software = @"HKEY_LOCAL_MACHINE\SOFTWARE", key = software + @"\Demo";
            var text = new StringBuilder(64);

            Assert.True(PAC_Reg.RegCreateKey(key));
            Assert.True(PAC_Reg.RegSetString(key + @"\Name", "Line 1", 6));
            Assert.True(PAC_Reg.RegSetString(key + @"\Mode", "auto", 4));
            Assert.True(PAC_Reg.RegSetDWORD(key + @"\Speed", 1200));
            Assert.True(PAC_Reg.RegGetString(key + @"\Name", text, 64));
            Assert.Equal("Line 1", text.ToString());
            // Reads "speed" in lower case although "Speed" was written, so value lookup ignores
            // case.
            Assert.Equal(1200u, PAC_Reg.RegGetDWORD(key + @"\speed"));
            Assert.Equal((uint)PAC_Reg.PKT_KEY, PAC_Reg.RegGetKeyInfo(key));
            Assert.Equal((uint)PAC_Reg.PKT_STRING, PAC_Reg.RegGetKeyInfo(key + @"\Mode"));
            Assert.Equal((uint)PAC_Reg.PKT_DWORD, PAC_Reg.RegGetKeyInfo(key + @"\Speed"));

            // Expects Demo to be the only subkey under SOFTWARE, and index 0 then returns its bare
            // name.
            Assert.Equal(1u, PAC_Reg.RegCountKey(software));
            Assert.True(PAC_Reg.RegGetKeyByIndex(software, 0, text));
            Assert.Equal("Demo", text.ToString());
            Assert.Equal(3u, PAC_Reg.RegCountValue(key));
            // Index 2 is the last of the three values and returns the bare value name, not the
            // full path.
            Assert.True(PAC_Reg.RegGetValueByIndex(key, 2, text));
            Assert.Equal("Speed", text.ToString());
            Assert.True(PAC_Reg.RegSave(key));

            Assert.True(PAC_Reg.RegDeleteValue(key + @"\Mode"));
            Assert.Equal(2u, PAC_Reg.RegCountValue(key));
            // Deleting SOFTWARE also removes its subkey Demo, as the next check confirms.
            Assert.True(PAC_Reg.RegDeleteKey(software));
            Assert.False(PAC_Reg.RegKeyExist(key));
        }

        [Fact]
        public void MissingKeysAndWrongKinds()
        {
            const string key = @"HKEY_CURRENT_USER\Errors";
            var text = new StringBuilder(16);
            try
            {
                // Fails because the Missing key was never created; setting a value does not create
                // the keys above it.
                Assert.False(PAC_Reg.RegSetString(key + @"\Missing\Name", "x", 1));
                Assert.True(PAC_Reg.RegCreateKey(key));
                Assert.True(PAC_Reg.RegSetDWORD(key + @"\Count", 3));
                // Count holds a DWORD, so reading it as a string fails.
                Assert.False(PAC_Reg.RegGetString(key + @"\Count", text, 16));
                // The key holds only one value, so index 1 is out of range.
                Assert.False(PAC_Reg.RegGetValueByIndex(key, 1, text));
                Assert.Equal((uint)PAC_Reg.PKT_NONE, PAC_Reg.RegGetKeyInfo(key + @"\Missing"));
            }
            finally
            {
                PAC_Reg.RegDeleteKey(key);
            }
        }
    }
}
