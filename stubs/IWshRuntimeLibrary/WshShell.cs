// Stand-in for the COM interop of Windows Script Host's shell object (wshom.ocx), which does not exist here.
// It holds the members that LORRILIA's StartupPrograms calls: WshShell.CreateShortcut(path) opens a shortcut
// file, and IWshShortcut.TargetPath is the target read from it. The file is a Windows Shell Link (.lnk,
// [MS-SHLLINK]): the target is the LinkInfo's local base path and common path suffix (or network share name
// and suffix), else the StringData's relative path; a missing file or one that is no shell link has none ("").
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(File.Exists(pathLink) ? File.ReadAllBytes(pathLink) : new byte[0]);
        }

        private class WshShortcut : IWshShortcut
        {
            private const int HasLinkTargetIDList = 0x1, HasLinkInfo = 0x2, HasName = 0x4, HasRelativePath = 0x8, IsUnicode = 0x80;

            public WshShortcut(byte[] link)
            {
                TargetPath = string.Empty;
                if (link.Length < 0x4C || BitConverter.ToInt32(link, 0) != 0x4C)
                {
                    return;
                }

                int flags = BitConverter.ToInt32(link, 0x14);
                int offset = 0x4C;
                if ((flags & HasLinkTargetIDList) != 0)
                {
                    offset += 2 + BitConverter.ToUInt16(link, offset);
                }

                if ((flags & HasLinkInfo) != 0)
                {
                    int infoFlags = BitConverter.ToInt32(link, offset + 8);
                    string suffix = Ansi(link, offset + BitConverter.ToInt32(link, offset + 24));
                    if ((infoFlags & 1) != 0)
                    {
                        TargetPath = Ansi(link, offset + BitConverter.ToInt32(link, offset + 16)) + suffix;
                        return;
                    }
                    if ((infoFlags & 2) != 0)
                    {
                        int network = offset + BitConverter.ToInt32(link, offset + 20);
                        TargetPath = Ansi(link, network + BitConverter.ToInt32(link, network + 8)) + "\\" + suffix;
                        return;
                    }
                    offset += BitConverter.ToInt32(link, offset);
                }

                if ((flags & HasRelativePath) != 0)
                {
                    int charSize = (flags & IsUnicode) != 0 ? 2 : 1;
                    if ((flags & HasName) != 0)
                    {
                        offset += 2 + BitConverter.ToUInt16(link, offset) * charSize;
                    }
                    int count = BitConverter.ToUInt16(link, offset);
                    TargetPath = charSize == 2 ? Encoding.Unicode.GetString(link, offset + 2, count * 2) : Encoding.Default.GetString(link, offset + 2, count);
                }
            }

            public string TargetPath { get; }

            private static string Ansi(byte[] link, int start)
            {
                int end = Array.IndexOf(link, (byte)0, start);
                return Encoding.Default.GetString(link, start, end - start);
            }
        }
    }
}
