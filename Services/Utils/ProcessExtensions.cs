/*
 * Launches a program on the interactive console session through Win32 calls. It gets the session's
 * user token, duplicates it as a primary token, builds that user's environment block, and hands
 * all of them to CreateProcessAsUser. Any failing step returns false at once, and the finally
 * block releases whatever was obtained up to that point.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Services.Utils
{
    /// <summary>
    /// Starts a program in the session of the user at the console, from a service that runs as
    /// LocalSystem and so has no desktop of its own.
    /// </summary>
    public static class ProcessExtensions
    {
        /// <summary>
        /// This is what WTSGetActiveConsoleSessionId returns when no session is attached to the
        /// console.
        /// </summary>
        private const uint INVALID_SESSION_ID = 0xFFFFFFFF;
        private const uint TOKEN_ALL_ACCESS = 0xF01FF;
        private const int SecurityImpersonation = 2;
        private const int TokenPrimary = 1;
        /// <summary>
        /// The Unicode flag is needed because CreateEnvironmentBlock builds a Unicode block, which
        /// the child would otherwise misread.
        /// </summary>
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const uint CREATE_NEW_CONSOLE = 0x00000010;

        /// <summary>
        /// Unicode fields match CreateProcessAsUserW, and cb must carry the struct's size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public uint dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes,
            int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        /// <summary>
        /// The command line is a StringBuilder because CreateProcessAsUserW may write into that
        /// buffer, so it must be writable.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CreateProcessAsUserW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, StringBuilder commandLine,
            IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags,
            IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Starts appPath with the full command line cmdLine (program path first) on the console
        /// user's desktop, with that user's token and environment; false when no user is logged on.
        /// </summary>
        public static bool StartProcessAsCurrentUser(string appPath, string cmdLine)
        {
            uint sessionId = WTSGetActiveConsoleSessionId();
            IntPtr userToken = IntPtr.Zero, primaryToken = IntPtr.Zero, environment = IntPtr.Zero;
            var processInfo = new PROCESS_INFORMATION();
            try
            {
                // WTSQueryUserToken succeeds only for a LocalSystem caller and only when a user is
                // logged on to that session.
                if (sessionId == INVALID_SESSION_ID || !WTSQueryUserToken(sessionId, out userToken))
                    return false;
                // The session token is turned into a primary token, the kind CreateProcessAsUser
                // accepts.
                if (!DuplicateTokenEx(userToken, TOKEN_ALL_ACCESS, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primaryToken))
                    return false;
                // Passing false builds the block from the user's own variables alone, with none
                // inherited from this process.
                if (!CreateEnvironmentBlock(out environment, primaryToken, false))
                    return false;

                // lpDesktop names the interactive window station and desktop. Without it, the
                // child would start on the service's own invisible desktop.
                var startupInfo = new STARTUPINFO
                {
                    cb = Marshal.SizeOf(typeof(STARTUPINFO)),
                    lpDesktop = @"winsta0\default"
                };
                // The working folder is the program's own folder: appPath C:\Tools\a.exe runs in
                // C:\Tools. The cmdLine argument replaces the whole command line, so it carries
                // the program path itself.
                return CreateProcessAsUser(primaryToken, appPath, new StringBuilder(cmdLine), IntPtr.Zero, IntPtr.Zero, false,
                    CREATE_UNICODE_ENVIRONMENT | CREATE_NEW_CONSOLE, environment, Path.GetDirectoryName(appPath),
                    ref startupInfo, out processInfo);
            }
            finally
            {
                if (environment != IntPtr.Zero) DestroyEnvironmentBlock(environment);
                // The child's process and thread handles are closed too, since only success is
                // returned and the child keeps running on its own.
                foreach (IntPtr handle in new[] { userToken, primaryToken, processInfo.hThread, processInfo.hProcess })
                    if (handle != IntPtr.Zero) CloseHandle(handle);
            }
        }
    }
}
