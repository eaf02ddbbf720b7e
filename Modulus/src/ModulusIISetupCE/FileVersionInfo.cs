using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace ModulusIISetupCE
{
    // Provides access to a file version information
    internal class FileVersionInfo
    {
        public readonly string FileName;        // File name
        public readonly string FileVersion;     // File version
        public readonly string Comments;        // Comments about the file

        // Prevent instantiation by other classes
        private FileVersionInfo(string fileName, IntPtr infoPtr)
        {
            // Do the standard work to get translation data and actual version
            int bufSize;
            IntPtr translationPtr = IntPtr.Zero;

            // Default language and codepage: US English, Windows-1252
            int localeCode = 0x040904E4;
            if (Win32.VerQueryValue(infoPtr, @"\VarFileInfo\Translation", out translationPtr, out bufSize))
            {
                // The first translation entry is a language word followed by a codepage word,
                // combined into one 8-hex-digit key such as 040904E4.
                localeCode = (Marshal.ReadInt16(translationPtr) << 16) + Marshal.ReadInt16(translationPtr, 2);
            }

            FileName = fileName;
            FileVersion = QueryVersionString(infoPtr, localeCode, "FileVersion", this.FileVersion);
            // Both lookups pass the FileVersion field as their default.
            Comments = QueryVersionString(infoPtr, localeCode, "Comments", this.FileVersion);
        }

        private static string QueryVersionString(IntPtr infoPtr, int localeCode, string valueName, string defaultValue)
        {
            int bufSize = 0;
            IntPtr valuePtr = IntPtr.Zero;

            string subblock =
                string.Format(System.Globalization.CultureInfo.InvariantCulture,
                              @"\StringFileInfo\{0:X8}\{1}", localeCode, valueName);
            // The value is read as a UTF-16 string straight from the pinned buffer, so this must
            // happen before the buffer is unpinned.
            if (Win32.VerQueryValue(infoPtr, subblock, out valuePtr, out bufSize) && valuePtr != IntPtr.Zero)
            {
                return Marshal.PtrToStringUni(valuePtr);
            }

            return defaultValue;
        }

        // Factory method to create an instance of the FileVersionInfo class
        public static FileVersionInfo GetVersionInfo(string fileName)
        {
            // Ask the OS if there's version info
            int dummy;
            int bufSize = Win32.GetFileVersionInfoSize(fileName, out dummy);

            // Zero means the file has no version resource or could not be read, so no instance is
            // made.
            if (bufSize <= 0)
            {
                // No version info in the file
                return null;
            }

            // Now do the dance to read the version info data
            byte[] infoBuf = new byte[bufSize];
            // The buffer is pinned so the native calls and the returned pointers stay valid. Every
            // string is copied out in the constructor before Free runs in finally.
            GCHandle infoHandle = GCHandle.Alloc(infoBuf, GCHandleType.Pinned);

            try
            {
                IntPtr infoPtr = infoHandle.AddrOfPinnedObject();
                // Get the version info
                if (Win32.GetFileVersionInfo(fileName, 0, bufSize, infoPtr))
                {
                    return new FileVersionInfo(fileName, infoPtr);
                }
            }
            finally
            {
                infoHandle.Free();
            }

            // Looks like version info exists but unreadable
            return null;
        }

        // Win32 P/Invoke calls gathered together in a private nested class
        private class Win32
        {
            // Declared for CE area so that SetLastError is available for getting more detailed error msg.
            [DllImport("coredll.dll", SetLastError = true)]
            public static extern int GetFileVersionInfoSize(string lptstrFilename, out int handle);

            // Declared for CE area
            [DllImport("coredll.dll")]
            public static extern bool GetFileVersionInfo(string lptstrFilename, int dwHandle, int dwLen, IntPtr lpData);

            // Declared for CE area
            [DllImport("coredll.dll")]
            public static extern bool VerQueryValue(IntPtr pBlock, string lpSubBlock, out IntPtr lplpBuffer, out int len);
        }
    }
}
