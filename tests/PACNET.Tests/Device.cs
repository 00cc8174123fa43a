using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// The stand-in is one device per process: no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PACNET.Tests
{
    // The control calls of the stand-in (stubs/PACSDK.c), for tests only.
    static class Stub
    {
        [DllImport("PACSDK.dll", EntryPoint = "pacsdk_stub_set")]
        public static extern void Set(string name, string value);
        [DllImport("PACSDK.dll", EntryPoint = "pacsdk_stub_get")]
        private static extern IntPtr _Get(string name);
        public static string Get(string name) => Marshal.PtrToStringAnsi(_Get(name));
        [DllImport("PACSDK.dll", EntryPoint = "pacsdk_stub_raise")]
        public static extern void Raise(byte slot, uint id);
    }

    // Each test starts on a controller with its default properties and no error set.
    public abstract class DeviceTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from defaults whatever
        /// ran before it.
        /// </summary>
        protected DeviceTest()
        {
            Sys.ResetSystemToDefault();
            ErrHandling.ClearLastError();
        }

        protected static ErrCode LastError() => (ErrCode)ErrHandling.GetLastError();

        // The NUL-terminated ASCII that the SDK's byte buffers hold.
        protected static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text + "\0");
        /// <summary>
        /// Reads up to the first NUL, so the buffer must contain one.
        /// </summary>
        protected static string Text(byte[] bytes) => Encoding.ASCII.GetString(bytes, 0, Array.IndexOf(bytes, (byte)0));
    }
}
