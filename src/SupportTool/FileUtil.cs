/*
 * Windows file helpers for a support tool: reading INI values through kernel32, writing a
 * StringBuilder to disk, hex SHA-256 and SHA-512 digests, a test of whether antivirus blocks a
 * test file, and detection of a Zone.Identifier alternate data stream. HasZoneIdentifierStream
 * reuses the INI reader on the stream path, because that stream holds INI-formatted text. The file
 * hash methods catch every exception and return an empty string instead.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Cryptography;

namespace SupportTool
{
    static class FileUtil
    {
        internal static string GetIniFileString(string iniFile, string category, string key)
        {
            // Values longer than the 1024-character buffer come back truncated, and a missing key
            // gives an empty string because the default passed in is null.
            StringBuilder temp = new StringBuilder(1024);
            GetPrivateProfileString(category, key, null, temp, 1024, iniFile);
            return temp.ToString();
        }

        [DllImport("kernel32", CharSet = CharSet.Unicode, EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, SetLastError = true)]
        static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnString, int nSize, string lpFilename);

        internal static void WriteFile(StringBuilder sb, string filename)
        {
            // When the target directory does not exist, nothing is written and no error is raised.
            if (!System.IO.Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(filename))))
                return;

            Char[] charArray = new Char[sb.Length];
            sb.CopyTo(0, charArray, 0, sb.Length);
            using (TextWriter writer = File.CreateText(filename))
            {
                writer.Write(charArray, 0, sb.Length);
                writer.WriteLine();
            }
        }

        internal static string ComputeStringSHA256(string input)
        {
            using (SHA256 hashObject = SHA256.Create())
            {
                // The input is encoded as UTF-8 first, and the digest comes back as uppercase hex
                // with the separators removed, so SHA-256 gives 64 characters.
                return BitConverter.ToString(hashObject.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", String.Empty);
            }
        }

        internal static string ComputeFileSHA256(string filename)
        {
            try
            {
                using (var file = File.OpenRead(filename))
                using (SHA256 hashObject = SHA256.Create())
                    return BitConverter.ToString(hashObject.ComputeHash(file)).Replace("-", String.Empty);
            }
            catch (Exception)
            {
                // A missing or unreadable file gives an empty string rather than an exception.
                return string.Empty;
            }
        }

        internal static string ComputeFileSHA512(string filename)
        {
            try
            {
                using (var file = File.OpenRead(filename))
                using (SHA512 hashObject = SHA512.Create())
                    return BitConverter.ToString(hashObject.ComputeHash(file)).Replace("-", String.Empty);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        internal static bool AntiVirusExclusionCheck(string filename)
        {
            var sb = new StringBuilder();
            // This is the standard EICAR test string, which scanners flag as malware although it
            // is harmless.
            sb.AppendLine(@"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*");
            WriteFile(sb, filename);
            if (File.Exists(filename))
            {
                try
                {
                    // Starting the file and then reading it gives an on-access scanner the chance
                    // to block or remove it. Any exception is taken to mean access was denied, so
                    // the path counts as not excluded.
                    Process.Start(filename)?.Dispose();
                    File.ReadAllText(filename);
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            // The result is also false when the file was never written, for example because its
            // directory is missing.
            return false;
        }

        [DllImport("kernel32", EntryPoint = "GetFileAttributes", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int GetFileAttributes(string fileName);

        internal static bool HasZoneIdentifierStream(string filename)
        { 
            // This path points at the NTFS alternate data stream that Windows uses to mark
            // downloaded files.
            filename = filename + ":Zone.Identifier:$DATA";
            int attributes = GetFileAttributes(filename);
            // GetFileAttributes returns -1 when the stream is absent; otherwise the stream must
            // also hold a non-blank ZoneId under the ZoneTransfer section.
            return -1 != attributes
                ? !String.IsNullOrWhiteSpace(GetIniFileString(filename, @"ZoneTransfer", "ZoneId"))
                : false;
        }
    }
}
