// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary): WshShell.CreateShortcut
// opens or makes a shortcut; IWshShortcut reads and writes a real .lnk file (shell link binary
// format: header, LinkInfo with the local target path, then name/working folder/arguments/icon
// strings).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShell3
    {
        object CreateShortcut(string pathLink);
    }

    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BD35090"), CoClass(typeof(WshShellClass))]
    public interface WshShell : IWshShell3
    {
    }

    public class WshShellClass : WshShell
    {
        /// <summary>
        /// Any path gives a .lnk shortcut here. The Windows Script Host method requires a path
        /// ending in .lnk or .url, and returns a URL shortcut for .url.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    /// <summary>
    /// The Description, Hotkey, WindowStyle and RelativePath members of the Windows Script Host
    /// interface are absent here.
    /// </summary>
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShortcut : IWshShortcut
    {
        private const int HasLinkTargetIdList = 0x1, HasLinkInfo = 0x2, HasName = 0x4, HasRelativePath = 0x8,
            HasWorkingDir = 0x10, HasArguments = 0x20, HasIconLocation = 0x40, IsUnicode = 0x80;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        public WshShortcut(string fullName)
        {
            FullName = Path.GetFullPath(fullName);
            TargetPath = Arguments = WorkingDirectory = string.Empty;
            IconLocation = ",0";
            if (File.Exists(FullName))
            {
                Load();
            }
        }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconLocation { get; set; }

        private void Load()
        {
            using (var reader = new BinaryReader(File.OpenRead(FullName)))
            {
                if (reader.ReadUInt32() != 0x4C || new Guid(reader.ReadBytes(16)) != LinkClsid)
                {
                    throw new COMException("Not a shortcut file: " + FullName);
                }
                int flags = reader.ReadInt32();
                reader.ReadBytes(4 + 24 + 4);
                int iconIndex = reader.ReadInt32();
                reader.ReadBytes(4 + 2 + 2 + 4 + 4);
                if ((flags & HasLinkTargetIdList) != 0)
                {
                    reader.ReadBytes(reader.ReadUInt16());
                }
                if ((flags & HasLinkInfo) != 0)
                {
                    long start = reader.BaseStream.Position;
                    byte[] info = reader.ReadBytes(reader.ReadInt32() - 4);
                    if ((BitConverter.ToInt32(info, 4) & 1) != 0)
                    {
                        TargetPath = ReadAnsi(info, BitConverter.ToInt32(info, 12) - 4) + ReadAnsi(info, BitConverter.ToInt32(info, 20) - 4);
                    }
                }
                Func<string> next = () => (flags & IsUnicode) != 0
                    ? Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadUInt16() * 2))
                    : Encoding.Default.GetString(reader.ReadBytes(reader.ReadUInt16()));
                string icon = string.Empty;
                if ((flags & HasName) != 0) next();
                if ((flags & HasRelativePath) != 0) next();
                if ((flags & HasWorkingDir) != 0) WorkingDirectory = next();
                if ((flags & HasArguments) != 0) Arguments = next();
                if ((flags & HasIconLocation) != 0) icon = next();
                IconLocation = icon + "," + iconIndex;
            }
        }

        private static string ReadAnsi(byte[] data, int offset)
        {
            int end = Array.IndexOf(data, (byte)0, offset);
            return Encoding.Default.GetString(data, offset, end - offset);
        }

        public void Save()
        {
            int comma = IconLocation.LastIndexOf(',');
            string icon = comma < 0 ? IconLocation : IconLocation.Substring(0, comma);
            int iconIndex = 0;
            if (comma >= 0)
            {
                int.TryParse(IconLocation.Substring(comma + 1), out iconIndex);
            }
            int flags = IsUnicode | (TargetPath.Length > 0 ? HasLinkInfo : 0) | (WorkingDirectory.Length > 0 ? HasWorkingDir : 0)
                | (Arguments.Length > 0 ? HasArguments : 0) | (icon.Length > 0 ? HasIconLocation : 0);
            using (var writer = new BinaryWriter(File.Create(FullName)))
            {
                writer.Write(0x4C);
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                writer.Write(0x20); // FILE_ATTRIBUTE_ARCHIVE
                writer.Write(new byte[24 + 4]);
                writer.Write(iconIndex);
                writer.Write(1); // SW_SHOWNORMAL
                writer.Write(new byte[2 + 2 + 4 + 4]);
                if ((flags & HasLinkInfo) != 0)
                {
                    byte[] basePath = Encoding.Default.GetBytes(TargetPath + "\0");
                    const int header = 0x1C, volumeId = 0x11;
                    writer.Write(header + volumeId + basePath.Length + 1);
                    writer.Write(header);
                    writer.Write(1); // VolumeIDAndLocalBasePath
                    writer.Write(header);
                    writer.Write(header + volumeId);
                    writer.Write(0);
                    writer.Write(header + volumeId + basePath.Length);
                    writer.Write(volumeId);
                    writer.Write(3); // DRIVE_FIXED
                    writer.Write(0);
                    writer.Write(0x10);
                    writer.Write((byte)0);
                    writer.Write(basePath);
                    writer.Write((byte)0);
                }
                foreach (string text in new[] { WorkingDirectory, Arguments, icon })
                {
                    if (text.Length > 0)
                    {
                        writer.Write((ushort)text.Length);
                        writer.Write(Encoding.Unicode.GetBytes(text));
                    }
                }
                writer.Write(0);
            }
        }
    }
}
