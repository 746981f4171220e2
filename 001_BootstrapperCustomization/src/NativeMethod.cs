/*
 * Declares P/Invoke signatures for advapi32 registry functions plus the flag enums they take, so
 * callers can open, create, read and write keys with explicit access rights, including a chosen
 * 32-bit or 64-bit registry view. Each function returns a Win32 error code directly, which callers
 * compare with the ERROR_ constants.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace BootstrapperCustomization
{
    static class NativeMethod
    {
        /// <summary>
        /// ERROR_SUCCESS is the success return of every registry call declared below.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_FILE_NOT_FOUND = 2;
        public const int ERROR_NO_ASSOCIATION = 1155;

        /// <summary>
        /// VBByRefStr marshals the key path as a by-reference string buffer.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegOpenKeyEx(
            RegistryHive hKey,
            [MarshalAs(UnmanagedType.VBByRefStr)]ref String subKey,
            int options, RegSAM sam,
            out IntPtr phkResult);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCloseKey(
            IntPtr hKey);

        /// <summary>
        /// The StringBuilder receives string data, and lpcbData goes in as the buffer size in bytes
        /// and comes back as the size written.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RegQueryValueEx(
            IntPtr hKey,
            string lpValueName,
            int lpReserved,
            out uint lpType,
            StringBuilder lpData,
            ref int lpcbData);

        /// <summary>
        /// This overload reads DWORD values straight into an Int32, with lpcbData set to 4.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RegQueryValueEx(
            IntPtr hKey,
            string lpValueName,
            int lpReserved,
            out uint lpType,
            out Int32 lpData,
            ref int lpcbData);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCreateKeyEx(
            RegistryHive hKey,
            string lpSubKey,
            int Reserved,
            string lpClass,
            RegOption dwOptions,
            RegSAM samDesired,
            IntPtr lpSecurityAttributes,
            out IntPtr phkResult,
            out RegResult lpdwDisposition);

        /// <summary>
        /// LPStr marshals the name and the data as ANSI strings, and cbData is a byte count.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegSetValueEx", SetLastError = true)]
        public static extern int RegSetValueEx(
            IntPtr hKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpValueName,
            int Reserved,
            RegistryValueKind dwType,
            [MarshalAs(UnmanagedType.LPStr)] string lpData,
            int cbData);

        /// <summary>
        /// This overload writes a 32-bit integer by reference for DWORD values, with cbData set to
        /// 4.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegSetValueEx", SetLastError = true)]
        public static extern int RegSetValueEx(
            IntPtr hKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpValueName,
            int Reserved,
            RegistryValueKind dwType,
            ref int lpData,
            int cbData);

        [Flags]
        public enum RegOption
        {
            NonVolatile = 0x0000,
            Volatile = 0x0001,
            CreateLink = 0x0002,
            BackupRestore = 0x0004,
            OpenLink = 0x0008,
        }

        [Flags]
        public enum RegSAM
        {
            None = 0x00000000,
            QueryValue = 0x00000001,
            SetValue = 0x00000002,
            CreateSubKey = 0x00000004,
            EnumerateSubKeys = 0x00000008,
            Notify = 0x00000010,
            CreateLink = 0x00000020,
            /// <summary>
            /// These WOW64 flags select the 32-bit or 64-bit registry view, whatever the bitness of
            /// the process.
            /// </summary>
            WOW64_32Key = 0x00000200,
            WOW64_64Key = 0x00000100,
            WOW64_Res = 0x00000300,
            /// <summary>
            /// Read is STANDARD_RIGHTS_READ 0x20000 plus QueryValue 0x1, EnumerateSubKeys 0x8 and
            /// Notify 0x10, which gives 0x20019, and Execute has the same value.
            /// </summary>
            Read = 0x00020019,
            /// <summary>
            /// Write is 0x20000 plus SetValue 0x2 and CreateSubKey 0x4, which gives 0x20006.
            /// </summary>
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f,
        }

        public enum RegResult
        {
            /// <summary>
            /// RegCreateKeyEx writes one of these values to lpdwDisposition to tell whether the key
            /// was created or already existed.
            /// </summary>
            CreatedNewKey = 0x00000001,
            OpenedExistingKey = 0x00000002,
        }
    }
}
