using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BootstrapperCustomization
{
    /// <summary>
    /// Restarts Windows after the engine has quit, when the chain asked for a restart.
    /// </summary>
    static class ExitWindows
    {
        private const int TOKEN_QUERY = 0x00000008;
        private const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        private const int SE_PRIVILEGE_ENABLED = 0x00000002;
        private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        private const uint EWX_REBOOT = 0x00000002;
        private const uint SHTDN_REASON_MAJOR_APPLICATION = 0x00040000;
        private const uint SHTDN_REASON_MINOR_INSTALLATION = 0x00000002;
        private const uint SHTDN_REASON_FLAG_PLANNED = 0x80000000;

        /// <summary>
        /// TOKEN_PRIVILEGES with its one LUID_AND_ATTRIBUTES; Pack = 4 because a LUID is two
        /// DWORDs, so the long must not be aligned to eight bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TokenPrivilege
        {
            public int PrivilegeCount;
            public long Luid;
            public int Attributes;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(
            IntPtr ProcessHandle,
            int DesiredAccess,
            out IntPtr TokenHandle);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupPrivilegeValue(
            string lpSystemName,
            string lpName,
            out long lpLuid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(
            IntPtr TokenHandle,
            bool DisableAllPrivileges,
            ref TokenPrivilege NewState,
            int BufferLength,
            IntPtr PreviousState,
            IntPtr ReturnLength);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(
            uint uFlags,
            uint dwReason);

        public static void Reboot()
        {
            IntPtr token;
            TokenPrivilege privilege = new TokenPrivilege { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };

            // ExitWindowsEx refuses to restart unless the shutdown privilege is enabled in this
            // process's token; each step needs the one before it.
            if (OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token)
                && LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, out privilege.Luid)
                && AdjustTokenPrivileges(token, false, ref privilege, 0, IntPtr.Zero, IntPtr.Zero))
            {
                ExitWindowsEx(EWX_REBOOT, SHTDN_REASON_MAJOR_APPLICATION | SHTDN_REASON_MINOR_INSTALLATION | SHTDN_REASON_FLAG_PLANNED);
            }
        }
    }
}
