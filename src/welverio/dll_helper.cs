/*
 * Turns a function exported by a native library into a typed delegate. resolve loads the library
 * and looks up the symbol. It uses LoadLibrary and GetProcAddress on Windows, or dlopen and dlsym
 * on Linux. Each step throws when the platform is neither or the returned pointer is zero.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace welverio
{
    public class dll_helper
    {
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress(IntPtr module, string function);

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string filename);

        /// <summary>
        /// A dlopen flag that binds all undefined symbols at load time.
        /// </summary>
        private const int RTLD_NOW = 2;

        [DllImport("libdl.so", EntryPoint = "dlopen")]
        private static extern IntPtr dlopen(string filename, int flags);

        [DllImport("libdl.so", EntryPoint = "dlsym")]
        private static extern IntPtr dlsym(IntPtr handle, string symbol);

        public static bool is_windows()
        {
            // Every platform that is neither Unix nor MacOSX counts as Windows.
            return PlatformID.Unix != Environment.OSVersion.Platform
                && PlatformID.MacOSX != Environment.OSVersion.Platform;
        }

        public static bool is_linux()
        {
            return PlatformID.Unix == Environment.OSVersion.Platform;
        }

        private static IntPtr load_library(string filename)
        {

            IntPtr ret;

            if (is_windows())
            {
                ret = LoadLibrary(filename);
            }
            else if (is_linux())
            {
                ret = dlopen(filename, RTLD_NOW);
            }
            else
            {
                throw new Exception("Unsupported OS platform (loadlib).");
            }

            if (System.IntPtr.Zero == ret)
            {
                throw new Exception("Failed to load module");
            }

            return ret;
        }

        private static IntPtr get_sym(IntPtr mod, string function)
        {

            IntPtr ret;

            if (is_windows())
            {
                ret = GetProcAddress(mod, function);
            }
            else if (is_linux())
            {
                ret = dlsym(mod, function);
            }
            else
            {
                throw new Exception("Unsupported OS platform (getsym).");
            }

            if (System.IntPtr.Zero == ret)
            {
                throw new Exception("Failed to resolve symbol " + function);
            }

            return ret;
        }

        public static T resolve<T>(string filename, string function)
        {

            // T must be a delegate type that matches the native signature. The cast goes through
            // object because a Delegate can't be converted to an unconstrained T directly. The
            // handle is not kept, so each call repeats the load and the lookup.
            return (T)(object)Marshal.GetDelegateForFunctionPointer(
                    get_sym(load_library(filename), function),
                    typeof(T));

        }


    }
}
